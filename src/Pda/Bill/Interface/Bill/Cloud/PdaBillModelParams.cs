using Lanvirex.Application.Pda.Dto;
using Lanvirex.Application.Pda.Enum;

namespace Lanvirex.Application.Pda.Bill.Interface.Bill.Cloud;

public class PdaBillModelParams
{
    protected string OpType { get; set; }
    protected bool IsOverSourceQty { get; set; }
    protected bool IsOverSourceItem { get; set; }
    public FirstStockType FirstStockType { get; set; }
    public List<PdaSummaryOperationField> SummaryOperationFields { get; set; }
    public bool IsDeductShowModifyQty { get; set; }
    protected string ErpKey { get; set; }
    protected string BarOpType { get; set; }
    protected List<PdaSummaryBillField> SummaryBillFields { get; set; }
}
