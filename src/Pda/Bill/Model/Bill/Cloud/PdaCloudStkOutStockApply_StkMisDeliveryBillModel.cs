/*
 * Defines a cloud PDA bill model that turns scanned outbound-application data into other-delivery
 * submit rows. CreateSubmitTable builds the column layout, and SetSubmitRowValue fills one row of
 * it from the scan head and a summary entry, so the two must use the same column names.
 * BillDataInitialization gives the scan head today's date and the user's first cloud organisation.
 * The private BillParams and BillSchema, wired in through Config, supply the rule id, the
 * operation type, the PDA columns and the source-to-destination link.
 */
using System.Data;
using Furion;
using Lanvirex.Application.Adapter.K3Cloud;
using Lanvirex.Application.Pda.Bill.Interface.Bill;
using Lanvirex.Application.Pda.Bill.Interface.Bill.Cloud;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;

namespace Lanvirex.Application.Pda.Bill.Model.Bill.Cloud;

/// <summary>
/// 金蝶云星空PDA单头为：StkMisDelivery（出库申请*其他出库 单）
/// </summary>
public class PdaCloudStkOutStockApply_StkMisDeliveryBillModel : PdaCloudBillModelBase
{
    /// <summary>
    /// Created once per model instance; BillSchema and BillParams here are this file's private
    /// nested classes, so other models cannot share them.
    /// </summary>
    public override PdaBillModelConfig Config { get; set; } = new()
    {
        BillSchema = new BillSchema(),
        BillParams = new BillParams()
    };

    public PdaCloudStkOutStockApply_StkMisDeliveryBillModel(IServiceProvider serviceProvider, K3CloudInterface k3CloudInterface) : base(serviceProvider, k3CloudInterface)
    {
    }

    /// <summary>
    /// PDA协同ID
    /// </summary>
    public override string Key => "STK_OutStockApply_STK_MisDelivery(STK_OutStockApplyToSTK_MisDelivery)";

    /// <summary>
    /// Every key written here must exist in the table from CreateSubmitTable, because DataRow
    /// throws ArgumentException for an unknown column name. Header values come from scanHead and
    /// entry values from summaryInfo.Values.
    /// </summary>
    public override void SetSubmitRowValue(PdaBillData billData, DataRow newRow, PdaScanHead scanHead, PdaSummaryInfo summaryInfo)
    {
        newRow["FNote"] = scanHead["Note"];
        // A DataRow cell takes DBNull, not null, for a missing value, so an unset date leaves
        // FDate empty.
        newRow["FDate"] = scanHead.Date ?? (object)DBNull.Value;
        // Reads the value that the pickerName lookup maps from FStaffNumber; a missing picker
        // becomes an empty string, not DBNull.
        newRow["FPickerId.FStaffNumber"] = scanHead["PickerStaffNumber"]?.ToString() ?? "";
        newRow["[FEntity].FMaterialId.FNumber"] = summaryInfo.Values.MaterialNumber;
        newRow["[FEntity].FStockId.FNumber"] = summaryInfo.Values.StockNumber;
        newRow["[FEntity].FStockLocId.{stockLoc}.FNumber"] = summaryInfo.Values.StockLocId;
        // Uses the summarised scanned quantity, not the barcode's own qty, and the column is typed
        // decimal.
        newRow["[FEntity].FQty"] = summaryInfo.ScanQty;
        newRow["[FEntity].FLot.FNumber"] = summaryInfo.Values.BatchNo;
        newRow["[FEntity].FProduceDate"] = summaryInfo.Values.ProduceDate ?? (object)DBNull.Value;
        newRow["[FEntity].FExpiryDate"] = summaryInfo.Values.ExpiryDate ?? (object)DBNull.Value;
        newRow["[FEntity].FAuxPropId.{auxProp}.FNumber"] = summaryInfo.Values.AuxPropId;
        // The serial numbers and the related barcode ids on the last line come from base-class
        // helpers working on the same summary entry.
        newRow["[FEntity].<FSerialSubEntity>.FSerialNo"] = GetToCloudSerialNo(summaryInfo);
        newRow["[FEntity]._SourceBillId_"] = summaryInfo.Values.SourceBillId;
        newRow["[FEntity]._SourceBillEntryId_"] = summaryInfo.Values.SourceBillEntryId;
        newRow["[FEntity]._RelateData_"] = GetRelateBarcodeIds(summaryInfo);
    }

    /// <summary>
    /// Columns without a bracketed prefix are header fields and the [FEntity] ones are entry
    /// fields. Only FDate, FQty, FProduceDate and FExpiryDate are given a type; the rest default to
    /// string.
    /// </summary>
    public override DataTable CreateSubmitTable()
    {
        var table = new DataTable();
        table.Columns.AddRange(new DataColumn[]
        {
            new("FNote"), new("FDate", typeof(DateTime)), new("FPickerId.FStaffNumber"),
            new("[FEntity].FMaterialId.FNumber"), new("[FEntity].FStockId.FNumber"), new("[FEntity].FStockLocId.{stockLoc}.FNumber"),
            new("[FEntity].FQty", typeof(decimal)), new("[FEntity].FLot.FNumber"), new("[FEntity].FProduceDate", typeof(DateTime)),
            new("[FEntity].FExpiryDate", typeof(DateTime)), new("[FEntity].FAuxPropId.{auxProp}.FNumber"),
            new("[FEntity].<FSerialSubEntity>.FSerialNo"), new("[FEntity]._SourceBillId_"), new("[FEntity]._SourceBillEntryId_"),
            new("[FEntity]._RelateData_")
        });

        return table;
    }

