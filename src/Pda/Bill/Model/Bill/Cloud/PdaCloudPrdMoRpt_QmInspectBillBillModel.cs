/*
 * Builds the inspection bill that is pushed from a production report. It defines the head and
 * barcode columns shown on the handheld, the scan operations a barcode passes through, and the
 * table submitted through the cloud interface. When the model starts, Initialization fills the
 * scan operation list, and BillDataInitialization seeds the head with today's date and the user's
 * first organization. At submit time, CreateSubmitTable builds the columns and SetSubmitRowValue
 * fills a row from one summary entry. BeforeSaveBill then copies the cached head's OrgId into the
 * save parameters. The org and inspector lookups in the schema write the OrgId and InspectorNumber
 * values that these methods read back.
 */
using System.Data;
using Furion;
using Furion.JsonSerialization;
using Furion.Localization;
using Microsoft.Extensions.DependencyInjection;
using Lanvirex.Application.Adapter.K3Cloud;
using Lanvirex.Application.Pda.Bill.Interface.Bill;
using Lanvirex.Application.Pda.Bill.Interface.Bill.Cloud;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Application.Pda.Dto;
using Lanvirex.Application.Pda.Enum;
using Lanvirex.Application.Pda.Proxy;
using Lanvirex.Application.Pda.Scan;
using Lanvirex.Core.Enum;

namespace Lanvirex.Application.Pda.Bill.Model.Bill.Cloud
{
    public class PdaCloudPrdMoRpt_QmInspectBillBillModel : PdaCloudBillModelBase
    {
        /// <summary>
        /// Config is built once per instance from the nested BillSchema and BillParams.
        /// Initialization later appends scan operations to the BillParams object held here, so
        /// replacing Config after Initialization would lose them.
        /// </summary>
        public override PdaBillModelConfig Config { get; set; } = new PdaBillModelConfig
        {
            BillSchema = new BillSchema(),
            BillParams = new BillParams(),
        };

        public PdaCloudPrdMoRpt_QmInspectBillBillModel(IServiceProvider serviceProvider, K3CloudInterface k3CloudInterface) : base(serviceProvider, k3CloudInterface)
        {
        }

        /// <summary>
        /// The text in parentheses matches the RuleId set in BillParams.
        /// </summary>
        public override string Key => "PRD_MORPT_QM_InspectBill(QM_PRDMoRpt2Inspect)";

        /// <summary>
        /// Fills one submit row from the scan head and a summary entry. Qualified and unqualified
        /// quantities are read as decimals, and Convert.ToDecimal turns a null value into 0. They
        /// also become a policy list. For example, 8 qualified and 2 unqualified give two entries:
        /// status "1" with use "A" and qty 8, and status "2" with use "F" and qty 2. With 0
        /// unqualified only the first entry is made, and with both at 0 the list stays empty.
        /// </summary>
        public override void SetSubmitRowValue(PdaBillData billData, DataRow newRow, PdaScanHead scanHead, PdaSummaryInfo summaryInfo)
        {
            // Index 0 holds the qualified quantity and index 1 the unqualified one. Both are
            // reused for the quantity columns and for the policy entries.
            decimal[] defective = [
                Convert.ToDecimal(summaryInfo.Values["QualifiedQty"]),
                Convert.ToDecimal(summaryInfo.Values["UnqualifiedQty"])
            ];
            List<Dictionary<string, object?>> policyList = [];
            // Only a positive quantity produces a policy entry. A zero or negative value adds
            // nothing to the list but is still written to its quantity column below.
            if(defective[0] > 0)
            {
                Dictionary<string, object?> rowFqty = new()
                {
                    { "FPolicyStatus", "1" },
                    { "FPolicyQty", defective[0] },
                    { "FUsePolicy", "A" },
                };
                policyList.Add(rowFqty);
            }
            if (defective[1] > 0)
            {
                Dictionary<string, object?> rowFqty = new()
                {
                    { "FPolicyStatus", "2" },
                    { "FPolicyQty", defective[1] },
                    { "FUsePolicy", "F" },
                };
                policyList.Add(rowFqty);
            }
            // A missing head date is stored as DBNull because the FDate column is typed DateTime.
            newRow["FDate"] = scanHead.Date ?? (object)DBNull.Value;
            // InspectorNumber reaches the scan head through the inspector lookup mapping in
            // BillSchema.DestHead.
            newRow["FInspectorId.FNumber"] = scanHead["InspectorNumber"];

            newRow["[FENTITY].FMaterialId.FNumber"] = summaryInfo.Values.MaterialNumber;
            newRow["[FENTITY].FQualifiedQty"] = defective[0];
            newRow["[FENTITY].FUnqualifiedQty"] = defective[1];
            newRow["[FENTITY].FLot.FNumber"] = summaryInfo.Values.BatchNo;
            // Casting to object first lets a missing date fall through to DBNull for the DateTime
            // column.
            newRow["[FENTITY].FProduceDate"] = (object)summaryInfo.Values.ProduceDate ?? DBNull.Value;
            newRow["[FENTITY].FExpiryDate"] = (object)summaryInfo.Values.ExpiryDate ?? DBNull.Value;
            newRow["[FENTITY].FAuxPropId.{auxProp}.FNumber"] = summaryInfo.Values.AuxPropId;
            // GetToCloudSerialNo and GetRelateBarcodeIds are base-class helpers, and both are
            // given the same summary entry.
            newRow["[FENTITY].<FSerialSubEntity>.FSerialNo"] = GetToCloudSerialNo(summaryInfo);
            // The source bill and entry ids keep the row linked to the source bill row declared in
            // BillSchema.BillLink.
            newRow["[FENTITY]._SourceBillId_"] = summaryInfo.Values.SourceBillId;
            newRow["[FENTITY]._SourceBillEntryId_"] = summaryInfo.Values.SourceBillEntryId;
            newRow["[FENTITY]._RelateData_"] = GetRelateBarcodeIds(summaryInfo);
            // The policy list built above is stored as a JSON string in an untyped column, so an
            // empty list is sent as an empty JSON array.
            newRow["[FENTITY].FPOLICYDETAIL"] = JSON.Serialize(policyList);
        }

