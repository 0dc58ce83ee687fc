using System.Runtime.Serialization;


namespace Prironor.calnoNo.WindowsPhone.Models.RequestDataObjects
{
    /// <summary>
    /// The DataMember names are the short keys sent to the server. Members are written in ascending
    /// Order, and DataContract serialization orders members with the same Order (for example MA and
    /// SW at 6) by name.
    /// </summary>
    [DataContract(Namespace = "")]
    public class RequestOnline
    {
        /* AppCode*/
        [DataMember(Name = "AI", Order = 0)]
        public string AI { get; set; }
        /*设备ID-MD5加密*/
        [DataMember(Name = "SID", Order = 1)]
        public string SID { get; set; }
        /*SDK的版本*/
        [DataMember(Name = "SV", Order = 2)]
        public string SV { get; set; }
        /*SDK的状态*/
        [DataMember(Name = "SA", Order = 3)]
        public string SA { get; set; }
        /*文件的版本*/
        [DataMember(Name = "FV", Order = 4)]
        public string FV { get; set; }
        /*渠道来源*/
        [DataMember(Name = "CA", Order = 5)]
        public string CA { get; set; }
        /*平台类型*/
        [DataMember(Name = "MA", Order = 6)]
        public string MA { get; set; }
        /*包名*/
        [DataMember(Name = "PAN", Order = 7)]
        public string PAN { get; set; }
        /*广告类型*/
        [DataMember(Name = "AS", Order = 8)]
        public string AS { get; set; }
        /* 设备信息独立的下一层*/
        /*设备的宽度*/
        [DataMember(Name = "SW", Order = 6)]
        public string SW { get; set; }
        /*设备的高度*/
        [DataMember(Name = "SH", Order = 7)]
        public string SH { get; set; }
        /*设备的应用名*/
        [DataMember(Name = "AN", Order = 8)]
        public string AN { get; set; }
        /*设备的应用版本号*/
        [DataMember(Name = "AV", Order = 9)]
        public string AV { get; set; }
        /*设备的类型*/
        [DataMember(Name = "D", Order = 10)]
        public string D { get; set; }
        /*手机制造商*/
        [DataMember(Name = "SM", Order = 11)]
        public string SM { get; set; }
        /*操作系统*/
        [DataMember(Name = "O", Order = 12)]
        public string O { get; set; }
        /*系统名称*/
        [DataMember(Name = "SY", Order = 13)]
        public string SY { get; set; }
        /*系统版本号*/
        [DataMember(Name = "V", Order = 14)]
        public string V { get; set; }
        /*手机号*/
        [DataMember(Name = "PN", Order = 15)]
        public string PN { get; set; }

        /// <summary>
        /// InitializeOnline uses this constructor, which fills every field.
        /// </summary>
        public RequestOnline(string _AI, string _SID, string _SV, string _SA, string _FV, string _CA, string _MA, string _PAN,
                                string _AS,
                                string _SW, string _SH, string _AN, string _AV, string _D, string _SM, string _O, string _SY, string _V, string _PN)
        {
            // AS is set here from a fixed source rather than from the matching argument.
            AI = _AI; SID = _SID; SV = _SV; SA = _SA; FV = _FV; CA = _CA; MA = _MA; PAN = _PAN;
            AS = DeviceDataController.AppProductID;
            SW = _SW; SH = _SH; AN = _AN; AV = _AV; D = _D; SM = _SM; O = _O; SY = _SY; V = _V; PN = _PN;

        }
        /// <summary>
        /// 广告平台上报.
        /// </summary>
        /// <param name="_AI"></param>
        /// <param name="_SID"></param>
        /// <param name="_SV"></param>
        /// <param name="_SA"></param>
        /// <param name="_FV"></param>
        /// <param name="_CA"></param>
        /// <param name="_MA"></param>
        /// <param name="_PAN"></param>
        public RequestOnline(string _AI, string _SID, string _SV, string _SA, string _FV, string _CA, string _MA, string _PAN)
        {
            // Only the platform fields are filled; the device fields stay null and are still
            // serialized.
            AI = _AI; SID = _SID; SV = _SV; SA = _SA; FV = _FV; CA = _CA; MA = _MA; PAN = _PAN;
  
        }

        /// <summary>
        /// 手机平台上报.
        /// </summary>
        /// <param name="_SW"></param>
        /// <param name="_SH"></param>
        /// <param name="_AN"></param>
        /// <param name="_AV"></param>
        /// <param name="_D"></param>
        /// <param name="_SM"></param>
        /// <param name="_O"></param>
        /// <param name="_SY"></param>
        /// <param name="_V"></param>
        /// <param name="_PN"></param>
        public RequestOnline(string _SW, string _SH, string _AN, string _AV, string _D, string _SM, string _O, string _SY, string _V, string _PN)
        {
            // Only the device fields are filled; the platform fields, including AI and SID, stay
            // null.
            SW = _SW; SH = _SH; AN = _AN; AV = _AV; D = _D; SM = _SM; O = _O; SY = _SY; V = _V; PN = _PN;
        }
    }
}
