/*
 * Builds the submission rows for the red counterpart of the destination-key "24" bill. It uses the
 * same head and barcode layout and the same department check, but quantities are negated, Rob is
 * -1, and a fixed value is added in FReProduceType__1. BillDataInitialization seeds today's date.
 * SetSubmitRowValue fills a row of the table from CreateSubmitTable using the scan head and one
 * summary entry, and the schema lists are rebuilt on each read. BillParams marks the scan as
 * inbound with a selected first stock, unlike the outbound setting of the non-red "0_24" bill.
 */
using Lanvirex.Application.Pda.Bill.Interface.Bill.K3Wise;
using Lanvirex.Application.Pda.Bill.Interface.Bill;
using Lanvirex.Application.Pda.Contract;
using NewLife.Log;

namespace Lanvirex.Application.Pda.Bill.Model.Bill.Wise;

/// <summary>
/// PDA单据实现参考文件
/// </summary>
public class PdaWise0_24RedBillModel : PdaWiseBillModelBase
{
    /// <summary>
    /// Only forwards the service provider to the base model.
    /// </summary>
    public PdaWise0_24RedBillModel(IServiceProvider serviceProvider) : base(serviceProvider)
    {
    }

    /// <summary>
    /// The Red suffix keeps this model apart from "0_24", which shares the same source and
    /// destination link keys.
    /// </summary>
    public override string Key => "0_24Red";

    /// <summary>
    /// The same field order as the non-red "0_24" model: head and entry values first, then the
    /// department check, which can throw while the row is partly filled. Any column written here
    /// must also appear in CreateSubmitTable.
    /// </summary>
    public override void SetSubmitRowValue(PdaBillData billData, DataRow newRow, PdaScanHead scanHead,
        PdaSummaryInfo summaryInfo)
    {
        #region 表头

        // Both manager fields take the base model's EmpId.
        newRow["FFManagerID__0"] = EmpId;
        newRow["FSManagerID__0"] = EmpId;
        // An empty date falls back to today at midnight.
        newRow["FDate__0"] = scanHead.Date ?? DateTime.Now.Date;

        #endregion

        #region 表体
        newRow["FItemId__1"] = summaryInfo.Values.MaterialId;
        newRow["FUnitId__1"] = summaryInfo.Values.UnitId;
        // Negated to match Rob = -1, so scanning 5 units writes -5.
        newRow["Fauxqty__1"] = -summaryInfo.ScanQty;
        newRow["FDCSPID__1"] = summaryInfo.Values.StockLocId;        //库位
        // As in "0_24", the warehouse is written to FSCStockID__1.
        newRow["FSCStockID__1"] = summaryInfo.Values.StockId;    //仓库
        newRow["FBatchNo__1"] = summaryInfo.Values.BatchNo;    //批号
        // A missing production date is stored as DBNull.Value.
        newRow["FKFDate__1"] = summaryInfo.Values.ProduceDate != null
            ? summaryInfo.Values.ProduceDate.Value
            : DBNull.Value; // 生产日期
        newRow["FKFPeriod__1"] = summaryInfo.Values.ExpPeriod; // 保质期

        #endregion

        #region 自定义值

        // Null is coalesced to "", so a department that was never picked and a cleared one are
        // both rejected.
        if ((scanHead.DepartmentId ?? "") == "")
        {
            throw Oops.Bah(L.Text["领料部门不能为空!"]);
        }

        // Filled from the DestHead department lookup, which maps FItemId to DepartmentId.
        newRow["FDeptID__0"] = scanHead.DepartmentId; // 领料部门


        // FQty__1 is negated as well, so a scan of 5 writes -5 here and in Fauxqty__1 alike.
        newRow["FQty__1"] = -summaryInfo.ScanQty;                                 // 产品数量 产品套数
        // The source fields are fixed constants, so each row is submitted without a source bill.
        newRow["FSourceInterId__1"] = 0;                                          // 源单内码
        newRow["FSourceTranType__1"] = 0;                                         // 源单类型,0否则传制单列表对应key值
        newRow["FSourceEntryId__1"] = 1;                                          // 源单分录内码
        newRow["FSourceBillNo__1"] = "";                                          // 源单编号
        // A fixed value written on every row. Its column exists only in this model's
        // CreateSubmitTable, not in the non-red one.
        newRow["FReProduceType__1"] = 1059;                                       // 退料类型

        #endregion

    }

