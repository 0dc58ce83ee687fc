/*
 * Carries an ad's type and whether showing it succeeded or failed as event data. Both values are
 * fixed by the internal constructor and exposed read-only, so only code in this assembly can
 * create these arguments.
 */
using System;
using System.ComponentModel;

namespace pridaTo.Common.EventArgs
{
    /// <summary>
    /// 描述参数
    /// </summary>
    public class DescriptionEventArgs:System.EventArgs
    {
        /// <summary>
        /// 广告状态枚举
        /// </summary>
        public enum AdStatus
        {
            /// <summary>
            /// 广告展示成功
            /// </summary>
            ADSUCCEED = 0,
            /// <summary>
            /// 广告展示失败
            /// </summary>
            ADFAILURE = 1,
        }
        /// <summary>
        /// Set once in the constructor and never changed, because neither property has a setter.
        /// </summary>
        private ADTypes _adtype;
        private AdStatus _adstatus;
        internal DescriptionEventArgs(ADTypes adtype,AdStatus adstatus)
        {
            _adtype=adtype;
            _adstatus=adstatus;
        }
        /// <summary>
        /// 广告类型
        /// </summary>
        [Description("广告类型")]
        public ADTypes AdType
        {
            get { return _adtype; }
        }
        /// <summary>
        /// 广告状态描述
        /// </summary>
        [Description("广告状态描述")]
        public AdStatus Description
        {
            get { return _adstatus; }
        }
    }
}
