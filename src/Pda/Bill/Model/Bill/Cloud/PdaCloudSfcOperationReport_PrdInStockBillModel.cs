/*
 * Builds product inbound receipts (PRD_INSTOCK) in the K3Cloud system from scanned barcodes, using
 * operation reports as the source. SetSubmitRowValue writes one DataRow per summary into the table
 * from CreateSubmitTable, and its column names must match that table's exactly. Unlike the
 * operation-report model, this one does not change SummaryBillFields and does not redirect
 * barcodes. Stock, location, lot and date values are therefore read straight from each summary.
 * BillDataInitialization defaults the header date to today and the organization to the user's
 * first cloud organization.
 */
using Lanvirex.Application.Pda.Bill.Interface.Bill;
using Lanvirex.Application.Pda.Bill.Interface.Bill.Cloud;
namespace Lanvirex.Application.Pda.Bill.Model.Bill.Cloud;

/// <summary>
/// 云PDA-工序汇报生成产品入库单（PRD_INSTOCK）
/// </summary>
public class PdaCloudSfcOperationReport_PrdInStockBillModel : PdaCloudBillModelBase
{
    /// <inheritdoc />
    public override PdaBillModelConfig Config { get; set; } = new()
    {
        BillSchema = new BillSchema(),
        BillParams = new BillParams()
    };

    /// <summary>
    /// 构造
    /// </summary>
    public PdaCloudSfcOperationReport_PrdInStockBillModel(IServiceProvider serviceProvider, K3CloudInterface k3CloudInterface) : base(serviceProvider, k3CloudInterface)
    {
    }

    /// <summary>
    /// 单据类型
    /// </summary>
    public override string Key { get; } = "SFC_OperationReport_PRD_INSTOCK(SFC_OPTRPT2INSTOCK)";

    /// <inheritdoc />
    public override void SetSubmitRowValue(PdaBillData billData, DataRow newRow, PdaScanHead scanHead, PdaSummaryInfo summaryInfo)
    {
        // A missing header date becomes DBNull, because the DateTime column cannot take null.
        newRow["FDate"] = scanHead.Date.HasValue ? scanHead.Date.Value : DBNull.Value;
        newRow["[FENTITY].FMaterialId.FNumber"] = summaryInfo.Values.MaterialNumber;
        // The warehouse comes from each summary rather than the header, so lines in one submission
        // can go to different stocks.
        newRow["[FENTITY].FStockId.FNumber"] = summaryInfo.Values.StockNumber;
        // The location goes in by id under the {stockLoc} segment, while the stock goes in by
        // number.
        newRow["[FENTITY].FStockLocId.{stockLoc}.FNumber"] = summaryInfo.Values.StockLocId;
        // Scanned quantity is sent as both the must and the actual quantity of the receipt line.
        newRow["[FENTITY].FMustQty"] = summaryInfo.ScanQty;
        newRow["[FENTITY].FRealQty"] = summaryInfo.ScanQty;
        // The batch number is sent as the lot number.
        newRow["[FENTITY].FLot.FNumber"] = summaryInfo.Values.BatchNo;
        // Production and expiry dates are optional. A missing date is written as DBNull so the
        // DateTime column accepts the row.
        newRow["[FENTITY].FProduceDate"] = summaryInfo.Values.ProduceDate.HasValue ? summaryInfo.Values.ProduceDate.Value : DBNull.Value;
        newRow["[FENTITY].FExpiryDate"] = summaryInfo.Values.ExpiryDate.HasValue ? summaryInfo.Values.ExpiryDate.Value : DBNull.Value;
        newRow["[FENTITY].FAuxPropId.{auxProp}.FNumber"] = summaryInfo.Values.AuxPropId;
        newRow["[FENTITY].<FSerialSubEntity>.FSerialNo"] = GetToCloudSerialNo(summaryInfo);
        newRow["[FENTITY]._SourceBillId_"] = summaryInfo.Values.SourceBillId;
        newRow["[FENTITY]._SourceBillEntryId_"] = summaryInfo.Values.SourceBillEntryId;
        newRow["[FENTITY]._RelateData_"] = GetRelateBarcodeIds(summaryInfo);
    }

