/*
 * Builds the PDA bill model that turns scans against a type-72 source bill into rows for a type-1
 * destination bill, following its BillLink. CreateSubmitTable supplies an empty table of 22 named
 * columns. SetSubmitRowValue fills a new row of that table for each PdaSummaryInfo it is handed,
 * mixing scan-head values, the base model's EmpId, fixed codes and the summary's Values.
 * BillDataInitialization seeds the head date with today. The nested BillSchema and BillParams,
 * reached through Config, describe the screen columns, lookups and scan options.
 */
using Furion.FriendlyException;
using Furion.Localization;
using Lanvirex.Application.Pda.Bill.Interface.Bill;
using Lanvirex.Application.Pda.Bill.Interface.Bill.K3Wise;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Application.Pda.Enum;
using Lanvirex.Core.Enum;
using System.Data;

namespace Lanvirex.Application.Pda.Bill.Model.Bill.Wise;

public class PdaWise72_1BillModel : PdaWiseBillModelBase
{
    public PdaWise72_1BillModel(IServiceProvider serviceProvider) : base(serviceProvider)
    { }

    /// <summary>
    /// The property initializer gives every instance its own Config, pairing the private BillSchema
    /// and BillParams defined below.
    /// </summary>
    public override PdaBillModelConfig Config { get; set; } = new()
    {
        BillSchema = new BillSchema(),
        BillParams = new BillParams()
    };

    /// <summary>
    /// The key is BillLink's SourceKey "72" and DestKey "1" joined by an underscore; nothing in the
    /// class derives one from the other, so both must be edited together.
    /// </summary>
    public override string Key => "72_1";

    /// <summary>
    /// 构建要提交的 DataTable 每行的数据
    /// </summary>
    /// <param name="newRow">DataTable 每行数据</param>
    /// <param name="scanHead">表头扫描结果数据</param>
    /// <param name="summaryInfo">需要提交的条码汇总数据</param>
    public override void SetSubmitRowValue(PdaBillData billData, DataRow newRow, PdaScanHead scanHead, PdaSummaryInfo summaryInfo)
    {
        #region 通用设置，每种单据类型基本固定值
        // Falls back to today's date, with a zero time part, when the head date is null, for
        // example if the user cleared the date seeded in BillDataInitialization.
        newRow["FDate__0"] = scanHead.Date ?? DateTime.Now.Date;
        // The same EmpId from the base model goes into both manager columns.
        newRow["FFManagerID__0"] = EmpId;
        // These numeric codes are constants for this bill type and do not depend on the scan.
        // Every column written here must also be created in CreateSubmitTable, because the DataRow
        // indexer throws for a column name the table lacks.
        newRow["FISUpLoad__0"] = 1059;
        newRow["FPOMode__0"] = 36680;
        newRow["FPOStyle__0"] = 252;
        newRow["FSManagerID__0"] = EmpId;
        newRow["FSupplyID__0"] = scanHead.SupplierId;
        newRow["FAuxPropID__1"] = 0;
        newRow["FChkPassItem__1"] = 1058;
        // Location, stock and unit are taken per line from summaryInfo.Values rather than from the
        // scan head.
        newRow["FDCSPID__1"] = summaryInfo.Values.StockLocId;
        newRow["FDCStockID__1"] = summaryInfo.Values.StockId;
        newRow["FPlanMode__1"] = 14036;
        newRow["FUnitID__1"] = summaryInfo.Values.UnitId;
        #endregion
        #region 根据扫描数据设置
        newRow["FItemId__1"] = summaryInfo.Values.MaterialId;
        newRow["FBatchNo__1"] = summaryInfo.Values.BatchNo;
        // A missing production date is stored as DBNull.Value, so the column holds a database
        // null; both branches are typed as object.
        newRow["FKFDate__1"] = summaryInfo.Values.ProduceDate != null ? summaryInfo.Values.ProduceDate : DBNull.Value;
        newRow["FKFPeriod__1"] = summaryInfo.Values.ExpPeriod;
        //这单K3需要小数位
        newRow["Fauxqty__1"] = summaryInfo.ScanQty;
        #endregion 根据扫描数据设置
        #region 下游单据：来源单据
        // The source id, entry id and bill number tie this line back to its originating bill
        // entry. FSourceTranType is the literal "72", which only duplicates BillLink.SourceKey, so
        // changing one leaves the other as it was.
        newRow["FSourceInterId__1"] = summaryInfo.Values.SourceBillId;
        newRow["FSourceTranType__1"] = "72";//单据类型(因为来源是通知单所以是72,示例FSourceTranType__1默认为0)
        newRow["FSourceEntryId__1"] = summaryInfo.Values.SourceBillEntryId;
        newRow["FSourceBillNo__1"] = summaryInfo.Values.SourceBillNo;
        #endregion 下游单据：来源单据
    }

