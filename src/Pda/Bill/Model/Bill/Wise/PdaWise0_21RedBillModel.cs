/*
 * Builds the submission rows for a red bill linked with source key "0" and destination key "21",
 * along with the screen layout and defaults the PDA uses to collect it. BillDataInitialization
 * fills the scan head with today's date and a default sales type and sales method. The user edits
 * the head through the DestHead columns and scans barcodes through the Barcode columns.
 * SetSubmitRowValue then copies the scan head and one summary entry into a row of the table from
 * CreateSubmitTable. Columns ending in __0 hold head values and those ending in __1 hold entry
 * values, and quantities are written negated to match Rob = -1 in BillLink.
 */
using Lanvirex.Application.Pda.Bill.Interface.Bill.K3Wise;
using Lanvirex.Application.Pda.Bill.Interface.Bill;
using Lanvirex.Application.Pda.Contract;
using NewLife.Log;

namespace Lanvirex.Application.Pda.Bill.Model.Bill.Wise;

/// <summary>
/// PDA单据实现参考文件
/// </summary>
public class PdaWise0_21RedBillModel : PdaWiseBillModelBase
{
    /// <summary>
    /// Only passes the service provider to the base model; this class keeps no state of its own
    /// beyond Config.
    /// </summary>
    public PdaWise0_21RedBillModel(IServiceProvider serviceProvider) : base(serviceProvider)
    {
    }

    /// <summary>
    /// The key joins BillLink's SourceKey "0" and DestKey "21" with a Red suffix, which keeps it
    /// apart from other bill models built on the same link keys.
    /// </summary>
    public override string Key => "0_21Red";

    /// <summary>
    /// Fills one row created from CreateSubmitTable's table. Head and entry values are assigned
    /// first, and the three custom head fields are checked after that. A failed check throws while
    /// the row is already partly filled, so callers must not keep the row when an exception is
    /// raised. Every column name written here must also be declared in CreateSubmitTable, because
    /// the DataRow indexer throws ArgumentException for an unknown column.
    /// </summary>
    public override void SetSubmitRowValue(PdaBillData billData, DataRow newRow, PdaScanHead scanHead,
        PdaSummaryInfo summaryInfo)
    {
        #region 表头

        // Both manager fields take the same EmpId from the base model, so the submitted bill
        // records the same person in both roles.
        newRow["FFManagerID__0"] = EmpId;
        newRow["FSManagerID__0"] = EmpId;
        // If the user cleared the date, the bill falls back to today's date with the time set to
        // midnight, the same value BillDataInitialization seeds.
        newRow["FDate__0"] = scanHead.Date ?? DateTime.Now.Date;

        #endregion

        #region 表体
        newRow["FItemId__1"] = summaryInfo.Values.MaterialId;
        newRow["FUnitId__1"] = summaryInfo.Values.UnitId;
        // A scanned quantity of 5 is submitted as -5. Scanning a negative value would flip it back
        // to positive.
        newRow["Fauxqty__1"] = -summaryInfo.ScanQty;               // k3返回红色单据要修改数量,因为是负的
        newRow["FDCSPID__1"] = summaryInfo.Values.StockLocId;        //库位
        newRow["FDCStockID__1"] = summaryInfo.Values.StockId;    //仓库
        newRow["FSourceInterId__1"] = summaryInfo.Values.SourceBillId; // 源单内码
        // Read from Config rather than a literal, so this submits "0" unless BillLink.SourceKey or
        // the whole Config is replaced.
        newRow["FSourceTranType__1"] = Config.BillSchema.BillLink.SourceKey; // 源单类型,0否则传制单列表对应key值
        newRow["FSourceEntryId__1"] = summaryInfo.Values.SourceBillEntryId; // 源单分录内码
        newRow["FSourceBillNo__1"] = summaryInfo.Values.SourceBillNo; // 源单编号
        newRow["FBatchNo__1"] = summaryInfo.Values.BatchNo; // 批号
        // A missing production date is stored as DBNull.Value, the DataRow form of an empty
        // database value, rather than being left as a nullable.
        newRow["FKFDate__1"] = summaryInfo.Values.ProduceDate != null
            ? summaryInfo.Values.ProduceDate.Value
            : DBNull.Value; // 生产日期
        newRow["FKFPeriod__1"] = summaryInfo.Values.ExpPeriod; // 保质期
        #endregion

        #region 自定义值

        // String interpolation turns a null value into "", so a missing key and an empty value
        // both fail this check.
        if ($"{scanHead["FMarketingStyle"]}" == "")
        {
            throw Oops.Bah(L.Text["销售业务类型不能为空!"]);
        }

        if ($"{scanHead["FSaleStyle"]}" == "")
        {
            throw Oops.Bah(L.Text["销售方式不能为空!"]);
        }

        // A null CustomerId is coalesced to "" first, so null and empty are both rejected.
        if ((scanHead.CustomerId ?? "") == "")
        {
            throw Oops.Bah(L.Text["购货单位不能为空!"]);
        }

        // The head values are copied only after all three checks pass, so the row never gets an
        // empty sales type, sales method or customer.
        newRow["FMarketingStyle__0"] = scanHead["FMarketingStyle"]; // 销售业务类型
        newRow["FSaleStyle__0"] = scanHead["FSaleStyle"]; // 销售方式
        newRow["FSupplyId__0"] = scanHead.CustomerId; // 购货单位

        #endregion

    }

