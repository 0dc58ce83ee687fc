/*
 * Request body for the "ad/show" report. It holds an ad ID plus the latitude and longitude strings
 * that are copied from RequestDataController when the object is built, and it is serialized under
 * the keys ID, LO and LA.
 */
using System.Runtime.Serialization;

namespace Prironor.calnoNo.WindowsPhone.Models.RequestDataObjects
{
    [DataContract(Namespace = "")]
    public class RequestADShow
    {
        [DataMember(Name = "ID")]
        public string ID { get; set; }
        [DataMember(Name = "LO")]
        public string LO { get; set; }
        [DataMember(Name = "LA")]
        public string LA { get; set; }

        public RequestADShow(string _ID)
        {
            ID = _ID;
            LA =  RequestDataController.Latitude;
            LO = RequestDataController.Longitude;
        }
    }

}
