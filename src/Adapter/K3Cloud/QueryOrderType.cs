namespace Lanvirex.Application.Adapter.K3Cloud;

/// <summary>
/// 排序规则
/// </summary>
public enum QueryOrderType
{
    Asc,
    Desc,
}
