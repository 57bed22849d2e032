/*
 * Link parameters for a transfer bill. Mappings copy the source bill's number, id and type onto
 * the scan head and detail. They also copy each entry's material, source area and location, batch,
 * produce date, unit, owner, and source and task ids onto a scan detail. Barcode mappings keep the
 * barcode id, material, batch and scanned quantity. SubmitMappings copy the head's date, bill type
 * and warehouse, and each detail's source place (WhAreaId, WhLocId), destination place, batch,
 * dates, scanned quantity, unit, trace ids and owner. The result is a bill saved through
 * StkTransferService.
 */
using Lanvirex.Application.Pda.LocalBill.Link;

namespace Lanvirex.Application.Pda.LocalBill.Bill._StkTransfer;

/// <summary>
/// 调拨单的链接参数(生产入库调拨单等的基类)
/// <para>The mappings are those its subclass LocalBillLinkStkTransfer_SCRKDBD writes out, but the source area and location are
/// the scanned stock's (WhAreaId, WhLocId, as PdaLocalBillStkTransferModel groups them); the bill is saved through StkTransferService.</para>
/// </summary>
public class LocalBillLinkStkTransfer : LocalBillLinkParamBase
{
    /// <summary>
    /// The key ties these parameters to the model with the same Key, since GetLinkParam builds them
    /// through LocalBillLinkService from that Key. Two mappings read Id: head SrcBillId and detail
    /// SrcTaskId, so when the source is a task its id fills both. Entry paths begin with Entries,
    /// which must equal SourceEntryName for GetLocalBillValue to read entry i instead of the head.
    /// </summary>
    public override string Key { get; set; } = "_StkTransfer";

