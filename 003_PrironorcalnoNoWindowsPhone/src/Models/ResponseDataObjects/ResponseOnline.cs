/*
 * Data contracts for a response. ResponseOnline holds the strings STEP, CF, MSG, FV, HN and NU
 * plus a nested RL object, and RL holds five string settings. Each property is a plain wrapper
 * over a private field. The DataMember names must match the keys in the incoming data exactly,
 * including case and underscores, and the empty namespace means elements are matched without one.
 * A key that is absent leaves its string null.
 */
using System.Runtime.Serialization;

namespace Prironor.calnoNo.WindowsPhone.Models.ResponseDataObjects
{
    [DataContract(Namespace = "")]
    public class ResponseOnline
    {
        private string _STEP;
        [DataMember(Name = "STEP")]
        public string STEP
        {
            get { return _STEP; }
            set
            {
                _STEP = value;
            }
        }
        private string _CF;
        [DataMember(Name = "CF")]
        public string CF
        {
            get { return _CF; }
            set
            {
                _CF = value;
            }
        }
        private string _MSG;
        [DataMember(Name = "MSG")]
        public string MSG
        {
            get { return _MSG; }
            set
            {
                _MSG = value;
            }
        }
        private string _FV;
        [DataMember(Name = "FV")]
        public string FV
        {
            get { return _FV; }
            set
            {
                _FV = value;
            }
        }
        private string _HN;
        [DataMember(Name="HN")]
        public string HN 
        {
            get { return _HN; }
            set
            {
                _HN = value;
            }
        }
        private RL _RList;
        /// <summary>
        /// The member named "RL" maps to the RL class below; if the data lacks it, RList stays
        /// null, so callers must check it before reading its fields.
        /// </summary>
        [DataMember(Name = "RL")]
        public RL RList
        {
            get { return _RList; }
            set
            {
                _RList = value;
            }
        }
        private string _NU;
        [DataMember(Name="NU")]
        public string NU {
            get { return _NU; }
            set { _NU = value; }
        }
    }
    /// <summary>
    /// The lower-case, underscored property names mirror the serialized keys, though DataMember
    /// Name alone fixes the name used on the wire.
    /// </summary>
    [DataContract(Namespace="")]
    public class RL
    {
        private string _ad_conner;
        [DataMember(Name="ad_conner")]
        public string ad_conner {
            get { return _ad_conner; }
            set { _ad_conner = value; }
        }
        private string _banner_fg;
        [DataMember(Name="banner_fg")]
        public string banner_fg
        {
            get { return _banner_fg; }
            set { _banner_fg = value; }
        }
        private string _banner_bg;
        [DataMember(Name="banner_bg")]
        public string banner_bg
        {
            get { return _banner_bg; }
            set { _banner_bg = value; }
        }
        private string _img_close;
        [DataMember(Name="img_close")]
        public string img_close {
            get { return _img_close; }
            set { _img_close = value; }
        }
        private string _close;
        [DataMember(Name="close")]
        public string close {
            get { return _close; }
            set { _close = value; }
        }
    }
}
