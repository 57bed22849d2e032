namespace Lanvirex.Application.Pda.LocalBill.Bill.StkInNotice_StkInStock;

/// <summary>
/// Link of the notice-to-notice model (PdaLocalBillStkInNotice_StkInNoticeModel): the inbound notice link,
/// with the scanned lines saved as a new notice through StkInNoticeService; a notice line keeps the picked place
/// in WhAreaId/WhLocId, where the in-stock line has DestWhAreaId/DestWhLocId.
/// </summary>
public class LocalBillLinkStkInNotice_StkInNotice : LocalBillLinkStkInNotice_StkInStock
{
    public override string Key { get; set; } = "StkInNotice_StkInNotice";
    public override Type SubmitBillType { get; set; } = typeof(StkInNoticeService);

    public LocalBillLinkStkInNotice_StkInNotice()
    {
        foreach (var mapping in SubmitMappings)
            mapping.LocalBillFiledName = mapping.LocalBillFiledName.Replace("Entries.DestWh", "Entries.Wh");
    }
}
