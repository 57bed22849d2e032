namespace Lanvirex.Application.Adapter.K3Cloud;

/// <summary>
/// 查询条件操作符
/// </summary>
public enum QueryType
{
    Equals,
    NotEquals,
    GreaterThan,
    GreaterThanOrEquals,
    LessThanOrEquals,
    Contains,
    NotContains,
    StartsWith,
    EndsWith,
    IsNull,
    IsNotNull,
    /// <summary>
    /// 在列表中(值为集合或以逗号分隔的字符串)
    /// </summary>
    StdIn,
    /// <summary>
    /// 按Id选择(PDA查找数据)
    /// </summary>
    Id,
}
