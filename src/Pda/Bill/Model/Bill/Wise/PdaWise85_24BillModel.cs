/*
 * Builds the PDA bill model keyed "85_24", which submits outbound rows linked to a source bill of
 * type "85", captioned as a production task feeding a material requisition. The header asks for a
 * department and a purpose through lookups. BillDataInitialization fills the date and a fixed
 * default purpose, and AfterSetSourceInfo writes the same purpose again once a source bill is
 * linked. SetSubmitRowValue fills each row of the table declared by CreateSubmitTable and throws
 * without a department id and a purpose id. The barcode quantity is read-only here, so rows carry
 * the scanned quantities unchanged.
 */
using Furion.Localization;
using Lanvirex.Application.Pda.Bill.Interface.Bill;
using Lanvirex.Application.Pda.Bill.Interface.Bill.K3Wise;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Core.Enum;
using System.Data;


namespace Lanvirex.Application.Pda.Bill.Model.Bill.Wise;

/// <summary>
///     生产领料单
/// </summary>
public class PdaWise85_24BillModel : PdaWiseBillModelBase
{
    /// <summary>
    ///     单据参数 - 85_24
    /// </summary>
    private class BillParams : PdaWiseBillModelParams
    {
        /// <summary>
        /// Outbound operation; the remaining parameters keep whatever PdaWiseBillModelParams sets.
        /// </summary>
        public BillParams()
        {
            OpType = BarOpType.出库;
        }
    }

