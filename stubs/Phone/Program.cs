// The phone stand-in's console: `dotnet run --project stubs/Phone -- <app assembly> [page uri]`
// starts the stand-in servers, points the phone's web traffic at them, launches the app and reads
// one command a line from standard input (screen, tap, doubletap, hold, drag, pinch, flick, type,
// back, answer, wait, quit).
using System;
using System.IO;
using PhoneHost;
using Servers;

if (args.Length < 1)
{
    Console.Error.WriteLine("usage: Phone <app assembly> [page uri]");
    return 2;
}
Phone.UseProxy(StubServers.Start());
// Each app keeps its own isolated storage, as on the phone.
Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".phone", args[0]));
var phone = Phone.Launch(args[0], args.Length > 1 ? args[1] : null);
string line;
while ((line = Console.ReadLine()) != null)
{
    Console.WriteLine("$ " + line);
    string output;
    try { output = phone.Command(line); }
    catch (ArgumentException e) { output = e.Message + "\n"; }
    if (output == null) break;
    Console.Write(output);
    if (phone.Closed) { Console.WriteLine(phone.Screen()); break; }
}
return 0;
