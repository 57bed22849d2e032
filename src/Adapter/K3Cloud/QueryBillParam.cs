namespace Lanvirex.Application.Adapter.K3Cloud;

/// <summary>
/// 金蝶云星空查询参数
/// 更多参数说明请查询金蝶云星空WebApi文档：18.查询单据详细信息
/// </summary>
public class QueryBillParam
{
    /// <summary>
    /// FormId
    /// 表单唯一标识，通常是单据或数据表的唯一代码
    /// 金蝶Api要求参数
    /// </summary>
    public string FormId { get; set; }

    /// <summary>
    /// 需返回的字段key集合
    /// 金蝶Api要求参数
    /// </summary>
    public List<string> FieldKeys { get; set; } = new List<string>();

    /// <summary>
    /// 固定查询条件（表格界面已有的过滤方案）
    /// 金蝶Api要求参数
    /// </summary>
    public List<QueryFilter> Filters { get; set; } = new List<QueryFilter>();

    /// <summary>
    /// 自定义SQL组合过滤条件
    /// 示例：(FLocQty > 0 AND FKeeperId = 4261)  (注:FLocQty与FKeeperId均为库存即时库存单据体的key)
    /// 金蝶Api要求参数为FilterString
    /// </summary>
    public string CustomFilter { get; set; } = "";

    /// <summary>
    /// 排序字段与排序规则
    /// 金蝶Api要求参数为OrderString
    /// </summary>
    public List<QueryOrder> Orders { get; set; } = new List<QueryOrder>();

    /// <summary>
    /// 当前页码（取值范围：大于等于1）
    /// 金蝶Api要求参数为StartRow，为兼容返回值解析,客户端转化为PageIndex
    /// </summary>
    public int PageNo { get; set; }

    /// <summary>
    /// 每页单据条数（取值范围：1-10000, 默认2000）
    /// 金蝶Api要求参数
    /// </summary>
    public int PageSize { get; set; }
}
