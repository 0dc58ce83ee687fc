/*
 * Holds the settings block that DataModel exposes as extra: location and click flags, background
 * and text colours, a rotation time and a transition code, string metadata (timestamp, version,
 * package, sdkver), adf and closead_on. Each member is a backing field behind a plain get/set
 * property with no validation, so bools start false, ints start at 0 and references stay null
 * until assigned.
 */
namespace pridaTo.Model
{
    /// <summary>
    /// 助手的信息
    /// </summary>
    public class extraModel
    {
        private bool _location_on;
        /// <summary>
        /// 定位
        /// </summary>
        public bool location_on
        {
            get { return _location_on; }
            set { _location_on = value; }
        }
        /// <summary>
        /// Null until assigned; reading red or any other channel through an unset colour throws
        /// NullReferenceException.
        /// </summary>
        private background_color_rgbModel _background_color_rgb;
        /// <summary>
        /// 背景色
        /// </summary>
        public background_color_rgbModel background_color_rgb
        {
            get { return _background_color_rgb; }
            set { _background_color_rgb = value; }
        }
        private text_color_rgbModel _text_color_rgb;
        /// <summary>
        /// 字体颜色
        /// </summary>
        public text_color_rgbModel text_color_rgb
        {
            get { return _text_color_rgb; }
            set { _text_color_rgb = value; }
        }
        /// <summary>
        /// A plain int with no unit or lower bound fixed here, so 0 or negative values are stored
        /// as given.
        /// </summary>
        private int _cycle_time;
        /// <summary>
        /// 轮转时间
        /// </summary>
        public int cycle_time
        {
            get { return _cycle_time; }
            set { _cycle_time = value; }
        }
        /// <summary>
        /// An int code; no enum here maps its values.
        /// </summary>
        private int _transition;
        /// <summary>
        /// 轮转效果
        /// </summary>
        public int transition
        {
            get { return _transition; }
            set { _transition = value; }
        }
        private bool _improve_click;
        /// <summary>
        /// 点击效果
        /// </summary>
        public bool improve_click
        {
            get { return _improve_click; }
            set { _improve_click = value; }
        }

        /// <summary>
        /// Kept as text and never parsed here, so any format is accepted.
        /// </summary>
        private string _timestamp;
        /// <summary>
        /// 是nsstamp的时间戳
        /// </summary>
        public string timestamp
        {
            get { return _timestamp; }
            set { _timestamp = value; }
        }

        /// <summary>
        /// 渠道配置版本
        /// </summary>
        private string _version;

        public string version
        {
            get { return _version; }
            set { _version = value; }
        }

        private string _package;

        public string package
        {
            get { return _package; }
            set { _package = value; }
        }

        private string _sdkver;

        public string sdkver
        {
            get { return _sdkver; }
            set { _sdkver = value; }
        }

        /// <summary>
        /// 广告加载策略标记
        /// </summary>
        private int _adf;

        /// <summary>
        /// The flag's values are not listed in this class; any int is stored.
        /// </summary>
        public int adf
        {
            get { return _adf; }
            set { _adf = value; }
        }
        private bool _closead_on;


        public bool closead_on
        {
            get { return _closead_on; }
            set { _closead_on = value; }
        }






    }
}