        /// <summary>
        /// Every column name here must match a name written in SetSubmitRowValue, because the
        /// DataRow indexer throws for a column the table lacks. The DateTime and decimal columns
        /// reject values that cannot be converted to those types.
        /// </summary>
        public override DataTable CreateSubmitTable()
        {
            DataTable submitTable = new();
            submitTable.Columns.AddRange([
                new DataColumn("FDate", typeof(DateTime)),
                new DataColumn("FInspectorId.FNumber"),
                new DataColumn("[FENTITY].FMaterialId.FNumber"),
                new DataColumn("[FENTITY].FQualifiedQty", typeof(decimal)),
                new DataColumn("[FENTITY].FUnqualifiedQty", typeof(decimal)),
                new DataColumn("[FENTITY].FLot.FNumber"),
                new DataColumn("[FENTITY].FProduceDate", typeof(DateTime)),
                new DataColumn("[FENTITY].FExpiryDate", typeof(DateTime)),
                new DataColumn("[FENTITY].FAuxPropId.{auxProp}.FNumber"),
                new DataColumn("[FENTITY].<FSerialSubEntity>.FSerialNo"),
                new DataColumn("[FENTITY]._SourceBillId_"),
                new DataColumn("[FENTITY]._SourceBillEntryId_"),
                new DataColumn("[FENTITY]._RelateData_"),
                new DataColumn("[FENTITY].FPOLICYDETAIL")
            ]);
            return submitTable;
        }

        /// <summary>
        /// Runs the base preparation first, then sets the save's target organization from the OrgId
        /// held in the cached scan head for this transaction. A blank or missing OrgId leaves
        /// TargetOrgId unchanged, and a non-numeric one makes Convert.ToInt32 throw.
        /// </summary>
        protected override void BeforeSaveBill(
        long tranId,
        string sourceKey,
        string destKey,
        int rob,
        DataTable submitTable,
        Dictionary<string, PdaSummaryInfo> summaryDetails,
        SaveBillParam saveBillParam)
        {
            base.BeforeSaveBill(tranId, sourceKey, destKey, rob, submitTable, summaryDetails, saveBillParam);

            // The scan head is not among the parameters, so it is looked up by tranId in
            // PdaCacheService. OrgId is written there by BillDataInitialization or by the org
            // lookup.
            string? destOrgId = _serviceProvider.GetService<PdaCacheService>().GetBillData(tranId).ScanHead["OrgId"]?.ToString();
            if (!string.IsNullOrWhiteSpace(destOrgId))
            {
                saveBillParam.TargetOrgId = Convert.ToInt32(destOrgId);
            }
        }

