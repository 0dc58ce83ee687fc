/*
 * Request body whose JSON holds LA and LO, copied from RequestDataController at construction;
 * later position changes do not reach an existing instance.
 */
using System.Runtime.Serialization;

namespace Prironor.calnoNo.WindowsPhone.Models.RequestDataObjects
{
    /// <summary>
    /// 广告请求,带当前位置.
    /// </summary>
    [DataContract(Namespace = "")]
    public class RequestAD
    {
        [DataMember(Name = "LO")]
        public string LO { get; set; }
        [DataMember(Name = "LA")]
        public string LA { get; set; }

        public RequestAD()
        {
            LA = RequestDataController.Latitude;
            LO = RequestDataController.Longitude;
        }
    }
}
