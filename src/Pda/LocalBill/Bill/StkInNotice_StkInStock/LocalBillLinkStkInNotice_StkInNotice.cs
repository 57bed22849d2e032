namespace Lanvirex.Application.Pda.LocalBill.Bill.StkInNotice_StkInStock;

/// <summary>
/// Link of the notice-to-notice model (PdaLocalBillStkInNotice_StkInNoticeModel): the inbound notice link,
/// with the scanned lines saved as a new notice through StkInNoticeService.
/// </summary>
public class LocalBillLinkStkInNotice_StkInNotice : LocalBillLinkStkInNotice_StkInStock
{
    public override string Key { get; set; } = "StkInNotice_StkInNotice";
    public override Type SubmitBillType { get; set; } = typeof(StkInNoticeService);
}
