/*
 * Defines the handheld bill model that turns scans against a SUB_PPBOM source into a
 * SUB_RETURNMTRL bill, using rule id SUB_PPBOM2RETURNMTRL. The nested BillSchema describes the
 * head fields, the barcode grid columns and the source-to-destination link. The nested BillParams
 * sets the operation type and the rule. BillDataInitialization presets the head date and
 * organization when a bill starts. For submission, CreateSubmitTable defines the columns and
 * SetSubmitRowValue fills one row per scan summary, so the table must be created first: every key
 * written to a row must already exist as a column.
 */
using Furion.Localization;
using Magicodes.IE.Core;
using Lanvirex.Application.Adapter.K3Cloud;
using Lanvirex.Application.Pda.Bill.Interface.Bill;
using Lanvirex.Application.Pda.Bill.Interface.Bill.Cloud;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Core.Enum;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Lanvirex.Application.Pda.Bill.Model.Bill.Cloud
{
    /// <summary>
    /// 委外用料清单-委外退料
    /// </summary>
    public class PdaCloudSubPpbom_SubReturnMtrlBillModel : PdaCloudBillModelBase
    {
        /// <summary>
        /// Config is built once per instance, with its schema and parameters supplied by the nested
        /// BillSchema and BillParams types.
        /// </summary>
        public override PdaBillModelConfig Config { get; set; } = new PdaBillModelConfig
        {
            BillSchema = new BillSchema(),
            BillParams = new BillParams()
        };

        public PdaCloudSubPpbom_SubReturnMtrlBillModel(IServiceProvider serviceProvider, K3CloudInterface k3CloudInterface) : base(serviceProvider, k3CloudInterface)
        {
        }

        /// <summary>
        /// The text in parentheses equals RuleId in BillParams.
        /// </summary>
        public override string Key => "SUB_PPBOM_SUB_RETURNMTRL(SUB_PPBOM2RETURNMTRL)";

        /// <summary>
        /// Each call writes one summary into newRow, which has to come from the table built by
        /// CreateSubmitTable. Writing to a column name that table lacks throws ArgumentException.
        /// </summary>
        public override void SetSubmitRowValue(PdaBillData billData, DataRow newRow, PdaScanHead scanHead, PdaSummaryInfo summaryInfo)
        {
            // Typed DateTime columns reject null, so a missing date is stored as DBNull.Value. The
            // produce and expiry dates below follow the same rule.
            newRow["FDate"] = scanHead.Date == null ? DBNull.Value : scanHead.Date.Value;
            newRow["[FENTITY].FMaterialId.FNumber"] = summaryInfo.Values.MaterialNumber;
            newRow["[FENTITY].FStockId.FNumber"] = summaryInfo.Values.StockNumber;
            // Placeholders such as {stockLoc} and {auxProp} are literal parts of the column names
            // and must match CreateSubmitTable character for character.
            newRow["[FENTITY].FStockLocId.{stockLoc}.FNumber"] = summaryInfo.Values.StockLocId;
            // The applied quantity and the actual quantity both receive the scanned quantity, so a
            // scan of 12 writes 12 to each.
            newRow["[FENTITY].FAPPQty"] = summaryInfo.ScanQty;
            newRow["[FENTITY].FQty"] = summaryInfo.ScanQty;
            newRow["[FENTITY].FLot.FNumber"] = summaryInfo.Values.BatchNo;
            newRow["[FENTITY].FProduceDate"] = summaryInfo.Values.ProduceDate == null ? DBNull.Value : summaryInfo.Values.ProduceDate.Value;
            newRow["[FENTITY].FExpiryDate"] = summaryInfo.Values.ExpiryDate == null ? DBNull.Value : summaryInfo.Values.ExpiryDate.Value;
            newRow["[FENTITY].FAuxPropId.{auxProp}.FNumber"] = summaryInfo.Values.AuxPropId;
            // Serial numbers and related barcode ids come from base helpers. The source bill and
            // entry ids travel in underscored column names.
            newRow["[FENTITY].<FSerialSubEntity>.FSerialNo"] = GetToCloudSerialNo(summaryInfo);
            newRow["[FENTITY]._SourceBillId_"] = summaryInfo.Values.SourceBillId;
            newRow["[FENTITY]._SourceBillEntryId_"] = summaryInfo.Values.SourceBillEntryId;
            newRow["[FENTITY]._RelateData_"] = GetRelateBarcodeIds(summaryInfo);
        }

        /// <summary>
        /// Columns without a type default to string. Date and quantity columns are typed DateTime
        /// and decimal, so values assigned in SetSubmitRowValue must fit those types.
        /// </summary>
        public override DataTable CreateSubmitTable()
        {
            var table = new DataTable();
            table.Columns.AddRange(new DataColumn[]
            {
                    new DataColumn("FDate", typeof(DateTime)),
                    new DataColumn("[FENTITY].FMaterialId.FNumber"),
                    new DataColumn("[FENTITY].FStockId.FNumber"),
                    new DataColumn("[FENTITY].FStockLocId.{stockLoc}.FNumber"),
                    new DataColumn("[FENTITY].FAPPQty", typeof(decimal)),
                    new DataColumn("[FENTITY].FQty", typeof(decimal)),
                    new DataColumn("[FENTITY].FLot.FNumber"),
                    new DataColumn("[FENTITY].FProduceDate", typeof(DateTime)),
                    new DataColumn("[FENTITY].FExpiryDate", typeof(DateTime)),
                    new DataColumn("[FENTITY].FAuxPropId.{auxProp}.FNumber"),
                    new DataColumn("[FENTITY].<FSerialSubEntity>.FSerialNo"),
                    new DataColumn("[FENTITY]._SourceBillId_"),
                    new DataColumn("[FENTITY]._SourceBillEntryId_"),
                    new DataColumn("[FENTITY]._RelateData_")
            });
            return table;
        }

        /// <summary>
        /// Base initialization runs first, then the head date is set to today at midnight. The
        /// organization fields come from the first of the user's orgs; if the user has none, they
        /// keep whatever base initialization left.
        /// </summary>
        public override void BillDataInitialization(PdaBillData billData)
        {
            base.BillDataInitialization(billData);
            SetScanHeadValue(billData.TranId, "date", DateTime.Now.Date);
            var orgInfos = GetUserCloudOrgs(billData.TranId);
            if (orgInfos.Count > 0)
            {
                var orgInfo = orgInfos.First();
                SetScanHeadValue(billData.TranId, "orgId", orgInfo.OrgId);
                SetScanHeadValue(billData.TranId, "orgNumber", orgInfo.OrgNumber);
                SetScanHeadValue(billData.TranId, "orgName", orgInfo.OrgName);
            }
        }

        /// <summary>
        /// Sets the operation type to BarOpType.入库, turns IsOverSourceQty on, and names the rule
        /// id.
        /// </summary>
        private class BillParams : PdaCloudBillModelParams
        {
            public BillParams()
            {
                OpType = BarOpType.入库;
                IsOverSourceQty = true;
                RuleId = "SUB_PPBOM2RETURNMTRL";
            }
        }

        private class BillSchema : IPdaBillSchema
        {
            /// <summary>
            /// These properties are expression-bodied, so each read builds a new list.
            /// </summary>
            public List<PdaColumn> DestHead => new()
            {
                new PdaColumn
                {
                    // The org lookup pairs OrgId, OrgNumber and OrgName with the chosen row's FID,
                    // FNumber and FName. These are the same head values that
                    // BillDataInitialization presets.
                    Fieldname = "orgName",
                    Caption = L.Text["组织"],
                    Type = "lookup",
                    Readonly = false,
                    IsShow = true,
                    Lookup = new PdaLookup
                    {
                        LookupKey = "ORG_Organizations",
                        LookupDataKey = "ScanHead.OrgName",
                        LookupMappings = new List<PdaLookupMapping>{
                            new("OrgId", "FID"),
                            new("OrgNumber", "FNumber"),
                            new("OrgName", "FName"),
                        }
                    }
                },
                new PdaColumn
                {
                    Fieldname = "date",
                    Caption = L.Text["日期"],
                    Type = "date",
                    Readonly = false,
                    IsShow = true,
                    FieldDataKey = "ScanHead.Date"
                },
                new PdaColumn
                {
                    Fieldname = "subReqBillNo",
                    Caption = L.Text["委外订单编号"],
                    Type = "string",
                    Readonly = true,
                    IsShow = true,
                    FieldDataKey = "ScanHead.SubReqBillNo"
                },
            };

            public List<PdaColumn> Barcode => new()
            {
                new PdaColumn
                {
                    // In the barcode grid only scanQty is editable, and it is bound to
                    // BarcodeList.ScanQty. The id column is hidden and qty is read-only.
                    Fieldname = "id",
                    Caption = L.Text["条形码内码"],
                    Type = "string",
                    Readonly = true,
                    IsShow = false,
                },
                new PdaColumn
                {
                    Fieldname = "barcode",
                    Caption = L.Text["条形码"],
                    Type = "string",
                    Readonly = true,
                    IsShow = true,
                },
                new PdaColumn
                {
                    Fieldname = "materialNumber",
                    Caption = L.Text["物料代码"],
                    Type = "string",
                    Readonly = true,
                    IsShow = true,
                },
                new PdaColumn
                {
                    Fieldname = "materialName",
                    Caption = L.Text["物料名称"],
                    Type = "string",
                    Readonly = true,
                    IsShow = true,
                },
                new PdaColumn
                {
                    Fieldname = "stockName",
                    Caption = L.Text["仓库名称"],
                    Type = "string",
                    Readonly = true,
                    IsShow = true,
                },
                new PdaColumn
                {
                    Fieldname = "scanQty",
                    Caption = L.Text["数量"],
                    Type = "number",
                    Readonly = false,
                    IsShow = true,
                    FieldDataKey = "BarcodeList.ScanQty"
                },
                new PdaColumn
                {
                    Fieldname = "qty",
                    Caption = L.Text["条码数量"],
                    Type = "number",
                    Readonly = true,
                    IsShow = true,
                }
            };

            /// <summary>
            /// Links SUB_PPBOM as the source to SUB_RETURNMTRL as the destination, the two halves
            /// of Key.
            /// </summary>
            public PdaBillLink BillLink => new()
            {
                SourceKey = "SUB_PPBOM",
                SourceTitle = L.Text["委外用料清单"],
                DestKey = "SUB_RETURNMTRL",
                DestTitle = L.Text["委外退料单"],
                Rob = 1,
            };


            /// <summary>
            /// BillDetail has no initializer, so it returns null.
            /// </summary>
            public List<PdaColumn> BillDetail { get; }
        }
    }
}
