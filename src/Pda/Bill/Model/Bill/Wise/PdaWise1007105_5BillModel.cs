/*
 * Turns scanned outsourcing-order lines into rows for an outsourced-processing receipt, keyed
 * "1007105_5", by filling one DataRow per scan summary in the column layout built by
 * CreateSubmitTable. BillDataInitialization and AfterSetSourceInfo both store the same default
 * outsourcing type (ID, code and name) in the scan head. SetSubmitRowValue later reads the ID back
 * together with the supplier. BillSchema tells the PDA which header lookups, barcode columns and
 * source-to-target link to use. SetSubmitRowValue writes the source type from that link.
 */
using Lanvirex.Application.Pda.Bill.Interface.Bill;
using Lanvirex.Application.Pda.Bill.Interface.Bill.K3Wise;
using Lanvirex.Application.Pda.Enum;
namespace Lanvirex.Application.Pda.Bill.Model.Bill.Wise
{
    /// <summary>
    /// PdaWise1007105_5BillModel
    /// </summary>
    public class PdaWise1007105_5BillModel : PdaWiseBillModelBase
    {
        /// <summary>
        /// The nested BillSchema and BillParams instances are this model's configuration.
        /// SetSubmitRowValue reads Config.BillSchema.BillLink.SourceKey, which is "1007105", into
        /// every row's source type column.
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
        public PdaWise1007105_5BillModel(IServiceProvider serviceProvider) : base(serviceProvider)
        {

        }

        /// <inheritdoc />
        public override string Key => "1007105_5";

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
            newRow["FFManagerID__0"] = EmpId;  //FFManager
            newRow["FSManagerID__0"] = EmpId;  //FSManager
            // A scan head without a date is stamped with today's date at midnight, with no time
            // part.
            newRow["FDate__0"] = scanHead.Date ?? DateTime.Now.Date;  //FDate

            //表体
            newRow["FItemId__1"] = summaryInfo.Values.MaterialId;  //物料
            newRow["FUnitId__1"] = summaryInfo.Values.UnitId;  //单位
            newRow["Fauxqty__1"] = summaryInfo.ScanQty;  //数量
            newRow["FDCSPID__1"] = summaryInfo.Values.StockLocId;  //仓位
            newRow["FDCStockID__1"] = summaryInfo.Values.StockId;  //仓库
            // A missing batch number is stored as an empty string. A missing production date is
            // stored as DBNull on the next line, because the ternary casts the other branch to
            // object so both branches share one type.
            newRow["FBatchNo__1"] = summaryInfo.Values.BatchNo ?? "";  //批次号
            newRow["FKFDate__1"] = summaryInfo.Values.ProduceDate != null ? summaryInfo.Values.ProduceDate.Value : (object)DBNull.Value;  //生产日期
            newRow["FKFPeriod__1"] = summaryInfo.Values.ExpPeriod;  //保质期

            // Appending "" turns a null scan-head value into "", so an absent key and an empty
            // value are both rejected. The body and most header columns are already written by
            // now, so a throw leaves this row partly filled. The outsourcing type is checked
            // before the processing unit, so only the first missing value is reported.
            if (scanHead["FPurposeID"] + "" == "")
            {
                throw Oops.Bah(L.Text["委外类型不能为空!"]);
            }
            else if ((scanHead.SupplierId ?? "") == "")
            {
                throw Oops.Bah(L.Text["加工单位不能为空!"]);
            }
            else
            {
                // Both header values are written only after both checks pass, so a row never
                // carries one without the other.
                newRow["FPurposeID__0"] = scanHead["FPurposeID"];  //委外类型
                newRow["FSupplyID__0"] = scanHead.SupplierId;  //加工单位
            }

            newRow["FSourceInterId__1"] = summaryInfo.Values.SourceBillId;  //源单单据内码
            // BillLink builds a new PdaBillLink on each access, so the value written here is
            // always the constant "1007105".
            newRow["FSourceTranType__1"] = Config.BillSchema.BillLink.SourceKey;  //源单类型
            newRow["FSourceEntryId__1"] = summaryInfo.Values.SourceBillEntryId;  //源单分录内码
            newRow["FSourceBillNo__1"] = summaryInfo.Values.SourceBillNo;  //源单单据编号
        }

