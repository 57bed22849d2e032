namespace Lanvirex.Core.Enum;

/// <summary>
/// 条码模型单据数据的查询方式（IBarBillDataQuery 的注册名）
/// </summary>
public enum DataQueryType
{
    K3Wise,
}
