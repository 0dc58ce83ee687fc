/*
 * Data contract for a banner request carrying an ID and the location strings LA and LO, serialized
 * with an empty namespace.
 */
using System.Runtime.Serialization;

namespace Prironor.calnoNo.WindowsPhone.Models.RequestDataObjects
{
    [DataContract(Namespace = "")]
    public class RequestBannerShow
    {
        private string _ID;
        [DataMember(Name = "ID")]
        public string ID
        {
            get { return _ID; }
            set
            {
                _ID = value;
            }
        }
        private string _LO;
        [DataMember(Name = "LO")]
        public string LO
        {
            get { return _LO; }
            set
            {
                _LO = value;
            }
        }
        private string _LA;
        [DataMember(Name = "LA")]
        public string LA
        {
            get { return _LA; }
            set
            {
                _LA = value;
            }
        }
        /// <summary>
        /// Leaves every field null until it is set.
        /// </summary>
        public RequestBannerShow()
        {

        }
        public RequestBannerShow(string _ID)
        {
            ID = _ID;
            // Latitude and longitude are copied from RequestDataController's static values when
            // the object is built; later changes there are not picked up.
            LA = RequestDataController.Latitude;
            LO = RequestDataController.Longitude;
        }
    }
}
