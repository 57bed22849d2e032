/*
 * Builds the K3 Wise bill model that turns PDA scans against a purchase order (BillLink source key
 * "71") into a purchase inbound bill (dest key "1"). The nested BillSchema supplies the head,
 * barcode and detail column layouts, and BillParams sets the operation type to BarOpType.入库 with
 * FirstStockType.Select; the model keeps an instance of each in Config. At submit,
 * CreateSubmitTable defines the column set and SetSubmitRowValue fills a row from one summary
 * entry, the scan head and fixed literals. BillDataInitialization seeds the head date with today;
 * the editable date column exposes it and the submit step reads it back as scanHead.Date.
 */
using Newtonsoft.Json;
using Lanvirex.Application.Pda.Bill.Interface.Bill;
using Lanvirex.Application.Pda.Bill.Interface.Bill.K3Wise;
using Lanvirex.Application.Pda.Enum;

namespace Lanvirex.Application.Pda.Bill.Model.Bill.Wise
{
    /// <summary>
    /// 采购订单--外购入库
    /// </summary>
    public class PdaWise71_1BillModel : PdaWiseBillModelBase
    {
        /// <summary>
        /// Built once per model instance from the nested private BillSchema and BillParams.
        /// SetSubmitRowValue reads the link's source key back through this property, so assigning a
        /// different Config also changes the source type written on submitted rows.
        /// </summary>
        public override PdaBillModelConfig Config { get; set; } = new()
        {
            BillSchema = new BillSchema(),
            BillParams = new BillParams(),
        };

        /// <summary>
        /// Needs no setup of its own; the service provider goes straight to PdaWiseBillModelBase.
        /// </summary>
        public PdaWise71_1BillModel(IServiceProvider serviceProvider) : base(serviceProvider)
        {
        }

        /// <summary>
        /// The key is BillLink's source and dest keys joined by an underscore: "71" + "_" + "1"
        /// gives "71_1". Nothing in code ties them together, so changing one does not update the
        /// other.
        /// </summary>
        public override string Key => @"71_1";

        /// <summary>
        /// 提交数据时按需对新行赋值
        /// </summary>
        /// <param name="billData">单据数据</param>
        /// <param name="newRow">新行</param>
        /// <param name="scanHead">表头</param>
        /// <param name="summaryInfo">条码扫描汇总信息</param>
        public override void SetSubmitRowValue(PdaBillData billData, DataRow newRow, PdaScanHead scanHead, PdaSummaryInfo summaryInfo)
        {
            // The head date prefers the scan head's date, which BillDataInitialization seeds and
            // the user may edit. When it is null, the row gets today at midnight: submitting at
            // 15:30 with no head date stores that day at 00:00.
            newRow["FDate__0"] = scanHead.Date ?? DateTime.Now.Date;
            // Both manager columns, FFManagerID__0 here and FSManagerID__0 below, get the same
            // EmpId supplied by the base class.
            newRow["FFManagerID__0"] = EmpId;
            // FISUpLoad__0, FPOMode__0 and FPOStyle__0 are fixed literals, written the same way on
            // every row whatever was scanned.
            newRow["FISUpLoad__0"] = 1059;
            newRow["FPOMode__0"] = 36680;
            newRow["FPOStyle__0"] = 252;
            newRow["FSManagerID__0"] = EmpId;
            // The supplier comes from the head. There the supplierName lookup on t_Supplier pairs
            // SupplierId with that table's FItemId.
            newRow["FSupplyID__0"] = scanHead.SupplierId;

            // The __1 columns start here. All but the fixed FAuxPropID, FChkPassItem and FPlanMode
            // take their values from the summary entry or from the link.
            newRow["FAuxPropID__1"] = 0;
            newRow["FChkPassItem__1"] = 1058;
            // StockLocId and StockId carry the same names as two mappings of the detail's
            // stockName lookup on t_stock, which supplies stock and location as a pair.
            newRow["FDCSPID__1"] = summaryInfo.Values.StockLocId;
            newRow["FDCStockID__1"] = summaryInfo.Values.StockId;   //对应仓库
            // This is a fixed literal like FChkPassItem__1 above; neither depends on the scan.
            newRow["FPlanMode__1"] = 14036;
            // UnitId and MaterialId match mapping names in the detail's materialNumber lookup.
            // That lookup also sets UnitId, as does the separate unitName lookup.
            newRow["FUnitID__1"] = summaryInfo.Values.UnitId;
            newRow["FItemId__1"] = summaryInfo.Values.MaterialId;
            newRow["FBatchNo__1"] = summaryInfo.Values.BatchNo;
            // ProduceDate is nullable, and the (object) cast lets ?? combine it with DBNull.Value.
            // A missing date is therefore stored as a database null in the cell, not as a default
            // DateTime. BatchNo and ExpPeriod around it are written as they are, with no such
            // fallback.
            newRow["FKFDate__1"] = summaryInfo.Values.ProduceDate ?? (object)DBNull.Value;
            newRow["FKFPeriod__1"] = summaryInfo.Values.ExpPeriod;
            // The quantity is read from the summary itself (ScanQty), not from summaryInfo.Values
            // like the other entry fields.
            newRow["Fauxqty__1"] = summaryInfo.ScanQty;

            //关联属性
            newRow["FSourceInterId__1"] = summaryInfo.Values.SourceBillId;
            // This goes through Config, so it yields BillLink.SourceKey, "71". The BillLink getter
            // builds a new PdaBillLink on every read, so each row creates one.
            newRow["FSourceTranType__1"] = Config.BillSchema.BillLink.SourceKey;
            // The three source identifiers around this line are copied straight from the same
            // summary values, unlike the source type, which comes from the schema.
            newRow["FSourceEntryId__1"] = summaryInfo.Values.SourceBillEntryId;
            newRow["FSourceBillNo__1"] = summaryInfo.Values.SourceBillNo;
        }

