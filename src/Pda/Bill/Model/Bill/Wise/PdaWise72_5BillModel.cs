/*
 * Builds the PDA bill model that maps scans against a type-72 source bill onto a type-5
 * destination bill, with a purpose (FPurposeID) and a supplier carried on the head.
 * CreateSubmitTable supplies 17 named columns, and SetSubmitRowValue fills one row per
 * PdaSummaryInfo. That method throws unless the head holds both a purpose id and a supplier id.
 * BillDataInitialization and AfterSetSourceInfo each reset the three purpose fields to a fixed
 * default after their base logic runs. The schema's t_submessage632 lookup edits those same three
 * fields.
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

public class PdaWise72_5BillModel : PdaWiseBillModelBase
{
    public PdaWise72_5BillModel(IServiceProvider serviceProvider) : base(serviceProvider)
    { }

    /// <summary>
    /// Each instance gets its own Config, combining the nested schema and parameters below.
    /// </summary>
    public override PdaBillModelConfig Config { get; set; } = new()
    {
        BillSchema = new BillSchema(),
        BillParams = new BillParams()
    };

    /// <summary>
    /// The key is SourceKey "72" and DestKey "5" from BillLink, joined by an underscore.
    /// </summary>
    public override string Key => "72_5";

    /// <summary>
    /// 构建要提交的 DataTable 每行的数据
    /// </summary>
    /// <param name="newRow">DataTable 每行数据</param>
    /// <param name="scanHead">表头扫描结果数据</param>
    /// <param name="summaryInfo">需要提交的条码汇总数据</param>
    public override void SetSubmitRowValue(PdaBillData billData, DataRow newRow, PdaScanHead scanHead, PdaSummaryInfo summaryInfo)
    {
        #region 表头: BillHead
        // Both manager columns take the base model's EmpId. The date falls back to today at
        // midnight when the head date is null.
        newRow["FFManagerID__0"] = EmpId;
        newRow["FSManagerID__0"] = EmpId;
        newRow["FDate__0"] = scanHead.Date ?? DateTime.Now.Date;
        #endregion
        #region 表体: BillDetail
        // Material, unit, quantity, stock and location come per line from the summary's Values,
        // not from the head.
        newRow["FItemId__1"] = summaryInfo.Values.MaterialId;
        newRow["FUnitId__1"] = summaryInfo.Values.UnitId;
        newRow["Fauxqty__1"] = summaryInfo.ScanQty;
        newRow["FDCSPID__1"] = summaryInfo.Values.StockLocId;
        newRow["FDCStockID__1"] = summaryInfo.Values.StockId;
        // Unlike the type-1 and type-73 models, this one writes a null batch number as an empty
        // string. A null production date still becomes DBNull.Value.
        newRow["FBatchNo__1"] = summaryInfo.Values.BatchNo ?? "";
        newRow["FKFDate__1"] = summaryInfo.Values.ProduceDate != null ? summaryInfo.Values.ProduceDate : DBNull.Value;
        newRow["FKFPeriod__1"] = summaryInfo.Values.ExpPeriod;
        #endregion
        #region 委外订单
        // These checks sit after the body columns, so a failure throws a Furion friendly exception
        // with the row already partly filled. Interpolating the indexer value turns null into an
        // empty string, so both a missing and an empty purpose id fail here.
        if ($"{scanHead["FPurposeID"]}" == "") throw Oops.Bah(L.Text["委外类型不能为空!"]);
        // The ?? "" fold rejects a null or empty supplier id; an id made only of whitespace still
        // passes.
        if ((scanHead.SupplierId ?? "") == "") throw Oops.Bah(L.Text["加工单位不能为空!"]);
        // The purpose is copied as whatever object the head holds, for example the 14190 seeded
        // during initialization.
        newRow["FPurposeID__0"] = scanHead["FPurposeID"];
        newRow["FSupplyID__0"] = scanHead.SupplierId;
        #endregion 委外订单
        #region 下游单据：来源单据
        // FSourceTranType reads BillLink.SourceKey ("72"), so it follows the schema if the link
        // changes; each read of BillLink builds a new object.
        newRow["FSourceInterId__1"] = summaryInfo.Values.SourceBillId;
        newRow["FSourceTranType__1"] = Config.BillSchema.BillLink.SourceKey;
        newRow["FSourceEntryId__1"] = summaryInfo.Values.SourceBillEntryId;
        newRow["FSourceBillNo__1"] = summaryInfo.Values.SourceBillNo;
        #endregion 下游单据：来源单据
    }

    /// <summary>Load + Line 初始化扫描结果数据集 </summary>
    /// <returns></returns>
    public override DataTable CreateSubmitTable()
    {
        // All 17 columns are added by name with DataColumn's default type, and they are exactly
        // the names SetSubmitRowValue writes. The indexer would throw on any name missing from
        // this list.
        DataTable dt = new DataTable
        {
            Columns =
            {
                "FFManagerID__0","FSManagerID__0","FDate__0",
                "FItemId__1","FUnitId__1","Fauxqty__1", "FDCStockID__1","FDCSPID__1",
                "FBatchNo__1","FKFDate__1","FKFPeriod__1",
                "FPurposeID__0","FSupplyID__0",
                "FSourceInterId__1","FSourceTranType__1","FSourceEntryId__1","FSourceBillNo__1",
            }
        };
        return dt;
    }

    /// <summary>重写一些 ScanHead 值</summary>
    /// <param name="billData">单据数据</param>
    public override void BillDataInitialization(PdaBillData billData)
    {
        // After the base initialization, the id, number and name are set together, so the value
        // shown by the purpose lookup stays consistent with the id submitted.
        base.BillDataInitialization(billData);
        SetScanHeadValue(billData.TranId, "FPurposeID", 14190);
        SetScanHeadValue(billData.TranId, "FPurposeNumber", "WW001");
        SetScanHeadValue(billData.TranId, "FPurposeName", "普通订单");
    }

    /// <summary>
    /// 可根据来源设值生成入库初始值
    /// </summary>
    /// <param name="billData">单据数据</param>
    /// <param name="headTable">表头来源</param>
    /// <param name="detailTable">表体来源</param>
    public override void AfterSetSourceInfo(PdaBillData billData, DataTable headTable, DataTable detailTable)
    {
        // The base hook runs first and the purpose default is applied afterwards, so the three
        // purpose fields end with these values whatever the base call wrote into them.
        base.AfterSetSourceInfo(billData, headTable, detailTable);
        SetScanHeadValue(billData.TranId, "FPurposeID", 14190);
        SetScanHeadValue(billData.TranId, "FPurposeNumber", "WW001");
        SetScanHeadValue(billData.TranId, "FPurposeName", "普通订单");
    }

    /// <summary>
    /// The scan options match the type-1 model's; only the schema, the head fields and the row
    /// mapping differ.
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
    /// Getters rebuild their lists on every access, with captions localized through L.Text at that
    /// moment.
    /// </summary>
    private class BillSchema : IPdaBillSchema
    {
        public List<PdaColumn> DestHead
        {
            get
            {
                // The purpose lookup pairs FPurposeID, FPurposeNumber and FPurposeName with
                // FItemId, FNumber and FName, the same head keys that are seeded on initialization
                // and checked on submit. The supplier lookup fills SupplierId, which must be
                // non-empty on submit.
                return new List<PdaColumn>()
                {
                     new PdaColumn{Fieldname = "fPurposeName", Caption = L.Text["委外类别"], Type = "lookup", Readonly = false, IsShow = true,
                         Lookup = new PdaLookup()
                         {
                             LookupKey = "t_submessage632",
                             LookupDataKey = "ScanHead.FPurposeName",
                             LookupMappings = new List<PdaLookupMapping> {
                                 new PdaLookupMapping("FPurposeID","FItemId"),
                                 new PdaLookupMapping("FPurposeNumber","FNumber"),
                                 new PdaLookupMapping("FPurposeName","FName"),
                             }
                         }
                     },
                     new PdaColumn{Fieldname = "supplierName", Caption = L.Text["加工单位"], Type = "lookup", Readonly = false, IsShow = true,
                         Lookup = new PdaLookup()
                         {
                             LookupKey = "t_Supplier",
                             LookupDataKey = "ScanHead.SupplierName",
                             LookupMappings = new List<PdaLookupMapping>
                             {
                                new PdaLookupMapping("SupplierId","FItemId"),
                                new PdaLookupMapping("SupplierNumber","FNumber"),
                                new PdaLookupMapping("SupplierName","FName"),
                             }
                         }
                     },
                };
            }
        }

        public List<PdaColumn> BillDetail { get; }

        public List<PdaColumn> Barcode
        {
            get
            {
                // Only scanQty is editable, bound to BarcodeList.ScanQty; the id column stays
                // hidden.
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

        /// <summary>
        /// SourceKey "72" and DestKey "5" make up Key, and SourceKey also feeds FSourceTranType__1
        /// when rows are filled.
        /// </summary>
        public PdaBillLink BillLink => new()
        {
            SourceKey = "72",
            SourceTitle = L.Text["收料通知单"],
            DestKey = "5",
            DestTitle = L.Text["委外加工入库"],
            Rob = 1,
        };
    }
}