    private class BillSchema : IPdaBillSchema
    {
        /// <summary>
        /// Header fields. The lookup mappings put DepartmentId and FPurposeID on the scan head, the
        /// two values SetSubmitRowValue requires and copies to FDeptID__0 and FPurposeID__0.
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
            },
            new()
            {
                Fieldname = "departmentName",
                Caption = L.Text["领料部门"],
                Type = "lookup",
                Readonly = false,
                IsShow = true,
                Lookup = new PdaLookup
                {
                    LookupKey = "t_Department",
                    LookupDataKey = "ScanHead.DepartmentName",
                    LookupMappings = [
                        new PdaLookupMapping("DepartmentId","FItemId"),
                        new PdaLookupMapping("DepartmentNumber","FNumber"),
                        new PdaLookupMapping("DepartmentName","FName")
                    ]
                }
            },
            new()
            {
                Fieldname = "fPurposeName",
                Caption = L.Text["领料类型"],
                Type = "lookup",
                Readonly = false,
                IsShow = true,
                Lookup = new PdaLookup
                {
                    LookupKey = "t_submessage471",
                    LookupDataKey = "ScanHead.FPurposeName",
                    LookupMappings = [
                        new PdaLookupMapping("FPurposeID","FItemId"),
                        new PdaLookupMapping("FPurposeNumber","FNumber"),
                        new PdaLookupMapping("FPurposeName","FName")
                    ]
                }
            }
        
        ];

        /// <summary>
        /// Per-barcode grid; unlike the two 83 models, scanQty is read-only here, so the PDA cannot
        /// change the quantity taken from a scanned barcode.
        /// </summary>
        public List<PdaColumn> Barcode => [
            new()
            {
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
                Readonly = true,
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
        /// SourceKey "85" is written into FSourceTranType__1 on every row; together with DestKey it
        /// matches Key "85_24".
        /// </summary>
        public PdaBillLink BillLink => new()
        {
            SourceKey = "85",
            SourceTitle = L.Text["生产任务单"],
            DestKey = "24",
            DestTitle = L.Text["生产领料单"],
            Rob = 1
        };

        public List<PdaColumn> BillDetail { get; }
    }

    public PdaWise85_24BillModel(IServiceProvider serviceProvider) : base(serviceProvider)
    {
    }

    /// <summary>
    /// One config per model instance; BillSchema properties are expression-bodied and rebuild their
    /// lists and captions on each read.
    /// </summary>
    public override PdaBillModelConfig Config { get; set; } = new()
    {
        BillSchema = new BillSchema(),
        BillParams = new BillParams()
    };

    public override string Key => "85_24";

    public override void SetSubmitRowValue(PdaBillData billData, DataRow newRow, PdaScanHead scanHead,
        PdaSummaryInfo summaryInfo)
    {
        // Both manager columns take the same EmpId; __0 columns hold per-bill values, and __1
        // columns come from the current summary row.
        newRow["FFManagerID__0"] = EmpId; //业务员 
        newRow["FSManagerID__0"] = EmpId; //收货人 

        //------------------- 私有字段可单据变动 ------------------------

        newRow["FDate__0"] = scanHead.Date ?? DateTime.Now.Date;
        newRow["FItemId__1"] = summaryInfo.Values.MaterialId;
        newRow["FUnitId__1"] = summaryInfo.Values.UnitId;
        newRow["Fauxqty__1"] = summaryInfo.ScanQty;
        // The location goes to FDCSPID__1 and the warehouse to FSCStockID__1, the same pair of
        // names CreateSubmitTable declares.
        newRow["FDCSPID__1"] = summaryInfo.Values.StockLocId;
        newRow["FSCStockID__1"] = summaryInfo.Values.StockId;

        //关联源单
        newRow["FSourceInterId__1"] = summaryInfo.Values["FICMOInterId"];
        newRow["FSourceTranType__1"] = Config.BillSchema.BillLink.SourceKey; //85 固定序号 必须柱SourceKey
        // The source header id above is read by name from the FICMOInterId value, while entry id
        // and bill number come from the regular summary members.
        newRow["FSourceEntryId__1"] = summaryInfo.Values.SourceBillEntryId;
        newRow["FSourceBillNo__1"] = summaryInfo.Values.SourceBillNo;
        newRow["FBatchNo__1"] = summaryInfo.Values.BatchNo;
        // A null produce date is stored as DBNull.Value; the object cast lets ?? combine the date
        // with DBNull.
        newRow["FKFDate__1"] = summaryInfo.Values.ProduceDate ?? (object)DBNull.Value;
        newRow["FKFPeriod__1"] = summaryInfo.Values.ExpPeriod;

        // Null and empty department ids both fail; nothing in this model defaults the department,
        // so the user must pick it through the header lookup.
        if ((scanHead.DepartmentId ?? "") == "") throw Oops.Bah(L.Text["领料部门不能为空!"]);
        // Interpolation turns null into "", so a missing or empty FPurposeID fails; the defaults
        // written at initialisation and after source linking fill it.
        if ($"{scanHead["FPurposeID"]}" == "") throw Oops.Bah(L.Text["领料类型不能为空!"]);
        newRow["FDeptID__0"] = scanHead.DepartmentId; //必须字段
        newRow["FPurposeID__0"] = scanHead["FPurposeID"]; //必须字段
    }

    /// <summary>
    ///     生成提交表
    /// </summary>
    /// <returns></returns>
    public override DataTable CreateSubmitTable()
    {
        // Columns are added by name only and default to string; every name written in
        // SetSubmitRowValue must be listed, since a DataRow throws on an undeclared column.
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
                "FSCStockID__1",
                "FDCSPID__1",


                "FSourceInterId__1",
                "FSourceTranType__1",
                "FSourceEntryId__1",
                "FSourceBillNo__1",
                "FBatchNo__1",
                "FKFDate__1",
                "FKFPeriod__1",

                "FDeptID__0",
                "FPurposeID__0"
            }
        };
        
        return dt;
    }

    public override void BillDataInitialization(PdaBillData billData)
    {
        // Base first, then the date defaults to today and the purpose id, number and name to a
        // fixed default, so the purpose check at submit passes without user input.
        base.BillDataInitialization(billData);

        SetScanHeadValue(billData.TranId, "date", DateTime.Now.Date);
        SetScanHeadValue(billData.TranId, "FPurposeID", "12000");
        SetScanHeadValue(billData.TranId, "FPurposeNumber", "YBLL");
        SetScanHeadValue(billData.TranId, "FPurposeName", "一般领料");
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
        // Runs after the base stores the source info on the scan head; writing the default purpose
        // again replaces any purpose chosen before the source bill was linked.
        base.AfterSetSourceInfo(billData, headTable, detailTable);
        SetScanHeadValue(billData.TranId, "FPurposeID", "12000");
        SetScanHeadValue(billData.TranId, "FPurposeNumber", "YBLL");
        SetScanHeadValue(billData.TranId, "FPurposeName", "一般领料");
    }
}
