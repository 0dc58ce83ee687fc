/*
 * Two- and three-state settings for the SDK, each member tagged with a Description. The first
 * member of every enum here is 0, so an unset field of any of these types reads as BG_ON,
 * DeBug_ON, Emulator_Allow, GPS_ON, Online_Begin or REFRESH_MODE_AUTO.
 */
using System.ComponentModel;

namespace Prironor.calnoNo.WindowsPhone.Models
{
    [Description("是否显示AirADView背景，默认为显示")]
    public enum CalnoNoViewBGState
    {
        [Description("显示")]
        BG_ON = 0,
        [Description("隐藏")]
        BG_OFF = 1,
        /// <summary>
        /// An alias with the same value as BG_OFF, so the two compare equal.
        /// </summary>
        TransparentBG = BG_OFF,
    }

    [Description("是否启用调试模式，将会输出 SDK 运行信息，默认关闭")]
    public enum DebugMode
    {
        [Description("启用")]
        DeBug_ON = 0,
        [Description("关闭")]
        DeBug_OFF = 1,
    }

    [Description("是否允许模拟器运行，默认允许")]
    public enum EmulatorMode
    {
        [Description("允许")]
        Emulator_Allow = 0,
        [Description("禁止")]
        Emulator_Ban = 1,
    }

    [Description("是否启用GPS定位，默认为开启状态")]
    public enum GPSState
    {
        [Description("GPS开启")]
        GPS_ON = 0,
        [Description("GPS关闭")]
        GPS_OFF = 1,
    }

    [Description("上线状态")]
    public enum OnlineState
    {
        [Description("正在进行中")]
        Online_Begin = 0,
        [Description("已完成上线")]
        Online_Finished = 1,
        [Description("上线失败")]
        Online_Disabled = 2,
    }

    [Description("广告请求模式，默认为自动请求模式")]
    public enum RefreshMode
    {
        [Description("自动请求广告模式")]
        REFRESH_MODE_AUTO = 0,
        [Description("手动请求广告模式")]
        REFRESH_MODE_MANUAL = 1,
        /// <summary>
        /// An alias of REFRESH_MODE_MANUAL; both names hold 1.
        /// </summary>
        StopRefresh = REFRESH_MODE_MANUAL,
    }
}
