/*
 * Builds the red-offset submission for bills keyed "73_1Red", whose BillLink ties source key "73"
 * to destination key "1" with Rob set to -1. BillDataInitialization seeds the scan head date.
 * BillSchema describes the head, barcode and detail columns the device shows and edits.
 * CreateSubmitTable returns an empty table, and SetSubmitRowValue fills a row of it from the scan
 * head, EmpId, fixed values and summaryInfo. HandleLookupKey sends the plain "73_1" key to this
 * model.
 */
using Lanvirex.Application.Pda.Bill.Interface.Bill;
using Lanvirex.Application.Pda.Bill.Interface.Bill.K3Wise;
using Lanvirex.Application.Pda.Contract;
using System.Data;

namespace Lanvirex.Application.Pda.Bill.Model.Bill.Wise;

public class PdaWise73_1RedBillModel : PdaWiseBillModelBase
{
    /// <summary>
    /// Each model instance gets its own config, built from the private nested schema and params,
    /// and other code can reach them only through it. The setter is public, so SetSubmitRowValue
    /// reads the source key from whatever Config holds at submit time.
    /// </summary>
    public override PdaBillModelConfig Config { get; set; } = new PdaBillModelConfig
    {
        BillSchema = new BillSchema(),
        BillParams = new BillParams()
    };

    public PdaWise73_1RedBillModel(IServiceProvider serviceProvider) : base(serviceProvider)
    {
    }

    /// <summary>
    /// The key joins BillLink's SourceKey "73" and DestKey "1" with a Red suffix; HandleLookupKey
    /// maps the plain "73_1" to this same value.
    /// </summary>
    public override string Key => "73_1Red";


    /// <summary>
    /// 设置提交行值
    /// </summary>
    /// <param name="billData"></param>
    /// <param name="newRow"></param>
    /// <param name="scanHead"></param>
    /// <param name="summaryInfo"></param>
    public override void SetSubmitRowValue(PdaBillData billData, DataRow newRow, PdaScanHead scanHead, PdaSummaryInfo summaryInfo)
    {
        // Falls back to DateTime.Now.Date, today with the time part set to zero, when
        // scanHead.Date is null.
        newRow["FDate__0"] = scanHead.Date ?? DateTime.Now.Date;
        // The same EmpId goes into both FFManagerID__0 and FSManagerID__0.
        newRow["FFManagerID__0"] = EmpId;
        // This column and the other numeric constants below are written unchanged on every row;
        // nothing in the scan head or summary selects them.
        newRow["FISUpLoad__0"] = 1059;
        newRow["FPOMode__0"] = 36680;
        newRow["FPOStyle__0"] = 252;
        newRow["FSManagerID__0"] = EmpId;
        // SupplierId is one of the fields the DestHead supplier lookup maps, paired there with the
        // lookup's FItemId.
        newRow["FSupplyID__0"] = scanHead.SupplierId;
        newRow["FAuxPropID__1"] = 0;
        newRow["FChkPassItem__1"] = 1058;
        // Stock, location, unit, material, batch and shelf-life values come from
        // summaryInfo.Values, so each row carries the values of the one summary entry passed in,
        // not of the head.
        newRow["FDCSPID__1"] = summaryInfo.Values.StockLocId;
        newRow["FDCStockID__1"] = summaryInfo.Values.StockId;
        newRow["FPlanMode__1"] = 14036;
        newRow["FUnitID__1"] = summaryInfo.Values.UnitId;
        newRow["FItemId__1"] = summaryInfo.Values.MaterialId;
        newRow["FBatchNo__1"] = summaryInfo.Values.BatchNo;
        // When ProduceDate is null the cell gets DBNull.Value; the cast to object gives both sides
        // of ?? a common type so the coalesce compiles.
        newRow["FKFDate__1"] = (object)summaryInfo.Values.ProduceDate ?? DBNull.Value;
        newRow["FKFPeriod__1"] = summaryInfo.Values.ExpPeriod;
        // The quantity is negated for the red offset: a summary ScanQty of 5 is written as -5.
        newRow["Fauxqty__1"] = -summaryInfo.ScanQty;
        newRow["FSourceInterId__1"] = summaryInfo.Values.SourceBillId;
        // BillLink is expression-bodied, so each read builds a new PdaBillLink; with this class's
        // schema the value written is "73".
        newRow["FSourceTranType__1"] = Config.BillSchema.BillLink.SourceKey;
        newRow["FSourceEntryId__1"] = summaryInfo.Values.SourceBillEntryId;
        newRow["FSourceBillNo__1"] = summaryInfo.Values.SourceBillNo;
    }

