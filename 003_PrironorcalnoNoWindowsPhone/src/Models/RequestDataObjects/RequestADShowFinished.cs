/*
 * Data contract carrying a single ID, serialized under the member name "ID" with an empty
 * namespace and set through the constructor.
 */
using System.Runtime.Serialization;

namespace Prironor.calnoNo.WindowsPhone.Models.RequestDataObjects
{
    [DataContract(Namespace = "")]
    public class RequestADShowFinished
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
        public RequestADShowFinished(string _ID)
        {
            ID = _ID;
        }
    }
}
