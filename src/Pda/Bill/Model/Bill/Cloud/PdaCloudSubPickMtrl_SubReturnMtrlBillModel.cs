/*
 * Builds the data for a subcontract material return bill, created from a subcontract pick bill,
 * out of a PDA scan session. CreateSubmitTable defines the columns of the submit table, and
 * SetSubmitRowValue fills one row of it from the scan head and one summary line, so every column
 * the setter writes must exist in that table. BillDataInitialization seeds the session's scan head
 * with today's date and the user's first cloud organization. The nested BillSchema and BillParams,
 * attached through Config, describe the head and barcode fields shown on the device, the source
 * and destination bill keys, the rule id and the stock direction.
 */
using Furion.Localization;
using Lanvirex.Application.Adapter.K3Cloud;
using Lanvirex.Application.Pda.Bill.Interface.Bill;
using Lanvirex.Application.Pda.Bill.Interface.Bill.Cloud;
using Lanvirex.Application.Pda.Contract;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Lanvirex.Application.Pda.Bill.Model.Bill.Cloud
{
    /// <summary>
    /// 委外领料单-委外退料单
    /// </summary>
    public class PdaCloudSubPickMtrl_SubReturnMtrlBillModel : PdaCloudBillModelBase
    {
        /// <summary>
        /// Each instance gets its own config with a new schema and params object; the setter lets a
        /// caller replace it after construction.
        /// </summary>
        public override PdaBillModelConfig Config { get; set; } = new()
        {
            BillSchema = new BillSchema(),
            BillParams = new BillParams()
        };
        public PdaCloudSubPickMtrl_SubReturnMtrlBillModel(IServiceProvider serviceProvider,K3CloudInterface k3CloudInterface) : base(serviceProvider,k3CloudInterface)
        {
        }

        #region ==委外退料单==

        /// <summary>
        /// The key joins the BillLink SourceKey and DestKey with an underscore and appends the
        /// BillParams RuleId in brackets, so editing any of those three values leaves this string
        /// out of step unless it is changed too.
        /// </summary>
        public override string Key => "SUB_PickMtrl_SUB_RETURNMTRL(SUB_Pick_Return)";

        /// <summary>
        /// 主数据控值
        /// </summary>
        public override void SetSubmitRowValue(PdaBillData billData, DataRow newRow, PdaScanHead scanHead, PdaSummaryInfo summaryInfo)
        {
            // FDate is a DateTime column, so a missing date is stored as DBNull.Value; a DataRow
            // rejects a plain null for a value-typed column with an ArgumentException.
            newRow["FDate"] = scanHead.Date is null ? DBNull.Value : scanHead.Date;//日期

            // When the scan head holds no ReturnerNumber, the null-conditional ToString and the
            // fallback store an empty string instead of null. ReturnerNumber is one of the names
            // the returner lookup in BillSchema maps, taken from the staff record's FNumber.
            newRow["FReturnerId.FNumber"] = scanHead["ReturnerNumber"]?.ToString() ?? string.Empty;

            newRow["[FENTITY].FMaterialId.FNumber"] = summaryInfo.Values.MaterialNumber;

            // Keys in the [FENTITY] form are entry-level fields; each one written here must match
            // a column added in CreateSubmitTable, or the DataRow indexer throws.
            newRow["[FENTITY].FStockId.FNumber"] = summaryInfo.Values.StockNumber;
            newRow["[FENTITY].FStockLocId.{stockLoc}.FNumber"] = summaryInfo.Values.StockLocId;

            // The same scanned quantity goes to both FAPPQty and FQty; a summary line with ScanQty
            // 5 writes 5 into both decimal columns.
            newRow["[FENTITY].FAPPQty"] = summaryInfo.ScanQty;
            newRow["[FENTITY].FQty"] = summaryInfo.ScanQty;

            newRow["[FENTITY].FLot.FNumber"] = summaryInfo.Values.BatchNo;

            // Produce and expiry dates follow the same null-to-DBNull rule as FDate because both
            // columns are typed DateTime.
            newRow["[FENTITY].FProduceDate"] = summaryInfo.Values.ProduceDate is null ? DBNull.Value : summaryInfo.Values.ProduceDate;
            newRow["[FENTITY].FExpiryDate"] = summaryInfo.Values.ExpiryDate is null ? DBNull.Value : summaryInfo.Values.ExpiryDate;
            newRow["[FENTITY].FAuxPropId.{auxProp}.FNumber"] = summaryInfo.Values.AuxPropId;
            newRow["[FENTITY].<FSerialSubEntity>.FSerialNo"] = GetToCloudSerialNo(summaryInfo);

            // The summary line's source bill id and entry id are passed through unchanged.
            newRow["[FENTITY]._SourceBillId_"] = summaryInfo.Values.SourceBillId;
            newRow["[FENTITY]._SourceBillEntryId_"] = summaryInfo.Values.SourceBillEntryId;

            newRow["[FENTITY]._RelateData_"] = GetRelateBarcodeIds(summaryInfo);
        }

        /// <summary>
        /// 创建提交表
        /// </summary>
        public override DataTable CreateSubmitTable()
        {
            // Columns created without a type default to string; the date and quantity columns are
            // typed, so values set in SetSubmitRowValue are converted or rejected at assignment.
            DataTable newTable = new DataTable();

            newTable.Columns.AddRange(new[]
            {
                 new DataColumn("FDate", typeof(DateTime))
                ,new DataColumn("FReturnerId.FNumber")
                ,new DataColumn("[FENTITY].FMaterialId.FNumber")
                ,new DataColumn("[FENTITY].FStockId.FNumber")
                ,new DataColumn("[FENTITY].FStockLocId.{stockLoc}.FNumber")
                ,new DataColumn("[FENTITY].FAPPQty", typeof(decimal))
                ,new DataColumn("[FENTITY].FQty", typeof(decimal))
                ,new DataColumn("[FENTITY].FLot.FNumber")
                ,new DataColumn("[FENTITY].FProduceDate", typeof(DateTime))
                ,new DataColumn("[FENTITY].FExpiryDate", typeof(DateTime))
                ,new DataColumn("[FENTITY].FAuxPropId.{auxProp}.FNumber")
                ,new DataColumn("[FENTITY].<FSerialSubEntity>.FSerialNo")
                ,new DataColumn("[FENTITY]._SourceBillId_")
                ,new DataColumn("[FENTITY]._SourceBillEntryId_")
                ,new DataColumn("[FENTITY]._RelateData_")
            });

            return newTable;
        }

        public override void BillDataInitialization(PdaBillData billData)
        {
            // The base initialization runs first, so the values set below overwrite anything it
            // wrote under the same keys.
            base.BillDataInitialization(billData);

            // DateTime.Now.Date is the local date at midnight; a call at 15:40 stores that same
            // day at 00:00.
            SetScanHeadValue(billData.TranId, "date", DateTime.Now.Date);

            var cloudOrgs = GetUserCloudOrgs(billData.TranId);
            // With no cloud organizations the org fields are left untouched; otherwise only the
            // first organization returned is used.
            if (cloudOrgs.Count > 0)
            {
                var first = cloudOrgs.First();
                SetScanHeadValue(billData.TranId, "orgId", first.OrgId);
                SetScanHeadValue(billData.TranId, "orgNumber", first.OrgNumber);
                SetScanHeadValue(billData.TranId, "orgName", first.OrgName);
            }
        }
        #endregion

        #region 
        class BillParams : PdaCloudBillModelParams
        {
            public BillParams()
            {
                // Scans for this bill are marked as stock-in (入库), while the two PPBOM models use
                // 出库.
                OpType = BarOpType.入库;
                RuleId = "SUB_Pick_Return";
            }

        }
        class BillSchema : IPdaBillSchema
        {

            /// <summary>
            /// DestHead, Barcode and BillLink are expression-bodied, so each read builds new
            /// objects and re-runs the L.Text lookups; changes made to a returned list are not
            /// kept.
            /// </summary>
            public List<PdaColumn> DestHead => new()
            {
                new PdaColumn
                {
                    // The organization and returner columns are editable lookups whose
                    // LookupMappings pair scan head names with FID, FNumber and FName (and
                    // FStaffNumber for the returner) of the chosen record; the order number is
                    // read-only.
                    Fieldname = "orgName",
                    Caption = L.Text["组织"],
                    Type = "lookup",
                    Readonly = false,
                    IsShow = true,
                    Lookup = new PdaLookup
                    {
                        LookupKey = "ORG_Organizations",
                        LookupDataKey = "ScanHead.OrgName",
                        LookupMappings = new List<PdaLookupMapping>
                        {
                            new PdaLookupMapping("OrgId", "FID"),
                            new PdaLookupMapping("OrgNumber", "FNumber"),
                            new PdaLookupMapping("OrgName", "FName")
                        }
                    },
                },
                new PdaColumn
                {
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
                    Fieldname = "subReqBillNo",
                    Caption = L.Text["委外订单编号"],
                    Type = "string",
                    Readonly = true,
                    IsShow = true,
                    Lookup = null,
                    FieldDataKey = "ScanHead.SubReqBillNo",
                },
                new PdaColumn
                {
                    Fieldname = "returnerName",
                    Caption = L.Text["退料人"],
                    Type = "lookup",
                    Readonly = false,
                    IsShow = true,
                    Lookup = new PdaLookup
                    {
                        LookupKey = "BD_NEWSTAFF",
                        LookupDataKey = "ScanHead.ReturnerName",
                        LookupMappings = new List<PdaLookupMapping>
                        {
                            new PdaLookupMapping("ReturnerId", "FID"),
                            new PdaLookupMapping("ReturnerNumber", "FNumber"),
                            new PdaLookupMapping("ReturnerName", "FName"),
                            new PdaLookupMapping("ReturnerStaffNumber", "FStaffNumber")
                        }
                    },
                }
            };
            public List<PdaColumn> Barcode => new()
            {
                new PdaColumn
                {
                    // The id column is hidden, and scanQty is the only editable barcode column,
                    // bound through BarcodeList.ScanQty; qty shows the barcode's own quantity
                    // read-only.
                    Fieldname = "id",
                    Caption = L.Text["条形码内码"],
                    Type = "string",
                    Readonly = true,
                    IsShow = false,
                    Lookup = null,
                },
                new PdaColumn
                {
                    Fieldname = "barcode",
                    Caption = L.Text["条形码"],
                    Type = "string",
                    Readonly = true,
                    IsShow = true,
                    Lookup = null,
                },
                new PdaColumn
                {
                    Fieldname = "materialNumber",
                    Caption = L.Text["物料代码"],
                    Type = "string",
                    Readonly = true,
                    IsShow = true,
                    Lookup = null,
                },
                new PdaColumn
                {
                    Fieldname = "materialName",
                    Caption = L.Text["物料名称"],
                    Type = "string",
                    Readonly = true,
                    IsShow = true,
                    Lookup = null,
                },
                new PdaColumn
                {
                    Fieldname = "stockName",
                    Caption = L.Text["仓库名称"],
                    Type = "string",
                    Readonly = true,
                    IsShow = true,
                    Lookup = null,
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
                    Lookup = null,
                },
            };

            public PdaBillLink BillLink => new PdaBillLink
            {
                SourceKey = "SUB_PickMtrl",
                SourceTitle = L.Text["委外领料单"],
                DestKey = "SUB_RETURNMTRL",
                DestTitle = L.Text["委外退料单"],
                Rob = 1
            };

            /// <summary>
            /// BillDetail has no initializer or setter, so it is null for every instance.
            /// </summary>
            public List<PdaColumn> BillDetail { get; }
        }
        #endregion
    }
}
