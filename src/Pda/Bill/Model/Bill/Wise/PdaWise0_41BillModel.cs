/*
 * Defines the PDA model for the transfer bill keyed "0_41". It describes the screen columns,
 * checks each scanned barcode against the selected inbound warehouse, and turns each summary line
 * into a row of the submit table. At scan time, BeforeScanBarcode rejects a barcode that has no
 * warehouse, or whose warehouse and location both equal the selected inbound pair. At submit,
 * CreateSubmitTable supplies the columns and SetSubmitRowValue fills one row per summary,
 * repeating similar warehouse checks. Two t_stock lookups in the schema fill the plain Stock*
 * fields for the outbound side and the Dc-prefixed fields for the inbound side, and BillParams
 * adds those Dc fields to the summary so SetSubmitRowValue can read them back.
 */
using Furion.Localization;
using Lanvirex.Application.Pda.Bill.Interface.Bill;
using Lanvirex.Application.Pda.Bill.Interface.Bill.K3Wise;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Application.Pda.Dto;
using Lanvirex.Application.Pda.Enum;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;
using System.Data;

namespace Lanvirex.Application.Pda.Bill.Model.Bill.Wise
{
    /// <summary>
    ///调拨单
    /// </summary>
    public class PdaWise0_41BillModel : PdaWiseBillModelBase
    {
        /// <summary>
        /// Each model instance gets its own config, pairing the nested BillSchema and BillParams
        /// classes below; the property is settable, so another config can replace it after
        /// construction.
        /// </summary>
        public override PdaBillModelConfig Config { get; set; } = new PdaBillModelConfig
        {
            BillSchema = new BillSchema(),
            BillParams = new BillParams()
        };
        public PdaWise0_41BillModel(IServiceProvider serviceProvider) : base(serviceProvider)
        {
        }

        /// <summary>
        /// The key joins the schema's SourceKey and DestKey with an underscore: "0" and "41" give
        /// "0_41".
        /// </summary>
        public override string Key => "0_41";

        /// <summary>
        /// Fills one submit row from a summary line. The three checks throw before any column is
        /// written. Columns ending in __0 then get the employee, a fixed reference type and the
        /// date; columns ending in __1 get material, unit, quantity, both warehouse/location pairs,
        /// batch and shelf-life data.
        /// </summary>
        public override void SetSubmitRowValue(PdaBillData billData, DataRow newRow, PdaScanHead scanHead, PdaSummaryInfo summaryInfo)
        {
            // Only the first barcode of the summary is inspected, and a missing or "0" warehouse
            // on it stops the whole row.
            if ((string.IsNullOrEmpty(summaryInfo.PdaBarcodes[0].CalcBarcode.StockId)) || summaryInfo.PdaBarcodes[0].Barcode.StockId == "0")
            {
                throw Oops.Bah(L.Text["条码没有仓库信息，请确认!"]);
            }
            if (summaryInfo.Values.StockId == "0")
            {
                throw Oops.Bah(L.Text["条码选择仓库，请确认!"]);
            }
            // Warehouse and location are compared together, so a move between two locations of one
            // warehouse passes: inbound 5/1 against outbound 5/2 is accepted, while 5/2 against
            // 5/2 throws.
            if (summaryInfo.Values.DcStockId == summaryInfo.Values.StockId && summaryInfo.Values.DcStockLocId == summaryInfo.Values.StockLocId)
            {
                throw Oops.Bah(L.Text["条码[{0}]调入仓库[{1} - {2}]和调出仓库[{3} - {4}]不能相同!",
                    summaryInfo.PdaBarcodes[0].Barcode, summaryInfo.Values.DcStockId, summaryInfo.Values.DcStockLocId, summaryInfo.Values.StockId, summaryInfo.Values.StockLocId]);
            }
            newRow["FFManagerID__0"] = EmpId;
            newRow["FSManagerID__0"] = EmpId;
            newRow["FRefType__0"] = 12561;
            // If the scan head has no date, today's date at midnight is used;
            // BillDataInitialization pre-fills this head date.
            newRow["FDate__0"] = scanHead.Date ?? DateTime.Now.Date;
            newRow["FItemId__1"] = summaryInfo.Values.MaterialId;
            newRow["FUnitId__1"] = summaryInfo.Values.UnitId;
            newRow["Fauxqty__1"] = summaryInfo.ScanQty;
            // The DC columns take the inbound pair filled through the dcStockName lookup, and the
            // SC columns take the outbound pair filled through the stockName lookup.
            newRow["FDCSPID__1"] = summaryInfo.Values.DcStockLocId;
            newRow["FDCStockID__1"] = summaryInfo.Values.DcStockId;
            newRow["FSCSPID__1"] = summaryInfo.Values.StockLocId;
            newRow["FSCStockID__1"] = summaryInfo.Values.StockId;
            newRow["FBatchNo__1"] = summaryInfo.Values.BatchNo;
            // A missing production date is written as DBNull.Value; the conditional's result is
            // typed object, which lets the two branches differ in type.
            newRow["FKFDate__1"] = summaryInfo.Values.ProduceDate == null ? DBNull.Value : summaryInfo.Values.ProduceDate.Value;
            newRow["FKFPeriod__1"] = summaryInfo.Values.ExpPeriod;
        }

