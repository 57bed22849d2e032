using Lanvirex.Application.Pda.LocalBill.Bill.StkTask_StkOutStock;

namespace Lanvirex.Application.Service.Pda.LocalBill.Bill.StkTask_StkOutStock_JJ;

/// <summary>
/// Link of the JJ task model (PdaLocalBillStkTask_StkOutStock_JJModel): the task-to-out-stock link under the model's key.
/// </summary>
public class LocalBillLinkStkTask_StkOutStock_JJ : LocalBillLinkStkTask_StkOutStock
{
    public override string Key { get; set; } = "StkTask_StkOutStock_JJ";
}
