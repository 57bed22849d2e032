/*
 * Supplies configuration rather than logic: it overrides the key, the source bill type list and
 * both field-mapping tables inherited from LocalBillLinkStkInNotice_StkInStock, and it declares no
 * methods. Mappings pairs a field of the local bill (LocalBillFiledName) with a field of the scan
 * record (ScanFiledName). SubmitMappings pairs scan-record fields with fields of the bill that is
 * submitted. Each pair is marked Head or Detail through ScanType. Whatever the base class does
 * with these properties sees these lists instead of its own.
 */
using Lanvirex.Application.Pda.LocalBill.Bill.StkInNotice_StkInStock;
using Lanvirex.Application.Pda.LocalBill.Link;

namespace Lanvirex.Application.Pda.LocalBill.Bill.StkInNotice_StkInStock_SCDD;

/// <summary>
/// Every property here is an override with both a setter and an initializer. Each instance
/// therefore starts with freshly built lists, and editing one instance's list leaves other
/// instances untouched. Callers can still replace or change the lists after construction.
/// </summary>
public class LocalBillLinkStkInNotice_StkInStock_SCDD : LocalBillLinkStkInNotice_StkInStock
{
    /// <summary>
    /// The key ends with the same SCDD text that is the only entry of SourceBillTypes below.
    /// </summary>
    public override string Key { get; set; } = "StkInNotice_StkInStock_SCDD";
    /// <summary>
    /// This is a one-element list, so SCDD is the only source bill type this class names. The
    /// setter lets code replace it later.
    /// </summary>
    public override List<string> SourceBillTypes { get; set; } = new List<string> { "SCDD" };

