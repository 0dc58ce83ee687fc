/*
 * Entry point for encrypting outgoing data and decrypting responses through one shared EnDnBase
 * instance, a MtCalnoNoEntry. Encrypt hands the ciphertext, a result callback and the request
 * address to a sender delegate, and Decrypt hands the plaintext to a handler. Both drop the call
 * without a signal when the result is null or empty, or when anything throws, including exceptions
 * raised inside the delegates themselves.
 */
using System;
using Prironor.calnoNo.WindowsPhone.Tools.Security;

namespace Prironor.calnoNo.WindowsPhone.Tools
{
    /// <summary>
    /// 加密解密入口
    /// </summary>
    public class EnDnManager
    {
        /// <summary>
        /// 加密及添加请求任务
        /// </summary>
        /// <param name="_dataStr">请求数据</param>
        /// <param name="_action"></param>
        /// <param name="_targetAction"></param>
        /// <param name="requestURI"></param>
        public static void Encrypt(string _dataStr, Action<string, Action<string>,string> _action, Action<string> _targetAction,string requestURI)
        {
            try
            {
                string encryptedStr= _EnDnBase.Encrypt(_dataStr);
                if (!string.IsNullOrEmpty(encryptedStr))
                {
                    _action(encryptedStr, _targetAction,requestURI);
                    // Setting the parameter to null clears only the local copy; the caller's
                    // delegate is untouched.
                    _action = null;
                }
            }
            catch (Exception ex)
            {

              
            }
        }
        /// <summary>
        /// 解密
        /// </summary>
        /// <param name="_dataStr">响应数据</param>
        /// <param name="_action"></param>
        public static void Decrypt(string _dataStr, Action<string> _action)
        {
            try
            {
                string returndataStr = _EnDnBase.Decrypt(_dataStr);
                if (!string.IsNullOrEmpty(returndataStr))
                {
                    _action(returndataStr);
                    _action = null;
                }
            }
            catch (Exception ex)
            {
               
            }
        }
        static EnDnBase _EnDnBase = new MtCalnoNoEntry();
    }
}
