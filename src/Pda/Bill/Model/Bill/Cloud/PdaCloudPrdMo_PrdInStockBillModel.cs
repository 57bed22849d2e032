/*
 * Builds the production in-stock bill that is pushed from a production order.
 * BillDataInitialization seeds the head with today's date and the user's first organization,
 * CreateSubmitTable lays out the submit columns, and SetSubmitRowValue fills a row from one
 * summary entry. Unlike the inspection model, it submits a warehouse and location for each entry
 * and sends the scanned total as both the must and the real quantity. BillParams sets the in-stock
 * operation type and the PRD_MO2INSTOCK push rule, and Schema describes the head and barcode
 * columns.
 */
using System.Data;
using Furion.Localization;
using Lanvirex.Application.Adapter.K3Cloud;
using Lanvirex.Application.Pda.Bill.Interface.Bill;
using Lanvirex.Application.Pda.Bill.Interface.Bill.Cloud;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Application.Pda.Dto;
using Lanvirex.Core.Enum;

namespace Lanvirex.Application.Pda.Bill.Model.Bill.Cloud
{
    /// <summary>
    /// 生产入库单（生产订单）金蝶云星空
    /// </summary>
    public class PdaCloudPrdMo_PrdInStockBillModel : PdaCloudBillModelBase
    {
        /// <summary>
        /// Config is created per instance from the nested Schema and BillParams. This model does
        /// not override Initialization, so it registers no scan operations of its own.
        /// </summary>
        public override PdaBillModelConfig Config { get; set; } = new PdaBillModelConfig
        {
            BillSchema = new Schema(),
            BillParams = new BillParams(),
        };

        public PdaCloudPrdMo_PrdInStockBillModel(IServiceProvider serviceProvider, K3CloudInterface k3CloudInterface) : base(serviceProvider, k3CloudInterface)
        {
        }

        /// <summary>
        /// The text in parentheses matches the RuleId set in BillParams.
        /// </summary>
        public override string Key => "PRD_MO_PRD_INSTOCK(PRD_MO2INSTOCK)";

        /// <summary>
        /// Fills one submit row from the scan head and a summary entry. A null head date becomes
        /// DBNull for the DateTime column. Missing produce and expiry dates do the same through the
        /// object cast, because a boxed null falls through the null-coalescing operator.
        /// </summary>
        public override void SetSubmitRowValue(PdaBillData billData, DataRow newRow, PdaScanHead scanHead, PdaSummaryInfo summaryInfo)
        {
            newRow["FDate"] = scanHead.Date ?? (object)DBNull.Value;

            newRow["[FENTITY].FMaterialId.FNumber"] = summaryInfo.Values.MaterialNumber;
            // The stock number and location come from the summary values, so each entry carries
            // its own warehouse rather than one taken from the head.
            newRow["[FENTITY].FStockId.FNumber"] = summaryInfo.Values.StockNumber;
            newRow["[FENTITY].FStockLocId.{stockLoc}.FNumber"] = summaryInfo.Values.StockLocId;
            // The scanned total for the row is sent as the must quantity and the real quantity.
            newRow["[FENTITY].FMustQty"] = summaryInfo.ScanQty;
            newRow["[FENTITY].FRealQty"] = summaryInfo.ScanQty;
            newRow["[FENTITY].FLot.FNumber"] = summaryInfo.Values.BatchNo;
            newRow["[FENTITY].FProduceDate"] = (object)summaryInfo.Values.ProduceDate ?? DBNull.Value;
            newRow["[FENTITY].FExpiryDate"] = (object)summaryInfo.Values.ExpiryDate ?? DBNull.Value;
            newRow["[FENTITY].FAuxPropId.{auxProp}.FNumber"] = summaryInfo.Values.AuxPropId;
            newRow["[FENTITY].<FSerialSubEntity>.FSerialNo"] = GetToCloudSerialNo(summaryInfo);
            // The source ids keep the row linked to the production order entry declared as the
            // source in Schema.BillLink.
            newRow["[FENTITY]._SourceBillId_"] = summaryInfo.Values.SourceBillId;
            newRow["[FENTITY]._SourceBillEntryId_"] = summaryInfo.Values.SourceBillEntryId;
            newRow["[FENTITY]._RelateData_"] = GetRelateBarcodeIds(summaryInfo);
        }

        /// <summary>
        /// Column names must match those set in SetSubmitRowValue, because assigning to a column
        /// the table lacks throws. FMustQty and FRealQty are typed decimal, so a ScanQty of 12 is
        /// stored as 12 in both.
        /// </summary>
        public override DataTable CreateSubmitTable()
        {
            DataTable submitTable = new();
            submitTable.Columns.AddRange(
            [
                new DataColumn("FDate", typeof(DateTime)),
                new DataColumn("[FENTITY].FMaterialId.FNumber"),
                new DataColumn("[FENTITY].FStockId.FNumber"),
                new DataColumn("[FENTITY].FStockLocId.{stockLoc}.FNumber"),
                new DataColumn("[FENTITY].FMustQty", typeof(decimal)),
                new DataColumn("[FENTITY].FRealQty", typeof(decimal)),
                new DataColumn("[FENTITY].FLot.FNumber"),
                new DataColumn("[FENTITY].FProduceDate", typeof(DateTime)),
                new DataColumn("[FENTITY].FExpiryDate", typeof(DateTime)),
                new DataColumn("[FENTITY].FAuxPropId.{auxProp}.FNumber"),
                new DataColumn("[FENTITY].<FSerialSubEntity>.FSerialNo"),
                new DataColumn("[FENTITY]._SourceBillId_"),
                new DataColumn("[FENTITY]._SourceBillEntryId_"),
                new DataColumn("[FENTITY]._RelateData_")]);
            return submitTable;
        }

