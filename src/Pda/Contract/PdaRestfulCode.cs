namespace Lanvirex.Application.Pda.Contract;

/// <summary>
/// 手持端提示代码(放在返回结果 extras.code 中, 由手持端据此继续操作)
/// </summary>
public enum PdaRestfulCode
{
    /// <summary>分盘条码: 请输入数量后确认</summary>
    P101 = 101,

    /// <summary>分箱条码: 请确认箱内条码</summary>
    P103 = 103,

    /// <summary>条码需确认</summary>
    P105 = 105,

    /// <summary>操作提示</summary>
    P202 = 202,

    /// <summary>返回数据</summary>
    P803 = 803,

    /// <summary>包装确认</summary>
    P888 = 888,

    /// <summary>需重复确认</summary>
    P999 = 999
}
