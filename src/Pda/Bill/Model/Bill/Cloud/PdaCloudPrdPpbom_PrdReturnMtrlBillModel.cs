/*
 * Handles a PDA bill that turns a production material list (生产用料清单) into a production material
 * return bill (生产退料单) through K3Cloud. Config ties in the nested schema and the nested params. The
 * schema defines the head fields, the barcode grid and the source-to-destination link. The params
 * carry the conversion rule id. BillDataInitialization seeds the scan head with today's date and
 * the user's first cloud organization. For submission, CreateSubmitTable builds the columns and
 * SetSubmitRowValue fills a row from one summary entry by the same column keys, so the two methods
 * must change together.
 */
using Admin.NET.Core;
using Furion.Localization;
using Microsoft.AspNetCore.Http.HttpResults;
using Lanvirex.Application.Adapter.K3Cloud;
using Lanvirex.Application.Pda.Bill.Interface.Bill;
using Lanvirex.Application.Pda.Bill.Interface.Bill.Cloud;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Core.Enum;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Lanvirex.Application.Pda.Bill.Model.Bill.Cloud;

/// <summary>
/// 生产用料清单（生产退料）
/// </summary>
public class PdaCloudPrdPpbom_PrdReturnMtrlBillModel : PdaCloudBillModelBase
{
    /// <summary>
    /// Both parts are the private nested classes declared below. Because the property has a setter,
    /// assigning a new Config replaces them.
    /// </summary>
    public override PdaBillModelConfig Config { get; set; } = new()
    {
        BillSchema = new BillSchema(),
        BillParams = new BillParams()
    };

    /// <summary>
    /// Only forwards both services to the base class; this class keeps no state of its own.
    /// </summary>
    public PdaCloudPrdPpbom_PrdReturnMtrlBillModel(IServiceProvider serviceProvider,K3CloudInterface k3CloudInterface) 
        : base(serviceProvider,k3CloudInterface) { }

    /// <summary>
    /// The text in parentheses is the same string that BillParams sets as RuleId.
    /// </summary>
    public override string Key => "PRD_PPBOM_PRD_ReturnMtrl(PRD_PPBOM2RETURNMTRL)";

    /// <summary>
    /// Every key written here must exactly match a column made in CreateSubmitTable, or the DataRow
    /// indexer throws. Nullable dates become DBNull because the typed DateTime columns cannot hold
    /// null. A missing returner number becomes an empty string instead. ReturnerNumber is one of
    /// the head values filled by the returner lookup in DestHead from the staff FNumber. The
    /// applied and actual quantities both take ScanQty, so a summary scanned at 5 submits 5 for
    /// each.
    /// </summary>
    public override void SetSubmitRowValue(PdaBillData billData, DataRow newRow, PdaScanHead scanHead, PdaSummaryInfo summaryInfo)
    {
        // 制单日期
        newRow["FDate"] = scanHead.Date ?? (object)DBNull.Value;

        // 退料人
        newRow["FReturnerId.FNumber"] = scanHead["ReturnerNumber"]?.ToString() ?? "";

        // 物料
        newRow["[FENTITY].FMaterialId.FNumber"] = summaryInfo.Values.MaterialNumber;

        // 仓库
        newRow["[FENTITY].FStockId.FNumber"] = summaryInfo.Values.StockNumber;

        // 仓位
        newRow["[FENTITY].FStockLocId.{stockLoc}.FNumber"] = summaryInfo.Values.StockLocId;

        // 申请数量
        newRow["[FENTITY].FAPPQty"] = summaryInfo.ScanQty;

        // 实退数量
        newRow["[FENTITY].FQty"] = summaryInfo.ScanQty;

        // 批次号
        newRow["[FENTITY].FLot.FNumber"] = summaryInfo.Values.BatchNo;

        // 生产日期
        newRow["[FENTITY].FProduceDate"] = summaryInfo.Values.ProduceDate ?? (object)DBNull.Value;

        // 失效日期
        newRow["[FENTITY].FExpiryDate"] = summaryInfo.Values.ExpiryDate ?? (object)DBNull.Value;

        //辅助属性
        newRow["[FENTITY].FAuxPropId.{auxProp}.FNumber"] = summaryInfo.Values.AuxPropId;

        // 序列号
        newRow["[FENTITY].<FSerialSubEntity>.FSerialNo"] =GetToCloudSerialNo(summaryInfo);

        // 单据内码
        newRow["[FENTITY]._SourceBillId_"] = summaryInfo.Values.SourceBillId;

        // 分录内码
        newRow["[FENTITY]._SourceBillEntryId_"] = summaryInfo.Values.SourceBillEntryId;

        // 条码关联ID
        newRow["[FENTITY]._RelateData_"] = GetRelateBarcodeIds(summaryInfo);
    }

