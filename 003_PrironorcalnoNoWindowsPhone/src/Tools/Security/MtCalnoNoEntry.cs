/*
 * Encrypt builds the output as IV followed by AES ciphertext and then turns it into URL-safe
 * Base64. Decrypt reverses each of these steps in the opposite order, so the two match only when
 * both sides use the same key.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace Prironor.calnoNo.WindowsPhone.Tools.Security
{
    /// <summary>
    /// calnoNo 请求/响应的加解密: AES(固定密钥,随机 IV 置于密文前) + URL 安全的 Base64(无 '+' '/' '='),可直接作表单值.
    /// </summary>
    public class MtCalnoNoEntry : EnDnBase
    {
        /// <summary>
        /// These 16 UTF-8 bytes form an AES-128 key; any change must keep a valid AES key length
        /// and applies to both directions.
        /// </summary>
        private static readonly byte[] _Key = Encoding.UTF8.GetBytes("calnoNo#AdKey!16");

        public override string Encrypt(string _plainText)
        {
            using (AesManaged _aes = new AesManaged())
            {
                _aes.Key = _Key;
                // A new IV per call makes equal texts encrypt differently; it travels as the first
                // bytes of the output.
                _aes.GenerateIV();
                byte[] _plain = Encoding.UTF8.GetBytes(_plainText);
                byte[] _cipher = _aes.CreateEncryptor().TransformFinalBlock(_plain, 0, _plain.Length);
                byte[] _all = new byte[_aes.IV.Length + _cipher.Length];
                Array.Copy(_aes.IV, _all, _aes.IV.Length);
                Array.Copy(_cipher, 0, _all, _aes.IV.Length, _cipher.Length);
                // E.g. 32 bytes (IV plus one block) give 44 Base64 characters ending in one '=';
                // trimming leaves 43.
                return Convert.ToBase64String(_all).TrimEnd('=').Replace('+', '-').Replace('/', '_');
            }
        }

        public override string Decrypt(string _cryptText)
        {
            string _base64 = _cryptText.Trim().Replace('-', '+').Replace('_', '/');
            // Restores the padding: 43 characters get (4 - 3) % 4 = 1 '=', and 44 characters get
            // none.
            byte[] _all = Convert.FromBase64String(_base64.PadRight(_base64.Length + (4 - _base64.Length % 4) % 4, '='));
            using (AesManaged _aes = new AesManaged())
            {
                _aes.Key = _Key;
                byte[] _iv = new byte[_aes.BlockSize / 8];
                Array.Copy(_all, _iv, _iv.Length);
                _aes.IV = _iv;
                // Bad text, input shorter than the IV or a wrong key throws here or above, and
                // nothing in this method catches it.
                byte[] _plain = _aes.CreateDecryptor().TransformFinalBlock(_all, _iv.Length, _all.Length - _iv.Length);
                return Encoding.UTF8.GetString(_plain, 0, _plain.Length);
            }
        }
    }
}
