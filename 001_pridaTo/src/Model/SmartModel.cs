/*
 * Holds AppID and AdSpaceID as strings rather than the ints that SmaatoModel uses. Both read null
 * until set and are stored unchecked.
 */
namespace pridaTo.Model
{
    public class SmartModel
    {
        private string _AppID;
        /// <summary>
        /// 申请的应用
        /// </summary>
        public string AppID
        {
            get { return _AppID; }
            set { _AppID = value; }
        }
        private string _AdSpaceID;
        /// <summary>
        /// 广告位ID
        /// </summary>
        public string AdSpaceID
        {
            get { return _AdSpaceID; }
            set { _AdSpaceID = value; }
        }
    }
}
