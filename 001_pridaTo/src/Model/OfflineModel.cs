/*
 * Pairs two DataModel payloads, banner_cn and banner_en. Nothing in this class chooses between
 * them, and each stays null until assigned.
 */
namespace pridaTo.Model
{
    /// <summary>
    /// 离线模型
    /// </summary>
    public class OfflineModel
    {
        private DataModel _banner_cn;
        //当前语言环境的模型
        public DataModel banner_cn
        {
            get { return _banner_cn; }
            set { _banner_cn = value; }
        }
        private DataModel _banner_en;
        //英文语言环境的广告模型
        public DataModel banner_en
        {
            get { return _banner_en; }
            set { _banner_en = value; }
        }
    }
}
