/*
 * Exposes static read-only properties that query the phone's DeviceStatus and
 * DeviceExtendedProperties on each read and return the values, some reformatted as strings; no
 * state is kept between reads.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Phone.Info;

namespace pridaTo.Common
{
    /// <summary>
    /// 获取设备信息类
    /// </summary>
    internal class DeviceInformation
    {
        #region internal properties and method
        /// <summary>
        /// 关于设备电池状态标识
        /// </summary>
        internal static string PowerSource
        {
            // ToString yields the enum member name of the current power source.
            get {return Microsoft.Phone.Info.DeviceStatus.PowerSource.ToString(); }
        }

        /// <summary>
        /// 获取设备固件版本号
        /// </summary>
        internal static string FirmwareVersion
        {
            get { return Microsoft.Phone.Info.DeviceStatus.DeviceFirmwareVersion; }
        }

        /// <summary>
        /// 获取设备硬件版本
        /// </summary>
        internal static string HardwareVersion
        {
            get {return Microsoft.Phone.Info.DeviceStatus.DeviceHardwareVersion;}
        }

        /// <summary>
        /// 获取设备制造商
        /// </summary>
        internal static string Manufacturer
        {
            get { return Microsoft.Phone.Info.DeviceStatus.DeviceManufacturer; }
        }

        /// <summary>
        /// 获取设备名称
        /// </summary>
        internal static string Name
        {
            get { return Microsoft.Phone.Info.DeviceStatus.DeviceName; }
        }

        /// <summary>
        /// 获取设备内存
        /// </summary>
        internal static string TotalMemory
        {
            // DeviceTotalMemory is a byte count. Integer division by 1048576 (1024 × 1024)
            // truncates to whole megabytes, so 536870912 bytes gives "512MB".
            get { return (Microsoft.Phone.Info.DeviceStatus.DeviceTotalMemory / 1048576).ToString() + "MB"; }
        }

        /// <summary>
        /// 获取设备物理键盘是否显示
        /// </summary>
        internal static bool HasKeyboard
        {
            get { return Microsoft.Phone.Info.DeviceStatus.IsKeyboardPresent; }
        }

        /// <summary>
        /// 获取设备ID
        /// </summary>
        internal static string GetDeviceID
        {
            get
            {
                // Each byte of the unique ID becomes its decimal value left-padded to three
                // digits, so the result has three characters per byte; bytes 7, 42 and 200 give
                // "007042200".
                var uniqueId =
                    (byte[])Microsoft.Phone.Info.DeviceExtendedProperties.GetValue("DeviceUniqueId");
                string strtemp = "";
                string strDeviceID = "";
                foreach (byte c in uniqueId)
                {
                    strtemp = c.ToString();

                    // The fixed width means different byte sequences cannot produce the same
                    // string. Plain concatenation would allow that: bytes 1, 23 and bytes 12, 3
                    // would both give "123".
                    if (1 == strtemp.Length)
                    {
                        strtemp = "00"+strtemp;
                    }
                    else if (2 == strtemp.Length)
                    {
                        strtemp = "0"+strtemp;
                    }
                    
                    strDeviceID = strDeviceID + strtemp;
                }
                return strDeviceID;
            }
        }
        #endregion
    }
}
