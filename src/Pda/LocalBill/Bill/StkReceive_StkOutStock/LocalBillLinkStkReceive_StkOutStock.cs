/*
 * Declares, as data only, how a StkReceive receipt bill is linked into a PDA scan session that
 * produces an StkOutStock bill. Pairs of field names say which source bill paths fill head and
 * detail scan fields, which barcode fields are copied into new rows, which entry fields take part
 * in a row's quantity, which values show after a scan and which scan fields feed the submitted
 * bill. Dotted paths such as "Entries.Material.Id" walk from the bill into its entry collection,
 * whose name is given by SourceEntryName. No method here reads these lists; they only override
 * properties of LocalBillLinkParamBase.
 */
using Lanvirex.Application.Pda.LocalBill.Link;

namespace Lanvirex.Application.Pda.LocalBill.Bill.StkReceive_StkOutStock;

/// <summary>
/// Every member is an overridden property with an initializer, so each instance starts with its own
/// lists, which the public setters can still replace. In Mappings, Head entries fill single
/// scan-head fields and Detail entries fill per-row fields. BillNo and Id appear under both kinds.
/// The supplier head fields are listed twice, once from the "StkReceive.Supplier" path and once
/// from the bill's own "Supplier" path, and both target the scan names SupplierId, SupplierNumber
/// and SupplierName. Warehouse area and location go to the source-side names SrcWhArea* and
/// SrcWhLoc*.
/// </summary>
public class LocalBillLinkStkReceive_StkOutStock : LocalBillLinkParamBase
{
    /// <summary>
    /// Holds the same string as the Key of PdaLocalBillStkReceive_StkOutStockModel, so keep the two
    /// equal when renaming either.
    /// </summary>
    public override string Key { get; set; } = "StkReceive_StkOutStock";


    /// <summary>
    /// GetBillForBillNo in the model accepts a receipt only when its BillType is in this list,
    /// checked with SourceBillTypes.Contains. An empty list would make every bill-number lookup
    /// there return null.
    /// </summary>
    public override List<string> SourceBillTypes { get; set; } = new List<string>() { "CGSH", "WWCGSH" };

    #region 主体映射

