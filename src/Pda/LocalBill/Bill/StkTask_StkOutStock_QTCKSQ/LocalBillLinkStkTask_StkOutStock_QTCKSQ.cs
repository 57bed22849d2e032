using System.Collections.Generic;

namespace Lanvirex.Application.Pda.LocalBill.Bill.StkTask_StkOutStock_QTCKSQ;

/// <summary>
/// Link of the other-outbound-request task model (PdaLocalBillStkTask_StkOutStock_QTCKSQModel): the task-to-out-stock link under the model's key, for tasks of other-outbound requests.
/// </summary>
public class LocalBillLinkStkTask_StkOutStock_QTCKSQ : StkTask_StkOutStock.LocalBillLinkStkTask_StkOutStock
{
    public override string Key { get; set; } = "StkTask_StkOutStock_QTCKSQ";

    public override List<string> SourceBillTypes { get; set; } = new() { "QTCKSQ" };
}