        /// <summary>
        /// The column list must hold every name SetSubmitRowValue writes, because DataRow's string
        /// indexer throws ArgumentException for an unknown column. The order here need not match
        /// the write order, since values are set by name. Columns.Add with only a name creates
        /// String-typed columns.
        /// </summary>
        public override DataTable CreateSubmitTable()
        {

            DataTable submitTable = new DataTable
            {
                Columns = {
                    "FFManagerID__0",
                    "FSManagerID__0",
                    "FRefType__0",
                    "FDate__0",
                    "FItemId__1",
                    "FUnitId__1",
                    "Fauxqty__1",
                    "FDCStockID__1",
                    "FDCSPID__1",
                    "FSCStockID__1",
                    "FSCSPID__1",
                    "FBatchNo__1",
                    "FKFDate__1",
                    "FKFPeriod__1"
                }
            };
            return submitTable;
        }

        /// <summary>
        /// Runs the base initialization first, then sets the head's "date" field to today; the
        /// DestHead date column binds to this value through ScanHead.Date.
        /// </summary>
        public override void BillDataInitialization(PdaBillData billData)
        {
            base.BillDataInitialization(billData);
            //单据初始化可以设置扫描头默认值。
            SetScanHeadValue(billData.TranId, "date", DateTime.Now.Date);
        }

        /// <summary>
        /// The properties are expression-bodied, so every read builds fresh column lists and
        /// resolves captions through L.Text at that moment.
        /// </summary>
        private class BillSchema : IPdaBillSchema
        {
            public List<PdaColumn> DestHead => new List<PdaColumn> { new PdaColumn { Fieldname = "date", Caption = L.Text["日期"], Type = "date", Readonly = false, IsShow = true, Lookup = null, FieldDataKey = "ScanHead.Date" } };
            /// <summary>
            /// Only the two warehouse-name columns and scanQty are editable. The outbound lookup
            /// maps t_stock's StockId through StockLocName onto the same-named fields, and the
            /// inbound lookup maps those same t_stock columns onto the DcStock* fields.
            /// </summary>
            public List<PdaColumn> Barcode => new List<PdaColumn>
            {
                new PdaColumn { Fieldname = "id", Caption = L.Text["条形码内码"], Type = "string", Readonly = true, IsShow = false, Lookup = null },
                new PdaColumn { Fieldname = "barcode", Caption = L.Text["条形码"], Type = "string", Readonly = true, IsShow = true, Lookup = null },
                new PdaColumn { Fieldname = "materialNumber", Caption = L.Text["物料代码"], Type = "string", Readonly = true, IsShow = true, Lookup = null},
                new PdaColumn { Fieldname = "materialName", Caption = L.Text["物料名称"], Type = "string", Readonly = true , IsShow = true, Lookup = null },
                new PdaColumn { Fieldname = "stockName", Caption = L.Text["调出仓库名称"], Type = "lookup", Readonly = false, IsShow = true,  Lookup = new PdaLookup { LookupKey = "t_stock",LookupDataKey = "BarcodeList.StockName", 
                    LookupMappings = new List<PdaLookupMapping> {new PdaLookupMapping("StockId", "StockId"),
                    new PdaLookupMapping("StockNumber", "StockNumber"),
                    new PdaLookupMapping("StockName", "StockName"),
                    new PdaLookupMapping("StockLocId", "StockLocId"),
                    new PdaLookupMapping("StockLocNumber", "StockLocNumber"),
                    new PdaLookupMapping("StockLocName", "StockLocName"),}}},
                new PdaColumn { Fieldname = "stockLocName", Caption = L.Text["调出仓位名称"], Type = "string", Readonly = true,  IsShow = true, Lookup = null },
                new PdaColumn { Fieldname = "dcStockName", Caption = L.Text["调入仓库名称"], Type = "lookup", Readonly = false, IsShow = true,  Lookup = new PdaLookup { LookupKey = "t_stock",LookupDataKey = "BarcodeList.DcStockName", 
                    LookupMappings = new List<PdaLookupMapping> {new PdaLookupMapping("DcStockId", "StockId"),
                    new PdaLookupMapping("DcStockNumber", "StockNumber"),
                    new PdaLookupMapping("DcStockName", "StockName"),
                    new PdaLookupMapping("DcStockLocId", "StockLocId"),
                    new PdaLookupMapping("DcStockLocNumber", "StockLocNumber"),
                    new PdaLookupMapping("DcStockLocName", "StockLocName"),}}},
                new PdaColumn { Fieldname = "dcStockLocName", Caption = L.Text["调入仓位名称"], Type = "string", Readonly = true,  IsShow = true, Lookup = null },
                new PdaColumn { Fieldname = "scanQty", Caption = L.Text["数量"], Type = "number", Readonly = false, IsShow = true,  Lookup = null,FieldDataKey = "BarcodeList.ScanQty"},
                new PdaColumn { Fieldname = "qty", Caption = L.Text["条码数量"], Type = "number", Readonly = true, IsShow = true, Lookup = null }
            };
            /// <summary>
            /// SourceKey "0" has an empty title, and DestKey "41" names the transfer bill.
            /// </summary>
            public PdaBillLink BillLink => new PdaBillLink { SourceKey = "0", SourceTitle = "", DestKey = "41", DestTitle = L.Text["调拨单"], Rob = 1 };
            public List<PdaColumn> BillDetail { get; }
        }