        /// <summary>
        /// 创建提交的模型
        /// <para>子类一般会重写，因业务而异</para> 
        /// </summary>
        /// <returns><see cref="DataTable"/>对应的K3Wise提交模型</returns>
        public override DataTable CreateSubmitTable()
        {
            // Creates a new table on every call. Columns are added by name alone, so each gets
            // DataColumn's default string type. The names must match the keys written in
            // SetSubmitRowValue exactly, because the DataRow indexer throws ArgumentException for
            // a column the table lacks; the stock column here is FDCStockID__1.
            return new DataTable()
            {
                Columns =
                {
                    "FDate__0","FFManagerID__0","FISUpLoad__0","FPOMode__0","FPOStyle__0","FSManagerID__0","FSupplyID__0",
                    "FAuxPropID__1","FChkPassItem__1","FDCSPID__1","FDCStockID__1","FPlanMode__1","FUnitID__1","FItemId__1","FBatchNo__1"
                    ,"FKFDate__1","FKFPeriod__1","Fauxqty__1",
                    "FSourceInterId__1","FSourceTranType__1","FSourceEntryId__1","FSourceBillNo__1"
                }
            };
        }

        /// <summary>
        /// Runs the base initialization first and then writes the head date, so the date set here
        /// is written after whatever the base initialization does.
        /// </summary>
        public override void BillDataInitialization(PdaBillData billData)
        {
            base.BillDataInitialization(billData);

            // "date" is the Fieldname of the editable head column whose FieldDataKey is
            // ScanHead.Date, the value SetSubmitRowValue later reads. DateTime.Now.Date drops the
            // time of day.
            this.SetScanHeadValue(billData.TranId, $@"date", DateTime.Now.Date);
        }

