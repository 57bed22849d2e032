/*
 * Builds the data for a subcontract pick bill, created from a subcontract material list (PPBOM),
 * out of a PDA scan session. SetSubmitRowValue writes the scan head date and one summary line into
 * a row whose columns come from CreateSubmitTable, so a field added to one must be added to the
 * other. BillDataInitialization runs the base setup and then presets the scan head date to today
 * and the organization to the first one returned for the user. The nested BillSchema and
 * BillParams, held in Config, set the device's head and barcode columns, the PPBOM-to-pick bill
 * link, the rule id and the stock-out direction.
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
    /// 委外用料清单-委外领料单
    /// </summary>
    public class PdaCloudSubPpbom_SubPickMtrlBillModel : PdaCloudBillModelBase
    {
        /// <summary>
        /// Every model instance gets its own config, schema and params.
        /// </summary>
        public override PdaBillModelConfig Config { get; set; } = new()
        {
            BillSchema = new BillSchema(),
            BillParams = new BillParams()
        };
        public PdaCloudSubPpbom_SubPickMtrlBillModel(IServiceProvider serviceProvider,K3CloudInterface k3CloudInterface) : base(serviceProvider,k3CloudInterface)
        {
        }

        #region 委外领料单 

        /// <summary>
        /// The key is the BillLink SourceKey and DestKey joined by an underscore, followed by the
        /// BillParams RuleId in brackets.
        /// </summary>
        public override string Key => "SUB_PPBOM_SUB_PickMtrl(SUB_PPBOM_Pick)";

        /// <summary>
        /// 主数据控值
        /// </summary>
        public override void SetSubmitRowValue(PdaBillData billData, DataRow newRow, PdaScanHead scanHead, PdaSummaryInfo summaryInfo)
        {
            // Stores DBNull.Value when the scan head has no date, since the DateTime column
            // rejects a plain null.
            newRow["FDate"] = scanHead.Date is null ? DBNull.Value : scanHead.Date;//日期

            // Writes only entry-level [FENTITY] fields besides the date; no head field is set from
            // the supplier column shown in BillSchema.
            newRow["[FENTITY].FMaterialId.FNumber"] = summaryInfo.Values.MaterialNumber;

            newRow["[FENTITY].FStockId.FNumber"] = summaryInfo.Values.StockNumber;
            newRow["[FENTITY].FStockLocId.{stockLoc}.FNumber"] = summaryInfo.Values.StockLocId;

            // ScanQty fills both FAppQty and FActualQty, so a line scanned at 3 units gives 3 in
            // each.
            newRow["[FENTITY].FAppQty"] = summaryInfo.ScanQty;
            newRow["[FENTITY].FActualQty"] = summaryInfo.ScanQty;

            // The lot key is spelled FLOT here and in CreateSubmitTable alike; any change must be
            // made in both places.
            newRow["[FENTITY].FLOT.FNumber"] = summaryInfo.Values.BatchNo;

            // Null produce and expiry dates become DBNull.Value, matching their DateTime columns.
            newRow["[FENTITY].FProduceDate"] = summaryInfo.Values.ProduceDate is null ? DBNull.Value : summaryInfo.Values.ProduceDate;
            newRow["[FENTITY].FExpiryDate"] = summaryInfo.Values.ExpiryDate is null ? DBNull.Value : summaryInfo.Values.ExpiryDate;
            newRow["[FENTITY].FAuxPropId.{auxProp}.FNumber"] = summaryInfo.Values.AuxPropId;
            // The serial number and related barcode ids are built by base helpers from the summary
            // line.
            newRow["[FENTITY].<FSerialSubEntity>.FSerialNo"] = GetToCloudSerialNo(summaryInfo);

            newRow["[FENTITY]._SourceBillId_"] = summaryInfo.Values.SourceBillId;
            newRow["[FENTITY]._SourceBillEntryId_"] = summaryInfo.Values.SourceBillEntryId;

            newRow["[FENTITY]._RelateData_"] = GetRelateBarcodeIds(summaryInfo);
        }

        /// <summary>
        /// 创建提交表
        /// </summary>
        public override DataTable CreateSubmitTable()
        {
            // The columns are created in the same order as the assignments in SetSubmitRowValue;
            // only dates and quantities are given types, and the rest default to string.
            DataTable newTable = new DataTable();

            newTable.Columns.AddRange(new[]
            {
                 new DataColumn("FDate", typeof(DateTime))
                ,new DataColumn("[FENTITY].FMaterialId.FNumber")
                ,new DataColumn("[FENTITY].FStockId.FNumber")
                ,new DataColumn("[FENTITY].FStockLocId.{stockLoc}.FNumber")
                ,new DataColumn("[FENTITY].FAppQty", typeof(decimal))
                ,new DataColumn("[FENTITY].FActualQty", typeof(decimal))
                ,new DataColumn("[FENTITY].FLOT.FNumber")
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
            // The base setup comes first so the date and organization set after it take effect.
            base.BillDataInitialization(billData);

            // Stores today's local date at 00:00.
            SetScanHeadValue(billData.TranId, "date", DateTime.Now.Date);

            var cloudOrgs = GetUserCloudOrgs(billData.TranId);
            // The org fields are written only when the user has at least one cloud organization,
            // and then from the first entry only.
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
                // Marks this bill as stock-out (出库), the same direction as the feed bill.
                OpType = BarOpType.出库;
                // Matches the bracketed part of Key.
                RuleId = "SUB_PPBOM_Pick";
            }

        }
        class BillSchema : IPdaBillSchema
        {

            /// <summary>
            /// The head is rebuilt on every read; unlike the feed model it adds a read-only
            /// supplier column that sets no Lookup or FieldDataKey.
            /// </summary>
            public List<PdaColumn> DestHead => new()
            {
                new PdaColumn
                {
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
                    Fieldname = "supplierName",
                    Caption = L.Text["供应商"],
                    Type = "string",
                    Readonly = true,
                    IsShow = true,
                },
            };

            /// <summary>
            /// The barcode list has seven columns; only scanQty is editable, and id is the only
            /// hidden one.
            /// </summary>
            public List<PdaColumn> Barcode => new()
            {
                new PdaColumn
                {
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

            /// <summary>
            /// Links SUB_PPBOM as the source and SUB_PickMtrl as the destination, the two keys that
            /// begin Key.
            /// </summary>
            public PdaBillLink BillLink => new PdaBillLink
            {
                SourceKey = "SUB_PPBOM",
                SourceTitle = L.Text["委外用料清单"],
                DestKey = "SUB_PickMtrl",
                DestTitle = L.Text["委外领料单"],
                Rob = 1
            };

            /// <summary>
            /// BillDetail is never assigned, so it stays null.
            /// </summary>
            public List<PdaColumn> BillDetail { get; }
        }
        #endregion
    }
}
