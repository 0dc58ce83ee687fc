/*
 * Holds process-wide static settings for ad requests: the device's region, country and locale,
 * reported location, the host app's version, the network kind, and format templates for every ad,
 * tracking and configuration URL. Country, Region and UserVersion are computed on first read and
 * cached in static fields, while Province, City, Latitude and Longitude are plain stores that
 * other code fills in. Localization depends on Country, which depends on Region, so reading
 * Localization first still resolves the whole chain.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Globalization;
using System.Reflection;
namespace pridaTo.Common
{
    internal class PriveVoConfig
    {
        /// <summary>
        /// Country value the adapters insert into request URLs. It is separate from Country and is
        /// never assigned in this class, so it is null until other code sets it.
        /// </summary>
        internal static string tempCountry;
        static string _Country = null;
        static string _Province = null;
        static string _City = null;
        static string _region = null;
        static string _Latitude = null;
        static string _Longitude = null;
        static string _UserVersion = null;


        /// <summary>
        /// 定位国家
        /// </summary>
        internal static string Country
        {
            get
            {

                // Derived once: a device region of "CN" keeps "CN", and any other region (e.g.
                // "DE") becomes "US". A value assigned through the setter overrides this, and
                // assigning null makes the next read derive it again.
                if (_Country == null)
                {
                    if (Region == "CN")
                        _Country = Region;
                    else
                        _Country = "US";
                }
                return _Country;
            }
            set
            {
                _Country = value;
            }
        }
        /// <summary>
        /// 定位省份
        /// </summary>
        internal static string Province
        {
            get { return _Province; }
            set
            {
                _Province = value;
            }
        }
        /// <summary>
        /// 定位
        /// </summary>
        internal static string City
        {
            get { return _City; }
            set
            {
                _City = value;
            }
        }
        internal static string Region
        {
            get
            {
                // Cached after the first read, so later changes to the device region are not seen
                // for the life of the process.
                if (_region == null)
                {
                    _region = System.Globalization.RegionInfo.CurrentRegion.TwoLetterISORegionName;
                }
                return _region;
            }

        }
        /// <summary>
        /// 本地化语系 目前仅支持两种语言。
        /// </summary>
        internal static string Localization
        {
            get
            {
                // There are only two outcomes: Country "CN" gives "zh_CN", and anything else,
                // including a Country set to another code, gives "en_US".
                if (Country == "CN")
                    return "zh_CN";
                else
                    return "en_US";
            }

        }
        /// <summary>
        /// 纬度
        /// </summary>
        internal static string Latitude
        {
            get
            {
                // Stored as text exactly as set; the ad adapter sends latitude and longitude only
                // when both are non-empty.
                return _Latitude;
            }
            set
            {
                _Latitude = value;
            }
        }
        /// <summary>
        /// 经度
        /// </summary>
        internal static string Longitude
        {
            get
            {
                return _Longitude;
            }
            set
            {
                _Longitude = value;
            }
        }


        /// <summary>
        /// 用户应用版本号
        /// </summary>
        internal static string UserVersion
        {
            get
            {
                if (_UserVersion == null)
                {
                    string entryPointHint = Deployment.Current.EntryPointAssembly;//存储和获取XAP（ZIP）包中其余组件的信息和运行时环境的特征.

                    // Assembly.Load takes the name the deployment reports for its entry point; the
                    // loaded assembly's ToString then returns the full display name parsed below.
                    Assembly appAssembly = Assembly.Load(entryPointHint);
                    entryPointHint = appAssembly.ToString();
                    if (!string.IsNullOrEmpty(entryPointHint) && entryPointHint.IndexOf("Version=") >= 0)
                    {
                        entryPointHint = entryPointHint.Substring(entryPointHint.IndexOf("Version=") + "Version=".Length);
                        // Keeps the text up to the next comma, which ends the version component of
                        // a display name.
                        _UserVersion = entryPointHint.Substring(0, entryPointHint.IndexOf(","));
                    }
                }
                return _UserVersion;
            }

        }
        /// <summary>
        /// 网络类型
        /// </summary>
        internal static string NetWorkType
        {
            get
            {
                // Wi-Fi takes precedence: when Wi-Fi and cellular are both enabled the result is
                // "2", "1" means only cellular, and "0" means neither.
                if (NetWorkInformation.IsWifiEnabled)
                    return "2";
                else if (NetWorkInformation.IsCellularDataEnabled)
                    return "1";
                else
                    return "0";
            }
        }
        internal static string com = "com,org,net,mobi,";
        /// <summary>
        /// Spliced into every template below when the class is initialized, so changing address at
        /// run time does not alter them. It must stay declared above the templates, because static
        /// initializers run in textual order and a later declaration would still be null, adding
        /// nothing to the concatenation.
        /// </summary>
        internal static string address = "adserver";
        /// <summary>
        /// 配置地址
        /// </summary>
        internal static string urlConfig = "http://cfg." + address + ".{0}/getinfo.ashx?appid={1}&appver={2}&adtype={3}&client={4}&country={5}";

        /// <summary>
        /// Audiance地址
        /// </summary>
        internal static string urlAudience = "http://cfg."+address+".example/Audiance.ashx?aid={0}&uid={1}&vr={2}&uv={3}&nt={4}&mn={5}&os={6}&dn={7}&si={8}&cc={9}&cm={10}&ra={11}&cn={12}&lc={13}&ll={14}";

        /// <summary>
        /// 自定义广告地址
        /// </summary>
        internal static string urlCustom = "http://cus." + address + ".example/custom.ashx?appid={0}&nid={1}&appver={2}&client={3}&country={4}&adtype={5}";
        /// <summary>
        /// 交换广告地址
        /// </summary>
        internal static string urlExchange = "http://cus." + address + ".example/Exchange.ashx?appid={0}&adtype={1}&country={2}&client={3}&uuid={4}&network={5}";
        /// <summary>
        /// 自有广告地址
        /// </summary>
        internal static string urlWelrovo = "http://cus." + address + ".example/WelrovoAD.ashx?appid={0}&adtype={1}&country={2}&client={3}&uuid={4}&area={5}&nid={6}";

        /// <summary>
        /// 高级广告地址
        /// </summary>
        internal static string urlPremium = "http://cus." + address + ".example/Premium.ashx?appid={0}&nid={1}&uuid={2}&client={3}&adtype={4}&appver={5}&country={6}&nt={7}";
        /// <summary>
        /// 推荐广告地址
        /// </summary>
        internal static string urlRecommend = "http://cus." + address + ".example/Recommend.ashx?appid={0}&nid={1}&uuid={2}&client={3}&adtype={4}&appver={5}&country={6}&nt={7}";

        /// <summary>
        /// 统计地址
        /// </summary>
        internal static string urlStat = "http://req." + address + ".example/stat.ashx?appid={0}&cn={1}&uuid={2}&adtype={3}&lc={4}&dev={5}&uv={6}&vr={7}&nw={8}&v={9}&bk={10}";
        /// <summary>
        /// 展示
        /// </summary>
        internal static string urlImpression = "http://imp." + address + ".example/exmet.ashx?appid={0}&nid={1}&type={2}&uuid={3}&client={4}&adtype={5}&country={6}";
        /// <summary>
        /// 点击
        /// </summary>
        internal static string urlClick = "http://clk." + address + ".example/exclick.ashx?appid={0}&appver={1}&nid={2}&type={3}&uuid={4}&client={5}&adtype={6}&country={7}";
        /// <summary>
        /// 请求
        /// </summary>
        internal static string urlRequest = "http://req." + address + ".example/exrequest.ashx?appid={0}&nid={1}&type={2}&uuid={3}&client={4}&adtype={5}&country={6}";

        /// <summary>
        /// Like the other templates here, its numbered slots are filled positionally by
        /// string.Format. Callers must pass arguments in slot order, and too few arguments throw
        /// FormatException.
        /// </summary>
        internal static string urlNull = "http://blk." + address + ".example/blank.ashx?appid={0}&nid={1}&type={2}&uuid={3}&client={4}&adtype={5}&country={6}";
        /// <summary>
        /// 地图
        /// </summary>
        internal static string urlGeocode = "http://maps.google.com/maps/api/geocode/json?latlng={0},{1}&sensor=false&language=zh-cn";
        /// <summary>
        /// 广告网盟透明度
        /// </summary>
        internal static int alpha = 255;
        /// <summary>
        /// 应用版本号
        /// </summary>
        internal static string Version = "293";
        /// <summary>
        /// SDK版本号
        /// </summary>
        internal static string SDKVersion = "1.3.0";
        /// <summary>
        /// 加载广告渠道
        /// </summary>
        internal static string Client = "8";
    }
}
