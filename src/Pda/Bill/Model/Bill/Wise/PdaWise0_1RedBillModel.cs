/*
 * Describes the red purchase-inbound bill, key 0_1Red, linked to destination type 1 with Rob -1
 * and an outbound operation type. Its schema has a date, a supplier lookup and the same barcode
 * columns as the other Wise bills. SetSubmitRowValue writes fixed codes into several head and
 * entry columns, copies the supplier id without checking it, and writes the scanned quantity
 * negated. CreateSubmitTable must list every column that SetSubmitRowValue writes.
 */
using Lanvirex.Application.Pda.Bill.Interface.Bill;
using Lanvirex.Application.Pda.Bill.Interface.Bill.K3Wise;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Application.Pda.Enum;
using Microsoft.Extensions.Logging;
using System.Data;
using Furion.Localization;
using Lanvirex.Core.Enum;

namespace Lanvirex.Application.Pda.Bill.Model.Bill.Wise;

public class PdaWise0_1RedBillModel : PdaWiseBillModelBase
{
    public PdaWise0_1RedBillModel(IServiceProvider serviceProvider) : base(serviceProvider)
    {
    }

    public override string Key => "0_1Red";


    /// <summary>
    /// Config is built once per model instance, from the private schema and parameter classes
    /// below.
    /// </summary>
    public override PdaBillModelConfig Config { get; set; } = new()
    {
        BillSchema = new BillSchema(),
        BillParams = new BillParams()
    };

    /// <summary>
    /// 构建模型参数
    /// </summary>
    private class BillParams : PdaWiseBillModelParams
    {
        public BillParams()
        {
            // Unlike the other-inbound model, the operation type is outbound and no first-stock
            // type is set here, so whatever PdaWiseBillModelParams leaves in place applies.
            OpType = BarOpType.出库;
            IsOverSourceQty = true;
            IsOverSourceItem = true;
        }
    }

    /// <summary>
    /// 构建模型架构
    /// </summary>
    private class BillSchema : IPdaBillSchema
    {
        /// <summary>
        /// Rebuilt on every read, so the captions are localized in the culture current at that
        /// moment.
        /// </summary>
        public List<PdaColumn> DestHead => new()
        {
            new PdaColumn
            {
                Fieldname = "date",
                Caption = (string)L.Text["日期"],
                Type = "date",
                Readonly = false,
                IsShow = true,
                Lookup = null,
                FieldDataKey = "ScanHead.Date"
            },
            new PdaColumn
            {
                Fieldname = "supplierName",
                Caption = (string)L.Text["供应商"],
                Type = "lookup",
                Readonly = false,
                IsShow = true,
                Lookup = new PdaLookup
                {
                    LookupKey = "t_Supplier",
                    LookupDataKey = "ScanHead.SupplierName",
                    LookupMappings = new List<PdaLookupMapping>
                    {
                        new("SupplierId", "FItemId"),
                        new("SupplierNumber",
                            "FNumber"),
                        new("SupplierName", "FName")
                    }
                }
            }
        };

        /// <summary>
        /// Same column set as the other Wise bills; only scanQty is editable.
        /// </summary>
        public List<PdaColumn> Barcode => new()
        {
            new PdaColumn
            {
                Fieldname = "id",
                Caption = (string)L.Text["条形码内码"],
                Type = "string",
                Readonly = true,
                IsShow = false,
                Lookup = null
            },
            new PdaColumn
            {
                Fieldname = "barcode",
                Caption = (string)L.Text["条形码"],
                Type = "string",
                Readonly = true,
                IsShow = true,
                Lookup = null
            },
            new PdaColumn
            {
                Fieldname = "materialNumber",
                Caption = (string)L.Text["物料代码"],
                Type = "string",
                Readonly = true,
                IsShow = true,
                Lookup = null
            },
            new PdaColumn
            {
                Fieldname = "materialName",
                Caption = (string)L.Text["物料名称"],
                Type = "string",
                Readonly = true,
                IsShow = true,
                Lookup = null
            },
            new PdaColumn
            {
                Fieldname = "stockName",
                Caption = (string)L.Text["仓库名称"],
                Type = "string",
                Readonly = true,
                IsShow = true,
                Lookup = null
            },
            new PdaColumn
            {
                Fieldname = "scanQty",
                Caption = (string)L.Text["数量"],
                Type = "number",
                Readonly = false,
                IsShow = true,
                Lookup = null,
                FieldDataKey =
                    "BarcodeList.ScanQty"
            },
            new PdaColumn
            {
                Fieldname = "qty",
                Caption = (string)L.Text["条码数量"],
                Type = "number",
                Readonly = true,
                IsShow = true,
                Lookup = null
            }
        };

