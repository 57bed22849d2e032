namespace Lanvirex.Application.ErrorCodes.Erp;

/// <summary>
/// 条码模型的单据数据来源，按 DataQueryType 的名称注册
/// </summary>
public interface IBarBillDataQuery
{
    SqlSugarPagedList<Dictionary<string, object>> Query(BarBillDataQueryParam param);
}
