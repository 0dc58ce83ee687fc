using System.Collections.Generic;

namespace pridaTo.Model
{
    /// <summary>
    /// google返回
    /// </summary>
    public class GoogleGpsResult
    {
        /// <summary>
        /// 坐标
        /// </summary>
        public List<resultsModel> results{ get; set; }

        /// <summary>
        /// OK
        /// </summary>
        public string status { get; set; }
    }
    /// <summary>
    /// 坐标
    /// </summary>
    public class resultsModel
    {
        /// <summary>
        /// 原始地址组成部分
        /// </summary>
        public List<address_componentsModel> address_components { get; set; }

        /// <summary>
        /// 城市
        /// </summary>
        public string formatted_address{ get; set; }

        /// <summary>
        /// 坐标
        /// </summary>
        public geometryModel geometry { get; set; }

        /// <summary>
        /// Result categories as returned by the geocoder.
        /// </summary>
        public string[] types { get; set; }
    }
    /// <summary>
    /// 原始地址组成部分
    /// </summary>
    public class address_componentsModel
    {
        /// <summary>
        /// Full name of the address component.
        /// </summary>
        public string long_name { get; set; }

        /// <summary>
        /// Abbreviated name of the address component.
        /// </summary>
        public string short_name { get; set; }

        /// <summary>
        /// Categories this address component belongs to.
        /// </summary>
        public string[] types { get; set; }
    }
    /// <summary>
    /// 坐标
    /// </summary>
    public class geometryModel
    {
        /// <summary>
        /// Bounds may be absent, leaving this null.
        /// </summary>
        public viewportModel bounds { get; set; }

        /// <summary>
        /// Point coordinates of the result.
        /// </summary>
        public locationModel location { get; set; }

        /// <summary>
        /// Precision label of the location, as returned by the geocoder.
        /// </summary>
        public string location_type { get; set; }

        /// <summary>
        /// Recommended viewport for showing the result.
        /// </summary>
        public viewportModel viewport { get; set; }
    }
    /// <summary>
    /// 坐标B
    /// </summary>
    public class viewportModel
    {
        /// <summary>
        /// The box is given by its northeast and southwest corners.
        /// </summary>
        public locationModel northeast { get; set; }

        public locationModel southwest { get; set; }
    }
    /// <summary>
    /// 坐标详情
    /// </summary>
    public class locationModel
    {
        /// <summary>
        /// Latitude and longitude in decimal degrees.
        /// </summary>
        public double lat { get; set; }

        public double lng { get; set; }
    }
}
