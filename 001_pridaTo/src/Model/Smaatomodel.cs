/*
 * Holds the two integer IDs of an ad placement, PublisherId and AdSpaceId. Both read 0 until set
 * and are stored without validation.
 */
namespace pridaTo.Model
{
    public class SmaatoModel
    {
        private int _PublisherId;
        /// <summary>
        /// 应用ID
        /// </summary>
        public int PublisherId
        {
            get { return _PublisherId; }
            set { _PublisherId = value; }
        }
        private int _AdSpaceId;
        /// <summary>
        /// 广告位ID
        /// </summary>
        public int AdSpaceId
        {
            get { return _AdSpaceId; }
            set { _AdSpaceId = value; }
        }
    }
}
