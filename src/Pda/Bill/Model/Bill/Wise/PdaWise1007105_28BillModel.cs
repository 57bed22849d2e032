/*
 * Defines the PDA model for the outsourced processing issue keyed "1007105_28", whose source bill
 * is the outsourcing order. AfterSetSourceInfo sets the outsourcing type again after the base
 * class applies the source info. At submit, CreateSubmitTable supplies twenty-one columns and
 * SetSubmitRowValue fills one row per summary with stock, head and source-link values. Values that
 * are not properties of summaryInfo.Values, such as the parent product and the BOM entry, are read
 * by name through its indexer.
 */
using Furion.Localization;
using Lanvirex.Application.Pda.Bill.Interface.Bill;
using Lanvirex.Application.Pda.Bill.Interface.Bill.K3Wise;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Application.Pda.Enum;
using Lanvirex.Core.Enum;
using System.Data;

namespace Lanvirex.Application.Pda.Bill.Model.Bill.Wise
{
    /// <summary>
    /// 委外加工出库-PDA
    /// </summary>
    public class PdaWise1007105_28BillModel : PdaWiseBillModelBase
    {
        public override PdaBillModelConfig Config { get; set; } = new PdaBillModelConfig
        {
            BillSchema = new BillSchema(),
            BillParams = new BillParams()
        };
        public PdaWise1007105_28BillModel(IServiceProvider serviceProvider) : base(serviceProvider)
        {
        }

        /// <summary>
        /// The key joins SourceKey "1007105" and DestKey "28" from the schema's bill link.
        /// </summary>
        public override string Key => "1007105_28";

        /// <summary>
        /// Issue row: the barcode's warehouse goes into the SC (issue) column and its location
        /// into FDCSPID, as in the other issue bills, plus links back to the outsourcing order line.
        /// </summary>
        public override void SetSubmitRowValue(PdaBillData billData, DataRow newRow, PdaScanHead scanHead, PdaSummaryInfo summaryInfo)
        {
            newRow["FFManagerID__0"] = EmpId;
            newRow["FSManagerID__0"] = EmpId;
            // With no head date, today at midnight is used.
            newRow["FDate__0"] = scanHead.Date ?? DateTime.Now.Date;
            newRow["FItemId__1"] = summaryInfo.Values.MaterialId;
            newRow["FUnitId__1"] = summaryInfo.Values.UnitId;
            newRow["Fauxqty__1"] = summaryInfo.ScanQty;
            newRow["FDCSPID__1"] = summaryInfo.Values.StockLocId;
            newRow["FSCStockID__1"] = summaryInfo.Values.StockId;
            newRow["FBatchNo__1"] = summaryInfo.Values.BatchNo;
            // A missing production date is stored as DBNull.Value.
            newRow["FKFDate__1"] = summaryInfo.Values.ProduceDate == null ? DBNull.Value : summaryInfo.Values.ProduceDate.Value;
            newRow["FKFPeriod__1"] = summaryInfo.Values.ExpPeriod;
            // This is the same null-or-empty test as in the receipt model: concatenating "" maps
            // null to "", so only a value with non-empty text passes.
            if (scanHead["FPurposeID"] + "" == "")
            {
                throw Oops.Bah(L.Text["委外类型不能为空!"]);
            }
            // Null and empty SupplierId are both rejected; the supplierName head lookup fills this
            // field.
            if ((scanHead.SupplierId ?? "") == "")
            {
                throw Oops.Bah(L.Text["加工单位不能为空!"]);
            }
            newRow["FPurposeID__0"] = scanHead["FPurposeID"];
            newRow["FSupplyID__0"] = scanHead.SupplierId;
            //出库单要赋值订单关联关系
            newRow["FQty__1"] = summaryInfo.ScanQty;
            // These three values come through the string indexer on Values. The read key
            // FIcmoInterId differs in case from the column name FICMOInterId__1.
            newRow["FFatherProductID__1"] = summaryInfo.Values["FFatherProductID"];
            newRow["FICMOInterId__1"] = summaryInfo.Values["FIcmoInterId"];
            newRow["FPPBOMEntryId__1"] = summaryInfo.Values["FPPBOMEntryId"];
            // The source bill id, entry id and bill number come from the summary values of the
            // order line.
            newRow["FSourceInterId__1"] = summaryInfo.Values.SourceBillId;
            // The transaction type is taken from this model's own bill link, giving "1007105" as
            // long as Config still holds the nested BillSchema.
            newRow["FSourceTranType__1"] = Config.BillSchema.BillLink.SourceKey;
            newRow["FSourceEntryId__1"] = summaryInfo.Values.SourceBillEntryId;
            newRow["FSourceBillNo__1"] = summaryInfo.Values.SourceBillNo;
        }

