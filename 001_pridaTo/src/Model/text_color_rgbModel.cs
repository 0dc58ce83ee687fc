/*
 * Carries a text colour as four int channels with the same shape as background_color_rgbModel, but
 * as a separate type the two cannot be swapped for each other. Values are stored without range
 * checks, so anything outside 0 to 255 passes through, and unset channels read 0.
 */
namespace pridaTo.Model
{
    /// <summary>
    /// 字体RGB颜色
    /// </summary>
    public class text_color_rgbModel
    {
        private int _red;
        /// <summary>
        /// 红
        /// </summary>
        public int red
        {
            get { return _red; }
            set { _red = value; }
        }
        private int _green;
        /// <summary>
        /// 绿
        /// </summary>
        public int green
        {
            get { return _green; }
            set { _green = value; }
        }
        private int _blue;
        /// <summary>
        /// 篮
        /// </summary>
        public int blue
        {
            get { return _blue; }
            set { _blue = value; }
        }
        private int _alpha;
        /// <summary>
        /// 透明度
        /// </summary>
        public int alpha
        {
            get { return _alpha; }
            set { _alpha = value; }
        }
    }
}