    /// <summary>
    /// 创建提交表
    /// </summary>
    /// <returns></returns>
    public override DataTable CreateSubmitTable()
    {
        // Columns are added by name only, so each takes DataColumn's default string type. Every
        // name that SetSubmitRowValue assigns must be listed here, because setting a DataRow
        // column the table lacks throws an ArgumentException.
        return new DataTable
        {
            Columns =
            {
                "FDate__0",
                "FFManagerID__0",
                "FISUpLoad__0",
                "FPOMode__0",
                "FPOStyle__0",
                "FSManagerID__0",
                "FSupplyID__0",
                "FAuxPropID__1",
                "FChkPassItem__1",
                "FDCSPID__1",
                "FDCStockID__1",
                "FPlanMode__1",
                "FUnitID__1",
                "FItemId__1",
                "FBatchNo__1",
                "FKFDate__1",
                "FKFPeriod__1",
                "Fauxqty__1",
                "FSourceInterId__1",
                "FSourceTranType__1",
                "FSourceEntryId__1",
                "FSourceBillNo__1",
            }
        };
    }

    public override void BillDataInitialization(PdaBillData billData)
    {
        // Calling the base first means any value it sets for "date" is overwritten by today's date
        // on the next line.
        base.BillDataInitialization(billData);
        SetScanHeadValue(billData.TranId, "date", DateTime.Now.Date);
    }

    protected override string HandleLookupKey(string lookupKey)
    {
        // Requests for the plain "73_1" key are answered as "73_1Red", this model's own Key; any
        // other key goes to the base handling unchanged.
        if (lookupKey == "73_1") return "73_1Red";

        return base.HandleLookupKey(lookupKey);
    }

    /// <summary>
    /// Sets the operation type to 出库 (outbound) for this red bill; other parameters keep whatever
    /// PdaWiseBillModelParams sets.
    /// </summary>
    private class BillParams : PdaWiseBillModelParams
    {
        public BillParams()
        {
            OpType = BarOpType.出库;
        }
    }

    /// <summary>
    /// Every member is expression-bodied, so each read returns freshly built lists and objects;
    /// edits made to a returned list are gone on the next read.
    /// </summary>
    private class BillSchema : IPdaBillSchema
    {
        public List<PdaColumn> DestHead =>
        [
            new PdaColumn
            {
                // Of the two head columns only date binds directly, through FieldDataKey
                // ScanHead.Date. supplierName is filled through its t_Supplier lookup, whose
                // mappings pair SupplierId, SupplierNumber and SupplierName with the lookup's
                // FItemId, FNumber and FName.
                Fieldname = "date",
                Caption = L.Text["日期"],
                Type = "date",
                Readonly = false,
                IsShow = true,
                Lookup = null,
                FieldDataKey = "ScanHead.Date",
            },
            new PdaColumn
            {
                Fieldname = "supplierName",
                Caption = L.Text["供应商"],
                Type = "lookup",
                Readonly = false,
                IsShow = true,
                Lookup = new PdaLookup
                {
                    LookupKey = "t_Supplier",
                    LookupDataKey = "ScanHead.SupplierName",
                    LookupMappings =
                    [
                        new PdaLookupMapping("SupplierId", "FItemId"),
                        new PdaLookupMapping("SupplierNumber", "FNumber"),
                        new PdaLookupMapping("SupplierName", "FName"),
                    ]
                }
            }
        ];

        public List<PdaColumn> Barcode =>
        [
            new PdaColumn
            {
                // The id column is hidden and read-only. scanQty is the only editable barcode
                // column and is bound to BarcodeList.ScanQty. qty sits next to it read-only,
                // captioned as the barcode quantity.
                Fieldname = "id",
                Caption = L.Text["条形码内码"],
                Type = "string",
                Readonly = true,
                IsShow = false,
                Lookup = null
            },
            new PdaColumn
            {
                Fieldname = "barcode",
                Caption = L.Text["条形码"],
                Type = "string",
                Readonly = true,
                IsShow = true,
                Lookup = null
            },
            new PdaColumn
            {
                Fieldname = "materialNumber",
                Caption = L.Text["物料代码"],
                Type = "string",
                Readonly = true,
                IsShow = true,
                Lookup = null
            },
            new PdaColumn
            {
                Fieldname = "materialName",
                Caption = L.Text["物料名称"],
                Type = "string",
                Readonly = true,
                IsShow = true,
                Lookup = null
            },
            new PdaColumn
            {
                Fieldname = "stockName",
                Caption = L.Text["仓库名称"],
                Type = "string",
                Readonly = true,
                IsShow = true,
                Lookup = null
            },
            new PdaColumn
            {
                Fieldname = "scanQty",
                Caption = L.Text["数量"],
                Type = "number",
                Readonly = false,
                IsShow = true,
                Lookup = null,
                FieldDataKey = "BarcodeList.ScanQty",
            },
            new PdaColumn
            {
                Fieldname = "qty",
                Caption = L.Text["条码数量"],
                Type = "number",
                Readonly = true,
                IsShow = true,
                Lookup = null
            },
        ];