        /// <summary>
        /// The twenty-one columns correspond one to one with the names SetSubmitRowValue writes;
        /// order does not matter because rows are filled by name.
        /// </summary>
        public override DataTable CreateSubmitTable()
        {

            DataTable submitTable = new DataTable
            {
                Columns = {
                    "FFManagerID__0",
                    "FSManagerID__0",
                    "FDate__0",
                    "FItemId__1",
                    "FUnitId__1",
                    "Fauxqty__1",
                    "FSCStockID__1",
                    "FDCSPID__1",
                    "FBatchNo__1",
                    "FKFDate__1",
                    "FKFPeriod__1",
                    "FPurposeID__0",
                    "FSupplyID__0",
                    "FQty__1",
                    "FFatherProductID__1",
                    "FICMOInterId__1",
                    "FPPBOMEntryId__1",
                    "FSourceInterId__1",
                    "FSourceTranType__1",
                    "FSourceEntryId__1",
                    "FSourceBillNo__1"
                }
            };
            return submitTable;
        }
        public override void BillDataInitialization(PdaBillData billData)
        {
            // After the base initialization, seeds the three outsourcing-type head fields with the
            // same fixed defaults the receipt model uses.
            base.BillDataInitialization(billData);
            //单据初始化可以设置扫描头默认值。
            SetScanHeadValue(billData.TranId, "FPurposeID", 14190);
            SetScanHeadValue(billData.TranId, "FPurposeNumber", "WW001");
            SetScanHeadValue(billData.TranId, "FPurposeName", "普通订单");
        }
        /// <summary>
        /// Runs the base source-info step first, then writes the three outsourcing-type defaults
        /// again, so these values are set after the source order is loaded.
        /// </summary>
        public override void AfterSetSourceInfo(PdaBillData billData, DataTable headTable, DataTable detailTable)
        {
            base.AfterSetSourceInfo(billData, headTable, detailTable);
            SetScanHeadValue(billData.TranId, "FPurposeID", 14190);
            SetScanHeadValue(billData.TranId, "FPurposeNumber", "WW001");
            SetScanHeadValue(billData.TranId, "FPurposeName", "普通订单");
        }

        private class BillSchema : IPdaBillSchema
        {
            /// <summary>
            /// These are the same two head lookups as in the receipt model; choosing a supplier
            /// fills SupplierId, and SetSubmitRowValue throws without it.
            /// </summary>
            public List<PdaColumn> DestHead => new List<PdaColumn>
            {
                new PdaColumn { Fieldname = "fPurposeName", Caption=L.Text["委外类别"], Type="lookup", Readonly = false, IsShow = true,  Lookup = new PdaLookup { LookupKey = "t_submessage632",LookupDataKey="ScanHead.FPurposeName",
                    LookupMappings = new List<PdaLookupMapping> {new PdaLookupMapping("FPurposeID", "FItemId"),
                    new PdaLookupMapping("FPurposeNumber", "FNumber"),
                    new PdaLookupMapping("FPurposeName", "FName")}}},
                new PdaColumn { Fieldname = "supplierName", Caption=L.Text["加工单位"], Type = "lookup", Readonly = false, IsShow = true,  Lookup = new PdaLookup { LookupKey = "t_Supplier",LookupDataKey="ScanHead.SupplierName",
                    LookupMappings = new List<PdaLookupMapping> {new PdaLookupMapping("SupplierId", "FItemId"),
                    new PdaLookupMapping("SupplierNumber", "FNumber"),
                    new PdaLookupMapping("SupplierName", "FName")}}}
            };
            /// <summary>
            /// Only scanQty is editable; the warehouse name is read-only and has no lookup.
            /// </summary>
            public List<PdaColumn> Barcode => new()
            {
                new PdaColumn { Fieldname = "id", Caption = L.Text["条形码内码"], Type = "string", Readonly = true, IsShow = false, Lookup = null },
                new PdaColumn { Fieldname = "barcode", Caption = L.Text["条形码"], Type = "string", Readonly = true, IsShow = true, Lookup = null },
                new PdaColumn { Fieldname = "materialNumber", Caption = L.Text["物料代码"], Type = "string", Readonly = true, IsShow = true, Lookup = null},
                new PdaColumn { Fieldname = "materialName", Caption = L.Text["物料名称"], Type = "string", Readonly = true , IsShow = true, Lookup = null },
                new PdaColumn { Fieldname = "stockName", Caption = L.Text["仓库名称"], Type = "string", Readonly = true, IsShow = true,  Lookup = null},
                new PdaColumn { Fieldname = "scanQty", Caption = L.Text["数量"], Type = "number", Readonly = false, IsShow = true,  Lookup = null, FieldDataKey="BarcodeList.ScanQty"},
                new PdaColumn { Fieldname = "qty", Caption = L.Text["条码数量"], Type = "number", Readonly = true, IsShow = true, Lookup = null }
            };
            /// <summary>
            /// SetSubmitRowValue copies SourceKey "1007105" into FSourceTranType__1.
            /// </summary>
            public PdaBillLink BillLink => new PdaBillLink { SourceKey = "1007105", SourceTitle = L.Text["委外订单"], DestKey = "28", DestTitle = L.Text["委外加工出库"], Rob = 1 };
            public List<PdaColumn> BillDetail { get; }
        }

        private class BillParams : PdaWiseBillModelParams
        {
            public BillParams()
            {
                // FirstStockType is not assigned here, unlike in the receipt and transfer models.
                OpType = BarOpType.出库; //单据操作方式
                IsOverSourceQty = true;  //是否允许超过来源单的数量。
                IsOverSourceItem = true; //是否允许超过来源单的物料输入。
            }
        }
    }
}
