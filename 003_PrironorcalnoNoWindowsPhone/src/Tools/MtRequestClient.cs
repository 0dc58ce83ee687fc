/*
 * Sends a form-encoded HTTP POST and hands the response text to DownloadStringCompleted
 * subscribers. DownloadStringAsync builds the request and attaches stored cookies, RequestReady
 * writes the body once the request stream is available, and ResponseReady reads the reply; each
 * stage catches its own failure and reports an exception with a stage-specific message instead.
 * Results and errors are raised through Deployment.Current.Dispatcher.BeginInvoke, so handlers run
 * on the UI thread with a null sender. The first response seen while no cookies are stored
 * supplies the Set-Cookie text that later requests and DeviceInfoAction reuse.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Windows;
using Prironor.calnoNo.WindowsPhone.Models;

namespace Prironor.calnoNo.WindowsPhone.Tools
{
    public class MtRequestClient
    {
        private DownloadStringCompletedHandler _DownloadStringCompleted;
        /// <summary>
        /// Overwritten by each DownloadStringAsync call; the callbacks use the request carried in
        /// AsyncState instead.
        /// </summary>
        private HttpWebRequest request;

        public event DownloadStringCompletedHandler DownloadStringCompleted
        {
            add
            {
                _DownloadStringCompleted += value;
            }
            remove
            {
                _DownloadStringCompleted -= value;
            }
        }

        /// <summary>
        /// Form body for every request from this instance, built by the constructors or replaced by
        /// SetData.
        /// </summary>
        private StringBuilder _postData = new StringBuilder();

        public MtRequestClient()
        {
        }

        public MtRequestClient(IList<string> parameters)
        {
            // Each entry is appended as given, unencoded, with '&' after it: ["a=1", "b=2"] gives
            // "a=1&b=2&".
            foreach (string parameter in parameters)
                _postData.Append(string.Format("{0}&", parameter));
        }

        public MtRequestClient(IDictionary<string, object> parameters)
        {
            // Keys and values are URL-encoded and every pair ends with '&', so {a: 1, b: "x"}
            // gives "a=1&b=x&"; a null value becomes an empty string through Convert.ToString.
            foreach (KeyValuePair<string, object> parameter in parameters)
                _postData.Append(string.Format("{0}={1}&", HttpUtility.UrlEncode(parameter.Key), HttpUtility.UrlEncode(Convert.ToString(parameter.Value))));
        }

        /// <summary>
        /// 清空数据缓存
        /// </summary>
        void ClearData()
        {
            _postData.Clear();
        }

        /// <summary>
        /// 自定义一条POST数据
        /// </summary>
        /// <param name="_objData"></param>
        public void SetData(object[] _objData)
        {
            _postData.Clear();
            // Replaces the whole body with one pair from the first two array items, with no
            // trailing '&'; an array shorter than two throws.
            _postData.AppendFormat("{0}={1}", HttpUtility.UrlEncode(Convert.ToString(_objData[0])), HttpUtility.UrlEncode(Convert.ToString(_objData[1])));
        }

        /// <summary>
        /// 异步数据
        /// </summary>
        /// <param name="address"></param>
        public void DownloadStringAsync(Uri address)
        {
            try
            {
                request = (HttpWebRequest)WebRequest.Create(address);
                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded";
                request.UserAgent = "calnono-1.0/silverlight/windowsphone";
                // A fresh container per request, filled from the stored Set-Cookie text when there
                // is any.
                request.CookieContainer = new CookieContainer();
                 if(!string.IsNullOrEmpty(RequestDataController.Cookies))
                 {
                     request.CookieContainer.SetCookies(address, RequestDataController.Cookies);
                 }
                // Returns at once; the body is written later in RequestReady.
                request.BeginGetRequestStream(RequestReady, request);
            }
            catch
            {
                if (_DownloadStringCompleted != null)
                {
                    // Only request-creation errors land here; the failure is reported on the UI
                    // thread just like a normal result.
                    Deployment.Current.Dispatcher.BeginInvoke(() =>
                        _DownloadStringCompleted.Invoke(null, new DownloadStringCompletedEventArgs(new System.Exception("Error creating HTTP web request.")))
                    );
                }
            }


        }

        /// <summary>
        /// 异步请求发送
        /// </summary>
        /// <param name="asyncResult"></param>
        private void RequestReady(IAsyncResult asyncResult)
        {
            HttpWebRequest request = asyncResult.AsyncState as HttpWebRequest;
            try
            {
                using (Stream stream = request.EndGetRequestStream(asyncResult))
                using (StreamWriter writer = new StreamWriter(stream))
                {
                    // StreamWriter writes UTF-8 by default; the using blocks close the request
                    // stream before BeginGetResponse is called.
                    writer.Write(_postData.ToString());
                    writer.Flush();
                }

                request.BeginGetResponse(ResponseReady, request);
            }
            catch
            {
                if (_DownloadStringCompleted != null)
                {
                    Deployment.Current.Dispatcher.BeginInvoke(() =>
                        _DownloadStringCompleted.Invoke(null, new DownloadStringCompletedEventArgs(new System.Exception("Error sending HTTP web request.")))
                    );
                }
            }
        }

        /// <summary>
        /// 接收请求响应
        /// </summary>
        /// <param name="asyncResult"></param>
        private void ResponseReady(IAsyncResult asyncResult)
        {
            HttpWebRequest request = asyncResult.AsyncState as HttpWebRequest;
            System.Net.HttpWebResponse response = null;
            try
            {
                // the "EndGetResponse" operation corresponding to the original async "BeginGetResponse" operation
                response = (System.Net.HttpWebResponse)request.EndGetResponse(asyncResult);
                // Cookies are captured only while none are stored, and also saved with the current
                // time as an ADCookie setting; if the response has no Set-Cookie header, Cookies
                // stays empty and the next response tries again.
                if(string.IsNullOrEmpty(RequestDataController.Cookies))
                {
                    RequestDataController.Cookies = response.Headers["Set-Cookie"];

                    ADCookie _cookie = new ADCookie()
                    {
                        CookieTime = DateTime.Now,
                        CookieValue = RequestDataController.Cookies
                    };
                    IsolatedStorageTools.SetIsolatedSetting<ADCookie>("ADCookie", _cookie);
                }
                string result = string.Empty;
                // read out the response and convert it to a string
                using (Stream resStream = response.GetResponseStream())
                {
                    using (StreamReader reader = new StreamReader(resStream))
                    {
                        result = reader.ReadToEnd();
                    }
                }

                // Raised only when someone has subscribed; otherwise the response is read and
                // dropped.
                if (_DownloadStringCompleted != null)
                {
                    Deployment.Current.Dispatcher.BeginInvoke(() =>
                        _DownloadStringCompleted.Invoke(null, new DownloadStringCompletedEventArgs(result))
                    );
                }
            }
            catch
            {
                if (_DownloadStringCompleted != null)
                {
                    Deployment.Current.Dispatcher.BeginInvoke(() =>
                        _DownloadStringCompleted.Invoke(null, new DownloadStringCompletedEventArgs(new System.Exception("Error getting HTTP web response.")))
                    );
                }
            }
        }
    }
}
