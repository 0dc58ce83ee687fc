/*
 * Data contracts for the answer to an ad request. The DataMember names give the JSON keys, so
 * IDList reads "IDL" and ActionURL reads "AA", an object holding only ADDR.
 */
using System.Runtime.Serialization;

namespace Prironor.calnoNo.WindowsPhone.Models.ResponseDataObjects
{
    /// <summary>
    /// 广告请求的返回: HN 为 Banner 和广告页地址的前缀.
    /// </summary>
    [DataContract(Namespace = "")]
    public class ResponseAD
    {
        [DataMember(Name = "STEP")]
        public string STEP { get; set; }
        [DataMember(Name = "CF")]
        public string CF { get; set; }
        [DataMember(Name = "MSG")]
        public string MSG { get; set; }
        [DataMember(Name = "HN")]
        public string HN { get; set; }
        /// <summary>
        /// Each entry is one ad; a reply without "IDL" leaves this null rather than empty.
        /// </summary>
        [DataMember(Name = "IDL")]
        public IDL[] IDList { get; set; }
    }

    /// <summary>
    /// 一条广告: ID,Banner 地址,广告页地址.
    /// </summary>
    [DataContract(Namespace = "")]
    public class IDL
    {
        [DataMember(Name = "ID")]
        public string ID { get; set; }
        [DataMember(Name = "BU")]
        public string BU { get; set; }
        [DataMember(Name = "AA")]
        public AA ActionURL { get; set; }
    }

    [DataContract(Namespace = "")]
    public class AA
    {
        [DataMember(Name = "ADDR")]
        public string ADDR { get; set; }
    }
}
