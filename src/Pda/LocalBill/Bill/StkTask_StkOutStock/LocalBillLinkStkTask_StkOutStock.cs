using Lanvirex.Application.Pda.LocalBill.Link;

namespace Lanvirex.Application.Pda.LocalBill.Bill.StkTask_StkOutStock;

/// <summary>
/// Link of the task-to-out-stock model (PdaLocalBillStkTask_StkOutStockModel): the task-to-out-stock link of
/// LocalBillLink_StkOutStock (source StkTask, saved through StkOutStockService) under the model's key.
/// The head takes no target type from the task: the model's GetBillType finds it from the task's source type.
/// </summary>
public class LocalBillLinkStkTask_StkOutStock : _StkOutStock.LocalBillLink_StkOutStock
{
    public override string Key { get; set; } = "StkTask_StkOutStock";

    public LocalBillLinkStkTask_StkOutStock() => Mappings.RemoveAll(r => r.ScanType == LocalBillLinkMappingScanType.Head && r.ScanFiledName == "DestBillType");
}