    /// <summary>Load + Line 初始化扫描结果数据集 </summary>
    /// <returns></returns>
    public override DataTable CreateSubmitTable()
    {
        // Columns are added by name only and so keep DataColumn's default data type. The 22 names
        // match, one for one, the columns written in SetSubmitRowValue.
        DataTable dt = new DataTable
        {
            Columns =
            {
                //表头
                "FDate__0","FFManagerID__0","FISUpLoad__0","FPOMode__0","FPOStyle__0",
                "FSManagerID__0","FSupplyID__0","FAuxPropID__1","FChkPassItem__1","FDCSPID__1",
                //表体
                "FDCStockID__1","FPlanMode__1","FUnitID__1","FItemId__1","FBatchNo__1","FKFDate__1","FKFPeriod__1","Fauxqty__1",
                //下游
                "FSourceInterId__1","FSourceTranType__1","FSourceEntryId__1","FSourceBillNo__1"
            }
        };
        return dt;
    }

    /// <summary>重写一些 ScanHead 值</summary>
    /// <param name="billData">单据数据</param>
    public override void BillDataInitialization(PdaBillData billData)
    {
        // The base initialization runs first, so the date written next overrides any head date the
        // base call set.
        base.BillDataInitialization(billData);
        this.SetScanHeadValue(billData.TranId, "date", DateTime.Now.Date);
    }

    /// <summary>
    /// Nested so that this model carries its own scan options; the type-73 model differs from it by
    /// using AddSourceQty and setting IsOverSourceQty.
    /// </summary>
    private class BillParams : PdaWiseBillModelParams
    {
        public BillParams()
        {
            OpType = BarOpType.入库;
            FirstStockType = FirstStockType.Select;
        }
    }

    /// <summary>
    /// Each getter builds new lists and column objects on every access, so a caller that modifies a
    /// returned list does not change later reads. Captions are localized through L.Text at the time
    /// of access.
    /// </summary>
    private class BillSchema : IPdaBillSchema
    {
        public List<PdaColumn> DestHead
        {
            get
            {
                // The supplier lookup over t_Supplier pairs the head fields SupplierId,
                // SupplierNumber and SupplierName with the lookup columns FItemId, FNumber and
                // FName. SetSubmitRowValue later writes SupplierId into FSupplyID__0.
                return new List<PdaColumn>()
                {
                    new PdaColumn
                    {
                        // FieldDataKey binds this editable date to ScanHead.Date, the value
                        // SetSubmitRowValue reads for FDate__0.
                        Fieldname = "date", Caption = L.Text["日期"],
                        Type = "date", Readonly = false, IsShow = true,
                        FieldDataKey = "ScanHead.Date",
                    },
                    new PdaColumn
                    {
                        Fieldname = "supplierName", Caption = L.Text["供应商"],
                        Type = "lookup", Readonly = false, IsShow = true,
                        Lookup = new PdaLookup()
                        {
                            LookupKey = "t_Supplier",
                            LookupDataKey = "ScanHead.SupplierName",
                            LookupMappings = new List<PdaLookupMapping>()
                            {
                                new PdaLookupMapping("SupplierId","FItemId"),
                                new PdaLookupMapping("SupplierNumber","FNumber"),
                                new PdaLookupMapping("SupplierName","FName"),
                            }
                        },
                    },
                };
            }
        }

        public List<PdaColumn> Barcode
        {
            get
            {
                // Of these barcode columns only scanQty is editable, and it is bound to
                // BarcodeList.ScanQty; qty stays read-only and id is hidden.
                return new List<PdaColumn>()
                {
                    new PdaColumn { Fieldname = "id", Caption = L.Text["条形码内码"], Type = "string", Readonly = true, IsShow = false },
                    new PdaColumn { Fieldname = "barcode", Caption = L.Text["条形码"], Type = "string", Readonly = true, IsShow = true },
                    new PdaColumn { Fieldname = "materialNumber", Caption = L.Text["物料代码"], Type = "string", Readonly = true, IsShow = true },
                    new PdaColumn { Fieldname = "materialName", Caption = L.Text["物料名称"], Type = "string", Readonly = true, IsShow = true },
                    new PdaColumn { Fieldname = "stockName", Caption = L.Text["仓库名称"], Type = "string", Readonly = true, IsShow = true },
                    new PdaColumn { Fieldname = "scanQty", Caption = L.Text["数量"], Type = "number", Readonly = false, IsShow = true, FieldDataKey = "BarcodeList.ScanQty" },
                    new PdaColumn { Fieldname = "qty", Caption = L.Text["条码数量"], Type = "number", Readonly = true, IsShow = true, },
                };
            }
        }

        public List<PdaColumn> BillDetail { get; }

        /// <summary>
        /// A new PdaBillLink is built on each read. Its SourceKey and DestKey are the two halves of
        /// Key.
        /// </summary>
        public PdaBillLink BillLink => new()
        {
            SourceKey = "72",
            SourceTitle = L.Text["收料通知单"],
            DestKey = "1",
            DestTitle = L.Text["外购入库"],
            Rob = 1,
        };
    }
}