    /// <inheritdoc />
    public override List<LocalBillLinkMapping> Mappings { get; set; } = new List<LocalBillLinkMapping>()
    {
        new LocalBillLinkMapping() { LocalBillFiledName = "BillNo", ScanFiledName = "SrcBillNo", ScanType = LocalBillLinkMappingScanType.Head },
        new LocalBillLinkMapping() { LocalBillFiledName = "SrcBillNo", ScanFiledName = "EsSrcBillNo", ScanType = LocalBillLinkMappingScanType.Head },
        new LocalBillLinkMapping() { LocalBillFiledName = "Id", ScanFiledName = "SrcBillId", ScanType = LocalBillLinkMappingScanType.Head },
        new LocalBillLinkMapping() { LocalBillFiledName = "SrcBillType", ScanFiledName = "DestBillType", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping() { LocalBillFiledName = "Entries.Material.Id", ScanFiledName = "MaterialId", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping() { LocalBillFiledName = "Entries.Material.Number", ScanFiledName = "MaterialNumber", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping() { LocalBillFiledName = "Entries.Material.Name", ScanFiledName = "MaterialName", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping() { LocalBillFiledName = "Entries.SrcWhArea.Id", ScanFiledName = "WhAreaId", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping() { LocalBillFiledName = "Entries.SrcWhArea.Number", ScanFiledName = "WhAreaNumber", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping() { LocalBillFiledName = "Entries.SrcWhArea.Name", ScanFiledName = "WhAreaName", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping() { LocalBillFiledName = "Entries.SrcWhLoc.Id", ScanFiledName = "WhLocId", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping() { LocalBillFiledName = "Entries.SrcWhLoc.Number", ScanFiledName = "WhLocNumber", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping() { LocalBillFiledName = "Entries.SrcWhLoc.Name", ScanFiledName = "WhLocName", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping() { LocalBillFiledName = "Entries.BatchNo", ScanFiledName = "BatchNo", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping() { LocalBillFiledName = "Entries.ProduceDate", ScanFiledName = "ProduceDate", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping() { LocalBillFiledName = "Entries.Unit.Id", ScanFiledName = "UnitId", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping() { LocalBillFiledName = "Entries.Unit.Number", ScanFiledName = "UnitNumber", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping() { LocalBillFiledName = "Entries.Unit.Name", ScanFiledName = "UnitName", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping() { LocalBillFiledName = "Entries.OwnerId", ScanFiledName = "OwnerId", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping() { LocalBillFiledName = "Entries.Owner.Number", ScanFiledName = "OwnerNumber", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping() { LocalBillFiledName = "Entries.Owner.Name", ScanFiledName = "OwnerName", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping() { LocalBillFiledName = "SrcBillKey", ScanFiledName = "SrcBillKey", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping() { LocalBillFiledName = "SrcBillNo", ScanFiledName = "SrcBillNo", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping() { LocalBillFiledName = "SrcBillId", ScanFiledName = "SrcBillId", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping() { LocalBillFiledName = "Entries.SrcBillEntryId", ScanFiledName = "SrcBillEntryId", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping() { LocalBillFiledName = "Entries.SrcBillEntrySeq", ScanFiledName = "SrcBillEntrySeq", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping() { LocalBillFiledName = "Id", ScanFiledName = "SrcTaskId", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping() { LocalBillFiledName = "Entries.EntryId", ScanFiledName = "SrcTaskEntryId", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping() { LocalBillFiledName = "Entries.IsAllowBatchNoReplace", ScanFiledName = "IsAllowBatchNoReplace", ScanType = LocalBillLinkMappingScanType.Detail },
    };

    /// <inheritdoc />
    public override List<LocalBillLinkBarcodeMapping> BarcodeMappings { get; set; } = new List<LocalBillLinkBarcodeMapping>()
    {
        new LocalBillLinkBarcodeMapping() { ScanBarcodeName = "Id", SaveBarcodeName = "BarcodeId" },
        new LocalBillLinkBarcodeMapping() { ScanBarcodeName = "MaterialId", SaveBarcodeName = "MaterialId" },
        new LocalBillLinkBarcodeMapping() { ScanBarcodeName = "BatchNo", SaveBarcodeName = "BatchNo" },
        new LocalBillLinkBarcodeMapping() { ScanBarcodeName = "ScanQty", SaveBarcodeName = "Qty" },
    };

    /// <inheritdoc />
    public override Type SubmitBillType { get; set; } = typeof(StkTransferService);

    /// <inheritdoc />
    public override List<LocalBillLinkMapping> SubmitMappings { get; set; } = new List<LocalBillLinkMapping>()
    {
        new LocalBillLinkMapping() { LocalBillFiledName = "Date", ScanFiledName = "Date", ScanType = LocalBillLinkMappingScanType.Head },
        new LocalBillLinkMapping() { LocalBillFiledName = "BillType", ScanFiledName = "DestBillType", ScanType = LocalBillLinkMappingScanType.Head },
        new LocalBillLinkMapping() { LocalBillFiledName = "WarehouseId", ScanFiledName = "WareHouseId", ScanType = LocalBillLinkMappingScanType.Head },
        new LocalBillLinkMapping() { LocalBillFiledName = "Entries.MaterialId", ScanFiledName = "MaterialId", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping() { LocalBillFiledName = "Entries.SrcWhAreaId", ScanFiledName = "WhAreaId", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping() { LocalBillFiledName = "Entries.SrcWhLocId", ScanFiledName = "WhLocId", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping() { LocalBillFiledName = "Entries.DestWhAreaId", ScanFiledName = "DestWhAreaId", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping() { LocalBillFiledName = "Entries.DestWhLocId", ScanFiledName = "DestWhLocId", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping() { LocalBillFiledName = "Entries.BatchNo", ScanFiledName = "BatchNo", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping() { LocalBillFiledName = "Entries.ProduceDate", ScanFiledName = "ProduceDate", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping() { LocalBillFiledName = "Entries.ExpiryDate", ScanFiledName = "ExpiryDate", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping() { LocalBillFiledName = "Entries.Qty", ScanFiledName = "ScanQty", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping() { LocalBillFiledName = "Entries.UnitId", ScanFiledName = "UnitId", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping() { LocalBillFiledName = "Entries.SrcBillKey", ScanFiledName = "SrcBillKey", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping() { LocalBillFiledName = "Entries.SrcBillNo", ScanFiledName = "SrcBillNo", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping() { LocalBillFiledName = "Entries.SrcBillEntrySeq", ScanFiledName = "SrcBillEntrySeq", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping() { LocalBillFiledName = "Entries.SrcBillId", ScanFiledName = "SrcBillId", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping() { LocalBillFiledName = "Entries.SrcBillEntryId", ScanFiledName = "SrcBillEntryId", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping() { LocalBillFiledName = "Entries.SrcTaskId", ScanFiledName = "SrcTaskId", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping() { LocalBillFiledName = "Entries.SrcTaskEntryId", ScanFiledName = "SrcTaskEntryId", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping() { LocalBillFiledName = "Entries.OwnerId", ScanFiledName = "OwnerId", ScanType = LocalBillLinkMappingScanType.Detail },
    };

    /// <inheritdoc />
    public override string SourceEntryName { get; set; } = "Entries";

    /// <inheritdoc />
    public override string TargetEntryName { get; set; } = "Entries";

    /// <inheritdoc />
    public override string BarcodeEntryName { get; set; } = "BarcodeEntries";
}
