/*
 * Base for encrypt and decrypt helpers; both virtual methods return an empty string unless a
 * subclass overrides them.
 */
namespace Prironor.calnoNo.WindowsPhone.Tools.Security
{
    public abstract class EnDnBase
    {
        public virtual string Encrypt(string _plainText)
        {
            return string.Empty;
        }

        public virtual string Decrypt(string _cryptText)
        {
            return string.Empty;
        }
    }
}