    /// <summary>
    /// Local-side names are dot paths into the local bill. A name starting with Entries. addresses
    /// a field of each entry, as in Entries.Material.Id, while a bare name such as BillNo or
    /// Supplier.Id addresses the bill itself. The scan side's ScanType does not always match that
    /// level. BillNo, Id, EsBillNo, BillType and the three Supplier paths are bill-level paths, yet
    /// they are paired with Detail scan fields. BaseProperty keeps the same name on both sides.
    /// </summary>
    public override List<LocalBillLinkMapping> Mappings { get; set; } =
        new List<LocalBillLinkMapping>
        {
            new()
            {
                // Several local fields appear in more than one pair. BillNo feeds SrcBillNo as
                // Head, SrcBillNo again as Detail, and NoticeBillNo as Detail. Id feeds SrcBillId
                // as both Head and Detail. EsBillNo feeds EsSrcBillNo as Head and NoticeEsBillNo
                // as Detail. The BillNo and Id pairs repeat the same names and differ only in
                // ScanType, so they are distinct entries in the list.
                LocalBillFiledName = "BillNo", ScanFiledName = "SrcBillNo",
                ScanType = LocalBillLinkMappingScanType.Head
            },
            new()
            {
                LocalBillFiledName = "Id", ScanFiledName = "SrcBillId",
                ScanType = LocalBillLinkMappingScanType.Head
            },
            new()
            {
                LocalBillFiledName = "EsBillNo", ScanFiledName = "EsSrcBillNo",
                ScanType = LocalBillLinkMappingScanType.Head
            },
            new()
            {
                LocalBillFiledName = "Entries.Material.Id", ScanFiledName = "MaterialId",
                ScanType = LocalBillLinkMappingScanType.Detail
            },
            new()
            {
                LocalBillFiledName = "Entries.Material.Number", ScanFiledName = "MaterialNumber",
                ScanType = LocalBillLinkMappingScanType.Detail
            },
            new()
            {
                LocalBillFiledName = "Entries.Material.Name", ScanFiledName = "MaterialName",
                ScanType = LocalBillLinkMappingScanType.Detail
            },
            new()
            {
                LocalBillFiledName = "Entries.WhArea.Id", ScanFiledName = "WhAreaId",
                ScanType = LocalBillLinkMappingScanType.Detail
            },
            new()
            {
                LocalBillFiledName = "Entries.WhArea.Number", ScanFiledName = "WhAreaNumber",
                ScanType = LocalBillLinkMappingScanType.Detail
            },
            new()
            {
                LocalBillFiledName = "Entries.WhArea.Name", ScanFiledName = "WhAreaName",
                ScanType = LocalBillLinkMappingScanType.Detail
            },
            new()
            {
                LocalBillFiledName = "Entries.BatchNo", ScanFiledName = "BatchNo",
                ScanType = LocalBillLinkMappingScanType.Detail
            },
            new()
            {
                LocalBillFiledName = "Entries.ProduceDate", ScanFiledName = "ProduceDate",
                ScanType = LocalBillLinkMappingScanType.Detail
            },
            new()
            {
                LocalBillFiledName = "Entries.Unit.Id", ScanFiledName = "UnitId",
                ScanType = LocalBillLinkMappingScanType.Detail
            },
            new()
            {
                LocalBillFiledName = "Entries.Unit.Number", ScanFiledName = "UnitNumber",
                ScanType = LocalBillLinkMappingScanType.Detail
            },
            new()
            {
                LocalBillFiledName = "Entries.Unit.Name", ScanFiledName = "UnitName",
                ScanType = LocalBillLinkMappingScanType.Detail
            },

            new()
            {
                LocalBillFiledName = "BillType", ScanFiledName = "SrcBillKey",
                ScanType = LocalBillLinkMappingScanType.Detail
            },
            new()
            {
                LocalBillFiledName = "BillNo", ScanFiledName = "SrcBillNo",
                ScanType = LocalBillLinkMappingScanType.Detail
            },
            new()
            {
                LocalBillFiledName = "Entries.Seq", ScanFiledName = "SrcBillEntrySeq",
                ScanType = LocalBillLinkMappingScanType.Detail
            },
            new()
            {
                LocalBillFiledName = "Id", ScanFiledName = "SrcBillId",
                ScanType = LocalBillLinkMappingScanType.Detail
            },
            new()
            {
                LocalBillFiledName = "Entries.EntryId", ScanFiledName = "SrcBillEntryId",
                ScanType = LocalBillLinkMappingScanType.Detail
            },
            new()
            {
                LocalBillFiledName = "Entries.OwnerId", ScanFiledName = "OwnerId",
                ScanType = LocalBillLinkMappingScanType.Detail
            },
            new()
            {
                LocalBillFiledName = "Entries.Owner.Number", ScanFiledName = "OwnerNumber",
                ScanType = LocalBillLinkMappingScanType.Detail
            },
            new()
            {
                LocalBillFiledName = "Entries.Owner.Name", ScanFiledName = "OwnerName",
                ScanType = LocalBillLinkMappingScanType.Detail
            },
            new()
            {
                LocalBillFiledName = "EsBillNo", ScanFiledName = "NoticeEsBillNo",
                ScanType = LocalBillLinkMappingScanType.Detail
            },
            new()
            {
                LocalBillFiledName = "BillNo", ScanFiledName = "NoticeBillNo",
                ScanType = LocalBillLinkMappingScanType.Detail
            },
            new()
            {
                LocalBillFiledName = "Entries.YieldQty", ScanFiledName = "YieldQty",
                ScanType = LocalBillLinkMappingScanType.Detail
            },
            new()
            {
                LocalBillFiledName = "Entries.WorkGroup", ScanFiledName = "WorkGroup",
                ScanType = LocalBillLinkMappingScanType.Detail
            },

            new()
            {
                LocalBillFiledName = "Supplier.Id", ScanFiledName = "SupplierId",
                ScanType = LocalBillLinkMappingScanType.Detail
            },
            new()
            {
                LocalBillFiledName = "Supplier.Number", ScanFiledName = "SupplierNumber",
                ScanType = LocalBillLinkMappingScanType.Detail
            },
            new()
            {
                LocalBillFiledName = "Supplier.Name", ScanFiledName = "SupplierName",
                ScanType = LocalBillLinkMappingScanType.Detail
            },

            new()
            {
                LocalBillFiledName = "BaseProperty", ScanFiledName = "BaseProperty",
                ScanType = LocalBillLinkMappingScanType.Head
            },
        };