    /// <summary>
    /// 单据初始化
    /// </summary>
    /// <param name="billData"></param>
    public override void BillDataInitialization(PdaBillData billData)
    {
        // Base initialisation runs first, and the date and organisation defaults are applied after
        // it.
        base.BillDataInitialization(billData);

        // 设置默认日期为今天
        SetScanHeadValue(billData.TranId, "date", DateTime.Now.Date);

        var cloudOrgs = GetUserCloudOrgs(billData.TranId);
        // With no organisations the org fields stay as they are; with several, only the first in
        // the returned order is used.
        if (cloudOrgs.Count > 0)
        {
            var firstOrg = cloudOrgs.First();
            SetScanHeadValue(billData.TranId, "orgId", firstOrg.OrgId);
            SetScanHeadValue(billData.TranId, "orgNumber", firstOrg.OrgNumber);
            SetScanHeadValue(billData.TranId, "orgName", firstOrg.OrgName);
        }
    }

    #region Definition
    /// <summary>
    /// 单据参数
    /// </summary>
    private class BillParams : PdaCloudBillModelParams
    {
        public BillParams()
        {
            OpType = BarOpType.出库;
            // Matches the text in parentheses at the end of Key.
            RuleId = "STK_OutStockApplyToSTK_MisDelivery";
        }
    }
    #endregion

    #region Schema
    /// <summary>
    /// 单据架构
    /// </summary>
    private class BillSchema : IPdaBillSchema
    {
        /// <summary>
        /// Expression-bodied, so each read builds a fresh list, and changes made to a returned list
        /// are not kept.
        /// </summary>
        public List<PdaColumn> DestHead => new()
        {
            new PdaColumn
            {
                // Picking an organisation copies FID, FNumber and FName into OrgId, OrgNumber and
                // OrgName on the scan head.
                Fieldname = "orgName", Caption = L.Text["组织"], Type = "lookup", Readonly = false, IsShow = true,
                Lookup = new PdaLookup
                {
                    LookupKey = "ORG_Organizations",
                    LookupDataKey = "ScanHead.OrgName",
                    LookupMappings = new List<PdaLookupMapping>
                    {
                        new("OrgId", "FID"),
                        new("OrgNumber", "FNumber"),
                        new("OrgName", "FName")
                    }
                }
            },
            new PdaColumn { Fieldname = "date", Caption = L.Text["日期"], Type = "date", Readonly = false, IsShow = true, FieldDataKey = "ScanHead.Date" },
            new PdaColumn
            {
                Fieldname = "pickerName", Caption = L.Text["领料人"], Type = "lookup", Readonly = false, IsShow = true,
                Lookup = new PdaLookup
                {
                    LookupKey = "BD_NEWSTAFF",
                    LookupDataKey = "ScanHead.PickerName",
                    LookupMappings = new List<PdaLookupMapping>()
                    {
                        new("PickerId", "FID"),
                        new("PickerNumber", "FNumber"),
                        new("PickerName", "FName"),
                        new("PickerStaffNumber", "FStaffNumber")
                    }
                }
            },
            new PdaColumn { Fieldname = "note", Caption = L.Text["备注"], Type = "string", Readonly = false, IsShow = true, FieldDataKey = "ScanHead.Note" }
        };

        /// <summary>
        /// Only scanQty is editable, bound to BarcodeList.ScanQty; the internal id column is
        /// hidden.
        /// </summary>
        public List<PdaColumn> Barcode => new()
        {
            new PdaColumn { Fieldname = "id", Caption = L.Text["条形码内码"], Type = "string", Readonly = true, IsShow = false },
            new PdaColumn { Fieldname = "barcode", Caption = L.Text["条形码"], Type = "string", Readonly = true, IsShow = true },
            new PdaColumn { Fieldname = "materialNumber", Caption = L.Text["物料代码"], Type = "string", Readonly = true, IsShow = true },
            new PdaColumn { Fieldname = "materialName", Caption = L.Text["物料名称"], Type = "string", Readonly = true, IsShow = true },
            new PdaColumn { Fieldname = "stockName", Caption = L.Text["仓库名称"], Type = "string", Readonly = true, IsShow = true },
            new PdaColumn { Fieldname = "scanQty", Caption = L.Text["数量"], Type = "number", Readonly = false, IsShow = true, FieldDataKey = "BarcodeList.ScanQty" },
            new PdaColumn { Fieldname = "qty", Caption = L.Text["条码数量"], Type = "number", Readonly = true, IsShow = true }
        };

        /// <summary>
        /// SourceKey and DestKey are the two bill keys that Key joins together.
        /// </summary>
        public PdaBillLink BillLink => new()
        {
            SourceKey = "STK_OutStockApply",
            SourceTitle = L.Text["出库申请单"],
            DestKey = "STK_MisDelivery",
            DestTitle = L.Text["其他出库单"],
            Rob = 1
        };

        public List<PdaColumn> BillDetail { get; }
    }
    #endregion
}
