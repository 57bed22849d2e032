namespace Lanvirex.Application.Adapter.K3Cloud;

/// <summary>
/// 排序字段与排序规则
/// </summary>
public class QueryOrder
{
    /// <summary>
    /// 排序字段
    /// </summary>
    public string FieldKey { set; get; }

    /// <summary>
    /// 排序规则，正序升序
    /// 示例：("FName")、("FName ASC")
    /// 示例：("FName DESC")
    /// </summary>
    public QueryOrderType QueryOrderType { set; get; }

    /// <summary>
    /// 排序字段与排序规则
    /// 示例：("FName")、("FName ASC")
    /// </summary>
    public QueryOrder(string fieldKey, QueryOrderType queryOrderType)
    {
        // The one-argument constructor sorts ascending. The parameterless one chains to it with an
        // empty FieldKey, so an unset order is "" ascending.
        this.FieldKey = fieldKey;
        this.QueryOrderType = queryOrderType;
    }

    /// <summary>
    /// 排序字段与排序规则
    /// 示例：("FName")、("FName ASC")
    /// </summary>
    public QueryOrder(string fieldKey) : this(fieldKey, QueryOrderType.Asc)
    {
    }

    /// <summary>
    /// 空参构造
    /// </summary>
    public QueryOrder() : this("")
    {
    }
}