    /// <summary>
    /// The same columns as the non-red "0_24" table plus FReProduceType__1. Removing that column
    /// here would make SetSubmitRowValue throw on assignment.
    /// </summary>
    public override DataTable CreateSubmitTable()
    {
        var dataTable = new DataTable
        {
            Columns =
            {
                "FFManagerID__0", "FSManagerID__0", "FDate__0",
                "FItemId__1", "FUnitId__1", "Fauxqty__1",
                "FSCStockID__1", "FDCSPID__1",
                "FBatchNo__1", "FKFDate__1", "FKFPeriod__1",
                // 自定义
                "FDeptID__0", "FQty__1", "FSourceInterId__1", "FSourceTranType__1", "FSourceEntryId__1", "FSourceBillNo__1",
                "FReProduceType__1",


            }
        };
        return dataTable;
    }

    /// <summary>
    /// Schema and params are built for each model instance and can be swapped through the setter.
    /// </summary>
    public override PdaBillModelConfig Config { get; set; } = new PdaBillModelConfig()
    {
        BillSchema = new BillSchema(),
        BillParams = new BillParams()
    };

    private class BillSchema : IPdaBillSchema
    {
        /// <summary>
        /// A new list is returned on every read, so edits to a returned list do not persist.
        /// </summary>
        public List<PdaColumn> DestHead
        {
            get =>
                new List<PdaColumn>()
                {
                    new PdaColumn
                    {
                        // Bound to ScanHead.Date, the value submitted as FDate__0.
                        Fieldname = "date",
                        Caption = L.Text["日期"],
                        Type = "date",
                        Readonly = false,
                        IsShow = true,
                        Lookup = null,
                        FieldDataKey = "ScanHead.Date"
                    },
                     new PdaColumn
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
                             LookupMappings = new List<PdaLookupMapping>
                             {
                                 new PdaLookupMapping("DepartmentId", "FItemId"),
                                 new PdaLookupMapping("DepartmentNumber", "FNumber"),
                                 new PdaLookupMapping("DepartmentName", "FName"),
                             }
                         }
                     },
                };
        }

        /// <summary>
        /// Rebuilt on every read. Only scanQty can be edited and it is bound to
        /// BarcodeList.ScanQty, while the id column is hidden.
        /// </summary>
        public List<PdaColumn> Barcode
        {
            get => new List<PdaColumn>()
            {
                new PdaColumn
                {
                    // Carried for identification but hidden from the user.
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
                    FieldDataKey = "BarcodeList.ScanQty"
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
            };
        }

        /// <summary>
        /// Rob = -1 is paired with the negated quantities in SetSubmitRowValue. DestKey "24" is the
        /// same as in the non-red model, and Key's suffix tells the two apart.
        /// </summary>
        public PdaBillLink BillLink
        {
            get => new PdaBillLink()
            {
                SourceKey = "0",
                SourceTitle = "",
                DestKey = "24",
                DestTitle = L.Text["生产领料单(红)"],
                Rob = -1
            };
        }

        /// <summary>
        /// This property has no initializer, so it reads as null.
        /// </summary>
        public List<PdaColumn> BillDetail { get; }
    }

    private class BillParams : PdaWiseBillModelParams
    {
        /// <summary>
        /// The red bill uses the inbound operation type with a selected first stock, while the
        /// non-red "0_24" bill is outbound. Both over-source flags are true.
        /// </summary>
        public BillParams()
        {
            OpType = BarOpType.入库;
            FirstStockType = Enum.FirstStockType.Select;
            IsOverSourceQty = true;
            IsOverSourceItem = true;
        }

    }

    /// <summary>
    /// The base initialization runs first, then only the date is seeded. The department is left
    /// empty, so the user must pick one before SetSubmitRowValue accepts the bill.
    /// </summary>
    public override void BillDataInitialization(PdaBillData billData)
    {
        base.BillDataInitialization(billData);
        // Seeds the date used for FDate__0 unless the user changes it.
        SetScanHeadValue(billData.TranId, "date", DateTime.Now.Date);
    }
}
