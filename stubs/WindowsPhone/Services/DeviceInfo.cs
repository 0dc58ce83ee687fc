// Stand-in for the phone's device and network information (Microsoft.Phone.Info,
// Microsoft.Phone.Net.NetworkInformation): fixed values of an emulator-like handset on Wi-Fi. The
// network can be switched off (IsNetworkAvailable), e.g. by a test.
using System;
using System.Security.Cryptography;
using System.Text;

namespace Microsoft.Phone.Info
{
    public enum PowerSource
    {
        Battery,
        External
    }

    public static class DeviceStatus
    {
        /// <summary>
        /// The value is fixed at Battery, whereas a real phone reports External while it is plugged
        /// in.
        /// </summary>
        public static PowerSource PowerSource
        {
            get { return PowerSource.Battery; }
        }

        public static string DeviceFirmwareVersion
        {
            get { return "8.0.10211.204"; }
        }

        public static string DeviceHardwareVersion
        {
            get { return "1.0.0.0"; }
        }

        public static string DeviceManufacturer
        {
            get { return "Microsoft"; }
        }

        public static string DeviceName
        {
            get { return "XDeviceEmulator"; }
        }

        public static long DeviceTotalMemory
        {
            get { return 536870912; }
        }

        public static bool IsKeyboardPresent
        {
            get { return false; }
        }
    }

    public static class DeviceExtendedProperties
    {
        public static object GetValue(string propertyName)
        {
            // Only three property names are handled. On a phone other names, such as
            // DeviceTotalMemory, also return values.
            switch (propertyName)
            {
                case "DeviceUniqueId":
                    // The id hashes the fixed device name, so every run yields the same 20 bytes,
                    // unlike a phone, whose id is unique to the handset.
                    return SHA1.HashData(Encoding.UTF8.GetBytes(DeviceStatus.DeviceName));
                case "DeviceName":
                    return DeviceStatus.DeviceName;
                case "DeviceManufacturer":
                    return DeviceStatus.DeviceManufacturer;
            }
            throw new ArgumentOutOfRangeException("propertyName");
        }
    }
}

namespace Microsoft.Phone.Net.NetworkInformation
{
    public static class DeviceNetworkInformation
    {
        /// <summary>Whether the phone has a connection; false takes it offline.</summary>
        public static bool IsNetworkAvailable { get; set; } = true;

        public static string CellularMobileOperator
        {
            get { return "中国移动"; }
        }

        public static bool IsCellularDataEnabled
        {
            get { return true; }
        }

        public static bool IsCellularDataRoamingEnabled
        {
            get { return false; }
        }

        public static bool IsWiFiEnabled
        {
            get { return true; }
        }
    }

    public enum NetworkInterfaceType
    {
        None,
        Unknown,
        Ethernet,
        TokenRing,
        Fddi,
        BasicIsdn,
        PrimaryIsdn,
        Ppp,
        Loopback,
        Ethernet3Megabit,
        Slip,
        Atm,
        GenericModem,
        FastEthernetT,
        Isdn,
        FastEthernetFx,
        Wireless80211,
        AsymmetricDsl,
        RateAdaptDsl,
        SymmetricDsl,
        VeryHighSpeedDsl,
        IPOverAtm,
        GigabitEthernet,
        Tunnel,
        MultiRateSymmetricDsl,
        HighPerformanceSerialBus,
        MobileBroadbandGsm,
        MobileBroadbandCdma
    }

    public class NetworkInterface
    {
        /// <summary>Wi-Fi while the phone is online, None when it is not.</summary>
        public static NetworkInterfaceType NetworkInterfaceType
        {
            get { return DeviceNetworkInformation.IsNetworkAvailable ? NetworkInterfaceType.Wireless80211 : NetworkInterfaceType.None; }
        }
    }
}
