/*
 * Builds receiving-notice rows, keyed "1007105_72", from scanned outsourcing-order lines.
 * SetSubmitRowValue copies the scan head and each scan summary into the DataRow layout from
 * CreateSubmitTable, together with fixed code values. It then queries the ERP item table once per
 * row for the material's inspection level, and fills the pass quantities only when the material is
 * exempt from inspection. BillDataInitialization seeds the header date, which the DestHead date
 * column binds to. BillSchema also defines editable detail lookups for material, unit and stock.
 */
using Lanvirex.Application.Adapter.K3Wise;
using Lanvirex.Application.Pda.Bill.Interface.Bill;
using Lanvirex.Application.Pda.Bill.Interface.Bill.K3Wise;
using Lanvirex.Application.Pda.Enum;

namespace Lanvirex.Application.Pda.Bill.Model.Bill.Wise
{
    /// <summary>
    /// PdaWise1007105_72BillModel
    /// </summary>
    public class PdaWise1007105_72BillModel : PdaWiseBillModelBase
    {
        /// <summary>
        /// SetSubmitRowValue reads Config.BillSchema.BillLink.SourceKey ("1007105") into each row's
        /// source type column.
        /// </summary>
        public override PdaBillModelConfig Config { get; set; } = new PdaBillModelConfig()
        {
            BillSchema = new BillSchema(),
            BillParams = new BillParams()
        };

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="serviceProvider"></param>
        public PdaWise1007105_72BillModel(IServiceProvider serviceProvider) : base(serviceProvider)
        {

        }

        /// <inheritdoc />
        public override string Key => "1007105_72";