    /// <summary>
    /// A new table is built on each call. Its columns are untyped and must include every name
    /// SetSubmitRowValue writes; a name added there has to be added here too.
    /// </summary>
    public override DataTable CreateSubmitTable()
    {
        var dataTable = new DataTable
        {
            Columns =
            {
                "FFManagerID__0", "FSManagerID__0", "FDate__0",
                "FItemId__1", "FUnitId__1", "Fauxqty__1",
                "FDCStockID__1", "FDCSPID__1",
                "FSourceInterId__1", "FSourceTranType__1", "FSourceEntryId__1", "FSourceBillNo__1",
                "FBatchNo__1", "FKFDate__1", "FKFPeriod__1",
                // 自定义
                "FMarketingStyle__0", "FSupplyId__0", "FSaleStyle__0"

            }
        };
        return dataTable;
    }

    /// <summary>
    /// The schema and params are built once when each model instance is created. The setter lets
    /// the whole Config be replaced, and SetSubmitRowValue reads SourceKey through it.
    /// </summary>
    public override PdaBillModelConfig Config { get; set; } = new PdaBillModelConfig()
    {
        BillSchema = new BillSchema(),
        BillParams = new BillParams()
    };

    private class BillSchema : IPdaBillSchema
    {
        /// <summary>
        /// The list is created once and then shared. The customer, sales type and sales method
        /// lookups each map a lookup row's FItemId, FNumber and FName into the scan head's Id,
        /// Number and Name keys. That is how CustomerId, FMarketingStyle and FSaleStyle get the
        /// values SetSubmitRowValue checks.
        /// </summary>
        public List<PdaColumn> DestHead { get; } = new List<PdaColumn>()
        {
            new PdaColumn
            {
                // FieldDataKey binds this column to ScanHead.Date, the value SetSubmitRowValue
                // writes to FDate__0.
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
                Fieldname = "customerName",
                Caption = L.Text["购货单位"],
                Type = "lookup",
                Readonly = false,
                IsShow = true,
                Lookup = new PdaLookup
                {
                    LookupKey = "t_Organization",
                    LookupDataKey = "ScanHead.CustomerName",
                    LookupMappings = new List<PdaLookupMapping>
                    {
                        new PdaLookupMapping("CustomerId", "FItemId"),
                        new PdaLookupMapping("CustomerNumber", "FNumber"),
                        new PdaLookupMapping("CustomerName", "FName"),
                    }
                }
            },
            new PdaColumn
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
                    LookupMappings = new List<PdaLookupMapping>
                    {
                        new PdaLookupMapping("FMarketingStyle", "FItemId"),
                        new PdaLookupMapping("FMarketingStyleNumber", "FNumber"),
                        new PdaLookupMapping("FMarketingStyleName", "FName"),
                    }

                }
            },
            new PdaColumn
            {
                Fieldname = "fSaleStyleName",
                Caption = L.Text["销售方式"],
                Type = "lookup",
                Readonly = false,
                IsShow = true,
                Lookup = new PdaLookup
                {
                    LookupKey = "t_submessage101",
                    LookupDataKey = "ScanHead.FSaleStyleName",
                    LookupMappings = new List<PdaLookupMapping>
                    {
                        new PdaLookupMapping("FSaleStyle", "FItemId"),
                        new PdaLookupMapping("FSaleStyleNumber", "FNumber"),
                        new PdaLookupMapping("FSaleStyleName", "FName"),
                    }
                }
            }
        };

        /// <summary>
        /// This property has no initializer, so it stays null for this bill.
        /// </summary>
        public List<PdaColumn> BillDetail { get; }
        /// <summary>
        /// All columns are read-only except scanQty, which is bound to BarcodeList.ScanQty. Only
        /// the scanned quantity can be edited, while the barcode quantity stays as read. The id
        /// column is kept but hidden.
        /// </summary>
        public List<PdaColumn> Barcode { get; } =
        [
            new PdaColumn
            {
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
        ];

        /// <summary>
        /// Rob = -1 marks the link as red, and SetSubmitRowValue negates Fauxqty__1 to match.
        /// DestKey "21" and SourceKey "0" are the two halves of Key.
        /// </summary>
        public PdaBillLink BillLink { get; } = new PdaBillLink()
        {
            SourceKey = "0",
            SourceTitle = "",
            DestKey = "21",
            DestTitle = L.Text["销售出库(红)"],
            Rob = -1
        };
    }

    private class BillParams : PdaWiseBillModelParams
    {
        /// <summary>
        /// A red bill of this link is scanned with the inbound operation type and a selected first
        /// stock. Both over-source flags are true, so source quantity and item limits are relaxed
        /// as far as the base params use them.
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
    /// The base initialization runs first. The values below are then written for the same TranId,
    /// so each new bill opens with a date and both sales fields already filled.
    /// </summary>
    public override void BillDataInitialization(PdaBillData billData)
    {
        base.BillDataInitialization(billData);
        // Seeds the date that SetSubmitRowValue falls back from only if the user clears it.
        SetScanHeadValue(billData.TranId, "date", DateTime.Now.Date);

        // 销售业务类型
        SetScanHeadValue(billData.TranId, "FMarketingStyle", "12530"); // 销售出库类型
        // The id, number and name are set together, the same three keys the sales type lookup
        // fills, so the head shows a consistent default until the user picks another.
        SetScanHeadValue(billData.TranId, "FMarketingStyleNumber", "XSLX01");
        SetScanHeadValue(billData.TranId, "FMarketingStyleName", L.Text["销售出库类型"]);

        // 销售方式
        SetScanHeadValue(billData.TranId, "FSaleStyle", "101");
        // These mirror the three keys of the sales method lookup mapping, so the displayed name
        // and the submitted FSaleStyle id start out consistent.
        SetScanHeadValue(billData.TranId, "FSaleStyleNumber", "FXF02");
        SetScanHeadValue(billData.TranId, "FSaleStyleName", L.Text["赊销"]);
    }
}
