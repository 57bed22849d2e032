/*
 * Prepares submissions that link source key "81" to destination key "21" with Rob 1, the captions
 * naming a sales order and a sales outbound. After a source bill is loaded, AfterSetSourceInfo
 * fills the scan head with a fixed marketing style and with the customer from the source's first
 * head row, and either can be changed through the DestHead lookups. SetSubmitRowValue then fills a
 * row of the table from CreateSubmitTable, copying quantities unchanged. It throws if the
 * marketing style or customer is still empty.
 */
using Furion;
using Furion.FriendlyException;
using Lanvirex.Application.Pda.Bill.Interface.Bill;
using Lanvirex.Application.Pda.Bill.Interface.Bill.K3Wise;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Core.Enum;
using System.Data;

namespace Lanvirex.Application.Pda.Bill.Model.Bill.Wise
{
    public class PdaWise81_21BillModel : PdaWiseBillModelBase
    {
        /// <summary>
        /// Each instance gets its own config from the private nested schema and params;
        /// SetSubmitRowValue reads BillLink.SourceKey through it.
        /// </summary>
        public override PdaBillModelConfig Config { get; set; } = new PdaBillModelConfig
        {
            BillSchema = new BillSchema(),
            BillParams = new BillParams()
        };

        public PdaWise81_21BillModel(IServiceProvider serviceProvider) : base(serviceProvider)
        {
        }

        /// <summary>
        /// The key joins BillLink's SourceKey "81" and DestKey "21".
        /// </summary>
        public override string Key => "81_21";

        /// <summary>
        /// 设置提交行值
        /// </summary>
        /// <param name="billData"></param>
        /// <param name="newRow"></param>
        /// <param name="scanHead"></param>
        /// <param name="summaryInfo"></param>
        public override void SetSubmitRowValue(PdaBillData billData, DataRow newRow, PdaScanHead scanHead, PdaSummaryInfo summaryInfo)
        {
            // Both manager columns take the same EmpId.
            newRow["FFManagerID__0"] = EmpId;
            newRow["FSManagerID__0"] = EmpId;
            // Uses today's date, with the time part at zero, when scanHead.Date is null.
            newRow["FDate__0"] = scanHead.Date ?? DateTime.Now.Date;
            newRow["FItemId__1"] = summaryInfo.Values.MaterialId;
            newRow["FUnitId__1"] = summaryInfo.Values.UnitId;
            // The quantity keeps its sign: a ScanQty of 5 is written as 5.
            newRow["Fauxqty__1"] = summaryInfo.ScanQty;
            newRow["FDCSPID__1"] = summaryInfo.Values.StockLocId;
            newRow["FDCStockID__1"] = summaryInfo.Values.StockId;
            newRow["FSourceInterId__1"] = summaryInfo.Values.SourceBillId;
            // BillLink is rebuilt on each read; with this schema the value is "81".
            newRow["FSourceTranType__1"] = Config.BillSchema.BillLink.SourceKey;
            newRow["FSourceEntryId__1"] = summaryInfo.Values.SourceBillEntryId;
            newRow["FSourceBillNo__1"] = summaryInfo.Values.SourceBillNo;
            newRow["FBatchNo__1"] = summaryInfo.Values.BatchNo;
            // A null ProduceDate becomes DBNull.Value; the object cast gives ?? a common type.
            newRow["FKFDate__1"] = (object)summaryInfo.Values.ProduceDate ?? DBNull.Value;
            newRow["FKFPeriod__1"] = summaryInfo.Values.ExpPeriod;

            // String interpolation turns null and DBNull.Value into "", so an absent, null or
            // empty marketing style fails here. The checks run after the columns above are set, so
            // a throw leaves the row without FMarketingStyle__0 and FSupplyId__0.
            if ($"{scanHead["FMarketingStyle"]}" == "")
            {
                throw Oops.Bah(L.Text["销售业务类型不能为空!"]);
            }
            // A null CustomerId counts as empty; a whitespace-only id passes.
            if ((scanHead.CustomerId ?? "") == "")
            {
                throw Oops.Bah(L.Text["购货单位不能为空!"]);
            }
            // FSupplyId__0 receives the customer id validated just above, not a supplier chosen on
            // the head.
            newRow["FMarketingStyle__0"] = scanHead["FMarketingStyle"];
            newRow["FSupplyId__0"] = scanHead.CustomerId;
        }