        /// <summary>
        /// Called for each scan after the base checks. A barcode is rejected in three cases: it has
        /// no warehouse (null, empty or "0"), stockInfo has no inbound warehouse selected, or the
        /// barcode's warehouse and location both equal the selected ones.
        /// </summary>
        public override void BeforeScanBarcode(long tranId, BarBarcode barcode, PdaScanHead scanHead, List<PdaScanDetail> scanDetails, PdaBillStockInfo stockInfo, List<PdaBarcode> barcodeList)
        {
            base.BeforeScanBarcode(tranId, barcode, scanHead, scanDetails, stockInfo, barcodeList);
            //条码转换为空时，条码没有库存信息
            if ((string.IsNullOrEmpty(barcode.StockId)) || barcode.StockId == "0")
            {
                throw Oops.Bah($"[{barcode.Barcode}]条码没有仓库信息!");
            }
            if (string.IsNullOrEmpty(stockInfo.StockId))
            {
                throw Oops.Bah(L.Text["请先选择调入仓库!"]);
            }

            // Example: a barcode in warehouse 3, location 7 throws when 3/7 is selected, but
            // passes when 3/8 is selected.
            if (barcode.StockId == stockInfo.StockId && barcode.StockLocId == stockInfo.StockLocId)
            {
                throw Oops.Bah($"[{barcode.Barcode}]条码仓库不能和调入仓库一致!");
            }
        }

        private class BillParams : PdaWiseBillModelParams
        {
            public BillParams()
            {
                OpType = BarOpType.Trans;
                FirstStockType = FirstStockType.Select;//入入类型单据，默认条码库存位置选择第一个，数量全部汇总到第一个条码库存。盘点时可以选择条码库存。
                IsOverSourceQty = true;  //是否允许超过来源单的数量。
                IsOverSourceItem = true; //是否允许超过来源单的物料输入。
                // These six names match the Dc fields that the inbound lookup fills and that
                // SetSubmitRowValue reads from summaryInfo.Values, so they are carried among the
                // summarized fields.
                SummaryBillFields.AddRange(new List<PdaSummaryBillField> {
                    new PdaSummaryBillField { FieldName = "DcStockId" },
                    new PdaSummaryBillField { FieldName = "DcStockNumber" },
                    new PdaSummaryBillField { FieldName = "DcStockName" },
                    new PdaSummaryBillField { FieldName = "DcStockLocId" },
                    new PdaSummaryBillField { FieldName = "DcStockLocNumber" },
                    new PdaSummaryBillField { FieldName = "DcStockLocName" } });
            }
        }
    }
}
