namespace Lanvirex.Application.Pda.LocalBill.Bill._StkAdjustmentOut;

/// <summary>
/// Link of the outbound adjustment model (PdaLocalBillStkAdjustmentOutModel): the adjustment link under the model's key
/// (the inbound model has its own submit mapping in LocalBillLinkStkAdjustmentIn).
/// </summary>
public class LocalBillLinkStkAdjustmentOut : _StkAdjustment.LocalBillLinkStkAdjustment
{
    public override string Key { get; set; } = "_StkAdjustmentOut";
}
