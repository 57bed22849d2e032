using System.Collections.Generic;

namespace Lanvirex.Application.Pda.LocalBill.Bill.StkTask_StkOutStock_WWLLD;

/// <summary>
/// Link of the outsourced-issue task model (PdaLocalBillStkTask_StkOutStock_WWLLDModel): the task-to-out-stock link under the model's key, for tasks of outsourced material issues.
/// </summary>
public class LocalBillLinkStkTask_StkOutStock_WWLLD : StkTask_StkOutStock.LocalBillLinkStkTask_StkOutStock
{
    public override string Key { get; set; } = "StkTask_StkOutStock_WWLLD";

    public override List<string> SourceBillTypes { get; set; } = new() { "WWLLD" };
}
