/*
 * Defines the bill model keyed "0_1", which describes the scan screen (a date and supplier head,
 * plus a barcode list) and builds the table that is submitted. On initialization the base setup
 * runs and then the head date is preset to today. CreateSubmitTable supplies the column names and
 * SetSubmitRowValue fills a given row from the scan head and a summary entry; both must use the
 * same names, because the DataRow indexer throws on a column the table lacks. The __0 columns take
 * head values or fixed codes, and the __1 columns take summary values.
 */
using Furion.Localization;
using Lanvirex.Application.Pda.Bill.Interface.Bill;
using Lanvirex.Application.Pda.Bill.Interface.Bill.K3Wise;
using Lanvirex.Application.Pda.Bill.Model.Bill;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Application.Pda.Enum;
using System.Collections.Generic;
using System.Data;

namespace Lanvirex.Application.Service.Pda.Bill.Model.Bill.Wise;

/// <summary>
/// The primary constructor hands the service provider straight to the base model.
/// </summary>
public class PdaWise0_1BillModel(IServiceProvider serviceProvider) : PdaWiseBillModelBase(serviceProvider)
{
    /// <summary>
    /// Matches the link below, whose source key is "0" and destination key is "1".
    /// </summary>
    public override string Key => "0_1";

    /// <summary>
    /// Created once per model instance from the private schema and parameter classes below.
    /// </summary>
    public override PdaBillModelConfig Config { get; set; } = new()
    {
        BillSchema = new BillSchema(),
        BillParams = new BillParams(),
    };

    public override void SetSubmitRowValue(PdaBillData billData, DataRow newRow, PdaScanHead scanHead, PdaSummaryInfo summaryInfo)
    {
        // When the head has no date, today's date with the time cleared is used.
        newRow["FDate__0"] = scanHead.Date ?? DateTime.Now.Date;
        newRow["FFManagerID__0"] = EmpId;
        // Fixed numeric codes are written as they stand, here and in the other literal
        // assignments.
        newRow["FISUpLoad__0"] = 1059;
        newRow["FPOMode__0"] = 36680;
        newRow["FPOStyle__0"] = 252;
        newRow["FSManagerID__0"] = EmpId;
        newRow["FSupplyID__0"] = scanHead.SupplierId;
        newRow["FAuxPropID__1"] = 0;
        newRow["FChkPassItem__1"] = 1058;
        newRow["FDCSPID__1"] = summaryInfo.Values.StockLocId;
        newRow["FDCStockID__1"] = summaryInfo.Values.StockId;
        newRow["FPlanMode__1"] = 14036;
        newRow["FUnitID__1"] = summaryInfo.Values.UnitId;
        newRow["FItemId__1"] = summaryInfo.Values.MaterialId;
        newRow["FBatchNo__1"] = summaryInfo.Values.BatchNo;
        // A missing produce date is stored as DBNull.Value, since a DataRow column takes DBNull
        // rather than null for an absent value.
        newRow["FKFDate__1"] = summaryInfo.Values.ProduceDate == null ? DBNull.Value : summaryInfo.Values.ProduceDate.Value;
        newRow["FKFPeriod__1"] = summaryInfo.Values.ExpPeriod;
        newRow["Fauxqty__1"] = summaryInfo.ScanQty;
    }

    /// <summary>
    /// Each column is added by name only, so it gets the default string data type.
    /// </summary>
    public override DataTable CreateSubmitTable()
    {
        return new DataTable
        {
            Columns =
            {
                "FDate__0",
                "FFManagerID__0",
                "FISUpLoad__0",
                "FPOMode__0",
                "FPOStyle__0",
                "FSManagerID__0",
                "FSupplyID__0",

                "FAuxPropID__1",
                "FChkPassItem__1",
                "FDCSPID__1",
                "FDCStockID__1",
                "FPlanMode__1",
                "FUnitID__1",
                "FItemId__1",
                "FBatchNo__1",
                "FKFDate__1",
                "FKFPeriod__1",
                "Fauxqty__1"
            }
        };
    }

    public override void BillDataInitialization(PdaBillData billData)
    {
        base.BillDataInitialization(billData);
        // Runs after the base initialization and presets the head field "date" to today.
        SetScanHeadValue(billData.TranId, "date", DateTime.Now.Date);
    }

    private class BillSchema : IPdaBillSchema
    {
        public long TranId { get; set; }

        public long UserId { get; set; }

        /// <summary>
        /// Expression-bodied, so every read builds new lists and re-reads the localized captions.
        /// The supplier lookup pairs SupplierId, SupplierNumber and SupplierName with the lookup
        /// fields FItemId, FNumber and FName. SupplierId is the value that later feeds
        /// FSupplyID__0.
        /// </summary>
        public List<PdaColumn> DestHead => new()
        {
            new PdaColumn
            {
                // Bound through FieldDataKey to ScanHead.Date, the value SetSubmitRowValue reads
                // for FDate__0.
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
                Type = "lookup",
                Readonly = false,
                IsShow = true,
                Lookup = new PdaLookup
                {
                    LookupKey = "t_Supplier",
                    LookupDataKey = "ScanHead.SupplierName",
                    LookupMappings = new List<PdaLookupMapping>
                    {
                        new(nameof(PdaScanHead.SupplierId), "FItemId"),
                        new(nameof(PdaScanHead.SupplierNumber), "FNumber"),
                        new(nameof(PdaScanHead.SupplierName), "FName"),
                    },
                },
            },
        };

        /// <summary>
        /// Only scanQty is editable, bound to BarcodeList.ScanQty, and the id column is hidden.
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
                FieldDataKey = "BarcodeList.ScanQty",
            },
            new PdaColumn
            {
                Fieldname = "qty",
                Caption = L.Text["条码数量"],
                Type = "number",
                Readonly = true,
                IsShow = true,
                Lookup = null
            },
        };

        /// <summary>
        /// The source title is empty and only the destination carries a localized title.
        /// </summary>
        public PdaBillLink BillLink => new()
        {
            SourceKey = "0",
            SourceTitle = "",
            DestKey = "1",
            DestTitle = L.Text["外购入库单"],
            Rob = 1
        };

        /// <summary>
        /// No detail columns are defined; the property is null, so readers must not enumerate it.
        /// </summary>
        public List<PdaColumn> BillDetail { get; } = null!;
    }

    /// <summary>
    /// The options are fixed in the constructor: OpType Reduce, FirstStockType Select, and both
    /// IsOverSourceQty and IsOverSourceItem set to true.
    /// </summary>
    private class BillParams : PdaWiseBillModelParams
    {
        public BillParams()
        {
            OpType = Core.Enum.BarOpType.Reduce;
            FirstStockType = FirstStockType.Select;
            IsOverSourceQty = true;
            IsOverSourceItem = true;
        }
    }
}
