/*
 * Defines the PDA model for the outsourced processing receipt keyed "0_5", whose operation type is
 * inbound. BillDataInitialization pre-fills the outsourcing type on the scan head, and the head
 * lookups let the user change it and pick the processing supplier. At submit, SetSubmitRowValue
 * writes one row per summary into the table built by CreateSubmitTable, and throws when the
 * outsourcing type or the supplier is empty.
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
    /// 委外加工入库-PDA
    /// </summary>
    public class PdaWise0_5BillModel : PdaWiseBillModelBase
    {
        /// <summary>
        /// Each instance gets its own config built from the nested BillSchema and BillParams
        /// classes.
        /// </summary>
        public override PdaBillModelConfig Config { get; set; } = new PdaBillModelConfig
        {
            BillSchema = new BillSchema(),
            BillParams = new BillParams()
        };
        public PdaWise0_5BillModel(IServiceProvider serviceProvider) : base(serviceProvider)
        {
        }

        /// <summary>
        /// The key combines the schema's SourceKey "0" and DestKey "5".
        /// </summary>
        public override string Key => "0_5";

        /// <summary>
        /// The barcode's warehouse and location go only into the DC columns, since this table has
        /// no SC columns. Head columns receive the employee, the date, the outsourcing type and the
        /// supplier.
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
            newRow["FDCStockID__1"] = summaryInfo.Values.StockId;
            newRow["FBatchNo__1"] = summaryInfo.Values.BatchNo;
            // A missing production date becomes DBNull.Value.
            newRow["FKFDate__1"] = summaryInfo.Values.ProduceDate == null ? DBNull.Value : summaryInfo.Values.ProduceDate.Value;
            newRow["FKFPeriod__1"] = summaryInfo.Values.ExpPeriod;
            // Appending "" turns a null head value into "", so a missing FPurposeID and an empty
            // one both throw. The default 14190 becomes "14190" and passes.
            if (scanHead["FPurposeID"] + "" == "")
            {
                throw Oops.Bah(L.Text["委外类型不能为空!"]);
            }
            // A null SupplierId is coalesced to "", so null and empty values are rejected alike.
            // The supplierName head lookup is what fills SupplierId.
            if ((scanHead.SupplierId ?? "") == "")
            {
                throw Oops.Bah(L.Text["加工单位不能为空!"]);
            }
            newRow["FPurposeID__0"] = scanHead["FPurposeID"];
            newRow["FSupplyID__0"] = scanHead.SupplierId;
        }

        /// <summary>
        /// The thirteen columns match the names SetSubmitRowValue writes; a write to any name
        /// missing here would throw from DataRow's indexer.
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
                    "FDCStockID__1",
                    "FDCSPID__1",
                    "FBatchNo__1",
                    "FKFDate__1",
                    "FKFPeriod__1",
                    "FPurposeID__0",
                    "FSupplyID__0"
                }
            };
            return submitTable;
        }
        public override void BillDataInitialization(PdaBillData billData)
        {
            // After the base initialization, seeds three outsourcing-type head fields with fixed
            // defaults. These are the same fields the fPurposeName lookup fills from
            // t_submessage632's FItemId, FNumber and FName.
            base.BillDataInitialization(billData);
            //单据初始化可以设置扫描头默认值。
            SetScanHeadValue(billData.TranId, "FPurposeID",14190);
            SetScanHeadValue(billData.TranId, "FPurposeNumber", "WW001");
            SetScanHeadValue(billData.TranId, "FPurposeName", "普通订单");
        }

        private class BillSchema : IPdaBillSchema
        {
            /// <summary>
            /// In each mapping, the first name is the head field written and the second is the
            /// lookup table column. Picking a supplier therefore fills SupplierId, which
            /// SetSubmitRowValue requires.
            /// </summary>
            public List<PdaColumn> DestHead => new ()
            {
                new PdaColumn { Fieldname = "fPurposeName", Caption=L.Text["委外类别"], Type="lookup", Readonly = false, IsShow = true, Lookup = new PdaLookup {LookupKey="t_submessage632",LookupDataKey="ScanHead.FPurposeName", LookupMappings = new List<PdaLookupMapping> {new PdaLookupMapping("FPurposeID", "FItemId"), new PdaLookupMapping("FPurposeNumber", "FNumber"), new PdaLookupMapping("FPurposeName", "FName")}}},
                new PdaColumn { Fieldname = "supplierName", Caption=L.Text["加工单位"], Type="lookup", Readonly = false, IsShow = true, Lookup = new PdaLookup {LookupKey="t_Supplier",LookupDataKey="ScanHead.SupplierName", LookupMappings = new List<PdaLookupMapping> {new PdaLookupMapping("SupplierId", "FItemId"), new PdaLookupMapping("SupplierNumber", "FNumber"), new PdaLookupMapping("SupplierName", "FName")}}}
            };
            /// <summary>
            /// Only scanQty is editable for each barcode; the warehouse name is shown read-only,
            /// with no lookup.
            /// </summary>
            public List<PdaColumn> Barcode => new()
            {
                new PdaColumn { Fieldname = "id", Caption = L.Text["条形码内码"], Type = "string", Readonly = true, IsShow = false, Lookup = null },
                new PdaColumn { Fieldname = "barcode", Caption = L.Text["条形码"], Type = "string", Readonly = true, IsShow = true, Lookup = null },
                new PdaColumn { Fieldname = "materialNumber", Caption = L.Text["物料代码"], Type = "string", Readonly = true, IsShow = true, Lookup = null},
                new PdaColumn { Fieldname = "materialName", Caption = L.Text["物料名称"], Type = "string", Readonly = true , IsShow = true, Lookup = null },
                new PdaColumn { Fieldname = "stockName", Caption = L.Text["仓库名称"], Type = "string", Readonly = true, IsShow = true,  Lookup = null},
                new PdaColumn { Fieldname = "scanQty", Caption = L.Text["数量"], Type = "number", Readonly = false, IsShow = true,  Lookup = null,FieldDataKey="BarcodeList.ScanQty"},
                new PdaColumn { Fieldname = "qty", Caption = L.Text["条码数量"], Type = "number", Readonly = true, IsShow = true, Lookup = null }
            };
            public PdaBillLink BillLink => new PdaBillLink { SourceKey = "0", SourceTitle = "", DestKey = "5", DestTitle = L.Text["委外加工入库"], Rob = 1 };
            public List<PdaColumn> BillDetail { get; }
        }

        private class BillParams : PdaWiseBillModelParams
        {
            public BillParams()
            {
                // Sets the inbound operation type; unlike the transfer model, no extra summary
                // fields are added.
                OpType = BarOpType.入库; //单据操作方式
                FirstStockType = FirstStockType.Select;//入入类型单据，默认条码库存位置选择第一个，数量全部汇总到第一个条码库存。盘点时可以选择条码库存。
                IsOverSourceQty = true;  //是否允许超过来源单的数量。
                IsOverSourceItem = true; //是否允许超过来源单的物料输入。
            }
        }
    }
}