        /// <summary>
        /// 设置提交行值
        /// </summary>
        /// <param name="billData"></param>
        /// <param name="newRow"></param>
        /// <param name="scanHead"></param>
        /// <param name="summaryInfo"></param>
        /// <exception cref="Exception"></exception>
        public override void SetSubmitRowValue(PdaBillData billData, DataRow newRow, PdaScanHead scanHead, PdaSummaryInfo summaryInfo)
        {
            //表头
            newRow["FDate__0"] = scanHead.Date ?? DateTime.Now.Date;  //FDate
            // The employee ID is written both as FFManager and as FSManager, and the fixed code
            // values below are written into every row whatever was scanned.
            newRow["FFManagerID__0"] = EmpId;  //FFManager
            newRow["FISUpLoad__0"] = 1059;  //FISUpLoad_1059包含
            newRow["FPOMode__0"] = 36680;  //FPOMode_36680包含
            newRow["FPOStyle__0"] = 252;  //FPOStyle_252包含
            newRow["FSManagerID__0"] = EmpId;  //FSManager
            // Unlike the outsourced-receipt model, the supplier is copied here without an
            // emptiness check.
            newRow["FSupplyID__0"] = scanHead.SupplierId;  //供应商

            //表体
            newRow["FAuxPropID__1"] = 0;  //辅助属性
            newRow["FChkPassItem__1"] = 1058;  //FChkPassItem_1058包含
            newRow["FDCSPID__1"] = summaryInfo.Values.StockLocId;  //仓位
            newRow["FStockID__1"] = summaryInfo.Values.StockId;  //仓库
            newRow["FPlanMode__1"] = 14036;  //FPlanMode_14036组织策略
            newRow["FUnitID__1"] = summaryInfo.Values.UnitId;  //单位
            newRow["FItemId__1"] = summaryInfo.Values.MaterialId;  //物料编码
            // The batch number is copied without an empty-string fallback. The production date on
            // the next line becomes DBNull when absent.
            newRow["FBatchNo__1"] = summaryInfo.Values.BatchNo;  //批号
            newRow["FKFDate__1"] = summaryInfo.Values.ProduceDate != null ? summaryInfo.Values.ProduceDate.Value : (object)DBNull.Value;  //生产日期
            newRow["FKFPeriod__1"] = summaryInfo.Values.ExpPeriod;  //保质期
            // The scanned quantity goes into Fauxqty. It also becomes the pass quantity below when
            // the material is inspection-exempt.
            newRow["Fauxqty__1"] = summaryInfo.ScanQty;  //数量
            newRow["FSourceInterId__1"] = summaryInfo.Values.SourceBillId;  //源单单据内码
            newRow["FSourceTranType__1"] = Config.BillSchema.BillLink.SourceKey;  //源单类型
            newRow["FSourceEntryId__1"] = summaryInfo.Values.SourceBillEntryId;  //源单分录内码
            newRow["FSourceBillNo__1"] = summaryInfo.Values.SourceBillNo;  //源单单据编号

            //获取是否检验
            var service = App.GetService<ErpInterface>(_serviceProvider);
            // The material ID is turned into a string, with null becoming "", and each single
            // quote is doubled so the value stays inside the quoted SQL literal.
            var dt = service.QueryData($"SELECT FInspectionLevel FROM t_ICITEM WHERE FItemId = '{(summaryInfo.Values.MaterialId + "").Replace("'", "''")}'");

            // If no item row matches, the pass-quantity columns stay unset and the row is
            // submitted without them.
            if (dt.Rows.Count > 0)
            {
                // A null or DBNull level converts to "" and fails the test. Only the exact string
                // "352" counts as inspection-exempt.
                if ((dt.Rows[0]["FInspectionLevel"]?.ToString() ?? "") == "352")  //免检,自动处理合格数量等与到货数量相等
                {
                    // For an exempt material both the auxiliary and the base pass quantity equal
                    // the scanned quantity. For example, a scan of 10 gives 10 in both columns.
                    newRow["FAuxQtyPass__1"] = summaryInfo.ScanQty;
                    newRow["FQtyPass__1"] = summaryInfo.ScanQty;
                }
            }
        }

        /// <inheritdoc />
        public override DataTable CreateSubmitTable() => new DataTable()
        {
            Columns = { "FDate__0", "FFManagerID__0", "FISUpLoad__0", "FPOMode__0", "FPOStyle__0", "FSManagerID__0", "FSupplyID__0", "FAuxPropID__1", "FChkPassItem__1", "FDCSPID__1", "FStockID__1", "FPlanMode__1", "FUnitID__1", "FItemId__1", "FBatchNo__1", "FKFDate__1", "FKFPeriod__1", "Fauxqty__1", "FSourceInterId__1", "FSourceTranType__1", "FSourceEntryId__1", "FSourceBillNo__1", "FAuxQtyPass__1", "FQtyPass__1" }
        };

        /// <inheritdoc />
        public override void BillDataInitialization(PdaBillData billData)
        {
            // The base initialization runs first, then the header date defaults to today. The
            // DestHead date column is bound to ScanHead.Date, so the user can change it before
            // submit.
            base.BillDataInitialization(billData);
            SetScanHeadValue(billData.TranId, "date", DateTime.Now.Date);  //日期
        }

        /// <summary>
        /// BillParams
        /// </summary>
        private class BillParams : PdaWiseBillModelParams
        {
            public BillParams()
            {
                // Sets the operation type to outsourced production check, with the first stock
                // chosen by selection.
                OpType = Core.Enum.BarOpType.WxProductionCheck;
                FirstStockType = Enum.FirstStockType.Select;
            }
        }

        /// <summary>
        /// BillSchema
        /// </summary>
        private class BillSchema : IPdaBillSchema
        {
            /// <inheritdoc />
            public List<PdaColumn> DestHead
            {
                // The header offers an editable date and a supplier lookup. The lookup copies
                // FItemId, FNumber and FName into SupplierId, SupplierNumber and SupplierName, and
                // SupplierId is what SetSubmitRowValue writes as FSupplyID.
                get => new List<PdaColumn>()
                {
                    new PdaColumn() { Fieldname = "date",Caption=L.Text["日期"],Type="date",Readonly=false,IsShow=true,FieldDataKey = "ScanHead.Date" },
                    new PdaColumn() { Fieldname = "supplierName",Caption=L.Text["供应商"],Type="lookup",Readonly=false,IsShow=true
                        ,Lookup=new PdaLookup() { LookupKey="t_Supplier", LookupDataKey = "ScanHead.SupplierName" ,LookupMappings = new List<PdaLookupMapping>()
                        {
                            new PdaLookupMapping("SupplierId","FItemId"),
                            new PdaLookupMapping("SupplierNumber","FNumber"),
                            new PdaLookupMapping("SupplierName","FName"),
                        }
                        }
                    },
                };
            }

            /// <inheritdoc />
            public List<PdaColumn> Barcode
            {
                // Only scanQty, bound to BarcodeList.ScanQty, is editable. The internal id column
                // is hidden.
                get => new List<PdaColumn>()
                {
                    new PdaColumn() { Fieldname = "id",Caption=L.Text["条形码内码"],Type="string", Readonly = true, IsShow = false, Lookup=null },
                    new PdaColumn() { Fieldname = "barcode",Caption=L.Text["条形码"],Type="string", Readonly = true, IsShow = true, Lookup=null },
                    new PdaColumn() { Fieldname = "materialNumber",Caption=L.Text["物料代码"],Type="string", Readonly = true, IsShow = true, Lookup=null },
                    new PdaColumn() { Fieldname = "materialName",Caption=L.Text["物料名称"],Type="string", Readonly = true, IsShow = true, Lookup=null },
                    new PdaColumn() { Fieldname = "stockName",Caption=L.Text["仓库名称"],Type="string", Readonly = true, IsShow = true, Lookup=null },
                    new PdaColumn() { Fieldname = "scanQty",Caption=L.Text["数量"],Type="number", Readonly = false, IsShow = true, Lookup=null,FieldDataKey = "BarcodeList.ScanQty" },
                    new PdaColumn() { Fieldname = "qty",Caption=L.Text["条码数量"],Type="number", Readonly = true, IsShow = true, Lookup=null },
                };
            }

            /// <inheritdoc />
            public PdaBillLink BillLink => new PdaBillLink()
            {
                SourceKey = "1007105", SourceTitle = L.Text["委外订单"],
                DestKey = "72", DestTitle = L.Text["收料通知单"],
                Rob = 1,
            };

            /// <inheritdoc />
            public List<PdaColumn> BillDetail
            {
                // Choosing a material also fills its unit and its batch, serial and shelf-life
                // management flags from the same lookup row. Choosing a stock fills both stock and
                // location, which is why stockLocName is read-only. The material name is read-only
                // for the same reason, since the material lookup fills it.
                get => new List<PdaColumn>()
                {
                    new PdaColumn() { Fieldname = "materialNumber",Caption=L.Text["物料代码"],Type="lookup",Readonly=false,IsShow=true
                        ,Lookup=new PdaLookup() { LookupKey="t_ICItem", LookupDataKey = "ScanDetail.MaterialNumber" ,LookupMappings = new List<PdaLookupMapping>()
                        {
                            new PdaLookupMapping("MaterialId","FItemID"),
                            new PdaLookupMapping("MaterialNumber","FItemNumber"),
                            new PdaLookupMapping("MaterialName","FItemName"),
                            new PdaLookupMapping("UnitId","FUnitId"),
                            new PdaLookupMapping("UnitNumber","FUnitNumber"),
                            new PdaLookupMapping("UnitName","FUnitName"),
                            new PdaLookupMapping("IsBatchManage","FBatchManager"),
                            new PdaLookupMapping("IsSnManage","FIsSnManage"),
                            new PdaLookupMapping("IsKfPeriod","FISKFPeriod"),
                        }
                        }
                    },
                    new PdaColumn() { Fieldname = "materialName",Caption=L.Text["物料名称"],Type="string",Readonly=true,IsShow=true },
                    new PdaColumn() { Fieldname = "unitName",Caption=L.Text["单位"],Type="lookup",Readonly=false,IsShow=true
                        ,Lookup=new PdaLookup() { LookupKey="t_MeasureUnit", LookupDataKey = "ScanDetail.UnitName" ,LookupMappings = new List<PdaLookupMapping>()
                        {
                            new PdaLookupMapping("UnitId","FItemId"),
                            new PdaLookupMapping("UnitNumber","FNumber"),
                            new PdaLookupMapping("UnitName","FName"),
                        }
                        }
                    },
                    new PdaColumn() { Fieldname = "stockName",Caption=L.Text["仓库名称"],Type="lookup",Readonly=false,IsShow=true
                        ,Lookup=new PdaLookup() { LookupKey="t_stock", LookupDataKey = "ScanDetail.StockName" ,LookupMappings = new List<PdaLookupMapping>()
                        {
                            new PdaLookupMapping("StockId","StockId"),
                            new PdaLookupMapping("StockNumber","StockNumber"),
                            new PdaLookupMapping("StockName","StockName"),
                            new PdaLookupMapping("StockLocId","StockLocId"),
                            new PdaLookupMapping("StockLocNumber","StockLocNumber"),
                            new PdaLookupMapping("StockLocName","StockLocName"),
                        }
                        }
                    },
                    new PdaColumn() { Fieldname = "stockLocName",Caption=L.Text["仓位名称"],Type="string",Readonly=true,IsShow=true },
                    new PdaColumn() { Fieldname = "scanQty",Caption=L.Text["数量"],Type="number",Readonly=false,IsShow=true, FieldDataKey = "ScanDetail.ScanQty"},
                    new PdaColumn() { Fieldname = "qty",Caption=L.Text["源单数量"],Type="number",Readonly=true,IsShow=true },
                };
            }
        }
    }
}
