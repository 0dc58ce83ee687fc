/*
 * Wraps the phone's DeviceNetworkInformation and NetworkInterface values as static properties that
 * are read afresh on each access. ConnectionType passes the current interface type through
 * GetInterfaceTypeString to get a short text label. MobileOperator substitutes "N/A" when no
 * operator name is reported. GetOp converts a few operator names to fixed code strings.
 */
using Microsoft.Phone.Net.NetworkInformation;





namespace pridaTo.Common
{
    /// <summary>
    /// 获取网络信息类
    /// </summary>
    internal class NetWorkInformation
    {
        #region internal properties and method
        /// <summary>
        /// 是否已连接网络
        /// </summary>
        internal static bool IsConnected
        {
            get
            {
                // Read on every access, so successive calls can differ as connectivity changes.
                return Microsoft.Phone.Net.NetworkInformation.DeviceNetworkInformation.IsNetworkAvailable;
            }
        }

        /// <summary>
        /// 获取连接类型
        /// </summary>
        internal static string ConnectionType
        {
            get
            {
                // Callers get the text label chosen by GetInterfaceTypeString rather than the enum
                // value itself.
                return GetInterfaceTypeString(Microsoft.Phone.Net.NetworkInformation.NetworkInterface.NetworkInterfaceType);
            }
        }

        /// <summary>
        /// 获取移动运营商
        /// </summary>
        internal static string MobileOperator
        {
            // Null and empty operator names both give "N/A". The underlying property is read
            // twice, once for the test and once for the result.
            get { return string.IsNullOrEmpty(Microsoft.Phone.Net.NetworkInformation.DeviceNetworkInformation.CellularMobileOperator) ? "N/A" : Microsoft.Phone.Net.NetworkInformation.DeviceNetworkInformation.CellularMobileOperator; }
        }

        /// <summary>
        /// 获取手机上的无线数据功能
        /// </summary>
        internal static bool IsCellularDataEnabled
        {
            get { return Microsoft.Phone.Net.NetworkInformation.DeviceNetworkInformation.IsCellularDataEnabled;}
        }

        /// <summary>
        /// 获取手机上的无线数据漫游功能
        /// </summary>
        internal static bool IsCellularDataRoamingEnabled
        {
            get { return Microsoft.Phone.Net.NetworkInformation.DeviceNetworkInformation.IsCellularDataRoamingEnabled; }
        }

        /// <summary>
        /// 获取是否启用WiFi
        /// </summary>
        internal static bool IsWifiEnabled
        {
            get { return Microsoft.Phone.Net.NetworkInformation.DeviceNetworkInformation.IsWiFiEnabled; }
        }
        #endregion

        #region private method
        /// <summary>
        /// 根据网络类型名称返回类型名称
        /// </summary>
        /// <param name="networkInterfaceType">网络类型名称</param>
        /// <returns>网络类型名称</returns>
        private static string GetInterfaceTypeString(NetworkInterfaceType networkInterfaceType)
        {
            // Labels mostly follow the enum names with adjusted casing, but some differ:
            // Ethernet3Megabit gives "3MbitEthernet" and Wireless80211 gives "Wireless".
            switch (networkInterfaceType)
            {
                case NetworkInterfaceType.AsymmetricDsl:
                    return "AsymmetricDSL";
                case NetworkInterfaceType.Atm:
                    return "Atm";
                case NetworkInterfaceType.BasicIsdn:
                    return "BasicISDN";
                case NetworkInterfaceType.Ethernet:
                    return "Ethernet";
                case NetworkInterfaceType.Ethernet3Megabit:
                    return "3MbitEthernet";
                // Both Fast Ethernet members share one label, so callers cannot tell
                // FastEthernetFx from FastEthernetT.
                case NetworkInterfaceType.FastEthernetFx:
                    return "FastEthernet";
                case NetworkInterfaceType.FastEthernetT:
                    return "FastEthernet";
                case NetworkInterfaceType.Fddi:
                    return "FDDI";
                case NetworkInterfaceType.GigabitEthernet:
                    return "GigabitEthernet";
                case NetworkInterfaceType.GenericModem:
                    return "GenericModem";
                case NetworkInterfaceType.HighPerformanceSerialBus:
                    return "HighPerformanceSerialBus";
                case NetworkInterfaceType.Isdn:
                    return "ISDN";
                case NetworkInterfaceType.Loopback:
                    return "Loopback";
                case NetworkInterfaceType.IPOverAtm:
                    return "IPOverAtm";
                case NetworkInterfaceType.None:
                    return "None";
                case NetworkInterfaceType.Ppp:
                    return "PPP";
                case NetworkInterfaceType.PrimaryIsdn:
                    return "PrimaryISDN";
                case NetworkInterfaceType.RateAdaptDsl:
                    return "RateAdaptDSL";
                case NetworkInterfaceType.Slip:
                    return "Slip";
                case NetworkInterfaceType.SymmetricDsl:
                    return "SymmetricDSL";
                case NetworkInterfaceType.TokenRing:
                    return "TokenRing";
                case NetworkInterfaceType.Unknown:
                    return "Unknown";
                case NetworkInterfaceType.VeryHighSpeedDsl:
                    return "VeryHighSpeedDSL";
                case NetworkInterfaceType.Wireless80211:
                    return "Wireless";
                case NetworkInterfaceType.MobileBroadbandCdma:
                    return "CDMABroadbandConnection";
                case NetworkInterfaceType.MobileBroadbandGsm:
                    return "GSMBroadbandConnection";
                case NetworkInterfaceType.MultiRateSymmetricDsl:
                    return "Multi-RateSymmetricalDSL";
                case NetworkInterfaceType.Tunnel:
                    return "Tunnel";
                // Values without a case land here and share the "Unknown" label with
                // NetworkInterfaceType.Unknown.
                default:
                    return "Unknown";
            }
        }

        /// <summary>
        /// Matches the reported operator name exactly against three fixed names and returns the
        /// code string paired with each. Any other name returns an empty string.
        /// </summary>
        private string GetOp()
        {
            // A switch on a null string matches no case and falls through to the final return of
            // "".
            switch (Microsoft.Phone.Net.NetworkInformation.DeviceNetworkInformation.CellularMobileOperator)
            {
                case "中国移动":
                    return "46000";
                case "中国联通":
                    return "46001";
                case "中国电信":
                    return "46003";
            }
            return "";
        }
        #endregion
    }
}
