/*
 * Builds the PDA bill model keyed "83_41", which submits transfer rows linked to a source bill of
 * type "83". Each scanned barcode carries an outgoing warehouse and location (the Stock* fields)
 * and an incoming one (the DcStock* fields). The user picks both through separate t_stock lookups
 * in the barcode grid, and both sets of names are listed in SummaryBillFields. SetSubmitRowValue
 * first checks that the row has a warehouse and that the incoming and outgoing locations differ.
 * It then writes both sides into columns declared by CreateSubmitTable. BillDataInitialization
 * only defaults the header date, so unlike the sales model nothing is required in the header.
 */
using Furion.Localization;
using Lanvirex.Application.Pda.Bill.Interface.Bill;
using Lanvirex.Application.Pda.Bill.Interface.Bill.K3Wise;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Application.Pda.Dto;
using Lanvirex.Application.Pda.Enum;
using Lanvirex.Core.Enum;
using System.Data;

namespace Lanvirex.Application.Pda.Bill.Model.Bill.Wise;

/// <summary>
///     PDA-WISE-单据模块 调拨单 - 83-41
/// </summary>
public class PdaWise83_41BillModel : PdaWiseBillModelBase
{
    /// <summary>
    ///     单据参数
    /// </summary>
    private class BillParams : PdaWiseBillModelParams
    {
        /// <summary>
        /// Transfer operation with FirstStockType.Select; the remaining parameters keep whatever
        /// PdaWiseBillModelParams sets.
        /// </summary>
        public BillParams()
        {
            OpType = BarOpType.Transfer;
            FirstStockType = FirstStockType.Select;
            // Field names for the summary: material, unit, batch, produce date, stock and location
            // on both sides, source bill ids and expiry period. The Stock* and DcStock* names
            // match the summaryInfo.Values members that SetSubmitRowValue compares and writes.
            SummaryBillFields = [
                new PdaSummaryBillField { FieldName = "MaterialId" },
                new PdaSummaryBillField { FieldName = "MaterialNumber" },
                new PdaSummaryBillField { FieldName = "MaterialName" },
                new PdaSummaryBillField { FieldName = "UnitId" },
                new PdaSummaryBillField { FieldName = "UnitNumber" },
                new PdaSummaryBillField { FieldName = "UnitName" },
                new PdaSummaryBillField { FieldName = "BatchNo" },
                new PdaSummaryBillField { FieldName = "ProduceDate" },
                new PdaSummaryBillField { FieldName = "StockId" },
                new PdaSummaryBillField { FieldName = "StockNumber" },
                new PdaSummaryBillField { FieldName = "StockName" },
                new PdaSummaryBillField { FieldName = "StockLocId" },
                new PdaSummaryBillField { FieldName = "StockLocNumber" },
                new PdaSummaryBillField { FieldName = "StockLocName" },

                new PdaSummaryBillField { FieldName = "SourceBillId" },
                new PdaSummaryBillField { FieldName = "SourceBillEntryId" },
                new PdaSummaryBillField { FieldName = "SourceBillKey" },
                new PdaSummaryBillField { FieldName = "ExpPeriod" },

                new PdaSummaryBillField { FieldName = "DcStockId" },
                new PdaSummaryBillField { FieldName = "DcStockNumber" },
                new PdaSummaryBillField { FieldName = "DcStockName" },
                new PdaSummaryBillField { FieldName = "DcStockLocId" },
                new PdaSummaryBillField { FieldName = "DcStockLocNumber" },
                new PdaSummaryBillField { FieldName = "DcStockLocName" },
            ];
        }
    }

    /// <summary>
    /// Properties are expression-bodied, so each read rebuilds the lists and looks up captions in
    /// the culture current at that read.
    /// </summary>
    private class BillSchema : IPdaBillSchema
    {
        /// <summary>
        /// Only the date is edited in the header; it is bound to ScanHead.Date, which
        /// SetSubmitRowValue writes to FDate__0 with today as the fallback.
        /// </summary>
        public List<PdaColumn> DestHead => [
            new()
            {
                Fieldname = "date",
                Caption = L.Text["日期"],
                Type = "date",
                Readonly = false,
                IsShow = true,
                Lookup = null,
                FieldDataKey = "ScanHead.Date"
            }
        ];

