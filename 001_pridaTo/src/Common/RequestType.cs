namespace pridaTo.Common
{
    /// <summary>
    /// 统计项，Database 按此累加 HitTable 的计数
    /// </summary>
    internal enum RequestType
    {
        Request = 0,
        Impression = 1,
        Click = 2,
        Blank = 3,
    }
}
