namespace pridaTo
{
    /// <summary>
    /// 广告类型，以数值上报（adtype）
    /// </summary>
    public enum ADTypes
    {
        /// <summary>
        /// 横幅广告
        /// </summary>
        ADBanner = 1,
    }

    /// <summary>
    /// 渠道平台类型，即配置中 rations 的 type
    /// </summary>
    internal enum PriveVoNetwork
    {
        CustomAd = 9,
        SmartMad = 26,
        PremiumAd = 27,
        Smaato = 35,
        ExchangeAd = 45,
        WelrovoAd = 48,
        RecommendAd = 54,
        CalnoNo = 57,
    }

    /// <summary>
    /// 自定义广告的点击动作（link_type）
    /// </summary>
    internal enum PriveVoClicked
    {
        OpenWeb = 1,
        DownloadApp = 2,
        CallTell = 3,
        PlayVadio = 4,
        PlayMedia = 5,
        OpenMaps = 6,
    }

    /// <summary>
    /// 自定义广告的展示样式（ad_type）
    /// </summary>
    internal enum PriveVoADShow
    {
        Images = 1,
        ImageTitle = 2,
        HTML5 = 6,
        GIF = 7,
    }
}
