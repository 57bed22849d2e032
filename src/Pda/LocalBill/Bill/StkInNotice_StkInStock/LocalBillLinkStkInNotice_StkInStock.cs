/*
 * Declares, as data only, how a stock-in notice is turned into a stock-in bill on the handheld.
 * Mappings copy source fields into scan head and detail rows. CalcMappings derive the open
 * quantity, and DetailContents chooses what each scanned row shows. BarcodeMappings store each
 * scanned barcode against the row. SubmitMappings and SubmitBillType build the stock-in bill that
 * is submitted. The class has no methods, so changing behaviour means editing these lists, and
 * every string must match a field name exactly, including its casing.
 */
using Lanvirex.Application.Pda.LocalBill.Link;

namespace Lanvirex.Application.Pda.LocalBill.Bill.StkInNotice_StkInStock;

/// <summary>
/// Configuration for one link between a source bill and a target bill. Every member is a settable
/// property that starts with a list literal, so each instance gets its own fresh lists.
/// </summary>
public class LocalBillLinkStkInNotice_StkInStock : LocalBillLinkParamBase
{
    /// <summary>
    /// The same string is the Key of PdaLocalBillStkInNotice_StkInStockModel, which pairs this
    /// configuration with that model.
    /// </summary>
    public override string Key { get; set; } = "StkInNotice_StkInStock";

    /// <summary>
    /// Bill type codes kept as they stand. The detail mapping from BillType to SrcBillKey carries
    /// one of these codes into each scanned row, and AfterSetSourceInfo in the model later looks
    /// that code up as a StkBillType Number.
    /// </summary>
    public override List<string> SourceBillTypes { get; set; } =
    [
        "SCTLD",
        "SCRKD",
        "QTRKD",
        "XSTHD",
        "KHTHD",
        "CGDD"
    ];

