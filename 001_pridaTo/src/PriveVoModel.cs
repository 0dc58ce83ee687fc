/*
 * Defines a plain data holder whose public properties each read and write one private field with
 * no checks or conversion, plus a debug helper that prefixes and timestamps trace messages.
 */
using System;

namespace pridaTo
{
    /// <summary>
    /// Nothing is validated or defaulted: string properties start as null and int properties as 0
    /// until set.
    /// </summary>
    public class PriveVoModel
    {
        private string _cid;
        public string cid
        {
            get { return _cid; }
            set { _cid = value; }
        }
        private string _strImageURL;
        public string img_url
        {
            get { return _strImageURL; }
            set { _strImageURL = value; }
        }
        private string _strImageURL1;
        public string img_url1
        {
            get { return _strImageURL1; }
            set { _strImageURL1 = value; }
        }
        private string _strRedirectURL;
        public string redirect_url
        {
            get { return _strRedirectURL; }
            set { _strRedirectURL = value; }
        }
        private string _strMetricURL;
        public string metrics_url
        {
            get { return _strMetricURL; }
            set { _strMetricURL = value; }
        }
        /// <summary>
        /// Typed as Object, so any value can be stored here and readers must cast it.
        /// </summary>
        private Object _strMetricURL2;
        public Object metrics_url2
        {
            get { return _strMetricURL2; }
            set { _strMetricURL2 = value; }
        }
        private int _adType;
        public int ad_type
        {
            get { return _adType; }
            set { _adType = value; }
        }
        private string _strADText;
        public string ad_text
        {
            get { return _strADText; }
            set { _strADText = value; }
        }
        private int _linkType;
        public int link_type
        {
            get { return _linkType; }
            set { _linkType = value; }
        }
        private int _launchType;
        public int launch_type
        {
            get { return _launchType; }
            set { _launchType = value; }
        }
        private string _subtext;
        public string subtext
        {
            get { return _subtext; }
            set { _subtext = value; }
        }
        private int _webviewAnimationType;
        public int webview_animation_type
        {
            get { return _webviewAnimationType; }
            set { _webviewAnimationType = value; }
        }

        private int _al;
        public int al
        {
            get { return _al; }
            set { _al = value; }
        }
        private string _pn;
        public string pn
        {
            get { return _pn; }
            set { _pn = value; }
        }

        /// <summary>
        /// AppImage is also Object, while the other App properties are strings.
        /// </summary>
        private Object _AppImage;
        public Object AppImage
        {
            get { return _AppImage; }
            set { _AppImage = value; }
        }
        private string _AppDes;
        public string AppDes
        {
            get { return _AppDes; }
            set { _AppDes = value; }
        }
        private string _AppName;
        public string AppName
        {
            get { return _AppName; }
            set { _AppName = value; }
        }
        private string _AppIcon;
        public string AppIcon
        {
            get { return _AppIcon; }
            set { _AppIcon = value; }
        }
    }

    /// <summary>
    /// Both overloads add "--&gt; " to the message and send it to System.Diagnostics.Debug, which
    /// only produces output in builds with DEBUG defined.
    /// </summary>
    public class MyDebug
    {
        internal static void WriteLine(string str)
        {
            str = "--> " + str;
            System.Diagnostics.Debug.WriteLine(str);
        }
        internal static void WriteLine(string title, string str)
        {
            str = "--> " + str;
            // The message already carries the prefix, so the output shows it twice. Title "Load"
            // with message "ok" gives "--> Load at <long time> :--> ok", with the time formatted
            // by the current culture.
            System.Diagnostics.Debug.WriteLine("--> {0} at {1} :{2}", title, DateTime.Now.ToLongTimeString(), str);
        }
    }
}