        /// <inheritdoc />
        public override DataTable CreateSubmitTable() => new DataTable()
        {
            Columns = { "FFManagerID__0", "FSManagerID__0", "FDate__0", "FItemId__1", "FUnitId__1", "Fauxqty__1", "FDCStockID__1", "FDCSPID__1", "FBatchNo__1", "FKFDate__1", "FKFPeriod__1", "FPurposeID__0", "FSupplyID__0", "FSourceInterId__1", "FSourceTranType__1", "FSourceEntryId__1", "FSourceBillNo__1" }
        };

        /// <inheritdoc />
        public override void BillDataInitialization(PdaBillData billData)
        {
            // The base initialization runs first, so these defaults overwrite anything it put
            // under the same keys. ID, code and name are set together so they stay consistent with
            // the three-field mapping of the DestHead lookup.
            base.BillDataInitialization(billData);
            //设置扫描头值
            SetScanHeadValue(billData.TranId, "FPurposeID", 14190);  //委外类型
            SetScanHeadValue(billData.TranId, "FPurposeNumber", "WW001");  //委外类型_代码
            SetScanHeadValue(billData.TranId, "FPurposeName", "普通订单");  //委外类型_名称
        }

        /// <inheritdoc />
        public override void AfterSetSourceInfo(PdaBillData billData, DataTable headTable, DataTable detailTable)
        {
            // The same defaults are applied again after the source order is loaded. Choosing a
            // source order therefore resets the outsourcing type to the default, even if the user
            // picked another one earlier.
            base.AfterSetSourceInfo(billData, headTable, detailTable);
            //设置扫描头值
            SetScanHeadValue(billData.TranId, "FPurposeID", 14190);  //委外类型
            SetScanHeadValue(billData.TranId, "FPurposeNumber", "WW001");  //委外类型_代码
            SetScanHeadValue(billData.TranId, "FPurposeName", "普通订单");  //委外类型_名称
        }

        /// <summary>
        /// BillParams
        /// </summary>
        private class BillParams : PdaWiseBillModelParams
        {
            /// <summary>
            /// Marks this bill as an inbound operation, with the first stock chosen by selection.
            /// </summary>
            public BillParams()
            {
                OpType = BarOpType.入库;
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
                // The getter builds a new list on every read. Picking an outsourcing type copies
                // FItemId, FNumber and FName into the FPurposeID, FPurposeNumber and FPurposeName
                // scan-head keys, which are the keys initialization seeds and SetSubmitRowValue
                // validates. The supplier lookup fills SupplierId, which is checked there too.
                get => new List<PdaColumn>()
                {
                    new PdaColumn() { Fieldname = "fPurposeName",Caption=L.Text["委外类别"],Type="lookup",Readonly=false,IsShow=true
                        ,Lookup=new PdaLookup() { LookupKey="t_submessage632", LookupDataKey = "ScanHead.FPurposeName" ,LookupMappings = new List<PdaLookupMapping>()
                        {
                            new PdaLookupMapping("FPurposeID","FItemId"),
                            new PdaLookupMapping("FPurposeNumber","FNumber"),
                            new PdaLookupMapping("FPurposeName","FName"),
                        }
                        }
                    },
                    new PdaColumn() { Fieldname = "supplierName",Caption=L.Text["加工单位"],Type="lookup",Readonly=false,IsShow=true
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
                // Every barcode column is read-only except scanQty, which is bound to
                // BarcodeList.ScanQty so the user can edit the quantity per barcode. The internal
                // id column is hidden.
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
                DestKey = "5", DestTitle = L.Text["委外加工入库"],
                Rob = 1,
            };

            /// <inheritdoc />
            public List<PdaColumn> BillDetail { get; }
        }
    }
}
