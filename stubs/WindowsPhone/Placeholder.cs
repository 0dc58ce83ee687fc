namespace System.Windows { public class Placeholder {} }
