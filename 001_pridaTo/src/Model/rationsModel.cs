using System;
using pridaTo.Common;

namespace pridaTo.Model
{
    /// <summary>
    /// 下级渠道平台的模型。
    /// </summary>
    public class rationsModel : IComparable
    {
        /// <summary>
        /// Channel id.
        /// </summary>
        private string _nid;
        /// <summary>
        /// 渠道id
        /// </summary>
        public string nid
        {
            get { return _nid; }
            set { _nid = value; }
        }
        private int _type;
        /// <summary>
        /// 渠道类型
        /// </summary>
        public int type
        {
            get { return _type; }
            set { _type = value; }
        }
        private string _nname;
        /// <summary>
        /// 渠道名称
        /// </summary>
        public string nname
        {
            get { return _nname; }
            set { _nname = value; }
        }
        /// <summary>
        /// Relative share used in weighted selection.
        /// </summary>
        private int _weight;
        /// <summary>
        /// 权值
        /// </summary>
        public int weight
        {
            get { return _weight; }
            set { _weight = value; }
        }
        private int _priority;
        /// <summary>
        /// 优先级
        /// </summary>
        public int priority
        {
            get { return _priority; }
            set { _priority = value; }
        }
        /// <summary>
        /// Network credential. Its runtime type depends on the network, and the CalnoNo adapter calls
        /// ToString on it.
        /// </summary>
        private object _key;
        /// <summary>
        /// 密钥
        /// </summary>
        public object key
        {
            get { return _key; }
            set { _key = value; }
        }
        /// <summary>
        /// When true, adapters send a test code and turn on debug output instead of using the real
        /// key.
        /// </summary>
        private bool _testmodel;
        /// <summary>
        /// 测速模型，等于true的时候为测速模式返回。
        /// 当这个节点为测速节点的时候，一个passback返回，直接请求广告数据
        /// </summary>
        public bool testmodel
        {
            get { return _testmodel; }
            set { _testmodel = value; }
        }

        /// <summary>
        /// Start of this network's weight range. For example, weights 30 and 70 could give ranges 0
        /// to 30 and 30 to 100.
        /// </summary>
        private int _beginWeight;
        /// <summary>
        /// 起点权重值
        /// </summary>
        public int beginWeight
        {
            get { return _beginWeight; }
            set { _beginWeight = value; }
        }
        /// <summary>
        /// End of this network's weight range, read together with beginWeight.
        /// </summary>
        private int _endWeight;
        /// <summary>
        /// 终点权重值
        /// </summary>
        public int endWeight
        {
            get { return _endWeight; }
            set { _endWeight = value; }
        }


        /// <summary>
        /// Orders networks by ascending priority. A non-rationsModel or null argument makes t null
        /// and throws NullReferenceException.
        /// </summary>
        public int CompareTo(object obj)
        {
            rationsModel t = obj as rationsModel;
            return this.priority.CompareTo(t.priority);
        }
    }
}
