/*
 * Builds the PDA bill model keyed "83_21". It turns scanned barcodes linked to a source bill of
 * type "83" into submit rows for destination type "21", captioned as a delivery notice feeding a
 * sales outbound bill. BillSchema supplies the header and barcode columns the PDA shows, and its
 * lookups fill scan-head fields such as CustomerId and FMarketingStyle. BillDataInitialization
 * defaults the date, and AfterSetSourceInfo fills marketing style and customer once a source bill
 * is linked. SetSubmitRowValue then writes one summary row into columns that CreateSubmitTable
 * declares, so those two column lists must stay in step.
 */
using Furion.Localization;
using Lanvirex.Application.Pda.Bill.Interface.Bill;
using Lanvirex.Application.Pda.Bill.Interface.Bill.K3Wise;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Core.Enum;
using System.Data;

namespace Lanvirex.Application.Pda.Bill.Model.Bill.Wise;

/// <summary>
///     销售出库单
/// </summary>
public class PdaWise83_21BillModel : PdaWiseBillModelBase
{
    /// <summary>
    ///     单据参数 - 83-21
    /// </summary>
    private class BillParams : PdaWiseBillModelParams
    {
        /// <summary>
        /// Marks this bill as an outbound operation; every other parameter keeps whatever
        /// PdaWiseBillModelParams sets.
        /// </summary>
        public BillParams()
        {
            OpType = BarOpType.出库;
        }
    }

    /// <summary>
    /// Every property here is expression-bodied, so each read builds fresh lists and objects and
    /// re-evaluates L.Text, giving captions in the culture current at that read.
    /// </summary>
    private class BillSchema : IPdaBillSchema
    {
        /// <summary>
        /// Header fields edited on the PDA. The first name in each lookup mapping is the scan-head
        /// key read back later: CustomerId and FMarketingStyle are what SetSubmitRowValue requires
        /// and copies to FSupplyId__0 and FMarketingStyle__0.
        /// </summary>
        public List<PdaColumn> DestHead => [
            new()
            {
                // Bound to ScanHead.Date, the value SetSubmitRowValue writes to FDate__0, falling
                // back to today when it is null.
                Fieldname = "date",
                Caption = L.Text["日期"],
                Type = "date",
                Readonly = false,
                IsShow = true,
                Lookup = null,
                FieldDataKey = "ScanHead.Date"
            },
            new()
            {
                Fieldname = "customerName",
                Caption = L.Text["购货单位"],
                Type = "lookup",
                Readonly = false,
                IsShow = true,
                Lookup = new PdaLookup
                {
                    LookupKey = "t_Organization",
                    LookupDataKey = "ScanHead.CustomerName",
                    LookupMappings = [
                        new PdaLookupMapping("CustomerId", "FItemId"),
                        new PdaLookupMapping("CustomerNumber", "FNumber"),
                        new PdaLookupMapping("CustomerName", "FName")
                    ]
                },
            },
            new()
            {
                Fieldname = "fMarketingStyleName",
                Caption = L.Text["销售业务类型"],
                Type = "lookup",
                Readonly = false,
                IsShow = true,
                Lookup = new PdaLookup
                {
                    LookupKey = "t_submessage106",
                    LookupDataKey = "ScanHead.FMarketingStyleName",
                    LookupMappings = [
                        new PdaLookupMapping("FMarketingStyle", "FItemId"),
                        new PdaLookupMapping("FMarketingStyleNumber", "FNumber"),
                        new PdaLookupMapping("FMarketingStyleName", "FName"),
                    ]
                },
            }];

        /// <summary>
        /// Per-barcode grid; only scanQty is editable, and it is bound to BarcodeList.ScanQty,
        /// while qty shows the barcode's own quantity read-only next to it.
        /// </summary>
        public List<PdaColumn> Barcode => [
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
                Caption = L.Text["仓库名称"],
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
            }];

        /// <summary>
        /// SourceKey "83" is also written into FSourceTranType__1 on every submit row, and
        /// SourceKey with DestKey matches Key "83_21".
        /// </summary>
        public PdaBillLink BillLink => new()
        {
            SourceKey = "83",
            SourceTitle = L.Text["发货通知单"],
            DestKey = "21",
            DestTitle = L.Text["销售出库"],
            Rob = 1
        };

