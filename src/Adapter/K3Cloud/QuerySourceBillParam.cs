namespace Lanvirex.Application.Adapter.K3Cloud;

/// <summary>
/// 查询单据
/// </summary>
public class QuerySourceBillParam : QueryBillParam
{
    /// <summary>
    /// 目标单据FormId
    /// </summary>
    public string TargetFormId { get; set; }

    /// <summary>
    /// 转换规则Id
    /// </summary>
    public string RuleId { get; set; }
}
