/*
 * Describes the other-inbound bill, key 0_10, for the PDA client: which head fields and barcode
 * columns it shows, its link to destination type 10, and how one summary entry becomes one submit
 * row. CreateSubmitTable defines the columns and SetSubmitRowValue fills them, so both must use
 * the same column names. BillDataInitialization puts today's date into the head, and
 * SetSubmitRowValue falls back to today again if the head date is still null. The head needs
 * either a supplier or a department before a row can be written.
 */
using Lanvirex.Application.Pda.Bill.Interface.Bill;
using Lanvirex.Application.Pda.Bill.Interface.Bill.K3Wise;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Application.Pda.Enum;
using Microsoft.Extensions.Logging;
using System.Data;
using Furion.FriendlyException;
using Furion.Localization;
using Lanvirex.Core.Enum;

namespace Lanvirex.Application.Pda.Bill.Model.Bill.Wise;

/// <summary>
/// 其他入库单
/// </summary>
public class PdaWise0_10BillModel : PdaWiseBillModelBase
{
    public PdaWise0_10BillModel(IServiceProvider serviceProvider) : base(serviceProvider)
    {
    }

    public override string Key => "0_10";


    /// <summary>
    /// Config is built once per model instance. BillSchema and BillParams are private nested
    /// classes, so only this model supplies them.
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
        /// <summary>
        /// These settings are set in the constructor, after the PdaWiseBillModelParams base
        /// constructor has run, so they take precedence over anything it set.
        /// </summary>
        public BillParams()
        {
            OpType = BarOpType.入库;
            FirstStockType = FirstStockType.Select;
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
        /// Expression-bodied, so every read builds a new list and evaluates the localized captions
        /// again in the current culture. Changes made to a returned list are not kept.
        /// </summary>
        public List<PdaColumn> DestHead => new()
        {
            new PdaColumn
            {
                // FieldDataKey binds the column to a path in the scan data. Here the date column
                // binds to ScanHead.Date, which SetSubmitRowValue reads.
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
                IsRequired = true,
                Lookup = new PdaLookup
                {
                    LookupKey = "t_Supplier",
                    LookupDataKey = "ScanHead.FSupplyName",
                    LookupMappings = new List<PdaLookupMapping>
                    {
                        new("SupplierId", "FItemId"),
                        new("SupplierNumber", "FNumber"),
                        new("SupplierName", "FName")
                    }
                }
            },
            new PdaColumn
            {
                Fieldname = "departmentName",
                Caption = (string)L.Text["部门"],
                Type = "lookup",
                Readonly = false,
                IsShow = true,
                Lookup = new PdaLookup
                {
                    LookupKey = "t_Department",
                    LookupDataKey = "ScanHead.DepartmentName",
                    LookupMappings = new List<PdaLookupMapping>
                    {
                        new("DepartmentId", "FItemId"),
                        new("DepartmentNumber", "FNumber"),
                        new("DepartmentName", "FName")
                    }
                }
            }
        };

        /// <summary>
        /// Only scanQty is editable and bound to a data path. The id column is hidden, and the
        /// other columns are read-only displays of barcode data.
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
                FieldDataKey = "BarcodeList.ScanQty"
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
        /// Rob is 1 here. The red-ink model in this folder uses -1 and also negates its quantity.
        /// </summary>
        public PdaBillLink BillLink => new()
        {
            SourceKey = "0",
            SourceTitle = "",
            DestKey = "10",
            DestTitle = (string)L.Text["其他入库"],
            Rob = 1
        };

        /// <summary>
        /// BillDetail has no initializer, so it is always null for this schema.
        /// </summary>
        public List<PdaColumn> BillDetail { get; }
    }

    /// <summary>
    /// Fills one submit row from the scan head and one summary entry. Columns ending in __0 take
    /// head values and columns ending in __1 take entry values. Every name written must exist in
    /// CreateSubmitTable, otherwise the DataRow indexer throws ArgumentException.
    /// </summary>
    public override void SetSubmitRowValue(PdaBillData billData, DataRow newRow,
        PdaScanHead scanHead, PdaSummaryInfo summaryInfo)
    {
        newRow["FFManagerID__0"] = EmpId;
        newRow["FSManagerID__0"] = EmpId;
        // Falls back to today's date at midnight when the head date is null.
        newRow["FDate__0"] = scanHead.Date ?? DateTime.Now.Date;

        newRow["FItemId__1"] = summaryInfo.Values.MaterialId;
        newRow["FUnitId__1"] = summaryInfo.Values.UnitId;
        newRow["Fauxqty__1"] = summaryInfo.ScanQty;
        newRow["FDCSPID__1"] = summaryInfo.Values.StockLocId;
        newRow["FDCStockID__1"] = summaryInfo.Values.StockId;
        newRow["FBatchNo__1"] = summaryInfo.Values.BatchNo;
        // A missing produce date is written as DBNull rather than left unset.
        newRow["FKFDate__1"] = summaryInfo.Values.ProduceDate ?? Convert.DBNull;
        newRow["FKFPeriod__1"] = summaryInfo.Values.ExpPeriod;


        // Throws only when both the supplier and the department are empty. Either one alone lets
        // the row through.
        if (string.IsNullOrEmpty(scanHead.SupplierId))
        {
            if (string.IsNullOrEmpty(scanHead.DepartmentId))
            {
                throw Oops.Bah((string)L.Text["客户或领料部门不能为空!"]);
            }
        }

        // An empty id is written as the string "0". For example, with supplier 1002 and no
        // department, FDeptID__0 is "0" and FSupplyID__0 is "1002".
        newRow["FDeptID__0"] = string.IsNullOrEmpty(scanHead.DepartmentId) ? "0" : scanHead.DepartmentId;
        newRow["FSupplyID__0"] = string.IsNullOrEmpty(scanHead.SupplierId) ? "0" : scanHead.SupplierId;
    }

    /// <summary>
    /// Columns added by name alone get the default string data type, so the values
    /// SetSubmitRowValue writes are stored as strings.
    /// </summary>
    public override DataTable CreateSubmitTable()
    {
        var dataTable = new DataTable();
        dataTable.Columns.Add("FFManagerID__0");
        dataTable.Columns.Add("FSManagerID__0");
        dataTable.Columns.Add("FDate__0");
        dataTable.Columns.Add("FItemId__1");
        dataTable.Columns.Add("FUnitId__1");
        dataTable.Columns.Add("Fauxqty__1");
        dataTable.Columns.Add("FDCStockID__1");
        dataTable.Columns.Add("FDCSPID__1");
        dataTable.Columns.Add("FBatchNo__1");
        dataTable.Columns.Add("FKFDate__1");
        dataTable.Columns.Add("FKFPeriod__1");

        dataTable.Columns.Add("FDeptID__0");
        dataTable.Columns.Add("FSupplyID__0");
        return dataTable;
    }

    /// <summary>
    /// 单据数据初始化
    /// </summary>
    public override void BillDataInitialization(PdaBillData billData)
    {
        // The base initialization runs first, then the head date is set to today with the time
        // part zeroed.
        base.BillDataInitialization(billData);
        SetScanHeadValue(billData.TranId, "date", DateTime.Now.Date);
    }
}