    /// <summary>
    /// Local-side entry fields here are flat ids, such as Entries.MaterialId and Entries.UnitId,
    /// rather than the nested Entries.Material.Id paths used in Mappings. Some scan names change on
    /// the way, for example ScanQty to Entries.Qty and WhAreaId to Entries.DestWhAreaId. Date,
    /// DestBillType, WareHouseId, WhLocId, ExpiryDate and ScanQty are not filled by any pair in
    /// Mappings above. Entries.SrcBillKey has an empty scan field and carries DefaultValue
    /// StkInNotice instead. So although Mappings copies BillType into the SrcBillKey scan field, no
    /// pair here reads that field.
    /// </summary>
    public override List<LocalBillLinkMapping> SubmitMappings { get; set; } =
        new List<LocalBillLinkMapping>
        {
            new()
            {
                // SupplierId is read here as a Head scan field, while Mappings above fills it
                // through a Detail pair.
                LocalBillFiledName = "Date", ScanFiledName = "Date",
                ScanType = LocalBillLinkMappingScanType.Head
            },
            new()
            {
                LocalBillFiledName = "SupplierId", ScanFiledName = "SupplierId",
                ScanType = LocalBillLinkMappingScanType.Head
            },
            new()
            {
                LocalBillFiledName = "BillType", ScanFiledName = "DestBillType",
                ScanType = LocalBillLinkMappingScanType.Head
            },
            new()
            {
                LocalBillFiledName = "WarehouseId", ScanFiledName = "WareHouseId",
                ScanType = LocalBillLinkMappingScanType.Head
            },
            new()
            {
                LocalBillFiledName = "Entries.MaterialId", ScanFiledName = "MaterialId",
                ScanType = LocalBillLinkMappingScanType.Detail
            },
            new()
            {
                LocalBillFiledName = "Entries.DestWhAreaId", ScanFiledName = "WhAreaId",
                ScanType = LocalBillLinkMappingScanType.Detail
            },
            new()
            {
                LocalBillFiledName = "Entries.DestWhLocId", ScanFiledName = "WhLocId",
                ScanType = LocalBillLinkMappingScanType.Detail
            },
            new()
            {
                LocalBillFiledName = "Entries.BatchNo", ScanFiledName = "BatchNo",
                ScanType = LocalBillLinkMappingScanType.Detail
            },
            new()
            {
                LocalBillFiledName = "Entries.ProduceDate", ScanFiledName = "ProduceDate",
                ScanType = LocalBillLinkMappingScanType.Detail
            },
            new()
            {
                LocalBillFiledName = "Entries.ExpiryDate", ScanFiledName = "ExpiryDate",
                ScanType = LocalBillLinkMappingScanType.Detail
            },
            new()
            {
                LocalBillFiledName = "Entries.Qty", ScanFiledName = "ScanQty",
                ScanType = LocalBillLinkMappingScanType.Detail
            },
            new()
            {
                LocalBillFiledName = "Entries.UnitId", ScanFiledName = "UnitId",
                ScanType = LocalBillLinkMappingScanType.Detail
            },
            new()
            {
                LocalBillFiledName = "Entries.SrcBillKey", ScanFiledName = "",
                ScanType = LocalBillLinkMappingScanType.Detail,
                DefaultValue = "StkInNotice"
            },
            new()
            {
                LocalBillFiledName = "Entries.SrcBillNo", ScanFiledName = "SrcBillNo",
                ScanType = LocalBillLinkMappingScanType.Detail
            },
            new()
            {
                LocalBillFiledName = "Entries.SrcBillEntrySeq", ScanFiledName = "SrcBillEntrySeq",
                ScanType = LocalBillLinkMappingScanType.Detail
            },
            new()
            {
                LocalBillFiledName = "Entries.SrcBillId", ScanFiledName = "SrcBillId",
                ScanType = LocalBillLinkMappingScanType.Detail
            },
            new()
            {
                LocalBillFiledName = "Entries.SrcBillEntryId", ScanFiledName = "SrcBillEntryId",
                ScanType = LocalBillLinkMappingScanType.Detail
            },
            new()
            {
                LocalBillFiledName = "Entries.OwnerId", ScanFiledName = "OwnerId",
                ScanType = LocalBillLinkMappingScanType.Detail
            },
            new()
            {
                LocalBillFiledName = "Entries.NoticeBillNo", ScanFiledName = "NoticeBillNo",
                ScanType = LocalBillLinkMappingScanType.Detail
            },
            new()
            {
                LocalBillFiledName = "Entries.NoticeEsBillNo", ScanFiledName = "NoticeEsBillNo",
                ScanType = LocalBillLinkMappingScanType.Detail
            },
            new()
            {
                LocalBillFiledName = "Entries.YieldQty", ScanFiledName = "YieldQty",
                ScanType = LocalBillLinkMappingScanType.Detail
            },
            new()
            {
                LocalBillFiledName = "Entries.WorkGroup", ScanFiledName = "WorkGroup",
                ScanType = LocalBillLinkMappingScanType.Detail
            },
            
            new()
            {
                LocalBillFiledName = "BaseProperty", ScanFiledName = "BaseProperty",
                ScanType = LocalBillLinkMappingScanType.Head
            },
        };

}