        /// <summary>
        /// Rob is -1 here, and SetSubmitRowValue also negates the quantity. The other Wise bills
        /// shown use 1.
        /// </summary>
        public PdaBillLink BillLink => new()
        {
            SourceKey = "0",
            SourceTitle = "",
            DestKey = "1",
            DestTitle = (string)L.Text["外购入库"],
            Rob = -1
        };

        /// <summary>
        /// BillDetail has no initializer and stays null.
        /// </summary>
        public List<PdaColumn> BillDetail { get; }
    }

    /// <summary>
    /// Fills one submit row. Unlike the other-inbound and sales models, it performs no head check
    /// and throws nothing of its own.
    /// </summary>
    public override void SetSubmitRowValue(PdaBillData billData,
        DataRow newRow, PdaScanHead scanHead, PdaSummaryInfo summaryInfo)
    {
        newRow["FDate__0"] = scanHead.Date ?? DateTime.Now.Date;
        newRow["FFManagerID__0"] = EmpId;
        // These head columns get fixed numeric values that do not depend on the scan.
        newRow["FISUpLoad__0"] = 1059; //FISUpLoad = 是否上传电子发票
        newRow["FPOMode__0"] = 36680; //FPOMode = 采购模式
        newRow["FPOStyle__0"] = 252;
        newRow["FSManagerID__0"] = EmpId;
        // SupplierId is copied unchanged, with no empty check and no substitution of "0".
        newRow["FSupplyID__0"] = scanHead.SupplierId;

        //FChkPassItem = 是否免检收料,FPlanMode = 计划模式
        newRow["FAuxPropID__1"] = 0;
        // Like the head codes, FChkPassItem and FPlanMode take fixed values whatever the summary
        // entry holds, and FAuxPropID is always 0.
        newRow["FChkPassItem__1"] = 1058;
        newRow["FDCSPID__1"] = summaryInfo.Values.StockLocId;
        newRow["FDCStockID__1"] = summaryInfo.Values.StockId;
        newRow["FPlanMode__1"] = 14036; //FPlanMode = 计划模式
        newRow["FUnitID__1"] = summaryInfo.Values.UnitId;
        newRow["FItemId__1"] = summaryInfo.Values.MaterialId;
        newRow["FBatchNo__1"] = summaryInfo.Values.BatchNo;
        // A missing produce date is written as DBNull.
        newRow["FKFDate__1"] = summaryInfo.Values.ProduceDate ?? Convert.DBNull;
        newRow["FKFPeriod__1"] = summaryInfo.Values.ExpPeriod;
        // The quantity is negated: a scanned quantity of 5 is written as -5.
        newRow["Fauxqty__1"] = -summaryInfo.ScanQty;
    }

    /// <summary>
    /// Each column is added by name with the default string type. The names must match those
    /// written in SetSubmitRowValue, or the row indexer throws.
    /// </summary>
    public override DataTable CreateSubmitTable()
    {
        var dataTable = new DataTable();
        dataTable.Columns.Add("FDate__0");
        dataTable.Columns.Add("FFManagerID__0");
        dataTable.Columns.Add("FISUpLoad__0");
        dataTable.Columns.Add("FPOMode__0");
        dataTable.Columns.Add("FPOStyle__0");
        dataTable.Columns.Add("FSManagerID__0");
        dataTable.Columns.Add("FSupplyID__0");
        dataTable.Columns.Add("FAuxPropID__1");
        dataTable.Columns.Add("FChkPassItem__1");
        dataTable.Columns.Add("FDCSPID__1");
        dataTable.Columns.Add("FDCStockID__1");
        dataTable.Columns.Add("FPlanMode__1");
        dataTable.Columns.Add("FUnitID__1");
        dataTable.Columns.Add("FItemId__1");
        dataTable.Columns.Add("FBatchNo__1");
        dataTable.Columns.Add("FKFDate__1");
        dataTable.Columns.Add("FKFPeriod__1");
        dataTable.Columns.Add("Fauxqty__1");
        return dataTable;
    }

    /// <summary>
    /// 单据数据初始化
    /// </summary>
    public override void BillDataInitialization(PdaBillData billData)
    {
        // The base initialization runs first, and the head date is then set to today.
        base.BillDataInitialization(billData);

        SetScanHeadValue(billData.TranId, "date", DateTime.Now.Date);
    }
}
