/*
 * Builds the submission rows for a bill linked with source key "0" and destination key "24" that
 * carries no source bill, plus the head and barcode layout the PDA shows for it.
 * BillDataInitialization seeds only today's date. The department must be picked through the
 * DestHead lookup, because SetSubmitRowValue rejects a row without one. SetSubmitRowValue copies
 * the scan head and one summary entry into a row of the table from CreateSubmitTable and writes
 * the scanned quantity as a positive value, in line with Rob = 1. The schema lists are rebuilt on
 * every property read rather than stored.
 */
using Lanvirex.Application.Pda.Bill.Interface.Bill.K3Wise;
using Lanvirex.Application.Pda.Bill.Interface.Bill;
using Lanvirex.Application.Pda.Contract;
using NewLife.Log;

namespace Lanvirex.Application.Pda.Bill.Model.Bill.Wise;

/// <summary>
/// PDA单据实现参考文件
/// </summary>
public class PdaWise0_24BillModel : PdaWiseBillModelBase
{
    /// <summary>
    /// Only forwards the service provider to the base model.
    /// </summary>
    public PdaWise0_24BillModel(IServiceProvider serviceProvider) : base(serviceProvider)
    {
    }

    /// <summary>
    /// Matches BillLink's SourceKey "0" and DestKey "24" without a suffix, which separates it from
    /// the "0_24Red" model.
    /// </summary>
    public override string Key => "0_24";

    /// <summary>
    /// Head and entry fields are assigned before the department check, so a missing department
    /// throws after the row is partly filled. Every name written here must exist in
    /// CreateSubmitTable, or the DataRow indexer throws ArgumentException.
    /// </summary>
    public override void SetSubmitRowValue(PdaBillData billData, DataRow newRow, PdaScanHead scanHead,
        PdaSummaryInfo summaryInfo)
    {
        #region 表头

        // Both manager fields receive the same EmpId from the base model.
        newRow["FFManagerID__0"] = EmpId;
        newRow["FSManagerID__0"] = EmpId;
        // Falls back to today at midnight only when the user has cleared the seeded date.
        newRow["FDate__0"] = scanHead.Date ?? DateTime.Now.Date;

        #endregion

        #region 表体
        newRow["FItemId__1"] = summaryInfo.Values.MaterialId;
        newRow["FUnitId__1"] = summaryInfo.Values.UnitId;
        // The quantity is passed through unchanged, so 5 scanned units submit as 5.
        newRow["Fauxqty__1"] = summaryInfo.ScanQty;
        newRow["FDCSPID__1"] = summaryInfo.Values.StockLocId;        //库位
        // The warehouse goes into FSCStockID__1 here, not FDCStockID__1 as in the 0_21Red model.
        // CreateSubmitTable declares the same name.
        newRow["FSCStockID__1"] = summaryInfo.Values.StockId;    //仓库
        newRow["FBatchNo__1"] = summaryInfo.Values.BatchNo;    //批号
        // A missing production date becomes DBNull.Value, the DataRow representation of an empty
        // value.
        newRow["FKFDate__1"] = summaryInfo.Values.ProduceDate != null
            ? summaryInfo.Values.ProduceDate.Value
            : DBNull.Value; // 生产日期
        newRow["FKFPeriod__1"] = summaryInfo.Values.ExpPeriod; // 保质期

        #endregion

        #region 自定义值

        // A null DepartmentId is coalesced to "" so both null and empty are rejected with the same
        // message.
        if ((scanHead.DepartmentId ?? "") == "")
        {
            throw Oops.Bah(L.Text["领料部门不能为空!"]);
        }

        // DepartmentId is filled by the department lookup mapping in DestHead (FItemId to
        // DepartmentId).
        newRow["FDeptID__0"] = scanHead.DepartmentId; // 领料部门


        // FQty__1 and Fauxqty__1 both get the scanned quantity, so a scan of 5 writes 5 to each.
        newRow["FQty__1"] = summaryInfo.ScanQty;                                  // 产品数量
        // The source fields are constants, so each row is submitted without a source bill
        // regardless of the summary entry.
        newRow["FSourceInterId__1"] = 0;                                          // 源单内码
        newRow["FSourceTranType__1"] = 0;                                         // 源单类型,0否则传制单列表对应key值
        newRow["FSourceEntryId__1"] = 1;                                          // 源单分录内码
        newRow["FSourceBillNo__1"] = "";                                          // 源单编号

        #endregion
    }

    /// <summary>
    /// A fresh untyped table per call. Its column list must stay in step with the names
    /// SetSubmitRowValue writes, including the source fields that are only constants here.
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

            }
        };
        return dataTable;
    }

    /// <summary>
    /// Schema and params are created with each model instance. The property can be replaced as a
    /// whole through its setter.
    /// </summary>
    public override PdaBillModelConfig Config { get; set; } = new PdaBillModelConfig()
    {
        BillSchema = new BillSchema(),
        BillParams = new BillParams()
    };

    private class BillSchema : IPdaBillSchema
    {
        /// <summary>
        /// Each read builds a new list, so changes made to a returned list are not seen by the next
        /// reader.
        /// </summary>
        public List<PdaColumn> DestHead
        {
            get =>
                new List<PdaColumn>()
                {
                    new PdaColumn
                    {
                        // Bound to ScanHead.Date, which SetSubmitRowValue reads for FDate__0.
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
        /// Rebuilt on each read like DestHead. Only scanQty is editable and bound to
        /// BarcodeList.ScanQty, and the id column is hidden.
        /// </summary>
        public List<PdaColumn> Barcode
        {
            get => new List<PdaColumn>()
            {
                new PdaColumn
                {
                    // The barcode's internal id is carried in the list but not shown.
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
        /// Rob = 1 matches the positive quantities written in SetSubmitRowValue. A new instance is
        /// returned on every read.
        /// </summary>
        public PdaBillLink BillLink
        {
            get => new PdaBillLink()
            {
                SourceKey = "0",
                SourceTitle = "",
                DestKey = "24",
                DestTitle = L.Text["生产领料单"],
                Rob = 1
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
        /// Scans for this bill use the outbound operation type and leave FirstStockType at the base
        /// default. Over-source quantity and item are both allowed.
        /// </summary>
        public BillParams()
        {
            OpType = BarOpType.出库;
            IsOverSourceQty = true;
            IsOverSourceItem = true;
        }

    }

    /// <summary>
    /// Base initialization runs first, and then only the date is seeded. The department has no
    /// default, so the user must choose one before submitting.
    /// </summary>
    public override void BillDataInitialization(PdaBillData billData)
    {
        base.BillDataInitialization(billData);
        // This date is what SetSubmitRowValue submits unless the user changes or clears it.
        SetScanHeadValue(billData.TranId, "date", DateTime.Now.Date);
    }
}