        /// <summary>
        /// 菜鸟单表头模型
        /// </summary>
        private class BillSchema : IPdaBillSchema
        {
            /// <summary>
            /// Head columns: an editable date and a supplier chosen through the t_Supplier lookup.
            /// Like every getter in this schema, it builds a new list on each read, so changes made
            /// to a returned list are not kept.
            /// </summary>
            public List<PdaColumn> DestHead
            {
                get
                {
                    return new List<PdaColumn>
                    {
                        new PdaColumn()
                        {
                            Fieldname = "date",
                            Caption = L.Text["日期"],
                            Type = "date",
                            Readonly = false,
                            IsShow = true,
                            Lookup = null,
                            FieldDataKey = "ScanHead.Date"
                        },
                        new PdaColumn()
                        {
                            Fieldname = "supplierName",
                            Caption = L.Text["供应商"],
                            Type = "lookup",
                            Readonly = false,
                            IsShow = true,
                            Lookup = new PdaLookup()
                            {
                                LookupKey = "t_Supplier",
                                 LookupDataKey= "ScanHead.SupplierName",
                                LookupMappings = new List<PdaLookupMapping>
                                {
                                    new PdaLookupMapping("SupplierId", "FItemId"),
                                    new PdaLookupMapping("SupplierNumber", "FNumber"),
                                    new PdaLookupMapping("SupplierName", "FName"),
                                }
                            }
                        }
                    };
                }
            }

