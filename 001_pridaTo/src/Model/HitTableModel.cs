/*
 * Plain record of identifier strings (Nid, Aid, Country), integer codes (Type, ADType) and
 * counters (Impressions, Clicks, Requests, Blanks), plus a DateTime. Every property wraps a
 * backing field with no checks, so counters start at 0 and strings at null until assigned.
 */
using System;

namespace pridaTo.Model
{
    public class HitTableModel
    {
        private int _ID;
        public int ID
        {
            get { return _ID; }
            set { _ID = value; }
        }
        private string _Nid;

        public string Nid
        {
            get { return _Nid; }
            set { _Nid = value; }
        }

        private string _Aid;

        public string Aid
        {
            get { return _Aid; }
            set { _Aid = value; }
        }

        private string _Country;

        public string Country
        {
            get { return _Country; }
            set { _Country = value; }
        }

        private int _Type;

        public int Type
        {
            get { return _Type; }
            set { _Type = value; }
        }

        private int _Impressions;

        public int Impressions
        {
            get { return _Impressions; }
            set { _Impressions = value; }
        }

        private int _Clicks;

        public int Clicks
        {
            get { return _Clicks; }
            set { _Clicks = value; }
        }

        private int _Requests;

        public int Requests
        {
            get { return _Requests; }
            set { _Requests = value; }
        }

        private int _Blanks;

        public int Blanks
        {
            get { return _Blanks; }
            set { _Blanks = value; }
        }

        /// <summary>
        /// DateTime is a struct, so an unset stamp reads DateTime.MinValue rather than null, and no
        /// Kind is enforced here.
        /// </summary>
        private DateTime _DateTime;

        public DateTime DateTime
        {
            get { return _DateTime; }
            set { _DateTime = value; }
        }

        /// <summary>
        /// Type and ADType are separate ints; nothing in this class ties one to the other or limits
        /// their values.
        /// </summary>
        private int _ADType;

        public int ADType
        {
            get { return _ADType; }
            set { _ADType = value; }
        }
    }
}
