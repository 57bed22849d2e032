/*
 * Builds the submission for a step-wise transfer-out bill that has no source bill.
 * BillDataInitialization seeds the scan head with today's date, the InnerOrgTransfer type and the
 * user's first organization. CreateSubmitTable declares the flat column set, and SetSubmitRowValue
 * fills a row of it from the scan head and one summary entry. The transfer type in the head
 * decides whether the in-organization is blanked, copied through or rejected. The nested
 * BillSchema describes the header fields and barcode grid columns, and BillParams sets the
 * operation type to outbound.
 */
using System.Data;
using System.Dynamic;
using Furion.FriendlyException;
using Furion.Localization;
using Lanvirex.Application.Adapter.K3Cloud;
using Lanvirex.Application.Pda.Bill.Interface.Bill;
using Lanvirex.Application.Pda.Bill.Interface.Bill.Cloud;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Core.Enum;

namespace Lanvirex.Application.Pda.Bill.Model.Bill.Cloud;

/// <summary>
/// 云星空分步式调出单
/// </summary>
/// <remarks>
/// <para>未建立单据关联关系时使用</para>
/// </remarks>
public class PdaCloudStkTransferOutBillModel(IServiceProvider serviceProvider, K3CloudInterface k3CloudInterface)
    : PdaCloudBillModelBase(serviceProvider, k3CloudInterface)
{
    /// <summary>
    /// Same value as BillLink.DestKey in the nested schema; the two should be kept in step.
    /// </summary>
    public override string Key => "STK_TRANSFEROUT";

    /// <summary>
    /// Pairs this model with its private schema and parameter classes; the setter lets the
    /// configuration be replaced as a whole.
    /// </summary>
    public override PdaBillModelConfig Config { get; set; } = new()
    {
        BillSchema = new BillSchema(),
        BillParams = new BillParams()
    };

    /// <summary>
    /// Every column name written here must exist in CreateSubmitTable, because indexing a DataRow
    /// by an unknown name throws instead of adding the column.
    /// </summary>
    public override void SetSubmitRowValue(PdaBillData billData, DataRow newRow, PdaScanHead scanHead,
        PdaSummaryInfo summaryInfo)
    {
        //FStockOrgID 调出组织,FStockInOrgID 调入组织
        newRow["FStockOrgID.FNumber"] = scanHead["OrgNumber"];
        // The raw head value is stored as is; the string copies below are only used for the
        // checks.
        newRow["FTransferBizType"] = scanHead["TransferBizType"];
        // 记录创建根据TransferBizType创建，如果TransferBizType等于InnerOrgTransfer组织内调拨，则调入组织勿填，如果等于OverOrgTransfer跨组织调拨，调入组织必填
        var transferType = scanHead["TransferBizType"]?.ToString() ?? "";
        // Missing head values become "", so the comparisons below never see null and an absent
        // organization counts as empty.
        var orgNumber = scanHead["OrgNumber"]?.ToString() ?? "";
        var inOrgNumber = scanHead["InOrgNumber"]?.ToString() ?? "";
        // Any other transfer type, including an empty one, matches neither branch, and the
        // in-organization column keeps the row's default value.
        if (transferType == "InnerOrgTransfer")
        {
            // Example: out-organization "100" with in-organization "" or "100" passes and is
            // blanked; with "200" it throws.
            if (!string.IsNullOrWhiteSpace(inOrgNumber) && inOrgNumber != orgNumber)
            {
                // 当组织内调拨时，调入组织需要与调出组织一致，或者调入组织置空
                throw Oops.Bah(L.Text["当组织内调拨时，调入组织需要与调出组织一致，或者调入组织置空"]);
            }

            // 组织内调拨，不提交调入组织
            newRow["FStockInOrgID.FNumber"] = DBNull.Value;
        }
        else if (transferType == "OverOrgTransfer")
        {
            // An empty in-organization, or one equal to the out-organization, is rejected here.
            if (string.IsNullOrWhiteSpace(inOrgNumber) || inOrgNumber == orgNumber)
            {
                // 当跨组织调拨时，调入组织不能为空且需要与调出组织不同
                throw Oops.Bah(L.Text["当跨组织调拨时，调入组织不能为空且需要与调出组织不同"]);
            }

            // Example: out-organization "100" with in-organization "200" passes and submits the
            // original head value, not the trimmed string copy.
            newRow["FStockInOrgID.FNumber"] = scanHead["InOrgNumber"];
        }

        // A DataRow does not accept null for a typed column, so a missing date is written as
        // DBNull.Value.
        newRow["FDate"] = scanHead.Date ?? (object)DBNull.Value;
        //FSTKTRSOUTENTRY 分录表体
        newRow["[FSTKTRSOUTENTRY].FMaterialID.FNumber"] = summaryInfo.Values.MaterialNumber;
        // The scanned stock is written as the source stock, because goods leave from it on a
        // transfer-out.
        newRow["[FSTKTRSOUTENTRY].FSrcStockID.FNumber"] = summaryInfo.Values.StockNumber;
        newRow["[FSTKTRSOUTENTRY].FSrcStockLocId.{stockLoc}.FNumber"] = summaryInfo.Values.StockLocId;
        // The quantity comes from the summary's ScanQty, not from the barcode's own quantity, so a
        // quantity edited in the grid is what gets submitted.
        newRow["[FSTKTRSOUTENTRY].FQty"] = summaryInfo.ScanQty;
        newRow["[FSTKTRSOUTENTRY].FLOT.FNumber"] = summaryInfo.Values.BatchNo;
        // The production and expiry dates use the same DBNull fallback as FDate, since their
        // columns are also typed DateTime.
        newRow["[FSTKTRSOUTENTRY].FProduceDate"] = summaryInfo.Values.ProduceDate ?? (object)DBNull.Value;
        newRow["[FSTKTRSOUTENTRY].FEXPIRYDATE"] = summaryInfo.Values.ExpiryDate ?? (object)DBNull.Value;
        newRow["[FSTKTRSOUTENTRY].FAuxPropId.{auxProp}.FNumber"] = summaryInfo.Values.AuxPropId;
        //FSerialSubEntity 序列号子件
        newRow["[FSTKTRSOUTENTRY].<FSerialSubEntity>.FSerialNo"] = GetToCloudSerialNo(summaryInfo);
        //附加单据关联条码数据,用于条码回写条码绑定的单据信息
        newRow["[FSTKTRSOUTENTRY]._RelateData_"] = GetRelateBarcodeIds(summaryInfo);
    }

    /// <summary>
    /// Starts an empty table whose columns are the contract for SetSubmitRowValue; adding a field
    /// needs a column here and a matching assignment there.
    /// </summary>
    public override DataTable CreateSubmitTable()
    {
        //这里为了收集相关的信息首先需要构建一个空的DataTable
        var table = new DataTable();
        // Only FDate, the quantity and the two batch dates are typed, so values put in those
        // columns are converted to DateTime or decimal, and the rest stay untyped.
        table.Columns.AddRange([
            new DataColumn("FStockOrgID.FNumber"),//调出组织
            new DataColumn("FTransferBizType"),//调拨方向
            new DataColumn("FStockInOrgID.FNumber"),//调入组织
            new DataColumn("FDate", typeof(DateTime)),
            new DataColumn("[FSTKTRSOUTENTRY].FMaterialID.FNumber"),
            new DataColumn("[FSTKTRSOUTENTRY].FSrcStockID.FNumber"),//调出仓库
            new DataColumn("[FSTKTRSOUTENTRY].FSrcStockLocId.{stockLoc}.FNumber"),
            new DataColumn("[FSTKTRSOUTENTRY].FQty", typeof(decimal)),
            new DataColumn("[FSTKTRSOUTENTRY].FLOT.FNumber"),//批号
            new DataColumn("[FSTKTRSOUTENTRY].FProduceDate", typeof(DateTime)),//生产日期
            new DataColumn("[FSTKTRSOUTENTRY].FEXPIRYDATE", typeof(DateTime)),//有效期至
            new DataColumn("[FSTKTRSOUTENTRY].FAuxPropId.{auxProp}.FNumber"),
            new DataColumn("[FSTKTRSOUTENTRY].<FSerialSubEntity>.FSerialNo"),//序列号
            new DataColumn("[FSTKTRSOUTENTRY]._RelateData_"),
        ]);
        return table;
    }

    /// <summary>
    /// The base initialization runs first, so the defaults set below overwrite any head value it
    /// set under the same keys.
    /// </summary>
    public override void BillDataInitialization(PdaBillData billData)
    {
        base.BillDataInitialization(billData);
        // DateTime.Now.Date keeps only the date, so the default has midnight as its time.
        SetScanHeadValue(billData.TranId, "date", DateTime.Now.Date);
        // 默认组织内调拨
        SetScanHeadValue(billData.TranId, "TransferBizType", "InnerOrgTransfer");
        // 获取用户的默认组织值
        var orgs = GetUserCloudOrgs(billData.TranId);
        // When the user has no organizations, the organization fields stay unset. An
        // InnerOrgTransfer with a filled in-organization then fails the equality check in
        // SetSubmitRowValue.
        if (orgs.Count > 0)
        {
            // 获取第一个组织作为默认值
            var firstOrg = orgs.First();
            // All three organization values come from the same first entry, so the identifier,
            // number and name stay consistent with each other.
            SetScanHeadValue(billData.TranId, "orgId", firstOrg.OrgId);
            SetScanHeadValue(billData.TranId, "orgNumber", firstOrg.OrgNumber);
            SetScanHeadValue(billData.TranId, "orgName", firstOrg.OrgName);
        }
    }

    /// <summary>
    /// Sets the operation type to outbound and turns on both IsOverSourceQty and IsOverSourceItem.
    /// </summary>
    private class BillParams : PdaCloudBillModelParams
    {
        public BillParams()
        {
            OpType = BarOpType.出库;
            IsOverSourceQty = true;
            IsOverSourceItem = true;
        }
    }

    /// <summary>
    /// The properties use =&gt;, so each read builds new column lists and resolves the L.Text
    /// captions again for the current language.
    /// </summary>
    private class BillSchema : IPdaBillSchema
    {
        public List<PdaColumn> DestHead => new()
        {
            new PdaColumn
            {
                // The lookup mappings copy FID, FNumber and FName into OrgId, OrgNumber and
                // OrgName. OrgNumber is the head key that SetSubmitRowValue reads for the
                // out-organization.
                Fieldname = "orgName",
                Caption = L.Text["调出组织"],
                Type = "lookup",
                Readonly = false,
                IsShow = true,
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
            new PdaColumn
            {
                Fieldname = "date", Caption = L.Text["日期"], Type = "date", Readonly = false, IsShow = true,
                Lookup = null,
                FieldDataKey = "ScanHead.Date"
            },
            new PdaColumn
            {
                Fieldname = "transferBizType", Caption = L.Text["调拨类型"], Type = "select", Readonly = false,
                IsShow = true,
                FieldDataKey = "ScanHead.TransferBizType",
                Options =
                [
                    new PdaColumnOption("InnerOrgTransfer", L.Text["组织内调拨"]),
                    new PdaColumnOption("OverOrgTransfer", L.Text["跨组织调拨"])
                ]
            },
            new PdaColumn
            {
                Fieldname = "inOrgName",
                Caption = L.Text["调入组织"],
                Type = "lookup",
                Readonly = false,
                IsShow = true,
                Lookup = new PdaLookup
                {
                    LookupKey = "ORG_Organizations",
                    LookupDataKey = "ScanHead.InOrgName",
                    LookupMappings = new List<PdaLookupMapping>
                    {
                        new("InOrgId", "FID"),
                        new("InOrgNumber", "FNumber"),
                        new("InOrgName", "FName")
                    }
                }
            }
        };

        public List<PdaColumn> Barcode => new()
        {
            new PdaColumn { Fieldname = "id", Caption = L.Text["条形码内码"], Type = "string", Readonly = true, IsShow = false, Lookup = null },
            new PdaColumn
            {
                Fieldname = "barcode", Caption = L.Text["条形码"], Type = "string", Readonly = true, IsShow = true,
                Lookup = null
            },
            new PdaColumn
            {
                Fieldname = "materialNumber", Caption = L.Text["物料代码"], Type = "string", Readonly = true, IsShow = true,
                Lookup = null
            },
            new PdaColumn
            {
                Fieldname = "materialName", Caption = L.Text["物料名称"], Type = "string", Readonly = true,
                IsShow = true,
                Lookup = null
            },
            new PdaColumn
            {
                Fieldname = "stockName", Caption = L.Text["仓库名称"], Type = "string", Readonly = true, IsShow = true,
                Lookup = null
            },
            new PdaColumn
            {
                Fieldname = "scanQty", Caption = L.Text["数量"], Type = "number", Readonly = false, IsShow = true,
                Lookup = null,
                FieldDataKey = "BarcodeList.ScanQty"
            },
            new PdaColumn
            {
                Fieldname = "qty", Caption = L.Text["条码数量"], Type = "number", Readonly = true, IsShow = true,
                Lookup = null
            }
        };

        /// <summary>
        /// SourceKey and SourceTitle are empty because this bill is created without a source bill.
        /// </summary>
        public PdaBillLink BillLink => new PdaBillLink
        {
            SourceKey = "",
            SourceTitle = "",
            DestKey = "STK_TRANSFEROUT",
            DestTitle = L.Text["分步式调出单"],
            Rob = 1
        };

        /// <summary>
        /// Has no setter or initializer, so it always returns null.
        /// </summary>
        public List<PdaColumn>? BillDetail { get; }
    }
}