    /// <summary>
    /// Only the date, the two quantities and the two batch dates have explicit types; every other
    /// column defaults to string.
    /// </summary>
    public override DataTable CreateSubmitTable()
    {
        var dt = new DataTable();
        dt.Columns.AddRange(new[]
        {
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
            new DataColumn("[FENTITY]._RelateData_")
        });
        return dt;
    }

    /// <inheritdoc />
    public override void BillDataInitialization(PdaBillData billData)
    {
        // The base initialization runs before the date and organization defaults are written.
        base.BillDataInitialization(billData);

        // The header date starts as today's date with the time removed.
        SetScanHeadValue(billData.TranId, "date", DateTime.Now.Date);

        // If the user has no cloud organizations, the org fields stay empty until the user picks
        // one through the lookup.
        var cloudOrgs = GetUserCloudOrgs(billData.TranId);
        if (cloudOrgs.Count > 0)
        {
            var firstCloudOrg = cloudOrgs.First();
            SetScanHeadValue(billData.TranId, "orgId", firstCloudOrg.OrgId);
            SetScanHeadValue(billData.TranId, "orgNumber", firstCloudOrg.OrgNumber);
            SetScanHeadValue(billData.TranId, "orgName", firstCloudOrg.OrgName);
        }
    }

    private class BillParams : PdaCloudBillModelParams
    {
        public BillParams()
        {
            // The inbound operation type, together with the rule id, selects the conversion from
            // operation report to receipt.
            OpType = BarOpType.入库;
            RuleId = "SFC_OPTRPT2INSTOCK";
        }
    }

    private class BillSchema : IPdaBillSchema
    {
        /// <summary>
        /// The header has only organization and date. Unlike the operation-report model, it has no
        /// workshop lookup.
        /// </summary>
        public List<PdaColumn> DestHead => new()
        {
            new PdaColumn
            {
                Fieldname = "orgName",
                Caption = "组织".L(),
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
                        new PdaLookupMapping("OrgName", "FName"),
                    }
                }
            },
            new PdaColumn
            {
                Fieldname = "date",
                Caption = "日期".L(),
                Type = "date",
                Readonly = false,
                IsShow = true,
                Lookup = null,
                FieldDataKey = "ScanHead.Date"
            },
        };

        /// <summary>
        /// scanQty is editable here, so the user can change a barcode's scanned quantity before it
        /// is summarized and submitted.
        /// </summary>
        public List<PdaColumn> Barcode => new()
        {
            new PdaColumn
            {
                Fieldname = "id",
                Caption = "条形码内码".L(),
                Type = "string",
                Readonly = true,
                IsShow = false,
                Lookup = null
            },
            new PdaColumn
            {
                Fieldname = "barcode",
                Caption = "条形码".L(),
                Type = "string",
                Readonly = true,
                IsShow = true,
                Lookup = null
            },
            new PdaColumn
            {
                Fieldname = "materialNumber",
                Caption = "物料代码".L(),
                Type = "string",
                Readonly = true,
                IsShow = true,
                Lookup = null
            },
            new PdaColumn
            {
                Fieldname = "materialName",
                Caption = "物料名称".L(),
                Type = "string",
                Readonly = true,
                IsShow = true,
                Lookup = null
            },
            new PdaColumn
            {
                Fieldname = "stockName",
                Caption = "仓库名称".L(),
                Type = "string",
                Readonly = true,
                IsShow = true,
                Lookup = null
            },
            new PdaColumn
            {
                Fieldname = "scanQty",
                Caption = "数量".L(),
                Type = "number",
                Readonly = false,
                IsShow = true,
                Lookup = null,
                FieldDataKey = "BarcodeList.ScanQty"
            },
            new PdaColumn
            {
                Fieldname = "qty",
                Caption = "条码数量".L(),
                Type = "number",
                Readonly = true,
                IsShow = true,
                Lookup = null
            },
        };

        /// <summary>
        /// Links the operation report, as the source form, to the production receipt, as the
        /// destination.
        /// </summary>
        public PdaBillLink BillLink => new PdaBillLink
        {
            SourceKey = "SFC_OperationReport",
            SourceTitle = "工序汇报".L(),
            DestKey = "PRD_INSTOCK",
            DestTitle = "生产入库单".L(),
            Rob = 1
        };
        public List<PdaColumn> BillDetail { get; }
    }
}