        /// <summary>
        /// Registers the scan operations on the BillParams held in Config. Add appends, so Inspect,
        /// Package and SourceBill follow any entries already present, in that order. The stock
        /// operation is inserted at index 0, ahead of all of them. Calling this twice would add
        /// every operation twice.
        /// </summary>
        public override void Initialization()
        {
            Config.BillParams.ScanBarcodeOperations.Add(App.GetService<PdaScanBarcodeInspectOperation>(_serviceProvider));
            Config.BillParams.ScanBarcodeOperations.Add(App.GetService<PdaScanPackageOperation>(_serviceProvider));
            Config.BillParams.ScanBarcodeOperations.Insert(0, App.GetService<PdaCloudScanStockOperation>(_serviceProvider));
            Config.BillParams.ScanBarcodeOperations.Add(App.GetService<PdaCloudScanSourceBillOperation>(_serviceProvider));
        }

        /// <summary>
        /// Seeds a new bill with today's date (time cut off), adds a stock cell attribute flagged
        /// true, and fills the head with the id, number and name of the user's first cloud
        /// organization. If the user has no organizations, the org fields are left untouched.
        /// </summary>
        public override void BillDataInitialization(PdaBillData billData)
        {
            base.BillDataInitialization(billData);
            SetScanHeadValue(billData.TranId, "date", DateTime.Now.Date);
            billData.DataShow.CellAttributes.Add(new PdaCellAttributes("stock", true));
            List<CloudOrg> cloudOrgs = GetUserCloudOrgs(billData.TranId);
            if (cloudOrgs.Count > 0)
            {
                CloudOrg firstOrg = cloudOrgs.First();
                SetScanHeadValue(billData.TranId, "orgId", firstOrg.OrgId);
                SetScanHeadValue(billData.TranId, "orgNumber", firstOrg.OrgNumber);
                SetScanHeadValue(billData.TranId, "orgName", firstOrg.OrgName);
            }
        }

        #region class既定义
        /// <summary>
        /// Parameters read from Config.BillParams. RuleId must match the text in parentheses in
        /// Key, and SummaryBillQtyFields lists the qualified and unqualified quantity fields of the
        /// summary.
        /// </summary>
        class BillParams : PdaCloudBillModelParams
        {
            public BillParams()
            {
                OpType = BarOpType.Frame;
                FirstStockType = FirstStockType.NoStock;
                RuleId = "QM_PRDMoRpt2Inspect";
                SummaryBillQtyFields = [
                    new PdaSummaryBillField { FieldName = "QualifiedQty" },
                    new PdaSummaryBillField { FieldName = "UnQualifiedQty" },
                ];
            }
        }

        /// <summary>
        /// Column layout for the handheld screens. Each property is expression-bodied, so every
        /// read builds a fresh list, and changes made to a returned list are not kept.
        /// </summary>
        class BillSchema : IPdaBillSchema
        {
            public List<PdaColumn> DestHead => new()
            {
                new()
                {
                    // Choosing an organization maps FID, FNumber and FName into the head's OrgId,
                    // OrgNumber and OrgName; BeforeSaveBill reads OrgId back.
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
                new()
                {
                    Fieldname = "inspectorId",
                    Caption = L.Text["质检员"],
                    Type = "lookup",
                    Readonly = false,
                    IsShow = true,
                    Lookup = new()
                    {
                        LookupKey = "BD_Inspector",
                        LookupDataKey = "ScanHead.InspectorName",
                        LookupMappings = [new("InspectorId", "FID"), new("InspectorNumber", "FNumber"), new("InspectorName", "FName")],
                    },
                },
            };

            public List<PdaColumn> Barcode => new()
            {
                new()
                {
                    // Of the barcode columns, only qualifiedQty and unqualifiedQty are editable.
                    // scanQty is bound to BarcodeList but read-only, and the id column is hidden.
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
                    Readonly = true,
                    IsShow = true,
                    FieldDataKey = "BarcodeList.ScanQty",
                },
                new()
                {
                    Fieldname = "qualifiedQty",
                    Caption = L.Text["合格数量"],
                    Type = "number",
                    Readonly = false,
                    IsShow = true,
                    FieldDataKey = "BarcodeList.QualifiedQty",
                },
                new()
                {
                    Fieldname = "unqualifiedQty",
                    Caption = L.Text["不合格数量"],
                    Type = "number",
                    Readonly = false,
                    IsShow = true,
                    FieldDataKey = "BarcodeList.UnqualifiedQty",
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
            /// Declares the push from the PRD_MORPT source to the QM_InspectBill destination, with
            /// both titles localized through L.Text.
            /// </summary>
            public PdaBillLink BillLink => new()
            {
                SourceKey = "PRD_MORPT",
                SourceTitle = L.Text["生产汇报单"],
                DestKey = "QM_InspectBill",
                DestTitle = L.Text["检验单"],
                Rob = 1,
            };

            public List<PdaColumn> BillDetail { get; }
        }

        #endregion
    }
}