        /// <summary>
        /// Per-barcode grid. The two warehouse lookups query the same t_stock source with the same
        /// source fields but write into different prefixes: stockName fills Stock* and dcStockName
        /// fills DcStock*. The location name columns are read-only because each lookup fills the
        /// location together with its warehouse.
        /// </summary>
        public List<PdaColumn> Barcode => [
            new()
            {
                // Hidden column keeping the barcode's internal id next to the visible barcode
                // text.
                Fieldname = "id",
                Caption = L.Text["条形码内码"],
                Type = "string",
                Readonly = true,
                IsShow = false,
                Lookup = null
            },
            new()
            {
                Fieldname = "barcode",
                Caption = L.Text["条形码"],
                Type = "string",
                Readonly = true,
                IsShow = true,
                Lookup = null
            },
            new()
            {
                Fieldname = "materialNumber",
                Caption = L.Text["物料代码"],
                Type = "string",
                Readonly = true,
                IsShow = true,
                Lookup = null
            },
            new()
            {
                Fieldname = "materialName",
                Caption = L.Text["物料名称"],
                Type = "string",
                Readonly = true,
                IsShow = true,
                Lookup = null
            },
            new()
            {
                Fieldname = "stockName",
                Caption = L.Text["调出仓库名称"],
                Type = "lookup",
                Readonly = false,
                IsShow = true,
                Lookup = new PdaLookup
                {
                    LookupKey = "t_stock",
                    LookupDataKey = "BarcodeList.StockName",
                    LookupMappings = [
                        new PdaLookupMapping("StockId","StockId"),
                        new PdaLookupMapping("StockNumber","StockNumber"),
                        new PdaLookupMapping("StockName","StockName"),
                        new PdaLookupMapping("StockLocId","StockLocId"),
                        new PdaLookupMapping("StockLocNumber","StockLocNumber"),
                        new PdaLookupMapping("StockLocName","StockLocName"),
                    ]
                }
            },
            new()
            {
                Fieldname = "stockLocName",
                Caption = L.Text["调出仓位名称"],
                Type = "string",
                Readonly = true,
                IsShow = true,
                Lookup = null
            },

            new()
            {
                Fieldname = "dcStockName",
                Caption = L.Text["调入仓库名称"],
                Type = "lookup",
                Readonly = false,
                IsShow = true,
                Lookup = new PdaLookup
                {
                    LookupKey = "t_stock",
                    LookupDataKey = "BarcodeList.DcStockName",
                    LookupMappings = [
                        new PdaLookupMapping("DcStockId","StockId"),
                        new PdaLookupMapping("DcStockNumber","StockNumber"),
                        new PdaLookupMapping("DcStockName","StockName"),
                        new PdaLookupMapping("DcStockLocId","StockLocId"),
                        new PdaLookupMapping("DcStockLocNumber","StockLocNumber"),
                        new PdaLookupMapping("DcStockLocName","StockLocName"),
                    ]
                }
            },
            new()
            {
                Fieldname = "dcStockLocName",
                Caption = L.Text["调入仓位名称"],
                Type = "string",
                Readonly = true,
                IsShow = true,
                Lookup = null
            },
            new()
            {
                Fieldname = "scanQty",
                Caption = L.Text["数量"],
                Type = "number",
                Readonly = false,
                IsShow = true,
                Lookup = null,
                FieldDataKey = "BarcodeList.ScanQty"
            },
            new()
            {
                Fieldname = "qty",
                Caption = L.Text["条码数量"],
                Type = "number",
                Readonly = true,
                IsShow = true,
                Lookup = null
            }
        ];

        /// <summary>
        /// SourceKey "83" is written into FSourceTranType__1 on every row; together with DestKey it
        /// matches Key "83_41".
        /// </summary>
        public PdaBillLink BillLink => new()
        {
            SourceKey = "83",
            SourceTitle = L.Text["发货通知单"],
            DestKey = "41",
            DestTitle = L.Text["调拨单"],
            Rob = 1
        };

        /// <summary>
        ///     提交表的列
        /// </summary>
        public List<PdaColumn> BillDetail { get; }
    }

    public PdaWise83_41BillModel(IServiceProvider serviceProvider) : base(serviceProvider)
    {
    }

    /// <summary>
    /// One config per model instance; SetSubmitRowValue reads the source key back through
    /// Config.BillSchema.BillLink.
    /// </summary>
    public override PdaBillModelConfig Config { get; set; } = new()
    {
        BillSchema = new BillSchema(),
        BillParams = new BillParams()
    };

    public override string Key => "83_41";