            /// <summary>
            /// Columns of the scanned barcode list. Only scanQty is editable, bound through
            /// BarcodeList.ScanQty. qty shows the barcode's own quantity read-only, and id is
            /// carried but hidden because IsShow is false.
            /// </summary>
            public List<PdaColumn> Barcode
            {
                get
                {
                    return new List<PdaColumn>
                    {
                        new PdaColumn()
                        {
                            Fieldname = "id",
                            Caption = L.Text["条形码内码"],
                            Type = "string",
                            Readonly = true,
                            IsShow = false,
                            Lookup = null
                        },
                        new PdaColumn()
                        {
                            Fieldname = "barcode",
                            Caption = L.Text["条形码"],
                            Type = "string",
                            Readonly = true,
                            IsShow = true,
                            Lookup = null
                        },
                        new PdaColumn()
                        {
                            Fieldname = "materialNumber",
                            Caption = L.Text["物料代码"],
                            Type = "string",
                            Readonly = true,
                            IsShow = true,
                            Lookup = null
                        },
                        new PdaColumn()
                        {
                            Fieldname = "materialName",
                            Caption = L.Text["物料名称"],
                            Type = "string",
                            Readonly = true,
                            IsShow = true,
                            Lookup = null
                        },
                          new PdaColumn()
                        {
                            Fieldname = "stockName",
                            Caption = L.Text["仓库名称"],
                            Type = "string",
                            Readonly = true,
                            IsShow = true,
                            Lookup = null
                        },

                        new PdaColumn()
                        {
                            Fieldname = "scanQty",
                            Caption = L.Text["数量"],
                            Type = "number",
                            Readonly = false,
                            IsShow = true,
                            Lookup = null,
                            FieldDataKey = "BarcodeList.ScanQty"
                        },
                        new PdaColumn()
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
            }

            /// <summary>
            /// 单据关联
            /// </summary>
            public PdaBillLink BillLink
            {
                // Links source bill type "71" to destination "1". SourceKey is the value
                // SetSubmitRowValue writes to FSourceTranType__1, and Key repeats both values.
                get
                {
                    return new PdaBillLink()
                    {
                        SourceKey = "71",
                        SourceTitle = L.Text["采购订单"],
                        DestKey = "1",
                        DestTitle = L.Text["外购入库"],
                        Rob = 1
                    };
                }
            }

            /// <summary>
            /// 单据的单据体模型
            /// </summary>
            public List<PdaColumn> BillDetail
            {
                // Detail columns. Picking a material from t_ICItem also fills the unit and the
                // IsBatchManage, IsSnManage and IsKfPeriod flags through its mappings, and the
                // unit can still be changed via t_MeasureUnit. The t_stock lookup fills stock and
                // location together, so stockLocName needs no lookup of its own and is read-only.
                // scanQty is edited through ScanDetail.ScanQty, and qty shows the source bill
                // quantity read-only.
                get
                {
                    return new List<PdaColumn>
                    {
                        new PdaColumn()
                        {
                            Fieldname = "materialNumber",
                            Caption = L.Text["物料代码"],
                            Type = "lookup",
                            Readonly = false,
                            IsShow = true,
                            Lookup = new PdaLookup()
                            {
                                LookupKey = "t_ICItem",
                                 LookupDataKey= "ScanDetail.MaterialNumber",
                                LookupMappings = new List<PdaLookupMapping>
                                {
                                    new PdaLookupMapping("MaterialId", "FItemID"),
                                    new PdaLookupMapping("MaterialNumber", "FItemNumber"),
                                    new PdaLookupMapping("MaterialName", "FItemName"),
                                    new PdaLookupMapping("UnitId", "FUnitId"),
                                    new PdaLookupMapping("UnitNumber", "FUnitNumber"),
                                    new PdaLookupMapping("UnitName", "FUnitName"),
                                    new PdaLookupMapping("IsBatchManage", "FBatchManager"),
                                    new PdaLookupMapping("IsSnManage", "FIsSnManage"),
                                    new PdaLookupMapping("IsKfPeriod", "FISKFPeriod")
                                }
                            }
                        },
                         new PdaColumn()
                        {
                            Fieldname = "materialName",
                            Caption = L.Text["物料名称"],
                            Type = "string",
                            Readonly = true,
                            IsShow = true,
                            Lookup = null
                        },
                        new PdaColumn()
                        {
                            Fieldname = "unitName",
                            Caption = L.Text["单位"],
                            Type = "lookup",
                            Readonly = false,
                            IsShow = true,
                            Lookup = new PdaLookup()
                            {
                                LookupKey = "t_MeasureUnit",
                                 LookupDataKey= "ScanDetail.UnitName",
                                LookupMappings = new List<PdaLookupMapping>
                                {
                                    new PdaLookupMapping("UnitId", "FItemId"),
                                    new PdaLookupMapping("UnitNumber", "FNumber"),
                                    new PdaLookupMapping("UnitName", "FName"),
                                }
                            }
                        },
                        new PdaColumn()
                        {
                            Fieldname = "stockName",
                            Caption = L.Text["仓库名称"],
                            Type = "lookup",
                            Readonly = false,
                            IsShow = true,
                            Lookup = new PdaLookup()
                            {
                                LookupKey = "t_stock",
                                 LookupDataKey= "ScanDetail.StockName",
                                LookupMappings = new List<PdaLookupMapping>
                                {
                                    new PdaLookupMapping("StockId", "StockId"),
                                    new PdaLookupMapping("StockNumber", "StockNumber"),
                                    new PdaLookupMapping("StockName", "StockName"),
                                    new PdaLookupMapping("StockLocId", "StockLocId"),
                                    new PdaLookupMapping("StockLocNumber", "StockLocNumber"),
                                    new PdaLookupMapping("StockLocName", "StockLocName"),

                                }
                            }
                        },
                        new PdaColumn()
                        {
                            Fieldname = "stockLocName",
                            Caption = L.Text["仓位名称"],
                            Type = "string",
                            Readonly = true,
                            IsShow = true,
                            Lookup = null
                        },
                        new PdaColumn()
                        {
                            Fieldname = "scanQty",
                            Caption = L.Text["数量"],
                            Type = "number",
                            Readonly = false,
                            IsShow = true,
                            Lookup = null,
                            FieldDataKey = "ScanDetail.ScanQty"
                        },
                        new PdaColumn()
                        {
                            Fieldname = "qty",
                            Caption = L.Text["源单数量"],
                            Type = "number",
                            Readonly = true,
                            IsShow = true,
                            Lookup = null
                        },
                    };
                }
            }

        }

        /// <summary>
        /// 菜鸟单业务参数
        /// </summary>
        private class BillParams : PdaWiseBillModelParams
        {
            /// <summary>
            /// Sets the operation type to BarOpType.入库 and the first-stock mode to
            /// FirstStockType.Select. The model exposes both through Config.BillParams.
            /// </summary>
            public BillParams()
            {
                OpType = BarOpType.入库;
                FirstStockType = FirstStockType.Select;
            }
        }
    }
}
