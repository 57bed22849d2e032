/*
 * Builds a purchase-return bill from stock-in data for the cloud backend. BillLink names
 * STK_InStock as the source and PUR_MRB as the destination. CreateSubmitTable defines the submit
 * columns, and SetSubmitRowValue fills one row from the scan head and one summary, including the
 * source bill and entry ids. The column names in both methods must match exactly.
 * BillDataInitialization pre-fills the date and the user's first organisation, and the return
 * reason is picked through a lookup in the head schema.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Furion.Localization;
using Lanvirex.Application.Adapter.K3Cloud;
using Lanvirex.Application.Pda.Bill.Interface.Bill;
using Lanvirex.Application.Pda.Bill.Interface.Bill.Cloud;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Core.Enum;

namespace Lanvirex.Application.Pda.Bill.Model.Bill.Cloud;

/// <summary>
/// Model for the stock-in to purchase-return conversion; it reuses the base helpers for serial
/// numbers and related barcode ids.
/// </summary>
public class PdaCloudStkInStock_PurMrbBillModel(
    IServiceProvider serviceProvider,
    K3CloudInterface k3CloudInterface)
    : PdaCloudBillModelBase(serviceProvider, k3CloudInterface)
{
    /// <summary>
    /// One Config per instance, created by the initializer with this model's private schema and
    /// params.
    /// </summary>
    public override PdaBillModelConfig Config { get; set; } = new()
    {
        BillSchema = new BillSchema(),
        BillParams = new BillParams()
    };

    /// <summary>
    /// A literal key rather than a FormIdConst value. The text inside the parentheses equals the
    /// RuleId set in BillParams.
    /// </summary>
    public override string Key => "STK_InStock_PUR_MRB(STK_InStock-PUR_MRB)";

    /// <summary>
    /// Fills newRow for one summary. The DataRow string indexer throws ArgumentException for any
    /// name not created in CreateSubmitTable, so names here and there must stay identical.
    /// </summary>
    public override void SetSubmitRowValue(PdaBillData billData, DataRow newRow, PdaScanHead scanHead,
        PdaSummaryInfo summaryInfo)
    {
        // Only the date and the return reason are taken from the scan head; a null date is stored
        // as DBNull.Value because the column is typed DateTime.
        newRow["FDate"] = scanHead.Date != null ? scanHead.Date : DBNull.Value;
        // MrReasonNumber is filled by the mrReasonName lookup mapping in the head schema.
        newRow["FMRREASON.FNumber"] = scanHead["MrReasonNumber"];


        // Entry columns use the [FPURMRBENTRY] prefix with field names in the casing this table
        // defines, which differs from the stock-in model.
        newRow["[FPURMRBENTRY].FMATERIALID.FNumber"] = summaryInfo.Values.MaterialNumber;
        newRow["[FPURMRBENTRY].FSTOCKID.FNumber"] = summaryInfo.Values.StockNumber;
        newRow["[FPURMRBENTRY].FSTOCKLOCID.{stockLoc}.FNumber"] = summaryInfo.Values.StockLocId;

        // ScanQty lands in the decimal column FRMREALQTY, so a summary scanned as 5 gives a return
        // quantity of 5.
        newRow["[FPURMRBENTRY].FRMREALQTY"] = summaryInfo.ScanQty;
        newRow["[FPURMRBENTRY].FLot.FNumber"] = summaryInfo.Values.BatchNo;
        // Null produce or expiry dates become DBNull.Value because both columns are typed
        // DateTime.
        newRow["[FPURMRBENTRY].FProduceDate"] =
            summaryInfo.Values.ProduceDate != null ? summaryInfo.Values.ProduceDate : DBNull.Value;
        newRow["[FPURMRBENTRY].FEXPIRYDATE"] =
            summaryInfo.Values.ExpiryDate != null ? summaryInfo.Values.ExpiryDate : DBNull.Value;
        newRow["[FPURMRBENTRY].FAuxPropID.{auxProp}.FNumber"] = summaryInfo.Values.AuxPropId;
        // Serial numbers are built by the base helper from the same summary.
        newRow["[FPURMRBENTRY].<FSerialSubEntity>.FSerialNo"] = GetToCloudSerialNo(summaryInfo);


        // Source bill and entry ids come from the summary, so each return entry carries the
        // stock-in row it came from.
        newRow["[FPURMRBENTRY]._SourceBillId_"] = summaryInfo.Values.SourceBillId;
        newRow["[FPURMRBENTRY]._SourceBillEntryId_"] = summaryInfo.Values.SourceBillEntryId;

        // Related barcode ids from the base helper tie this entry to its scanned barcodes.
        newRow["[FPURMRBENTRY]._RelateData_"] = GetRelateBarcodeIds(summaryInfo);
    }

    /// <summary>
    /// Creates an empty table whose columns match SetSubmitRowValue. Untyped columns default to
    /// string; the dates and the quantity are typed.
    /// </summary>
    public override DataTable CreateSubmitTable()
    {
        var dataTable = new DataTable();

        dataTable.Columns.AddRange(new[]
        {
            new DataColumn("FDate", typeof(DateTime)),
            new DataColumn("FMRREASON.FNumber"),

            new DataColumn("[FPURMRBENTRY].FMATERIALID.FNumber"),
            new DataColumn("[FPURMRBENTRY].FSTOCKID.FNumber"),
            new DataColumn("[FPURMRBENTRY].FSTOCKLOCID.{stockLoc}.FNumber"),
            new DataColumn("[FPURMRBENTRY].FRMREALQTY", typeof(decimal)),
            new DataColumn("[FPURMRBENTRY].FLot.FNumber"),
            new DataColumn("[FPURMRBENTRY].FProduceDate", typeof(DateTime)),
            new DataColumn("[FPURMRBENTRY].FEXPIRYDATE", typeof(DateTime)),
            new DataColumn("[FPURMRBENTRY].FAuxPropID.{auxProp}.FNumber"),
            new DataColumn("[FPURMRBENTRY].<FSerialSubEntity>.FSerialNo"),

            new DataColumn("[FPURMRBENTRY]._SourceBillId_"),
            new DataColumn("[FPURMRBENTRY]._SourceBillEntryId_"),

            new DataColumn("[FPURMRBENTRY]._RelateData_")
        });
        return dataTable;
    }

    /// <summary>
    /// Calls the base first, then writes the default date and organisation into this transaction's
    /// scan head.
    /// </summary>
    public override void BillDataInitialization(PdaBillData billData)
    {
        base.BillDataInitialization(billData);

        // Date only: opening the bill at 09:30 stores that day at 00:00.
        SetScanHeadValue(billData.TranId, "date", DateTime.Now.Date);

        // The org fields are set only when the user has at least one organisation, and then always
        // from the first one.
        var orgsList = GetUserCloudOrgs(billData.TranId);
        if (orgsList.Count > 0)
        {
            var org = orgsList.First();
            SetScanHeadValue(billData.TranId, "orgId", org.OrgId);
            SetScanHeadValue(billData.TranId, "orgNumber", org.OrgNumber);
            SetScanHeadValue(billData.TranId, "orgName", org.OrgName);
        }
    }

    /// <summary>
    /// Sets OpType to 出库 and a RuleId. Neither over-source flag is set here, so both keep the
    /// defaults of PdaCloudBillModelParams.
    /// </summary>
    private class BillParams : PdaCloudBillModelParams
    {
        public BillParams()
        {
            OpType = BarOpType.出库;

            RuleId = "STK_InStock-PUR_MRB";
        }
    }

    /// <summary>
    /// Each schema property uses =&gt;, so every read returns a newly built list or link.
    /// </summary>
    private class BillSchema : IPdaBillSchema
    {
        /// <summary>
        /// The head offers an organisation lookup, the date, a read-only supplier name, and a
        /// return-reason lookup that fills MrReasonId, MrReasonNumber and MrReasonName.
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
                    LookupKey = LookupConst.ORG_Organizations,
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
                Fieldname = "date",
                Caption = L.Text["日期"],
                Type = "date",
                Readonly = false,
                IsShow = true,
                Lookup = null,
                FieldDataKey = "ScanHead.Date"
            },
            new PdaColumn
            {
                Fieldname = "supplierName",
                Caption = L.Text["供应商"],
                Type = "string",
                Readonly = true,
                IsShow = true
            },
            new PdaColumn
            {
                Fieldname = "mrReasonName",
                Caption = L.Text["退料原因"],
                Type = "lookup",
                Readonly = false,
                IsShow = true,
                Lookup = new PdaLookup
                {
                    LookupKey = LookupConst._AssData_MrReason,
                    LookupDataKey = "ScanHead.MrReasonName",
                    LookupMappings = new List<PdaLookupMapping>
                    {
                        new("MrReasonId", "FID"),
                        new("MrReasonNumber", "FNumber"),
                        new("MrReasonName", "FName")
                    }
                }
            }
        };

        /// <summary>
        /// Barcode columns: only scanQty is editable and bound through FieldDataKey; the id column
        /// stays hidden.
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
                FieldDataKey = "BarcodeList.ScanQty"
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
        };

        /// <summary>
        /// Declares the conversion route: the source is the stock-in form and the destination is
        /// the purchase return form.
        /// </summary>
        public PdaBillLink BillLink => new()
        {
            SourceKey = FormIdConst.STK_InStock,
            SourceTitle = L.Text["采购入库单"],
            DestKey = FormIdConst.PUR_MRB,
            DestTitle = L.Text["采购退料单"],
            Rob = 1
        };

        public List<PdaColumn> BillDetail { get; }
    }
}
