/*
 * Outcome of one request: each constructor sets only one of Result and Error and leaves the other
 * null, so a handler can detect failure by a non-null Error.
 */
using System;

namespace Prironor.calnoNo.WindowsPhone.Tools
{
    /// <summary>
    /// MtRequestClient 请求完成的参数: 返回的文本或错误.
    /// </summary>
    public class DownloadStringCompletedEventArgs : EventArgs
    {
        public string Result { get; private set; }
        public Exception Error { get; private set; }

        public DownloadStringCompletedEventArgs(string result)
        {
            Result = result;
        }

        public DownloadStringCompletedEventArgs(Exception error)
        {
            Error = error;
        }
    }
}