        /// <summary>
        ///     提交表的列
        /// </summary>
        public List<PdaColumn> BillDetail { get; }
    }

    public PdaWise83_21BillModel(IServiceProvider serviceProvider) : base(serviceProvider)
    {
    }

    /// <summary>
    /// One config per model instance; SetSubmitRowValue reads the link through
    /// Config.BillSchema.BillLink rather than a literal, so changing SourceKey here changes the
    /// submitted rows too.
    /// </summary>
    public override PdaBillModelConfig Config { get; set; } = new()
    {
        BillSchema = new BillSchema(),
        BillParams = new BillParams()
    };

    public override string Key => "83_21";

    public override void SetSubmitRowValue(PdaBillData billData, DataRow newRow, PdaScanHead scanHead,
        PdaSummaryInfo summaryInfo)
    {
        // Both manager columns take the same EmpId from the base. Columns ending in __0 get values
        // that are the same on every row; those ending in __1 come from this row's summaryInfo.
        newRow["FFManagerID__0"] = EmpId; //业务员 
        newRow["FSManagerID__0"] = EmpId; //收货人 

        //------------------- 私有字段可单据变动 ------------------------

        newRow["FDate__0"] = scanHead.Date ?? DateTime.Now.Date;
        // Values holds the grouped fields of this summary row, and ScanQty is its quantity, which
        // goes to Fauxqty__1.
        newRow["FItemId__1"] = summaryInfo.Values.MaterialId;
        newRow["FUnitId__1"] = summaryInfo.Values.UnitId;
        newRow["Fauxqty__1"] = summaryInfo.ScanQty;
        // For this outbound bill the one warehouse and location go into the FDC columns.
        newRow["FDCSPID__1"] = summaryInfo.Values.StockLocId;
        newRow["FDCStockID__1"] = summaryInfo.Values.StockId;

        //关联源单
        newRow["FSourceInterId__1"] = summaryInfo.Values.SourceBillId;
        newRow["FSourceTranType__1"] = Config.BillSchema.BillLink.SourceKey; //83 固定序号 必须柱SourceKey
        newRow["FSourceEntryId__1"] = summaryInfo.Values.SourceBillEntryId;
        newRow["FSourceBillNo__1"] = summaryInfo.Values.SourceBillNo;
        newRow["FBatchNo__1"] = summaryInfo.Values.BatchNo;
        // A null produce date is stored as DBNull.Value; the object cast lets ?? combine the date
        // with DBNull.
        newRow["FKFDate__1"] = summaryInfo.Values.ProduceDate ?? (object)DBNull.Value;
        newRow["FKFPeriod__1"] = summaryInfo.Values.ExpPeriod;

        // Interpolating a null value yields "", so this rejects both a missing and an empty
        // FMarketingStyle; AfterSetSourceInfo fills it when a source bill is linked.
        if ($"{scanHead["FMarketingStyle"]}" == "")
            throw Oops.Bah(L.Text["销售业务类型不能为空!"]);
        // Null and empty customer ids both fail; the two required header columns are written only
        // after both checks pass.
        if ((scanHead.CustomerId ?? "") == "") throw Oops.Bah(L.Text["购货单位不能为空!"]);
        newRow["FMarketingStyle__0"] = scanHead["FMarketingStyle"]; //必须字段
        newRow["FSupplyId__0"] = scanHead.CustomerId; //必须字段
    }

    /// <summary>
    ///     生成提交表
    /// </summary>
    /// <returns></returns>
    public override DataTable CreateSubmitTable()
    {
        // Columns are added by name only, so each has DataTable's default string type. Every name
        // SetSubmitRowValue writes must be declared here, because setting an undeclared column on
        // a DataRow throws.
        var dt = new DataTable
        {
            Columns =
            {
                "FFManagerID__0",
                "FSManagerID__0",

                "FDate__0",
                "FItemId__1",
                "FUnitId__1",
                "Fauxqty__1",
                "FDCStockID__1",
                "FDCSPID__1",

                "FSourceInterId__1",
                "FSourceTranType__1",
                "FSourceEntryId__1",
                "FSourceBillNo__1",
                "FBatchNo__1",
                "FKFDate__1",
                "FKFPeriod__1",

                "FMarketingStyle__0",
                "FSupplyId__0"
            }
        };

        return dt;
    }

    public override void BillDataInitialization(PdaBillData billData)
    {
        // Base initialisation runs first, then the header date defaults to today with the time
        // cleared; the user can still change it through the date column.
        base.BillDataInitialization(billData);

        SetScanHeadValue(billData.TranId, "date", DateTime.Now.Date);
    }

    /// <summary>
    /// 关联源单
    /// 此时已经保存到扫描单头
    /// </summary>
    /// <param name="billData"></param>
    /// <param name="headTable"></param>
    /// <param name="detailTable"></param>
    public override void AfterSetSourceInfo(PdaBillData billData, DataTable headTable, DataTable detailTable)
    {
        // Runs after the base has stored the source info on the scan head. The fixed
        // marketing-style id, number and name then replace any earlier choice, so the
        // marketing-style check at submit passes without user input.
        base.AfterSetSourceInfo(billData, headTable, detailTable);
        SetScanHeadValue(billData.TranId, "FMarketingStyle", "12530");
        SetScanHeadValue(billData.TranId, "FMarketingStyleNumber", "XSLX01");
        SetScanHeadValue(billData.TranId, "FMarketingStyleName", "销售出库类型");

        // Customer fields come from the first source header row only, and an empty headTable makes
        // Rows[0] throw. CustomerId is the key SetSubmitRowValue requires before writing
        // FSupplyId__0.
        SetScanHeadValue(billData.TranId, "CustomerId", headTable.Rows[0]["CustomerId"]);
        SetScanHeadValue(billData.TranId, "CustomerNumber", headTable.Rows[0]["CustomerNumber"]);
        SetScanHeadValue(billData.TranId, "CustomerName", headTable.Rows[0]["CustomerName"]);
    }
}
