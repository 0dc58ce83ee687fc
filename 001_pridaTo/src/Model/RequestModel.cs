using pridaTo.Common;

namespace pridaTo.Model
{
    /// <summary>
    /// One request type paired with its integer value.
    /// </summary>
    internal class RequestModel
    {
        /// <summary>
        /// 对应类型的KEY
        /// </summary>
        internal RequestType key { get; set; }

        /// <summary>
        /// 对应类型的值
        /// </summary>
        internal int value { get; set; }
    }
}
