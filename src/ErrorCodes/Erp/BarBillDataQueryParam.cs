/*
 * Holds the inputs of one bill-data query. The lists and the order start empty rather than null,
 * so callers can add to them directly.
 */
using Lanvirex.Application.Erp.Barcode.Dto;

namespace Lanvirex.Application.ErrorCodes.Erp;

/// <summary>
/// 条码模型的单据数据查询参数：模型给出的查询内容、Id 与分录 Id 字段，加上界面的条件、排序与分页
/// </summary>
public class BarBillDataQueryParam
{
    public string QueryContent { get; set; }
    public List<QueryCondition> Conditions { get; set; } = new List<QueryCondition>();
    public List<ErpComboId> ComboIds { get; set; } = new List<ErpComboId>();
    public string? IdFieldName { get; set; }
    public string? EntryIdFieldName { get; set; }
    public QueryOrderBy OrderBy { get; set; } = new QueryOrderBy();
    /// <summary>
    /// Without explicit paging, a query asks for page 1 with 20 rows.
    /// </summary>
    public int PageSize { get; set; } = 20;
    public int Page { get; set; } = 1;
}
