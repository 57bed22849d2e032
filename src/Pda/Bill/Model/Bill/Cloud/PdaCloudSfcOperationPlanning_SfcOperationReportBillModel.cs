/*
 * Builds operation report submissions in the K3Cloud system from scanned barcodes, using operation
 * plans as the source. BeforeScanBarcode rewrites any barcode sourced from a production order to
 * point at the matching operation plan entry. BillParams sets which summary fields group the
 * scans: batch, date and stock fields are removed and FOperNumber is added. SetSubmitRowValue then
 * writes one DataRow per summary into the table from CreateSubmitTable. The two must use the same
 * column names, because a DataRow indexer throws on a name the table lacks. BillDataInitialization
 * fills in header defaults for date and organization.
 */
using Lanvirex.Application.Pda.Bill.Interface.Bill;
using Lanvirex.Application.Pda.Bill.Interface.Bill.Cloud;
using Lanvirex.Application.Pda.Enum;
namespace Lanvirex.Application.Pda.Bill.Model.Bill.Cloud;

/// <summary>
/// 云PDA-工序计划生成工序汇报（SFC_OperationReport）
/// </summary>
public class PdaCloudSfcOperationPlanning_SfcOperationReportBillModel : PdaCloudBillModelBase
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
    public PdaCloudSfcOperationPlanning_SfcOperationReportBillModel(IServiceProvider serviceProvider, K3CloudInterface k3CloudInterface) : base(serviceProvider, k3CloudInterface)
    {
    }

    /// <summary>
    /// 单据类型
    /// </summary>
    public override string Key { get; } = "SFC_OperationPlanning_SFC_OperationReport(SFC_OPRTPLAN2OPTRRPT)";

    /// <inheritdoc />
    public override void SetSubmitRowValue(PdaBillData billData, DataRow newRow, PdaScanHead scanHead, PdaSummaryInfo summaryInfo)
    {
        // The FDate column is typed DateTime, and a DataRow takes DBNull rather than null for an
        // empty cell, so a header with no date is written as DBNull.
        newRow["FDate"] = scanHead.Date.HasValue ? scanHead.Date.Value : DBNull.Value;
        // WorkShopNumber is filled in on the scan head by the workshop lookup in DestHead, which
        // maps FNumber to it. If no workshop was picked, the value stays as the scan head returns
        // it.
        newRow["FWorkShopID.FNumber"] = scanHead["WorkShopNumber"];
        newRow["[FENTITY].FMaterialId.FNumber"] = summaryInfo.Values.MaterialNumber;
        // FOperNumber is read by name because it is not a typed summary member. It appears in the
        // summary values only because BillParams appends it to SummaryBillFields.
        newRow["[FENTITY].FOperNumber"] = summaryInfo.Values["FOperNumber"];
        // The scanned quantity is submitted as the qualified quantity. Its column is typed
        // decimal.
        newRow["[FENTITY].FQuaQty"] = summaryInfo.ScanQty;
        newRow["[FENTITY].FAuxPropId.{auxProp}.FNumber"] = summaryInfo.Values.AuxPropId;
        newRow["[FENTITY].<FSerialSubEntity>.FSerialNo"] = GetToCloudSerialNo(summaryInfo);
        // For barcodes that started from a production order, BeforeScanBarcode has already
        // replaced these ids with the operation plan's FID and detail id. The submitted line is
        // therefore linked to the plan.
        newRow["[FENTITY]._SourceBillId_"] = summaryInfo.Values.SourceBillId;
        newRow["[FENTITY]._SourceBillEntryId_"] = summaryInfo.Values.SourceBillEntryId;
        newRow["[FENTITY]._RelateData_"] = GetRelateBarcodeIds(summaryInfo);
    }

    /// <summary>
    /// Columns with no type default to string. Only the date and the quantity have explicit types,
    /// so the values set for them must convert to DateTime and decimal.
    /// </summary>
    public override DataTable CreateSubmitTable()
    {
        var dt = new DataTable();
        dt.Columns.AddRange(new[]
        {
            new DataColumn("FDate", typeof(DateTime)),
            new DataColumn("FWorkShopID.FNumber"),
            new DataColumn("[FENTITY].FMaterialId.FNumber"),
            new DataColumn("[FENTITY].FOperNumber"),
            new DataColumn("[FENTITY].FQuaQty", typeof(decimal)),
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
        // The base runs first so that the defaults set below are applied after anything the base
        // writes into the scan head.
        base.BillDataInitialization(billData);

        // DateTime.Now.Date removes the time of day, so the header starts with today's date at
        // midnight.
        SetScanHeadValue(billData.TranId, "date", DateTime.Now.Date);
        billData.DataShow.CellAttributes.Add(new PdaCellAttributes("stock", true));

        // When the user has several cloud organizations, the first in the list becomes the
        // default. With an empty list the org fields stay unset, and the user picks one through
        // the orgName lookup.
        var cloudOrgs = GetUserCloudOrgs(billData.TranId);
        if (cloudOrgs.Count > 0)
        {
            var firstCloudOrg = cloudOrgs.First();
            SetScanHeadValue(billData.TranId, "orgId", firstCloudOrg.OrgId);
            SetScanHeadValue(billData.TranId, "orgNumber", firstCloudOrg.OrgNumber);
            SetScanHeadValue(billData.TranId, "orgName", firstCloudOrg.OrgName);
        }
    }

    /// <inheritdoc />
    public override void BeforeScanBarcode(long tranId, BarBarcode barcode, PdaScanHead scanHead, List<PdaScanDetail> scanDetails, PdaBillStockInfo stockInfo, List<PdaBarcode> barcodeList)
    {
        base.BeforeScanBarcode(tranId, barcode, scanHead, scanDetails, stockInfo, barcodeList);

        // Only barcodes whose source is a production order are redirected. Barcodes from any other
        // source pass through unchanged.
        if (barcode.SourceBillKey == "PRD_MO")
        {
            // The query runs synchronously through GetAwaiter().GetResult(), so the scan waits for
            // the K3Cloud round trip to finish.
            var currentStepExecutionRep = K3CloudInterface.GetK3CloudClient();
            // Finds the operation plan line for the barcode's production order id, its entry id
            // and the material's master id. It returns the plan's FID and its sub-entity detail id
            // under the aliases FID and FEntryId.
            var res = currentStepExecutionRep.QueryBillData(new QueryBillParam
            {
                FormId = "SFC_OperationPlanning",
                FieldKeys = new List<string>
                {
                    "FID AS FID",
                    "FSubEntity_FDetailID AS FEntryId"
                },
                Filters = new List<QueryFilter>
                {
                    new QueryFilter("FMOId", QueryType.Equals, barcode.SourceBillId),
                    new QueryFilter("FMOEntryId", QueryType.Equals, barcode.SourceBillEntryId),
                    new QueryFilter("FProductId.FMasterId", QueryType.Equals, barcode.MaterialId),
                }
            }).GetAwaiter().GetResult();

            // When no plan matches, the barcode keeps its PRD_MO source and ids. When several
            // match, only the first row returned is used.
            if (res.Count > 0)
            {
                var firstDic = res.First();
                barcode.SourceBillKey = "SFC_OperationPlanning";
                // Both the bill id and the entry id are replaced with the plan's values. A null
                // value becomes an empty string.
                barcode.SourceBillId = firstDic["FID"]?.ToString() ?? "";
                barcode.SourceBillEntryId = firstDic["FEntryId"]?.ToString() ?? "";
            }
        }
    }

    private class BillParams : PdaCloudBillModelParams
    {
        public BillParams()
        {
            // This flow uses the StockOut operation type with no stock selection at the start.
            // This is consistent with the stock fields being removed from summaries below.
            OpType = BarOpType.StockOut;
            FirstStockType = FirstStockType.NoStock;
            RuleId = "SFC_OPRTPLAN2OPTRRPT";

            // Batch, production and expiry dates, and stock and location fields are left out of
            // the summary. Scans that differ only in these values therefore combine into one
            // summary, and SetSubmitRowValue writes none of them.
            SummaryBillFields.RemoveAllWhere(u => new[]
            {
                "BatchNo",
                "ProduceDate",
                "ExpiryDate",
                "StockId",
                "StockNumber",
                "StockName",
                "StockLocId",
                "StockLocNumber",
                "StockLocName"
            }.Contains(u.FieldName));
            SummaryBillFields.Add(new PdaSummaryBillField
            {
                FieldName = "FOperNumber"
            });
        }
    }

    /// <summary>
    /// Defines what the PDA shows. The header has lookups for organization and workshop plus a date
    /// field. Each lookup copies FID, FNumber and FName into the named scan head values.
    /// </summary>
    private class BillSchema : IPdaBillSchema
    {
        public List<PdaColumn> DestHead => new List<PdaColumn>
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
            new PdaColumn
            {
                Fieldname = "workShopName",
                Caption = "加工车间".L(),
                Type = "lookup",
                Readonly = false,
                IsShow = true,
                Lookup = new PdaLookup
                {
                    LookupKey = "BD_Department",
                    LookupDataKey = "ScanHead.WorkShopName",
                    LookupMappings = new List<PdaLookupMapping>
                    {
                        new PdaLookupMapping("WorkShopId", "FID"),
                        new PdaLookupMapping("WorkShopNumber", "FNumber"),
                        new PdaLookupMapping("WorkShopName", "FName"),
                    }
                }
            },
        };

        /// <summary>
        /// Each access builds a new list, because the property is expression-bodied. scanQty is
        /// read-only here, so the scanned quantity cannot be edited on this screen.
        /// </summary>
        public List<PdaColumn> Barcode => new List<PdaColumn>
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
                Readonly = true,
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
        /// Links the operation plan, as the source form, to the operation report, as the
        /// destination. These keys match the FormId queried in BeforeScanBarcode and the source key
        /// it assigns.
        /// </summary>
        public PdaBillLink BillLink => new PdaBillLink
        {
            SourceKey = "SFC_OperationPlanning",
            SourceTitle = "工序计划".L(),
            DestKey = "SFC_OperationReport",
            DestTitle = "工序汇报".L(),
            Rob = 1
        };
        public List<PdaColumn> BillDetail { get; }
    }
}