    /// <summary>
    /// 本地单据和扫描字段之间的映射关系，key对应的值为扫描数据字段名
    /// </summary>
    public override List<LocalBillLinkMapping> Mappings { get; set; } = new()
    {
        new LocalBillLinkMapping() { LocalBillFiledName = "BillNo", ScanFiledName = "SrcBillNo", ScanType = LocalBillLinkMappingScanType.Head },
        new LocalBillLinkMapping() { LocalBillFiledName = "Id", ScanFiledName = "SrcBillId", ScanType = LocalBillLinkMappingScanType.Head },
        new LocalBillLinkMapping() { LocalBillFiledName = $"StkReceive.Supplier.Id", ScanFiledName = "SupplierId", ScanType = LocalBillLinkMappingScanType.Head },
        new LocalBillLinkMapping() { LocalBillFiledName = $"StkReceive.Supplier.Number", ScanFiledName = "SupplierNumber", ScanType = LocalBillLinkMappingScanType.Head },
        new LocalBillLinkMapping() { LocalBillFiledName = $"StkReceive.Supplier.Name", ScanFiledName = "SupplierName", ScanType = LocalBillLinkMappingScanType.Head },

        new LocalBillLinkMapping() { LocalBillFiledName = $"Entries.Material.Id", ScanFiledName = "MaterialId", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping() { LocalBillFiledName = $"Entries.Material.Number", ScanFiledName = "MaterialNumber", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping() { LocalBillFiledName = $"Entries.Material.Name", ScanFiledName = "MaterialName", ScanType = LocalBillLinkMappingScanType.Detail },

        new LocalBillLinkMapping() { LocalBillFiledName = $"Entries.WhArea.Id", ScanFiledName = "SrcWhAreaId", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping() { LocalBillFiledName = $"Entries.WhArea.Number", ScanFiledName = "SrcWhAreaNumber", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping() { LocalBillFiledName = $"Entries.WhArea.Name", ScanFiledName = "SrcWhAreaName", ScanType = LocalBillLinkMappingScanType.Detail },

        new LocalBillLinkMapping() { LocalBillFiledName = $"Entries.WhLoc.Id", ScanFiledName = "SrcWhLocId", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping() { LocalBillFiledName = $"Entries.WhLoc.Number", ScanFiledName = "SrcWhLocNumber", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping() { LocalBillFiledName = $"Entries.WhLoc.Name", ScanFiledName = "SrcWhLocName", ScanType = LocalBillLinkMappingScanType.Detail },

        new LocalBillLinkMapping() { LocalBillFiledName = $"Entries.BatchNo", ScanFiledName = "BatchNo", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping() { LocalBillFiledName = $"Entries.ProduceDate", ScanFiledName = "ProduceDate", ScanType = LocalBillLinkMappingScanType.Detail },

        new LocalBillLinkMapping() { LocalBillFiledName = $"Entries.Unit.Id", ScanFiledName = "UnitId", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping() { LocalBillFiledName = $"Entries.Unit.Number", ScanFiledName = "UnitNumber", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping() { LocalBillFiledName = $"Entries.Unit.Name", ScanFiledName = "UnitName", ScanType = LocalBillLinkMappingScanType.Detail },

        new LocalBillLinkMapping() { LocalBillFiledName = $"BillType", ScanFiledName = "SrcBillKey", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping() { LocalBillFiledName = $"BillNo", ScanFiledName = "SrcBillNo", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping() { LocalBillFiledName = $"Entries.Seq", ScanFiledName = "SrcBillEntrySeq", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping() { LocalBillFiledName = $"Id", ScanFiledName = "SrcBillId", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping() { LocalBillFiledName = $"Entries.EntryId", ScanFiledName = "SrcBillEntryId", ScanType = LocalBillLinkMappingScanType.Detail },

        new LocalBillLinkMapping() { LocalBillFiledName = $"Entries.OwnerId", ScanFiledName = "OwnerId", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping() { LocalBillFiledName = $"Entries.Owner.Number", ScanFiledName = "OwnerNumber", ScanType = LocalBillLinkMappingScanType.Detail },
        new LocalBillLinkMapping() { LocalBillFiledName = $"Entries.Owner.Name", ScanFiledName = "OwnerName", ScanType = LocalBillLinkMappingScanType.Detail },
        
        
        new LocalBillLinkMapping() { LocalBillFiledName = $"SupplierId", ScanFiledName = "SupplierId", ScanType = LocalBillLinkMappingScanType.Head },
        new LocalBillLinkMapping() { LocalBillFiledName = $"Supplier.Number", ScanFiledName = "SupplierNumber", ScanType = LocalBillLinkMappingScanType.Head },
        new LocalBillLinkMapping() { LocalBillFiledName = $"Supplier.Name", ScanFiledName = "SupplierName", ScanType = LocalBillLinkMappingScanType.Head }
    };

    #endregion

    #region 详细表单数量计算

    /// <summary>
    /// Defines how the per-row scan field Qty is derived from three entry fields, Entries.Qty,
    /// Entries.ReturnQty and Entries.InQty, each tagged LocalBillCalcType.Sub. The arithmetic for
    /// Sub is applied by whatever consumes this list. Adding or removing a field here changes which
    /// quantities take part.
    /// </summary>
    public override List<LocalBillQtyCalcMapping> CalcMappings { get; set; } = new()
    {
        new LocalBillQtyCalcMapping()
        {
            // Target of the calculation. This same Qty field is the one DetailContents shows under
            // the 收货数量 (received quantity) title.
            ScanFiledName = "Qty",
            ScanType = LocalBillLinkMappingScanType.Detail,
            CalcFieldNames = new() { new() { LocalBillFiledName = "Entries.Qty", CalcType = LocalBillCalcType.Sub },
                new() { LocalBillFiledName = "Entries.ReturnQty", CalcType = LocalBillCalcType.Sub },
                new() { LocalBillFiledName = "Entries.InQty", CalcType = LocalBillCalcType.Sub }}
        }
    };

    #endregion

    #region 条码表单内容展示列配置（用于扫描条码后左下方展示）

    /// <summary>
    /// Values shown for a row after a barcode is scanned. Col groups them: batch, warehouse and
    /// location share 1, and the two quantities share 2.
    /// </summary>
    public override List<LocalBillContentInfo> DetailContents { get; set; } = new()
    {
        new LocalBillContentInfo()
        {
            // ScanFiledName must name a detail scan field for a value to appear. BatchNo is filled
            // from Entries.BatchNo by Mappings and copied from the barcode by BarcodeMappings.
            ScanFiledName = "BatchNo",
            Title = "批号",
            Col = 1
        },
        new LocalBillContentInfo()
        {
            ScanFiledName = "WhAreaName",
            Title = "仓库",
            Col = 1
        },
        new LocalBillContentInfo()
        {
            ScanFiledName = "WhLocName",
            Title = "仓位",
            Col = 1
        },
        new LocalBillContentInfo()
        {
            ScanFiledName = "Qty",
            Title = "收货数量",
            Col = 2
        },
        new LocalBillContentInfo()
        {
            ScanFiledName = "ScanQty",
            Title = "退料数量",
            Col = 2
        }
    };

    #endregion

    #region 明细新增行映射

    // 新增分录行时，根据该映射设置分录行值
    public override List<LocalBillLinkBarcodeMapping>
        BarcodeMappings
    {
        // Used when a scanned barcode adds a detail row. Each pair copies the barcode's
        // ScanBarcodeName value into the row field SaveBarcodeName.
        get;
        set;
    } = new()
    {
        new LocalBillLinkBarcodeMapping()
        {
            // The barcode's own Id is stored as BarcodeId, so the row can be traced to its
            // barcode. ScanQty, the quantity editable in the schema's scanQty column, is saved as
            // Qty instead of the barcode's own Qty.
            ScanBarcodeName = "Id",
            SaveBarcodeName = "BarcodeId"
        },
        new LocalBillLinkBarcodeMapping()
        {
            ScanBarcodeName = "MaterialId",
            SaveBarcodeName = "MaterialId"
        },
        new LocalBillLinkBarcodeMapping()
        {
            ScanBarcodeName = "BatchNo",
            SaveBarcodeName = "BatchNo"
        },
        new LocalBillLinkBarcodeMapping()
        {
            ScanBarcodeName = "ScanQty",
            SaveBarcodeName = "Qty"
        }
    };

    #endregion

    #region 提交保存数据配置 - 新增数据到库

    /// <summary>
    /// Type of the service that receives the submitted bill; SubmitMappings below fills that bill's
    /// fields. In SubmitMappings the target field is on the left and the scan field on the right.
    /// Scanned WhAreaId and WhLocId become DestWhAreaId and DestWhLocId, SrcWhAreaId and SrcWhLocId
    /// are kept as they are, and Entries.Qty takes ScanQty. Entries.SrcBillKey has an empty
    /// ScanFiledName and DefaultValue "StkReceive", so its value can only come from DefaultValue.
    /// </summary>
    public override Type SubmitBillType { get; set; } = typeof(StkOutStockService);

    /// <summary>
    /// 提交参数配置
    /// </summary>
    public override List<LocalBillLinkMapping> SubmitMappings { get; set; }
        = new()
        {
            new LocalBillLinkMapping() { LocalBillFiledName = $"Date", ScanFiledName = "Date", ScanType = LocalBillLinkMappingScanType.Head },
            new LocalBillLinkMapping() { LocalBillFiledName = $"SupplierId", ScanFiledName = "SupplierId", ScanType = LocalBillLinkMappingScanType.Head },
            new LocalBillLinkMapping() { LocalBillFiledName = $"BillType", ScanFiledName = "DestBillType", ScanType = LocalBillLinkMappingScanType.Head },
            new LocalBillLinkMapping() { LocalBillFiledName = $"WarehouseId", ScanFiledName = "WareHouseId", ScanType = LocalBillLinkMappingScanType.Head },

            new LocalBillLinkMapping() { LocalBillFiledName = $"Entries.MaterialId", ScanFiledName = "MaterialId", ScanType = LocalBillLinkMappingScanType.Detail },
            new LocalBillLinkMapping() { LocalBillFiledName = $"Entries.SrcWhAreaId", ScanFiledName = "SrcWhAreaId", ScanType = LocalBillLinkMappingScanType.Detail },
            new LocalBillLinkMapping() { LocalBillFiledName = $"Entries.SrcWhLocId", ScanFiledName = "SrcWhLocId", ScanType = LocalBillLinkMappingScanType.Detail },
            new LocalBillLinkMapping() { LocalBillFiledName = $"Entries.DestWhAreaId", ScanFiledName = "WhAreaId", ScanType = LocalBillLinkMappingScanType.Detail },
            new LocalBillLinkMapping() { LocalBillFiledName = $"Entries.DestWhLocId", ScanFiledName = "WhLocId", ScanType = LocalBillLinkMappingScanType.Detail },
            new LocalBillLinkMapping() { LocalBillFiledName = $"Entries.BatchNo", ScanFiledName = "BatchNo", ScanType = LocalBillLinkMappingScanType.Detail },
            new LocalBillLinkMapping() { LocalBillFiledName = $"Entries.ProduceDate", ScanFiledName = "ProduceDate", ScanType = LocalBillLinkMappingScanType.Detail },
            new LocalBillLinkMapping() { LocalBillFiledName = $"Entries.ExpiryDate", ScanFiledName = "ExpiryDate", ScanType = LocalBillLinkMappingScanType.Detail },
            new LocalBillLinkMapping() { LocalBillFiledName = $"Entries.Qty", ScanFiledName = "ScanQty", ScanType = LocalBillLinkMappingScanType.Detail },
            new LocalBillLinkMapping() { LocalBillFiledName = $"Entries.UnitId", ScanFiledName = "UnitId", ScanType = LocalBillLinkMappingScanType.Detail },

            new LocalBillLinkMapping() { LocalBillFiledName = $"Entries.SrcBillKey", ScanFiledName = "", DefaultValue = "StkReceive" , ScanType = LocalBillLinkMappingScanType.Detail },
            new LocalBillLinkMapping() { LocalBillFiledName = $"Entries.SrcBillNo", ScanFiledName = "SrcBillNo", ScanType = LocalBillLinkMappingScanType.Detail },
            new LocalBillLinkMapping() { LocalBillFiledName = $"Entries.SrcBillEntrySeq", ScanFiledName = "SrcBillEntrySeq", ScanType = LocalBillLinkMappingScanType.Detail },
            new LocalBillLinkMapping() { LocalBillFiledName = $"Entries.SrcBillId", ScanFiledName = "SrcBillId", ScanType = LocalBillLinkMappingScanType.Detail },
            new LocalBillLinkMapping() { LocalBillFiledName = $"Entries.SrcBillEntryId", ScanFiledName = "SrcBillEntryId", ScanType = LocalBillLinkMappingScanType.Detail },
            new LocalBillLinkMapping() { LocalBillFiledName = $"Entries.OwnerId", ScanFiledName = "OwnerId", ScanType = LocalBillLinkMappingScanType.Detail },
        };

    #endregion


    /// <summary>
    /// Both the source receipt and the target bill keep their detail rows in a collection named
    /// Entries, which is the prefix of the dotted paths above.
    /// </summary>
    public override string SourceEntryName { get; set; } = "Entries";
    public override string TargetEntryName { get; set; } = "Entries";

    /// <summary>
    /// Scanned barcodes are held in a separate collection, BarcodeEntries, apart from the detail
    /// entries.
    /// </summary>
    public override string BarcodeEntryName { get; set; } = "BarcodeEntries";
}
