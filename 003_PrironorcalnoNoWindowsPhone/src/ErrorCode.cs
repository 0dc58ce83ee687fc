/*
 * Failure codes for ad requests, each with a Description attribute. SMSAction passes
 * kAErrorServerError to CalnoNoEventHandlers.CalnoNoError when an ad-show reply reports a problem.
 */
using System.ComponentModel;

namespace Prironor.calnoNo.WindowsPhone
{
    [Description("CalnoNo 广告请求失败Code枚举")]
    public enum ErrorCode
    {
        [Description("如果设置没有正确的appId,会发送此错误")]
        kAErrorInvalidRequest = 0,
        [Description("如果请求广告的位置处于国外,会发送此错误")]
        kAErrorIPIllegal = 1,
        [Description("请求正常,但无广告")]
        kAErrorNoAdFill = 2,
        [Description("网络加载错误")]
        kAErrorNetworkError = 3,
        [Description("服务器加载错误")]
        kAErrorServerError = 4,
    }
}
