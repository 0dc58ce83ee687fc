/*
 * Gathers the device, system and app values the SDK reports, as plain strings through static
 * getters. Only DeviceID is computed once and kept in _DeviceID. Every other getter reads the
 * platform, the app assembly, the manifest or isolated storage again on each call, so values such
 * as screen size or operator follow the current state.
 */
using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Resources;
using System.Xml.Linq;
using Microsoft.Phone.Info;
using Microsoft.Phone.Net.NetworkInformation;
using Prironor.calnoNo.WindowsPhone.Tools;

namespace Prironor.calnoNo.WindowsPhone.Models
{
    /// <summary>
    /// 设备数据控制类: 上线时上报的设备,系统和应用信息.
    /// </summary>
    public class DeviceDataController
    {
        public const string SDKVersion = "1.0";
        public const string Channel = "Marketplace";
        public const string SystemName = "Windows Phone";
        public static string PhoneNumber = string.Empty;               // 手机号不对应用开放.

        private static string _DeviceID = null;

        /// <summary>
        /// 设备ID(DeviceUniqueId 的 MD5)
        /// </summary>
        public static string DeviceID
        {
            get
            {
                // Null means not yet computed, so the hash is taken on the first read only and
                // later reads return the cached string.
                if (_DeviceID == null)
                {
                    byte[] _id = DeviceExtendedProperties.GetValue("DeviceUniqueId") as byte[];
                    using (MD5 _md5 = MD5.Create())
                    {
                        // A missing or non-byte[] DeviceUniqueId hashes an empty array instead, so
                        // every such device reports one shared ID. BitConverter gives upper-case
                        // pairs joined by '-', e.g. bytes AB 01 become "AB-01" and end as "ab01";
                        // the 16 MD5 bytes give 32 characters.
                        _DeviceID = BitConverter.ToString(_md5.ComputeHash(_id ?? new byte[0])).Replace("-", "").ToLower();
                    }
                }
                return _DeviceID;
            }
        }

        /// <summary>
        /// SDK 状态: 调试模式为 1,否则为 0
        /// </summary>
        public static string SDKState
        {
            get { return LogTools.ISDebugMode == DebugMode.DeBug_ON ? "1" : "0"; }
        }

        /// <summary>
        /// 资源文件版本(上线成功时保存的 FV)
        /// </summary>
        public static string FileVersion
        {
            // Gives "0" until a value is stored under the "FV" key.
            get { return IsolatedStorageTools.GetIsolatedSetting<string>("FV") ?? "0"; }
        }

        /// <summary>
        /// The invariant culture keeps '.' as the decimal point whatever the phone's locale, here
        /// and in ScreenHeight.
        /// </summary>
        public static string ScreenWidth
        {
            get { return Application.Current.Host.Content.ActualWidth.ToString(CultureInfo.InvariantCulture); }
        }

        public static string ScreenHeight
        {
            get { return Application.Current.Host.Content.ActualHeight.ToString(CultureInfo.InvariantCulture); }
        }

        /// <summary>
        /// 应用名(应用程序集名)
        /// </summary>
        public static string AppName
        {
            get { return Application.Current.GetType().Assembly.FullName.Split(',')[0]; }
        }

        /// <summary>
        /// 应用版本(应用程序集版本)
        /// </summary>
        public static string AppVersion
        {
            get { return Application.Current.GetType().Assembly.FullName.Split(',')[1].Split('=')[1]; }
        }

        /// <summary>
        /// 应用的 ProductID(WMAppManifest.xml)
        /// </summary>
        public static string AppProductID
        {
            get
            {
                try
                {
                    StreamResourceInfo _info = Application.GetResourceStream(new Uri("Properties/WMAppManifest.xml", UriKind.Relative));
                    XElement _root = XDocument.Load(_info.Stream).Root;
                    // The App element is looked up in the root's own XML namespace. A missing
                    // resource, element or attribute throws, and the catch below turns that into
                    // an empty string.
                    return _root.Element(_root.Name.Namespace + "App").Attribute("ProductID").Value;
                }
                catch (Exception)
                {
                    return string.Empty;
                }
            }
        }

        public static string DeviceName
        {
            get { return DeviceStatus.DeviceName; }
        }

        /// <summary>
        /// 手机制造商
        /// </summary>
        public static string Manufacturer
        {
            get { return DeviceStatus.DeviceManufacturer; }
        }

        /// <summary>
        /// 运营商
        /// </summary>
        public static string Operators
        {
            get { return DeviceNetworkInformation.CellularMobileOperator; }
        }

        public static string SystemVersion
        {
            get { return Environment.OSVersion.Version.ToString(); }
        }
    }
}