    /// <summary>
    /// Validates before writing anything. PdaBarcodes must hold at least one entry or indexing [0]
    /// throws, and only that first barcode is inspected for warehouse information. Every failed
    /// check throws through Oops.Bah with a localised message.
    /// </summary>
    public override void SetSubmitRowValue(PdaBillData billData, DataRow newRow, PdaScanHead scanHead,
        PdaSummaryInfo summaryInfo)
    {
        //判断仓库是否一致
        if (string.IsNullOrEmpty(summaryInfo.PdaBarcodes[0].CalcBarcode.StockId) ||
            summaryInfo.PdaBarcodes[0].Barcode.StockId == "0")
            throw Oops.Bah(L.Text["条码没有仓库信息，请确认!"]);
        // Rejects a summarised outgoing StockId of "0".
        if (summaryInfo.Values.StockId == "0") throw Oops.Bah(L.Text["条码选择仓库，请确认!"]);
        // Source and target count as the same only when both warehouse and location ids match.
        // With StockId and DcStockId both "5" and both location ids "0" this throws, but
        // DcStockLocId "1" against StockLocId "0" passes, which lets stock move between locations
        // of one warehouse.
        if (summaryInfo.Values.DcStockId == summaryInfo.Values.StockId &&
            summaryInfo.Values.DcStockLocId == summaryInfo.Values.StockLocId)
            throw Oops.Bah(L.Text["条码[{0}]调入仓库[{1} - {2}]和调出仓库[{3} - {4}]不能相同!",
                summaryInfo.PdaBarcodes[0].Barcode, summaryInfo.Values.DcStockId, summaryInfo.Values.DcStockLocId,
                summaryInfo.Values.StockId, summaryInfo.Values.StockLocId]);

        // The __0 columns take EmpId and a fixed FRefType that are the same on every row; the __1
        // columns below come from this summary row.
        newRow["FFManagerID__0"] = EmpId; //业务员 
        newRow["FSManagerID__0"] = EmpId; //收货人 
        newRow["FRefType__0"] = 12561; //调拨单

        //------------------- 私有字段可单据变动 ------------------------

        newRow["FDate__0"] = scanHead.Date ?? DateTime.Now.Date;
        // Material, unit and quantity are written as summarised; ScanQty goes to Fauxqty__1.
        newRow["FItemId__1"] = summaryInfo.Values.MaterialId;
        newRow["FUnitId__1"] = summaryInfo.Values.UnitId;
        newRow["Fauxqty__1"] = summaryInfo.ScanQty;
        // The incoming side (DcStock*) goes to the FDC columns and the outgoing side to the FSC
        // columns below, whereas the sales outbound model 83_21 puts its only warehouse in the FDC
        // columns.
        newRow["FDCSPID__1"] = summaryInfo.Values.DcStockLocId;
        newRow["FDCStockID__1"] = summaryInfo.Values.DcStockId;
        // Outgoing warehouse and location come from the summarised values, which the user may
        // change through the stock lookup.
        newRow["FSCSPID__1"] = summaryInfo.Values.StockLocId;
        newRow["FSCStockID__1"] = summaryInfo.Values.StockId;
        newRow["FBatchNo__1"] = summaryInfo.Values.BatchNo;
        // A null produce date becomes DBNull.Value; the object cast lets ?? combine the date with
        // DBNull.
        newRow["FKFDate__1"] = summaryInfo.Values.ProduceDate ?? (object)DBNull.Value;
        newRow["FKFPeriod__1"] = summaryInfo.Values.ExpPeriod;

        //关联源单
        newRow["FSourceInterId__1"] = summaryInfo.Values.SourceBillId;
        newRow["FSourceTranType__1"] = Config.BillSchema.BillLink.SourceKey; //83 固定序号 必须柱SourceKey
        // Entry id and bill number complete the link to the source bill line whose header id is
        // SourceBillId.
        newRow["FSourceEntryId__1"] = summaryInfo.Values.SourceBillEntryId;
        newRow["FSourceBillNo__1"] = summaryInfo.Values.SourceBillNo;
    }

    public override DataTable CreateSubmitTable()
    {
        // Columns are added by name only, so each gets DataTable's default string type. Each of
        // the names SetSubmitRowValue writes must appear here, because a DataRow throws on an
        // undeclared column.
        var dt = new DataTable
        {
            Columns =
            {
                "FFManagerID__0",
                "FSManagerID__0",
                "FDate__0",
                "FRefType__0",

                "FItemId__1",
                "FUnitId__1",
                "Fauxqty__1",
                "FDCStockID__1",
                "FDCSPID__1",
                "FSCStockID__1",
                "FSCSPID__1",
                "FBatchNo__1",
                "FKFDate__1",
                "FKFPeriod__1",

                "FSourceInterId__1",
                "FSourceTranType__1",
                "FSourceEntryId__1",
                "FSourceBillNo__1"
            }
        };
        return dt;
    }

    public override void BillDataInitialization(PdaBillData billData)
    {
        // Base initialisation first, then the date defaults to today with the time cleared.
        base.BillDataInitialization(billData);

        SetScanHeadValue(billData.TranId, "date", DateTime.Now.Date);
    }
}
