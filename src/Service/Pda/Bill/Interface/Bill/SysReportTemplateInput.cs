/*
 * Holds a function key and paging values for a report-template query.
 */
namespace Lanvirex.Application.Service.Pda.Bill.Interface.Bill;

public class SysReportTemplateInput
{
    public string FuncKey { get; set; }
    public int Page { get; set; }
    public int PageSize { get; set; }
}