    /// <summary>
    /// Builds a fresh, empty table on each call. Columns without a type default to string. The date
    /// and quantity columns are typed, so the values that SetSubmitRowValue assigns must convert to
    /// DateTime or decimal.
    /// </summary>
    public override DataTable CreateSubmitTable()
    {
        var upFrm = new DataTable();
        upFrm.Columns.AddRange(new[]
        {
            new DataColumn("FDate", typeof(DateTime)),
            new DataColumn("FReturnerId.FNumber"),
            new DataColumn("[FENTITY].FMaterialId.FNumber"),
            new DataColumn("[FENTITY].FStockId.FNumber"),
            new DataColumn("[FENTITY].FStockLocId.{stockLoc}.FNumber"),
            new DataColumn("[FENTITY].FAPPQty",typeof(decimal)),
            new DataColumn("[FENTITY].FQty",typeof(decimal)),
            new DataColumn("[FENTITY].FLot.FNumber"),
            new DataColumn("[FENTITY].FProduceDate",typeof(DateTime)),
            new DataColumn("[FENTITY].FExpiryDate",typeof(DateTime)),
            new DataColumn("[FENTITY].FAuxPropId.{auxProp}.FNumber"),
            new DataColumn("[FENTITY].<FSerialSubEntity>.FSerialNo"),
            new DataColumn("[FENTITY]._SourceBillId_"),
            new DataColumn("[FENTITY]._SourceBillEntryId_"),
            new DataColumn("[FENTITY]._RelateData_"),
        });
        // The table has columns but no rows; SetSubmitRowValue fills rows that are created against
        // it.
        return upFrm;
    }

    public override void BillDataInitialization(Contract.PdaBillData billData)
    {
        // The base runs first, so the head values set below are written after anything it sets.
        base.BillDataInitialization(billData);
        // Taking Date drops the time part, so a bill opened at 14:30 gets midnight of the same
        // day.
        SetScanHeadValue(billData.TranId, "date", DateTime.Now.Date);
        var cloudOrgs = GetUserCloudOrgs(billData.TranId);
        // With no cloud orgs, this method leaves the org fields untouched, and the org lookup in
        // the head is the way to set them.
        if (cloudOrgs.Count > 0)
        {
            // The first org is taken in the order returned; no sorting is applied here.
            var firstOrg = cloudOrgs.First();
            // These three keys mirror the OrgId, OrgNumber and OrgName targets of the org lookup
            // in DestHead. The default therefore holds the same kind of values that picking an org
            // would fill.
            SetScanHeadValue(billData.TranId, "orgId", firstOrg.OrgId);
            SetScanHeadValue(billData.TranId, "orgNumber", firstOrg.OrgNumber);
            SetScanHeadValue(billData.TranId, "orgName", firstOrg.OrgName);
        }
    }

    /// <summary>
    /// Nested and private, so it is only reachable through Config.
    /// </summary>
    private class BillParams : PdaCloudBillModelParams
    {
        public BillParams()
        {
            OpType = BarOpType.入库;
            IsOverSourceQty = true;
            // The same string appears in parentheses in Key.
            RuleId = "PRD_PPBOM2RETURNMTRL";
        }
    }

