/*
 * Defines the PDA model for the cloud bill keyed "STK_TransferDirect", which moves scanned stock
 * from a barcode's own stock to a chosen destination stock. BillSchema describes the scan screen:
 * header lookups for two organizations and a date, and a barcode grid with source and Dc* stock
 * lookups. BillDataInitialization presets the date and the user's first cloud organization, and
 * BeforeScanBarcode rejects barcodes whose stock is missing or matches the destination. At submit
 * time, CreateSubmitTable defines a flat DataTable whose column names encode header fields and
 * [FBillEntry] entry fields, and SetSubmitRowValue fills one row of it per summary line, so the
 * two methods must agree on every column name.
 */
using Lanvirex.Application.Adapter.K3Cloud;
using Lanvirex.Application.Pda.Bill.Interface.Bill;
using Lanvirex.Application.Pda.Bill.Interface.Bill.Cloud;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Application.Pda.Dto;
using Lanvirex.Application.Pda.Enum;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;
using Furion.Localization;
using Furion.FriendlyException;
using System.Data;

namespace Lanvirex.Application.Pda.Bill.Model.Bill.Cloud;

/// <summary>
/// 云单据 - 调拨单(STK_TransferDirect)
/// </summary>
public class PdaCloudStkTransferDirectBillModel(IServiceProvider serviceProvider, K3CloudInterface k3CloudInterface) :
    PdaCloudBillModelBase(serviceProvider, k3CloudInterface)
{
    /// <inheritdoc />
    public override string Key => "STK_TransferDirect";

    /// <inheritdoc />
    public override PdaBillModelConfig Config { get; set; } = new()
    {
        BillSchema = new BillSchema(),
        BillParams = new BillParams(),
    };

    /// <inheritdoc />
    public override void SetSubmitRowValue(PdaBillData billData,
        DataRow newRow,
        PdaScanHead scanHead,
        PdaSummaryInfo summaryInfo)
    {
        // 根据调出调入组织是否相同确定业务类型
        var outOrgNumber = scanHead["OutOrgNumber"]?.ToString() ?? "";
        // Both numbers are reduced to non-null strings, so a missing value compares as "" rather
        // than null.
        var orgNumber = scanHead["OrgNumber"]?.ToString() ?? "";
        // Cross-organization only when both numbers are present and differ: "100" and "200" gives
        // OverOrgTransfer, while "100" and "100", or "" and "200", gives InnerOrgTransfer.
        var bizType = !string.IsNullOrEmpty(outOrgNumber) && !string.IsNullOrEmpty(orgNumber) && outOrgNumber != orgNumber
            ? "OverOrgTransfer"
            : "InnerOrgTransfer";

        newRow["FTransferBizType"] = bizType;
        // The raw scan head values are written here, not the ""-normalized strings used to pick
        // the business type.
        newRow["FStockOutOrgId.FNumber"] = scanHead["OutOrgNumber"];
        newRow["FStockOrgId.FNumber"] = scanHead["OrgNumber"];
        // FDate is a DateTime column, so a missing date is stored as DBNull.Value rather than left
        // as a nullable.
        newRow["FDate"] = scanHead.Date is not null ? scanHead.Date.Value : DBNull.Value;
        newRow["[FBillEntry].FMaterialId.FNumber"] = summaryInfo.Values.MaterialNumber;
        newRow["[FBillEntry].FSrcStockId.FNumber"] = summaryInfo.Values.StockNumber;
        // The "{stockLoc}" segment is part of the literal column name and must match the name
        // declared in CreateSubmitTable character for character.
        newRow["[FBillEntry].FSrcStockLocId.{stockLoc}.FNumber"] = summaryInfo.Values.StockLocId;
        // Destination stock and location come from the Dc* summary values, while the source side
        // above uses the summary's own stock values.
        newRow["[FBillEntry].FDestStockId.FNumber"] = summaryInfo.Values.DcStockNumber;
        newRow["[FBillEntry].FDestStockLocId.{stockLoc}.FNumber"] = summaryInfo.Values.DcStockLocId;
        // The quantity is the scanned quantity of the summary line, stored in a decimal column.
        newRow["[FBillEntry].FQty"] = summaryInfo.ScanQty;
        newRow["[FBillEntry].FLot.FNumber"] = summaryInfo.Values.BatchNo;
        // Production and expiry dates follow the same rule as FDate: a null becomes DBNull.Value
        // because the columns are typed DateTime.
        newRow["[FBillEntry].FProduceDate"] = summaryInfo.Values.ProduceDate is not null ? summaryInfo.Values.ProduceDate.Value : DBNull.Value;
        newRow["[FBillEntry].FExpiryDate"] = summaryInfo.Values.ExpiryDate is not null ? summaryInfo.Values.ExpiryDate.Value : DBNull.Value;
        newRow["[FBillEntry].FAuxPropId.{auxProp}.FNumber"] = summaryInfo.Values.AuxPropId;
        // Serial numbers and related barcode ids are computed from the same summary line, so each
        // entry row carries the barcodes that produced it.
        newRow["[FBillEntry].<FSerialSubEntity>.FSerialNo"] = GetToCloudSerialNo(summaryInfo);
        newRow["[FBillEntry]._RelateData_"] = GetRelateBarcodeIds(summaryInfo);
    }

    /// <inheritdoc />
    public override DataTable CreateSubmitTable()
    {
        // Each column name is the key SetSubmitRowValue writes to; a column renamed or dropped
        // here makes the matching assignment there fail.
        var dt = new DataTable();
        // Only the date and quantity columns are typed; columns declared without a type default to
        // string.
        dt.Columns.AddRange(
        [
            new DataColumn("FTransferBizType"),
            new DataColumn("FStockOutOrgId.FNumber"),
            new DataColumn("FStockOrgId.FNumber"),
            new DataColumn("FDate", typeof(DateTime)),
            new DataColumn("[FBillEntry].FMaterialId.FNumber"),
            new DataColumn("[FBillEntry].FSrcStockId.FNumber"),
            new DataColumn("[FBillEntry].FSrcStockLocId.{stockLoc}.FNumber"),
            new DataColumn("[FBillEntry].FDestStockId.FNumber"),
            new DataColumn("[FBillEntry].FDestStockLocId.{stockLoc}.FNumber"),
            new DataColumn("[FBillEntry].FQty", typeof(decimal)),
            new DataColumn("[FBillEntry].FLot.FNumber"),
            new DataColumn("[FBillEntry].FProduceDate", typeof(DateTime)),
            new DataColumn("[FBillEntry].FExpiryDate", typeof(DateTime)),
            new DataColumn("[FBillEntry].FAuxPropId.{auxProp}.FNumber"),
            new DataColumn("[FBillEntry].<FSerialSubEntity>.FSerialNo"),
            new DataColumn("[FBillEntry]._RelateData_")
        ]);
        // The table is returned empty; rows are added and filled per summary line by
        // SetSubmitRowValue.
        return dt;
    }

    /// <inheritdoc />
    public override void BillDataInitialization(PdaBillData billData)
    {
        // Base initialization runs first so the date and organization set below overwrite any
        // defaults it applies.
        base.BillDataInitialization(billData);

        // 默认日期为当前日期
        SetScanHeadValue(billData.TranId, "date", DateTime.Now.Date);

        // 初始化用户组织
        var orgs = GetUserCloudOrgs(billData.TranId);
        // With no cloud organizations for the user, the organization fields are left unset and
        // must be chosen through the header lookup.
        if (orgs.Count > 0)
        {
            // Only the inbound organization (org*) is preset; the outbound organization stays
            // empty until picked, which keeps the business type InnerOrgTransfer.
            var defaultOrg = orgs.First();
            SetScanHeadValue(billData.TranId, "orgId", defaultOrg.OrgId);
            SetScanHeadValue(billData.TranId, "orgNumber", defaultOrg.OrgNumber);
            SetScanHeadValue(billData.TranId, "orgName", defaultOrg.OrgName);
        }
    }

    /// <inheritdoc />
    public override void BeforeScanBarcode(long tranId, BarBarcode barcode, PdaScanHead scanHead,
        List<PdaScanDetail> scanDetails, PdaBillStockInfo stockInfo, List<PdaBarcode> barcodeList)
    {
        // Base checks run before the transfer-specific checks below.
        base.BeforeScanBarcode(tranId, barcode, scanHead, scanDetails, stockInfo, barcodeList);

        // 直接调拨单必须有明确的源仓库
        if (string.IsNullOrEmpty(barcode.StockId) || barcode.StockId == "0")
        {
            // A stock id of "0" is treated the same as an empty one, so such a barcode cannot be
            // scanned into this bill.
            throw Oops.Bah(L.Text["[{0}]条码没有仓库信息!", barcode.Barcode]);
        }

        // 目标仓库不能为空
        if (string.IsNullOrEmpty(stockInfo.StockId))
        {
            // stockInfo holds the destination stock chosen on the screen; scanning is blocked
            // until it is set.
            throw Oops.Bah(L.Text["请先选择调入仓库!"]);
        }

        // 源仓库和目标仓库不能相同
        if (barcode.StockId == stockInfo.StockId && barcode.StockLocId == stockInfo.StockLocId)
        {
            // Rejection needs both stock and location to match: same stock with location A versus
            // B passes, while same stock with the same location fails.
            throw Oops.Bah(L.Text["[{0}]条码仓库不能和调入仓库一致!", barcode.Barcode]);
        }
    }

    /// <summary>
    /// 云单据参数配置
    /// </summary>
    private class BillParams : PdaCloudBillModelParams
    {
        /// <summary>
        /// Fixes the operation type and scan options for this bill, and widens the summary fields
        /// with the destination stock.
        /// </summary>
        public BillParams()
        {
            // Source quantity and item limits are both allowed to be exceeded, and the first stock
            // is chosen by selection.
            OpType = BarOpType.TRANSFER;
            FirstStockType = FirstStockType.Select;
            IsOverSourceQty = true;
            IsOverSourceItem = true;

            // 直接调拨单需要调入仓库字段
            SummaryBillFields.AddRange(
            [
                new PdaSummaryBillField { FieldName = "DcStockId" },
                new PdaSummaryBillField { FieldName = "DcStockNumber" },
                new PdaSummaryBillField { FieldName = "DcStockName" },
                new PdaSummaryBillField { FieldName = "DcStockLocId" },
                new PdaSummaryBillField { FieldName = "DcStockLocNumber" },
                new PdaSummaryBillField { FieldName = "DcStockLocName" },
            ]);
        }
    }

    /// <summary>
    /// 云单据表头配置
    /// </summary>
    private class BillSchema : IPdaBillSchema
    {
        /// <inheritdoc />
        public List<PdaColumn> DestHead =>
        [
            new()
            {
                // Both organization lookups read ORG_Organizations and copy FID, FNumber and FName
                // into the scan head; OutOrgNumber and OrgNumber then drive the business type at
                // submit.
                Fieldname = "outOrgName",
                Caption = L.Text["调出组织"],
                Type = "lookup",
                Readonly = false,
                IsShow = true,
                Lookup = new PdaLookup
                {
                    LookupKey = "ORG_Organizations",
                    LookupDataKey = "ScanHead.OutOrgName",
                    LookupMappings =
                    [
                        new PdaLookupMapping("OutOrgId", "FID"),
                        new PdaLookupMapping("OutOrgNumber", "FNumber"),
                        new PdaLookupMapping("OutOrgName", "FName")
                    ]
                }
            },
            new()
            {
                Fieldname = "orgName",
                Caption = L.Text["调入组织"],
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
            new()
            {
                Fieldname = "date",
                Caption = L.Text["日期"],
                Type = "date",
                Readonly = false,
                IsShow = true,
                Lookup = null,
                FieldDataKey = "ScanHead.Date"
            },
        ];

        /// <inheritdoc />
        public List<PdaColumn> Barcode =>
        [
            new()
            {
                // The two stock lookups below both read BD_StockStockLoc; one maps into the Stock*
                // fields, the other into the Dc* fields, and the read-only location name columns
                // are filled through those mappings.
                Fieldname = "id",
                Caption = L.Text["条形码内码"],
                Type = "string",
                Readonly = true,
                IsShow = false,
                Lookup = null
            },
            new()
            {
                Fieldname = "barcode",
                Caption = L.Text["条形码"],
                Type = "string",
                Readonly = true,
                IsShow = true,
                Lookup = null
            },
            new()
            {
                Fieldname = "materialNumber",
                Caption = L.Text["物料代码"],
                Type = "string",
                Readonly = true,
                IsShow = true,
                Lookup = null
            },
            new()
            {
                Fieldname = "materialName",
                Caption = L.Text["物料名称"],
                Type = "string",
                Readonly = true,
                IsShow = true,
                Lookup = null
            },
            new()
            {
                Fieldname = "stockName",
                Caption = L.Text["调出仓库名称"],
                Type = "lookup",
                Readonly = false,
                IsShow = true,
                Lookup = new PdaLookup
                {
                    LookupKey = "BD_StockStockLoc",
                    LookupDataKey = "BarcodeList.StockName",
                    LookupMappings =
                    [
                        new PdaLookupMapping("StockId", "StockId"),
                        new PdaLookupMapping("StockNumber", "StockNumber"),
                        new PdaLookupMapping("StockName", "StockName"),
                        new PdaLookupMapping("StockLocId", "StockLocId"),
                        new PdaLookupMapping("StockLocNumber", "StockLocNumber"),
                        new PdaLookupMapping("StockLocName", "StockLocName")
                    ]
                }
            },
            new()
            {
                Fieldname = "stockLocName",
                Caption = L.Text["调出仓位名称"],
                Type = "string",
                Readonly = true,
                IsShow = true,
                Lookup = null
            },
            new()
            {
                Fieldname = "dcStockName",
                Caption = L.Text["调入仓库名称"],
                Type = "lookup",
                Readonly = false,
                IsShow = true,
                Lookup = new PdaLookup
                {
                    LookupKey = "BD_StockStockLoc",
                    LookupDataKey = "BarcodeList.DcStockName",
                    LookupMappings =
                    [
                        new PdaLookupMapping("DcStockId", "StockId"),
                        new PdaLookupMapping("DcStockNumber", "StockNumber"),
                        new PdaLookupMapping("DcStockName", "StockName"),
                        new PdaLookupMapping("DcStockLocId", "StockLocId"),
                        new PdaLookupMapping("DcStockLocNumber", "StockLocNumber"),
                        new PdaLookupMapping("DcStockLocName", "StockLocName")
                    ]
                }
            },
            new()
            {
                Fieldname = "dcStockLocName",
                Caption = L.Text["调入仓位名称"],
                Type = "string",
                Readonly = true,
                IsShow = true,
                Lookup = null
            },
            new()
            {
                Fieldname = "scanQty",
                Caption = L.Text["数量"],
                Type = "number",
                Readonly = false,
                IsShow = true,
                Lookup = null,
                FieldDataKey = "BarcodeList.ScanQty"
            },
            new()
            {
                Fieldname = "qty",
                Caption = L.Text["条码数量"],
                Type = "number",
                Readonly = true,
                IsShow = true,
                Lookup = null
            }
        ];

        /// <inheritdoc />
        public PdaBillLink BillLink => new PdaBillLink
        {
            SourceKey = "",
            SourceTitle = "",
            DestKey = "STK_TransferDirect",
            DestTitle = L.Text["直接调拨单"],
            Rob = 1
        };

        /// <inheritdoc />
        public List<PdaColumn> BillDetail { get; }
    }
}
