using Lanvirex.Application.Pda.Dto;

namespace Lanvirex.Application.Pda.Bill.Interface.Bill.Cloud;

public class PdaCloudBillModelParams
{
    protected string OpType { get; set; }
    protected string RuleId { get; set; }
    protected bool IsOverSourceQty { get; set; }
    protected bool IsOverSourceItem { get; set; }
    protected string BarOpType { get; set; }
    protected string FirstStockType { get; set; }
    protected List<PdaSummaryBillField> SummaryBillQtyFields { get; set; }
    protected string SummaryBillFields { get; set; }
}