    private class BillSchema : IPdaBillSchema
    {
        /// <summary>
        /// Expression-bodied, so each read builds a new list and edits to a returned list are not
        /// kept. Barcode and BillLink behave the same way.
        /// </summary>
        public List<PdaColumn> DestHead =>
        [
            new PdaColumn
            {
                // Each PdaLookupMapping pairs a head value with a field of the lookup source: FID,
                // FNumber and FName.
                Fieldname = "orgName",
                Caption = L.Text["组织"],
                Type = "lookup",
                Readonly = false,
                IsShow = true,
                Lookup = new PdaLookup
                {
                    LookupKey = "ORG_Organizations",
                    LookupDataKey = "ScanHead.OrgName",
                    LookupMappings =
                    [
                        new PdaLookupMapping("OrgId", "FID"),
                        new PdaLookupMapping("OrgNumber", "FNumber"),
                        new PdaLookupMapping("OrgName", "FName")
                    ]
                }
            },
            new PdaColumn
            {
                Fieldname = "date",
                Caption = L.Text["日期"],
                Type = "date",
                Readonly = false,
                IsShow = true,
                Lookup = null,
                FieldDataKey="ScanHead.Date"
            },
            new PdaColumn
            {
                Fieldname = "moBillNo",
                Caption = L.Text["生产订单编号"],
                Type = "string",
                Readonly = true,
                IsShow = true,
                Lookup = null,
                FieldDataKey="ScanHead.MoBillNo"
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
                    LookupMappings =
                    [
                        new PdaLookupMapping("ReturnerId", "FID"),
                        new PdaLookupMapping("ReturnerNumber", "FNumber"),
                        new PdaLookupMapping("ReturnerName", "FName"),
                        new PdaLookupMapping("ReturnerStaffNumber", "FStaffNumber")
                    ]
                }
            }
        ];

        /// <summary>
        /// Of these columns, scanQty is the only editable one and is bound to BarcodeList.ScanQty.
        /// qty shows the barcode's own quantity as read-only.
        /// </summary>
        public List<PdaColumn> Barcode =>
        [
            new PdaColumn
            {
                // Hidden through IsShow false but still part of the grid, so the value stays
                // available without being displayed.
                Fieldname = "id",
                Caption = L.Text["条形码内码"],
                Type = "string",
                Readonly = true,
                IsShow = false,
                Lookup = null
            },
            new PdaColumn
            {
                Fieldname = "barcode",
                Caption = L.Text["条形码"],
                Type = "string",
                Readonly = true,
                IsShow = true,
                Lookup = null
            },
            new PdaColumn
            {
                Fieldname = "materialNumber",
                Caption = L.Text["物料代码"],
                Type = "string",
                Readonly = true,
                IsShow = true,
                Lookup = null
            },
            new PdaColumn
            {
                Fieldname = "materialName",
                Caption = L.Text["物料名称"],
                Type = "string",
                Readonly = true,
                IsShow = true,
                Lookup = null
            },
            new PdaColumn
            {
                Fieldname = "stockName",
                Caption = L.Text["仓库名称"],
                Type = "string",
                Readonly = true,
                IsShow = true,
                Lookup = null
            },
            new PdaColumn
            {
                Fieldname = "scanQty",
                Caption = L.Text["数量"],
                Type = "number",
                Readonly = false,
                IsShow = true,
                Lookup = null,
                FieldDataKey="BarcodeList.ScanQty"
            },
            new PdaColumn
            {
                Fieldname = "qty",
                Caption = L.Text["条码数量"],
                Type = "number",
                Readonly = true,
                IsShow = true,
                Lookup = null
            }
        ];

        /// <summary>
        /// Has no setter or initializer, so it always returns null.
        /// </summary>
        public List<PdaColumn> BillDetail { get; }

        /// <summary>
        /// Links the PRD_PPBOM source form to the PRD_ReturnMtrl destination form, and a new
        /// instance is built on each read.
        /// </summary>
        public PdaBillLink BillLink => new()
        {
            SourceKey = "PRD_PPBOM",
            SourceTitle = L.Text["生产用料清单"],
            DestKey = "PRD_ReturnMtrl",
            DestTitle = L.Text["生产退料单"],
            Rob = 1
        };
    }
}
