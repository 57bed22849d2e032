namespace Lanvirex.Application.Adapter.K3Cloud;

/// <summary>
/// 查询条件过滤器
/// 金蝶Api要求参数
/// </summary>
public class QueryFilter
{
    /// <summary>
    /// 需过滤的字段
    /// </summary>
    public string FieldKey { get; set; }

    /// <summary>
    /// 操作符
    /// </summary>
    public QueryType Op { get; set; }

    /// <summary>
    /// 条件值
    /// </summary>
    public object Value { get; set; }

    /// <summary>
    /// Or分组，相同的分组则采用Or的条件拼接
    /// </summary>
    public string OrGroup { get; set; } = "";

    /// <summary>
    /// 空参构造方法
    /// </summary>
    public QueryFilter()
    {
    }

    /// <summary>
    /// 构造函数
    /// </summary>
    /// <param name="fieldKey">需过滤的字段</param>
    /// <param name="op">操作符</param>
    /// <param name="value">条件值</param>
    /// <param name="orGroup">Or分组</param>
    public QueryFilter(string fieldKey, QueryType op, object value, string orGroup = "")
    {
        // Value is stored as given. The auxiliary-property handler reads it through ToString and
        // treats null as empty. orGroup defaults to "", the same as the property initializer.
        this.FieldKey = fieldKey;
        this.Op = op;
        this.Value = value;
        this.OrGroup = orGroup;
    }
}
