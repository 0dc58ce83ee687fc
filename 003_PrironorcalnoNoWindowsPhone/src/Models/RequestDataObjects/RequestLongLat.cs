/*
 * Request body that carries only position. LA and LO are copied from RequestDataController in the
 * constructor, so a later change of location needs a new instance.
 */
using System.Runtime.Serialization;

namespace Prironor.calnoNo.WindowsPhone.Models.RequestDataObjects
{
    [DataContract(Namespace="")]
    public class RequestLongLat
    {
        [DataMember(Name = "LO")]
        public string LO { get; set; }
        [DataMember(Name = "LA")]
        public string LA { get; set; }

        public RequestLongLat()
        {
            LA = RequestDataController.Latitude;
            LO = RequestDataController.Longitude;
        }
    }
}
