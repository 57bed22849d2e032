/*
 * Configures the link that builds a stock transfer from a transfer notice on the handheld.
 * Mappings copy notice header and line fields into the scanned transfer, and CalcMappings derive
 * the scanned quantity from two notice line quantities. Everything else, including submission,
 * comes from the inherited StkTask_StkTransfer link, which this class extends under its own key.
 */
using Lanvirex.Application.Pda.LocalBill.Link;

namespace Lanvirex.Application.Service.Pda.LocalBill.Bill.StkTransferNotice_StkTransfer;

/// <summary>
/// 调拨通知单=》调拨单 链接参数: 通知单的行带出物料, 调出库区库位和剩余数量; 提交同调拨任务=》调拨单(StkTransferService, 源单为调拨通知单)
/// </summary>
public class LocalBillLinkStkTransferNotice_StkTransfer : Lanvirex.Application.Pda.LocalBill.Bill.StkInNotice_StkReceive.LocalBillLinkStkTask_StkTransfer
{
    /// <summary>
    /// Replaces the inherited key with this link's own.
    /// </summary>
    public override string Key { get; set; } = "StkTransferNotice_StkTransfer";

    /// <summary>
    /// Overridden with an empty list, so this link names no source bill types of its own.
    /// </summary>
    public override List<string> SourceBillTypes { get; set; } = new();

    /// <summary>
    /// Each mapping copies a notice field into a scan field of the Head or Detail scope; in the
    /// dotted path, Entries reaches the notice lines. Bill number and Id are mapped twice, so both
    /// the scanned header and each scanned line carry them as SrcBillNo and SrcBillId. The notice's
    /// source area and location fill the scan's plain WhArea and WhLoc fields, and the notice's
    /// BillType becomes the line's DestBillType. Entries.EntryId and Entries.Seq tie each scanned
    /// line back to its notice line.
    /// </summary>
    public override List<LocalBillLinkMapping> Mappings { get; set; } = new()
    {
        new LocalBillLinkMapping { LocalBillFiledName = "BillNo", ScanFiledName = "SrcBillNo", ScanType = LocalBillLinkMappingScanType.Head },
        new LocalBillLinkMapping { LocalBillFiledName = "EsBillNo", ScanFiledName = "EsSrcBillNo", ScanType = LocalBillLinkMappingScanType.Head },
        new LocalBillLinkMapping { LocalBillFiledName = "Id", ScanFiledName = "SrcBillId", ScanType = LocalBillLinkMappingScanType.Head },
        new LocalBillLinkMapping { LocalBillFiledName = "BillType", ScanFiledName = "DestBillType", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping { LocalBillFiledName = "Entries.Material.Id", ScanFiledName = "MaterialId", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping { LocalBillFiledName = "Entries.Material.Number", ScanFiledName = "MaterialNumber", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping { LocalBillFiledName = "Entries.Material.Name", ScanFiledName = "MaterialName", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping { LocalBillFiledName = "Entries.SrcWhArea.Id", ScanFiledName = "WhAreaId", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping { LocalBillFiledName = "Entries.SrcWhArea.Number", ScanFiledName = "WhAreaNumber", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping { LocalBillFiledName = "Entries.SrcWhArea.Name", ScanFiledName = "WhAreaName", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping { LocalBillFiledName = "Entries.SrcWhLoc.Id", ScanFiledName = "WhLocId", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping { LocalBillFiledName = "Entries.SrcWhLoc.Number", ScanFiledName = "WhLocNumber", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping { LocalBillFiledName = "Entries.SrcWhLoc.Name", ScanFiledName = "WhLocName", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping { LocalBillFiledName = "Entries.BatchNo", ScanFiledName = "BatchNo", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping { LocalBillFiledName = "Entries.ProduceDate", ScanFiledName = "ProduceDate", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping { LocalBillFiledName = "Entries.Unit.Id", ScanFiledName = "UnitId", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping { LocalBillFiledName = "Entries.Unit.Number", ScanFiledName = "UnitNumber", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping { LocalBillFiledName = "Entries.Unit.Name", ScanFiledName = "UnitName", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping { LocalBillFiledName = "Entries.OwnerId", ScanFiledName = "OwnerId", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping { LocalBillFiledName = "BillNo", ScanFiledName = "SrcBillNo", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping { LocalBillFiledName = "Id", ScanFiledName = "SrcBillId", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping { LocalBillFiledName = "Entries.EntryId", ScanFiledName = "SrcBillEntryId", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping { LocalBillFiledName = "Entries.Seq", ScanFiledName = "SrcBillEntrySeq", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping { LocalBillFiledName = "Entries.AuxPropValueId", ScanFiledName = "AuxPropValueId", ScanType = LocalBillLinkMappingScanType.Detail },
    };

    /// <summary>
    /// The scanned line's Qty is worked from the notice line's Qty and TransferQty, each marked
    /// with CalcType Sub; the code that reads CalcMappings decides how the two combine.
    /// </summary>
    public override List<LocalBillQtyCalcMapping> CalcMappings { get; set; } = new()
    {
        new LocalBillQtyCalcMapping { ScanFiledName = "Qty", ScanType = LocalBillLinkMappingScanType.Detail, CalcFieldNames = new List<LocalBillCalcFieldMapping>
        {
            new LocalBillCalcFieldMapping { LocalBillFiledName = "Entries.Qty", CalcType = LocalBillCalcType.Sub },
            new LocalBillCalcFieldMapping { LocalBillFiledName = "Entries.TransferQty", CalcType = LocalBillCalcType.Sub },
        } }
    };
}
