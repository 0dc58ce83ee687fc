/*
 * Holds the province, city and district strings of a location request, which DataContract
 * serializes under the member names P, C and A with an empty namespace.
 */
using System.Runtime.Serialization;

namespace Prironor.calnoNo.WindowsPhone.Models.RequestDataObjects
{
    /// <summary>
    /// gps实时请求.
    /// </summary>
    [DataContract(Namespace = "")]
    public class RequestLocation
    {
        /// <summary>
        /// 省
        /// </summary>
        [DataMember(Name = "P")]
        public string P { get; set; }
        /// <summary>
        /// 市
        /// </summary>
        [DataMember(Name = "C")]
        public string C { get; set; }
        /// <summary>
        /// 区/县
        /// </summary>
        [DataMember(Name = "A")]
        public string A { get; set; }

        /// <summary>
        /// Each new instance copies the current RequestDataController values, so it reflects them
        /// only as they were at construction time.
        /// </summary>
        public RequestLocation()
        {
            P = RequestDataController.Province;
            C = RequestDataController.City;
            A = RequestDataController.Area;
        }
    }
}