        /// <summary>
        /// Seeds a new bill with today's date (time removed) and with the id, number and name of
        /// the user's first cloud organization; if there is none, the org fields are left
        /// untouched. Unlike the inspection model, no stock cell attribute is added here.
        /// </summary>
        public override void BillDataInitialization(PdaBillData billData)
        {
            base.BillDataInitialization(billData);
            SetScanHeadValue(billData.TranId, "date", DateTime.Now.Date);
            List<CloudOrg> cloudOrgs = GetUserCloudOrgs(billData.TranId);
            if (cloudOrgs.Count > 0)
            {
                CloudOrg firstOrg = cloudOrgs.First();
                SetScanHeadValue(billData.TranId, "orgId", firstOrg.OrgId);
                SetScanHeadValue(billData.TranId, "orgNumber", firstOrg.OrgNumber);
                SetScanHeadValue(billData.TranId, "orgName", firstOrg.OrgName);
            }
        }

        #region 类定义

        /// <summary>
        /// Only the operation type and the push rule are set; every other parameter keeps its
        /// PdaCloudBillModelParams default.
        /// </summary>
        private class BillParams : PdaCloudBillModelParams
        {
            public BillParams()
            {
                OpType = BarOpType.入库;
                RuleId = "PRD_MO2INSTOCK";
            }
        }

        /// <summary>
        /// Unlike the inspection model's schema, this one is public and its BillLink is virtual, so
        /// a subclass can reuse these columns with another source and destination. Each property
        /// builds a new list on every read.
        /// </summary>
        public class Schema : IPdaBillSchema
        {
            public List<PdaColumn> DestHead => new()
            {
                new()
                {
                    Fieldname = "orgName",
                    Caption = L.Text["组织"],
                    Type = "lookup",
                    Readonly = false,
                    IsShow = true,
                    Lookup = new()
                    {
                        LookupKey = "ORG_Organizations",
                        LookupDataKey = "ScanHead.OrgName",
                        LookupMappings = [new("OrgId", "FID"), new("OrgNumber", "FNumber"), new("OrgName", "FName")],
                    },
                },
                new()
                {
                    Fieldname = "date",
                    Caption = L.Text["日期"],
                    Type = "date",
                    Readonly = false,
                    IsShow = true,
                    FieldDataKey = "ScanHead.Date",
                },
            };

            /// <summary>
            /// scanQty is editable here, unlike in the inspection model, while the qty column stays
            /// read-only.
            /// </summary>
            public List<PdaColumn> Barcode => new()
            {
                new()
                {
                    Fieldname = "id",
                    Caption = L.Text["条形码内码"],
                    Type = "string",
                    Readonly = true,
                    IsShow = false,
                },
                new()
                {
                    Fieldname = "barcode",
                    Caption = L.Text["条形码"],
                    Type = "string",
                    Readonly = true,
                    IsShow = true,
                },
                new()
                {
                    Fieldname = "materialNumber",
                    Caption = L.Text["物料代码"],
                    Type = "string",
                    Readonly = true,
                    IsShow = true,
                },
                new()
                {
                    Fieldname = "materialName",
                    Caption = L.Text["物料名称"],
                    Type = "string",
                    Readonly = true,
                    IsShow = true,
                },
                new()
                {
                    Fieldname = "stockName",
                    Caption = L.Text["仓库名称"],
                    Type = "string",
                    Readonly = true,
                    IsShow = true,
                },
                new()
                {
                    Fieldname = "scanQty",
                    Caption = L.Text["数量"],
                    Type = "number",
                    Readonly = false,
                    IsShow = true,
                    FieldDataKey = "BarcodeList.ScanQty",
                },
                new()
                {
                    Fieldname = "qty",
                    Caption = L.Text["条码数量"],
                    Type = "number",
                    Readonly = true,
                    IsShow = true,
                },
            };

            /// <summary>
            /// Links PRD_MO as the source to PRD_INSTOCK as the destination. Because the property
            /// is virtual, a derived schema can point the same columns at a different pair.
            /// </summary>
            public virtual PdaBillLink BillLink => new()
            {
                SourceKey = "PRD_MO",
                SourceTitle = L.Text["生产订单"],
                DestKey = "PRD_INSTOCK",
                DestTitle = L.Text["生产入库单"],
                Rob = 1,
            };

            public List<PdaColumn> BillDetail { get; }
        }

        #endregion
    }
}
