/*
 * Server reply read by the ad-show handlers: CF picks the outcome, STEP is checked on success, and
 * MSG is passed along when retrying online.
 */
using System.Runtime.Serialization;

namespace Prironor.calnoNo.WindowsPhone.Models.ResponseDataObjects
{
    [DataContract(Namespace="")]
    public class ResponseData
    {
        [DataMember(Name = "STEP")]
        public string STEP { get; set; }
        [DataMember(Name = "CF")]
        public string CF { get; set; }
        [DataMember(Name = "MSG")]
        public string MSG { get; set; }
    }
}