        /// <summary>
        /// 创建提交表
        /// </summary>
        /// <returns></returns>
        public override DataTable CreateSubmitTable()
        {
            // Names only, so each column gets DataColumn's default string type. Order here does
            // not matter because SetSubmitRowValue writes by name, but every name it assigns must
            // appear.
            return new DataTable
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
        }

        public override void BillDataInitialization(PdaBillData billData)
        {
            // The base runs first, so today's date written next wins over any "date" value it
            // sets.
            base.BillDataInitialization(billData);
            SetScanHeadValue(billData.TranId, "date", DateTime.Now.Date);
        }

        /// <summary>
        /// 设置源单数据时
        /// </summary>
        /// <param name="billData"></param>
        /// <param name="headTable"></param>
        /// <param name="detailTable"></param>
        public override void AfterSetSourceInfo(PdaBillData billData, DataTable headTable, DataTable detailTable)
        {
            // Runs after the base has processed the source tables, then overwrites the marketing
            // style with the fixed id "12530" and its number and name, whatever the source bill
            // held.
            base.AfterSetSourceInfo(billData, headTable, detailTable);
            SetScanHeadValue(billData.TranId, "FMarketingStyle", "12530");
            SetScanHeadValue(billData.TranId, "FMarketingStyleNumber", "XSLX01");
            SetScanHeadValue(billData.TranId, "FMarketingStyleName", "销售出库类型");
            // Customer id, number and name come only from the first row of headTable; a headTable
            // with no rows makes Rows[0] throw IndexOutOfRangeException.
            SetScanHeadValue(billData.TranId, "CustomerId", headTable.Rows[0]["CustomerId"]);
            SetScanHeadValue(billData.TranId, "CustomerNumber", headTable.Rows[0]["CustomerNumber"]);
            SetScanHeadValue(billData.TranId, "CustomerName", headTable.Rows[0]["CustomerName"]);
        }

        /// <summary>
        /// Sets the operation type to 出库 (outbound); other parameters keep the base params' values.
        /// </summary>
        private class BillParams : PdaWiseBillModelParams
        {
            public BillParams()
            {
                OpType = BarOpType.出库;
            }
        }

        /// <summary>
        /// Properties written with =&gt; rebuild their lists and link on every read, so changes to
        /// a returned list are not kept.
        /// </summary>
        private class BillSchema : IPdaBillSchema
        {
            public List<PdaColumn> DestHead =>
            [
                new PdaColumn
                {
                    // Head columns: date binds to ScanHead.Date. The customer lookup maps
                    // CustomerId, CustomerNumber and CustomerName. The t_submessage106 lookup maps
                    // the same three FMarketingStyle fields that AfterSetSourceInfo seeds, so a
                    // pick there replaces the fixed default.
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
                    Fieldname = "customerName",
                    Caption = L.Text["购货单位"],
                    Type = "lookup",
                    Readonly = false,
                    IsShow = true,
                    Lookup = new PdaLookup
                    {
                        LookupKey = "t_Organization",
                        LookupDataKey = "ScanHead.CustomerName",
                        LookupMappings =
                        [
                            new PdaLookupMapping("CustomerId", "FItemId"),
                            new PdaLookupMapping("CustomerNumber", "FNumber"),
                            new PdaLookupMapping("CustomerName", "FName"),
                        ]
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
                        LookupMappings =
                        [
                            new PdaLookupMapping("FMarketingStyle", "FItemId"),
                            new PdaLookupMapping("FMarketingStyleNumber", "FNumber"),
                            new PdaLookupMapping("FMarketingStyleName", "FName"),
                        ]
                    }
                }
            ];

            public List<PdaColumn> Barcode =>
            [
                 new PdaColumn
                {
                    // Barcode columns are read-only except scanQty, which binds to
                    // BarcodeList.ScanQty; this list has no hidden id column.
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
            /// Rob is 1, and SetSubmitRowValue writes quantities with their sign unchanged;
            /// SourceKey "81" goes into FSourceTranType__1.
            /// </summary>
            public PdaBillLink BillLink => new()
            {
                SourceKey = "81",
                SourceTitle = L.Text["销售订单"],
                DestKey = "21",
                DestTitle = L.Text["销售出库"],
                Rob = 1
            };

            public List<PdaColumn> BillDetail { get; }
        }
    }
}