    /// <summary>
    /// Each entry copies the value at a dotted path on the source bill into a scan field, at head
    /// or detail scope. A path starting with "Entries." reads from the entry collection named by
    /// SourceEntryName. Some scan fields are fed from more than one path: SupplierId,
    /// SupplierNumber and SupplierName come from both "StkInNotice.Supplier.*" and the top-level
    /// Supplier fields. BillNo and Id are mapped at both head and detail scope. BillNo also feeds
    /// NoticeBillNo, and EsBillNo feeds both EsSrcBillNo and NoticeEsBillNo.
    /// </summary>
    public override List<LocalBillLinkMapping> Mappings { get; set; } =
    [
        new LocalBillLinkMapping { LocalBillFiledName = "BillNo", ScanFiledName = "SrcBillNo", ScanType = LocalBillLinkMappingScanType.Head },
        new LocalBillLinkMapping { LocalBillFiledName = "Id", ScanFiledName = "SrcBillId", ScanType = LocalBillLinkMappingScanType.Head },
        new LocalBillLinkMapping { LocalBillFiledName = "EsBillNo", ScanFiledName = "EsSrcBillNo", ScanType = LocalBillLinkMappingScanType.Head },

        new LocalBillLinkMapping
            { LocalBillFiledName = "StkInNotice.Supplier.Id", ScanFiledName = "SupplierId", ScanType = LocalBillLinkMappingScanType.Head },
        new LocalBillLinkMapping
            { LocalBillFiledName = "StkInNotice.Supplier.Number", ScanFiledName = "SupplierNumber", ScanType = LocalBillLinkMappingScanType.Head },
        new LocalBillLinkMapping
            { LocalBillFiledName = "StkInNotice.Supplier.Name", ScanFiledName = "SupplierName", ScanType = LocalBillLinkMappingScanType.Head },
        new LocalBillLinkMapping
            { LocalBillFiledName = "Entries.Material.Id", ScanFiledName = "MaterialId", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping
            { LocalBillFiledName = "Entries.Material.Number", ScanFiledName = "MaterialNumber", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping
            { LocalBillFiledName = "Entries.Material.Name", ScanFiledName = "MaterialName", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping
            { LocalBillFiledName = "Entries.WhArea.Id", ScanFiledName = "WhAreaId", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping
            { LocalBillFiledName = "Entries.WhArea.Number", ScanFiledName = "WhAreaNumber", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping
            { LocalBillFiledName = "Entries.WhArea.Name", ScanFiledName = "WhAreaName", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping
            { LocalBillFiledName = "Entries.BatchNo", ScanFiledName = "BatchNo", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping
            { LocalBillFiledName = "Entries.ProduceDate", ScanFiledName = "ProduceDate", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping
            { LocalBillFiledName = "Entries.Unit.Id", ScanFiledName = "UnitId", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping
            { LocalBillFiledName = "Entries.Unit.Number", ScanFiledName = "UnitNumber", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping
            { LocalBillFiledName = "Entries.Unit.Name", ScanFiledName = "UnitName", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping
            { LocalBillFiledName = "BillType", ScanFiledName = "SrcBillKey", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping
            { LocalBillFiledName = "BillNo", ScanFiledName = "SrcBillNo", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping
            { LocalBillFiledName = "Entries.Seq", ScanFiledName = "SrcBillEntrySeq", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping
            { LocalBillFiledName = "Id", ScanFiledName = "SrcBillId", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping
            { LocalBillFiledName = "Entries.EntryId", ScanFiledName = "SrcBillEntryId", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping
            { LocalBillFiledName = "Entries.OwnerId", ScanFiledName = "OwnerId", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping
            { LocalBillFiledName = "Entries.Owner.Number", ScanFiledName = "OwnerNumber", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping
            { LocalBillFiledName = "Entries.Owner.Name", ScanFiledName = "OwnerName", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping
            { LocalBillFiledName = "SupplierId", ScanFiledName = "SupplierId", ScanType = LocalBillLinkMappingScanType.Head },
        new LocalBillLinkMapping
            { LocalBillFiledName = "Supplier.Number", ScanFiledName = "SupplierNumber", ScanType = LocalBillLinkMappingScanType.Head },
        new LocalBillLinkMapping
            { LocalBillFiledName = "Supplier.Name", ScanFiledName = "SupplierName", ScanType = LocalBillLinkMappingScanType.Head },
        new LocalBillLinkMapping
            { LocalBillFiledName = "EsBillNo", ScanFiledName = "NoticeEsBillNo", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping
            { LocalBillFiledName = "BillNo", ScanFiledName = "NoticeBillNo", ScanType = LocalBillLinkMappingScanType.Detail }
    ];

    /// <summary>
    /// Only one derived value is configured: the detail scan field Qty.
    /// </summary>
    public override List<LocalBillQtyCalcMapping> CalcMappings { get; set; } =
    [
        new LocalBillQtyCalcMapping
        {
            // Qty is the field that DetailContents shows under the notice-quantity title, so the
            // value computed here is the one the operator sees.
            ScanFiledName = "Qty",
            ScanType = LocalBillLinkMappingScanType.Detail,
            CalcFieldNames =
            [
                new LocalBillCalcFieldMapping
                {
                    // Entries.Qty and Entries.InQty are both tagged Sub, so each enters the Qty
                    // result through the Sub operation. Changing either CalcType changes how that
                    // field contributes.
                    LocalBillFiledName = "Entries.Qty",
                    CalcType = LocalBillCalcType.Sub
                },
                new LocalBillCalcFieldMapping
                {
                    LocalBillFiledName = "Entries.InQty",
                    CalcType = LocalBillCalcType.Sub
                }
            ]
        }
    ];

    /// <summary>
    /// Columns shown for each scanned detail row. Col groups the items: batch, area and location
    /// are in group 1, and notice quantity and received quantity are in group 2. Each Title is
    /// localized when the instance is built, because property initializers run during construction,
    /// so the current language at that moment is kept.
    /// </summary>
    public override List<LocalBillContentInfo> DetailContents { get; set; } =
    [
        new LocalBillContentInfo
        {
            // WhLocName is listed here but none of the Mappings above fill it, so its value has to
            // come from somewhere other than those mappings.
            ScanFiledName = "BatchNo",
            Title = "批号".Localize().Text,
            Col = 1
        },
        new LocalBillContentInfo
        {
            ScanFiledName = "WhAreaName",
            Title = "库区".Localize().Text,
            Col = 1
        },
        new LocalBillContentInfo
        {
            ScanFiledName = "WhLocName",
            Title = "库位".Localize().Text,
            Col = 1
        },
        new LocalBillContentInfo
        {
            ScanFiledName = "Qty",
            Title = "通知数量".Localize().Text,
            Col = 2
        },
        new LocalBillContentInfo
        {
            ScanFiledName = "ScanQty",
            Title = "收货数量".Localize().Text,
            Col = 2
        }
    ];

    /// <summary>
    /// Fields copied from each scanned barcode into the barcode entry collection named by
    /// BarcodeEntryName.
    /// </summary>
    public override List<LocalBillLinkBarcodeMapping> BarcodeMappings { get; set; } =
    [
        new LocalBillLinkBarcodeMapping
        {
            // The barcode's own Id is saved as BarcodeId. ScanQty, the quantity entered at scan
            // time, is saved as Qty. The scanned amount, not the quantity printed on the label, is
            // what gets stored.
            ScanBarcodeName = "Id",
            SaveBarcodeName = "BarcodeId"
        },
        new LocalBillLinkBarcodeMapping
        {
            ScanBarcodeName = "MaterialId",
            SaveBarcodeName = "MaterialId"
        },
        new LocalBillLinkBarcodeMapping
        {
            ScanBarcodeName = "BatchNo",
            SaveBarcodeName = "BatchNo"
        },
        new LocalBillLinkBarcodeMapping
        {
            ScanBarcodeName = "ScanQty",
            SaveBarcodeName = "Qty"
        }
    ];

    /// <summary>
    /// The type that receives the built stock-in bill when it is submitted.
    /// </summary>
    public override Type SubmitBillType { get; set; } = typeof(StkInStockService);

    /// <summary>
    /// Builds the submitted bill from scan data, going the opposite way to Mappings. Entries.Qty
    /// takes ScanQty, so the submitted quantity is the received amount and not the notice quantity.
    /// WhLocId, ExpiryDate and AuxPropValueId are read here but are not filled by Mappings in this
    /// class.
    /// </summary>
    public override List<LocalBillLinkMapping> SubmitMappings { get; set; } =
    [
        new LocalBillLinkMapping
        {
            // Date is the head field that the model's BillDataInitialization sets to today's date.
            LocalBillFiledName = "Date",
            ScanFiledName = "Date",
            ScanType = LocalBillLinkMappingScanType.Head
        },
        new LocalBillLinkMapping
        {
            LocalBillFiledName = "SupplierId",
            ScanFiledName = "SupplierId",
            ScanType = LocalBillLinkMappingScanType.Head
        },
        new LocalBillLinkMapping
        {
            LocalBillFiledName = "BillType",
            ScanFiledName = "DestBillType",
            ScanType = LocalBillLinkMappingScanType.Head
        },
        new LocalBillLinkMapping
        {
            LocalBillFiledName = "WarehouseId",
            ScanFiledName = "WareHouseId",
            ScanType = LocalBillLinkMappingScanType.Head
        },
        new LocalBillLinkMapping
        {
            LocalBillFiledName = "Entries.MaterialId",
            ScanFiledName = "MaterialId",
            ScanType = LocalBillLinkMappingScanType.Detail
        },
        new LocalBillLinkMapping
        {
            LocalBillFiledName = "Entries.DestWhAreaId",
            ScanFiledName = "WhAreaId",
            ScanType = LocalBillLinkMappingScanType.Detail
        },
        new LocalBillLinkMapping
        {
            LocalBillFiledName = "Entries.DestWhLocId",
            ScanFiledName = "WhLocId",
            ScanType = LocalBillLinkMappingScanType.Detail
        },
        new LocalBillLinkMapping
        {
            LocalBillFiledName = "Entries.BatchNo",
            ScanFiledName = "BatchNo",
            ScanType = LocalBillLinkMappingScanType.Detail
        },
        new LocalBillLinkMapping
        {
            LocalBillFiledName = "Entries.ProduceDate",
            ScanFiledName = "ProduceDate",
            ScanType = LocalBillLinkMappingScanType.Detail
        },
        new LocalBillLinkMapping
        {
            LocalBillFiledName = "Entries.ExpiryDate",
            ScanFiledName = "ExpiryDate",
            ScanType = LocalBillLinkMappingScanType.Detail
        },
        new LocalBillLinkMapping
        {
            LocalBillFiledName = "Entries.Qty",
            ScanFiledName = "ScanQty",
            ScanType = LocalBillLinkMappingScanType.Detail
        },
        new LocalBillLinkMapping
        {
            LocalBillFiledName = "Entries.UnitId",
            ScanFiledName = "UnitId",
            ScanType = LocalBillLinkMappingScanType.Detail
        },
        new LocalBillLinkMapping
        {
            LocalBillFiledName = "Entries.SrcBillKey",
            ScanFiledName = "",
            ScanType = LocalBillLinkMappingScanType.Detail,
            DefaultValue = "StkInNotice"
        },
        new LocalBillLinkMapping
        {
            LocalBillFiledName = "Entries.SrcBillNo",
            ScanFiledName = "SrcBillNo",
            ScanType = LocalBillLinkMappingScanType.Detail
        },
        new LocalBillLinkMapping
        {
            LocalBillFiledName = "Entries.SrcBillEntrySeq",
            ScanFiledName = "SrcBillEntrySeq",
            ScanType = LocalBillLinkMappingScanType.Detail
        },
        new LocalBillLinkMapping
        {
            LocalBillFiledName = "Entries.SrcBillId",
            ScanFiledName = "SrcBillId",
            ScanType = LocalBillLinkMappingScanType.Detail
        },
        new LocalBillLinkMapping
        {
            LocalBillFiledName = "Entries.SrcBillEntryId",
            ScanFiledName = "SrcBillEntryId",
            ScanType = LocalBillLinkMappingScanType.Detail
        },
        new LocalBillLinkMapping
        {
            LocalBillFiledName = "Entries.OwnerId",
            ScanFiledName = "OwnerId",
            ScanType = LocalBillLinkMappingScanType.Detail
        },
        new LocalBillLinkMapping
        {
            LocalBillFiledName = "Entries.NoticeBillNo",
            ScanFiledName = "NoticeBillNo",
            ScanType = LocalBillLinkMappingScanType.Detail
        },
        new LocalBillLinkMapping
        {
            LocalBillFiledName = "Entries.NoticeEsBillNo",
            ScanFiledName = "NoticeEsBillNo",
            ScanType = LocalBillLinkMappingScanType.Detail
        },
        new LocalBillLinkMapping
        {
            LocalBillFiledName = "Entries.AuxPropValueId",
            ScanFiledName = "AuxPropValueId",
            ScanType = LocalBillLinkMappingScanType.Detail
        }
    ];

    /// <summary>
    /// SourceEntryName and TargetEntryName name the entry collection on each side, and they must
    /// match the "Entries." prefixes used in the mappings.
    /// </summary>
    public override string SourceEntryName { get; set; } = "Entries";
    public override string TargetEntryName { get; set; } = "Entries";
    /// <summary>
    /// Must match the collection that BarcodeMappings write into on the target bill.
    /// </summary>
    public override string BarcodeEntryName { get; set; } = "BarcodeEntries";
}