        /// <summary>
        /// Links source key "73" to destination key "1"; SourceKey is what SetSubmitRowValue copies
        /// into FSourceTranType__1 on each row it fills.
        /// </summary>
        public PdaBillLink BillLink => new PdaBillLink
        {
            SourceKey = "73",
            SourceTitle = L.Text["退料通知单"],
            DestKey = "1",
            DestTitle = L.Text["外购入库(红)"],
            Rob = -1,
        };

        /// <summary>
        /// Detail columns edited on the device: material, unit and stock are lookups, the names and
        /// location beside them are read-only, and scanQty binds to ScanDetail.ScanQty while qty
        /// shows the source quantity.
        /// </summary>
        public List<PdaColumn> BillDetail =>
        [
            new PdaColumn
            {
                // A t_ICItem pick fills the material fields and also the unit and the batch,
                // serial-number and shelf-life flags. A later pick in the unit column writes the
                // same UnitId, UnitNumber and UnitName again. A stock pick also sets StockLocId,
                // which SetSubmitRowValue writes to FDCSPID__1, since stockLocName has no lookup
                // of its own.
                Fieldname = "materialNumber",
                Caption = L.Text["物料代码"],
                Type = "lookup",
                Readonly = false,
                IsShow = true,
                Lookup = new PdaLookup
                {
                    LookupKey = "t_ICItem",
                    LookupDataKey = "ScanDetail.MaterialNumber",
                    LookupMappings =
                    [
                        new PdaLookupMapping("MaterialId", "FItemID"),
                        new PdaLookupMapping("MaterialNumber", "FItemNumber"),
                        new PdaLookupMapping("MaterialName", "FItemName"),
                        new PdaLookupMapping("UnitId", "FUnitId"),
                        new PdaLookupMapping("UnitNumber", "FUnitNumber"),
                        new PdaLookupMapping("UnitName", "FUnitName"),
                        new PdaLookupMapping("IsBatchManage", "FBatchManager"),
                        new PdaLookupMapping("IsSnManage", "FIsSnManage"),
                        new PdaLookupMapping("IsKfPeriod", "FISKFPeriod"),
                    ]
                }
            },
            new PdaColumn
            {
                Fieldname = "materialName",
                Caption = L.Text["物料名称"],
                Type = "string",
                Readonly = true,
                IsShow = true,
                Lookup = null
            },
            new PdaColumn
            {
                Fieldname = "unitName",
                Caption = L.Text["单位"],
                Type = "lookup",
                Readonly = false,
                IsShow = true,
                Lookup = new PdaLookup
                {
                    LookupKey = "t_MeasureUnit",
                    LookupDataKey = "ScanDetail.UnitName",
                    LookupMappings =
                    [
                        new PdaLookupMapping("UnitId", "FItemId"),
                        new PdaLookupMapping("UnitNumber", "FNumber"),
                        new PdaLookupMapping("UnitName", "FName"),
                    ]
                }
            },
            new PdaColumn
            {
                Fieldname = "stockName",
                Caption = L.Text["仓库名称"],
                Type = "lookup",
                Readonly = false,
                IsShow = true,
                Lookup = new PdaLookup
                {
                    LookupKey = "t_stock",
                    LookupDataKey = "ScanDetail.StockName",
                    LookupMappings =
                    [
                        new PdaLookupMapping("StockId", "StockId"),
                        new PdaLookupMapping("StockNumber", "StockNumber"),
                        new PdaLookupMapping("StockName", "StockName"),
                        new PdaLookupMapping("StockLocId", "StockLocId"),
                        new PdaLookupMapping("StockLocNumber", "StockLocNumber"),
                        new PdaLookupMapping("StockLocName", "StockLocName"),
                    ]
                }
            },
            new PdaColumn
            {
                Fieldname = "stockLocName",
                Caption = L.Text["仓位名称"],
                Type = "string",
                Readonly = true,
                IsShow = true,
                Lookup = null
            },
            new PdaColumn
            {
                Fieldname = "scanQty",
                Caption = L.Text["数量"],
                Type = "number",
                Readonly = false,
                IsShow = true,
                Lookup = null,
                FieldDataKey = "ScanDetail.ScanQty",
            },
            new PdaColumn
            {
                Fieldname = "qty",
                Caption = L.Text["源单数量"],
                Type = "number",
                Readonly = true,
                IsShow = true,
                Lookup = null
            },
        ];
    }
}
