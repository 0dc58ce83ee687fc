/*
 * Shared static helpers for the ad code, none of which keeps any state. They convert data-contract
 * models to and from JSON, choose a banner size from the screen width, and classify network type
 * codes. They also escape non-ASCII characters for HTML and cut the key object out of a
 * configuration JSON string. The two conversion methods swallow serializer errors and return a
 * default value instead, so callers have to check for null.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Text;
using System.IO;
using pridaTo.Model;
using System.Runtime.Serialization.Json;
using System.Text.RegularExpressions;

namespace pridaTo.Common
{
    class Common
    {
        /// <summary>
        ///  转换Json到Model
        /// </summary>
        internal static T GetJsonToModel<T>(string json)
        {
            // Any read failure, including malformed JSON, returns default(T), which is null for
            // reference models.
            DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(T));
            MemoryStream mStream = new MemoryStream(Encoding.UTF8.GetBytes(json));
            try
            {
                return (T)serializer.ReadObject(mStream);
            }
            catch
            {
                return default(T);
            }
        }

        /// <summary>
        /// 转换Model到Json
        /// </summary>
        internal static string GetModelToJson<T>(T obj)
        {
            // Returns the UTF-8 JSON text, or null if serialization throws.
            DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(T));
            try
            {
                MemoryStream mStream = new MemoryStream();
                serializer.WriteObject(mStream, obj);
                byte[] jsons = mStream.ToArray();
                string json = Encoding.UTF8.GetString(jsons, 0, jsons.Length);
                mStream.Close();
                mStream.Dispose();
                return json;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// 根据当前屏幕获得实际广告容器大小
        /// </summary>
        internal static double[] GetAdSizeType()
        {
            // Index 0 is width and index 1 is height. The thresholds match
            // SmartMadAdapter.GetAdSizeType: a width of 400 is below 480 but not below 360, giving
            // [360, 54].
            double[] SCaleValue = new double[2];
            if (AdsManager.ActualWidth < 240)
            { SCaleValue[0] = 176; SCaleValue[1] = 27; }
            else if (AdsManager.ActualWidth < 320)
            { SCaleValue[0] = 240; SCaleValue[1] = 36; }
            else if (AdsManager.ActualWidth < 360)
            { SCaleValue[0] = 320; SCaleValue[1] = 48; }
            else if (AdsManager.ActualWidth < 480)
            { SCaleValue[0] = 360; SCaleValue[1] = 54; }
            else if (AdsManager.ActualWidth < 640)
            { SCaleValue[0] = 480; SCaleValue[1] = 72; }
            else
            { SCaleValue[0] = 640; SCaleValue[1] = 96; }
            return SCaleValue;
        }
        /// <summary>
        /// 判断是否自定义网络（轮盘网络）
        /// </summary>
        internal static bool CustomNetWork(int type)
        {
            // CustomAd plus the four types that ClickNetWork accepts; GetAdResponse sends each of
            // these five types to CustomAdapter.
            if (type == (int)PriveVoNetwork.CustomAd || type == (int)PriveVoNetwork.WelrovoAd || type == (int)PriveVoNetwork.RecommendAd ||
                type == (int)PriveVoNetwork.PremiumAd || type == (int)PriveVoNetwork.ExchangeAd)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// 判断是否非自定义网络（非轮盘网络）
        /// </summary>
        internal static bool ClickNetWork(int type)
        {
            // The same list as CustomNetWork, but without CustomAd.
            if (type == (int)PriveVoNetwork.WelrovoAd || type == (int)PriveVoNetwork.RecommendAd ||
                type == (int)PriveVoNetwork.PremiumAd || type == (int)PriveVoNetwork.ExchangeAd)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        ///  判断网络类型是否需要控制展示间隔
        /// </summary>
        internal static bool ADContentLoad(int type)
        {
            // Only CalnoNo is treated as needing a display interval.
            if (type == (int)PriveVoNetwork.CalnoNo)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// 过滤html中无法解析的字符
        /// </summary>
        internal static string ConvertExtendedASCII(string HTML)
        {
                StringBuilder sbReturn = new StringBuilder();
            for (int i = 0; i < HTML.Length; i++)
            {
                char c = HTML[i];
                // Characters above 127 become decimal HTML entities, e.g. 'é' (233) becomes
                // "&#233;"; ASCII passes through unchanged.
                if (Convert.ToInt32(c) > 127)
                {
                    sbReturn.Append("&#" + Convert.ToInt32(c) + ";");
                }
                else
                {
                    sbReturn.Append(c);
                }
            }
            return sbReturn.ToString();

        }
        /// <summary>
        /// 正则表达式过滤
        /// </summary>
        internal static string RegKey(string json, string regex) {
            // Takes the first match and returns everything after "key": to the end of the match; a
            // match ending in "key":{"AppID":"a"} yields {"AppID":"a"}, which callers deserialize.
            // With no match, Value is empty, IndexOf gives -1, and Substring(4, -4) throws.
            Match match = Regex.Match(json, regex);
            int startOfBranch = match.Value.IndexOf("key\":") + 5;
            return match.Value.Substring(startOfBranch, match.Value.Length - startOfBranch);
        }
    }
}
