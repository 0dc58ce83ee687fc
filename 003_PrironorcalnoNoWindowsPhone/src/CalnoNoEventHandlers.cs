/*
 * Raises static, process-wide notifications about the ad lifecycle: an ad received, a request
 * failed, the banner loaded, a click counted, and the rich content page loaded, about to unload
 * and unloaded. Each event has a public static raiser that other parts of the SDK call, as
 * TELAction does with CalnoNoError and CalnoNoClick, while host code subscribes to the events on
 * the class itself. Every raiser passes a fixed string as the sender instead of an object, so
 * handlers can tell the notifications apart by that string but cannot reach the control behind
 * them.
 */
using System;
using System.ComponentModel;

namespace Prironor.calnoNo.WindowsPhone
{
    public class CalnoNoEventHandlers
    {
        #region AirAD接收广告请求通知

        /// <summary>
        /// Because the event is static, a subscriber stays referenced until it removes its own
        /// handler.
        /// </summary>
        [Description("CalnoNo 接收到一条新广告")]
        public static event EventHandler CalnoNoReceived;

        public static void CalnoNoNow()
        {
            if (CalnoNoReceived != null)
            {
                // Passes the text "new AD" as sender with empty args, so nothing tells handlers
                // which ad arrived.
                CalnoNoReceived("new AD", EventArgs.Empty);
            }
        }

        #endregion

        #region AirAD接收广告失败请求通知

        [Description("CalnoNo 请求广告失败")]
        public static event EventHandler<ReceivedErrorEventArgs> CalnoNoReceivedError;

        public static void CalnoNoError(ErrorCode errorCode)
        {
            // Copying the delegate to a local first means a handler removed on another thread
            // between the check and the call cannot leave a null to invoke; the raisers below use
            // the same pattern.
            EventHandler<ReceivedErrorEventArgs> _eHandler = CalnoNoReceivedError;
            if (_eHandler != null)
            {
                // The ErrorCode reaches subscribers through ReceivedErrorEventArgs.Result.
                _eHandler("ReceivedError", new ReceivedErrorEventArgs(errorCode));
            }
        }

        #endregion

        #region AirAD载入完成广播

        [Description("CalnoNo Banner载入完成")]
        public static event EventHandler CalnoNoLoadCompleted;

        public static void LoadCompleted()
        {
            EventHandler _eHandler = CalnoNoLoadCompleted;
            if (_eHandler != null)
            {
                _eHandler("ADLoadCompleted", EventArgs.Empty);
            }
        }

        #endregion

        #region AirAD计数广播

        [Description("CalnoNo 点击计数成功")]
        public static event EventHandler CalnoNoClicked;

        public static void CalnoNoClick()
        {
            EventHandler _eHandler = CalnoNoClicked;
            if (_eHandler != null)
            {
                _eHandler("ADClicked", EventArgs.Empty);
            }
        }

        #endregion

        #region AirAD载入Retch Content完成广播

        [Description("CalnoNo 广告富内容页载入完成")]
        public static event EventHandler CalnoNoContentLoaded;

        public static void ContentLoad()
        {
            EventHandler _eHandler = CalnoNoContentLoaded;
            if (_eHandler != null)
            {
                _eHandler("ContentLoaded", EventArgs.Empty);
            }
        }

        #endregion

        #region AirAD卸载Retch Content

        [Description("CalnoNo 广告富内容页将被卸载")]
        public static event EventHandler CalnoNoContentUnloading;

        public static void ContentUnloading()
        {
            EventHandler _eHandler = CalnoNoContentUnloading;
            if (_eHandler != null)
            {
                _eHandler("ContentUnloading", EventArgs.Empty);
            }
        }

        #endregion

        #region AirAD卸载Retch Content广播
        [Description("CalnoNo 广告富内容页卸载")]
        public static event EventHandler CalnoNoContentUnloaded;

        public static void ContentUnloaded()
        {
            EventHandler _eHandler = CalnoNoContentUnloaded;
            if (_eHandler != null)
            {
                _eHandler("ContentUnloaded", EventArgs.Empty);
            }
        }
        #endregion
    }

    #region AirAD广告请求失败

    /// <summary>
    /// CalnoNo 广告请求失败事件参数
    /// </summary>
    [Description("CalnoNo 广告请求失败事件参数")]
    public class ReceivedErrorEventArgs : EventArgs
    {
        /// <summary>
        /// Backing field for Result; the constructor sets it, and handlers may overwrite it because
        /// the setter is public.
        /// </summary>
        private ErrorCode result;
        public ErrorCode Result
        {
            get { return result; }
            set { result = value; }
        }

        public ReceivedErrorEventArgs(ErrorCode result)
        {
            this.Result = result;
        }
    }
    #endregion
}
