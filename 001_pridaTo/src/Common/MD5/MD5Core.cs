// CustomAdapter names the class as MD5.MD5Core from namespace pridaTo.
global using MD5 = pridaTo.Common.MD5;
using System;
using System.Text;

namespace pridaTo.Common.MD5
{
    /// <summary>
    /// MD5 签名
    /// </summary>
    internal class MD5Core
    {
        /// <summary>
        /// UTF-8 文本的 MD5，32 位小写十六进制
        /// </summary>
        internal static string GetHashString(string input)
        {
            byte[] hash = System.Security.Cryptography.MD5.HashData(Encoding.UTF8.GetBytes(input));
            return BitConverter.ToString(hash).Replace("-", "").ToLower();
        }
    }
}
