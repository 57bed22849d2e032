using Lanvirex.Application;

namespace Lanvirex.Application.ErrorCodes.Erp;

public class BarBillDataQueryParam
{
    public string QueryContent { get; set; }
    public List<QueryCondition> Conditions { get; set; }
    public IEnumerable<object> ComboIds { get; set; }
    public string? IdFieldName { get; set; }
    public string? EntryIdFieldName { get; set; }
    public QueryOrderBy OrderBy { get; set; }
    public int PageSize { get; set; }
    public int Page { get; set; }
}
