namespace Lanvirex.Core.Entity;

/// <summary>
/// 条码功能点Key（条码生成服务以 "BdBarcodeFuncKey:{Key}" 注册）
/// </summary>
public static class BdBarcodeFuncKey
{
    /// <summary>收货单</summary>
    public const string stkReceive = nameof(stkReceive);
}
