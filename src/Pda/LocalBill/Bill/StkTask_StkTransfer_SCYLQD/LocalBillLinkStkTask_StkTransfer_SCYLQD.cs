using System.Collections.Generic;

namespace Lanvirex.Application.Pda.LocalBill.Bill.StkTask_StkTransfer_SCYLQD;

/// <summary>
/// Link of the production-material-list task model (PdaLocalBillStkTask_StkTransfer_SCYLQDModel): the task-to-transfer link under the model's key, for tasks of production material lists.
/// </summary>
public class LocalBillLinkStkTask_StkTransfer_SCYLQD : StkInNotice_StkReceive.LocalBillLinkStkTask_StkTransfer
{
    public override string Key { get; set; } = "StkTask_StkTransfer_SCYLQD";

    public override List<string> SourceBillTypes { get; set; } = new() { "SCYLQD" };
}
