/*
 * Holds one configuration payload: extra carries display and rotation settings, and rations lists
 * the channels. Both are plain get/set properties with no defaults, so either can be null until
 * assigned.
 */
using System.Collections.Generic;

namespace pridaTo.Model
{
    /// <summary>
    /// 助手信息的模型。
    /// </summary>
    public class DataModel
    {
        private extraModel _extra;

        /// <summary>
        /// 助手的基本信息
        /// </summary>
        public extraModel extra
        {
            get { return _extra; }
            set { _extra = value; }
        }
        private List<rationsModel> _rations;

        /// <summary>
        /// 下级渠道平台的信息
        /// </summary>
        public List<rationsModel> rations
        {
            get { return _rations; }
            set { _rations = value; }
        }
    }
}
