/*
 * Configures the 85_41 model, which builds transfer bill rows from barcodes scanned against a
 * production task bill. Each barcode row carries two warehouse lookups on the same t_stock source:
 * one fills the plain Stock fields (调出, transfer-out) and the other fills the Dc-prefixed fields
 * (调入, transfer-in). SetSubmitRowValue first validates the summary's warehouses and throws a
 * friendly error before writing anything. It then copies both warehouse pairs, the item, the
 * quantity and the source-bill fields into the columns that CreateSubmitTable declares.
 * BillDataInitialization seeds the header date after the base setup.
 */
using Furion.FriendlyException;
using Furion.Localization;
using Lanvirex.Application.Pda.Bill.Interface.Bill;
using Lanvirex.Application.Pda.Bill.Interface.Bill.K3Wise;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Core.Enum;
using System;
using System.Collections.Generic;
using System.Data;

namespace Lanvirex.Application.Pda.Bill.Model.Bill.Wise;

/// <summary>
/// 85_41 生产任务单 -> 调拨单
/// </summary>
public class PdaWise85_41BillModel : PdaWiseBillModelBase
{
    /// <summary>
    /// Initialized per instance, so each model owns its own schema and parameter objects.
    /// </summary>
    public override PdaBillModelConfig Config { get; set; } = new PdaBillModelConfig
    {
        BillSchema = new BillSchema(),
        BillParams = new BillParams()
    };

    public PdaWise85_41BillModel(IServiceProvider serviceProvider) : base(serviceProvider)
    {
    }

    /// <summary>
    /// 单据KEY
    /// </summary>
    public override string Key => "85_41";

    /// <summary>
    /// 设置提交表行数据
    /// </summary>
    /// <param name="newRow"></param>
    /// <param name="scanHead"></param>
    /// <param name="summaryInfo"></param>
    public override void SetSubmitRowValue(PdaBillData billData, DataRow newRow, PdaScanHead scanHead, PdaSummaryInfo summaryInfo)
    {
        // Only the first barcode in the summary is checked, so the summary must hold at least one.
        // The check fails when the calculated barcode's stock id is null or empty, or when the raw
        // barcode's stock id is "0".
        if (string.IsNullOrEmpty(summaryInfo.PdaBarcodes[0].CalcBarcode.StockId) || summaryInfo.PdaBarcodes[0].Barcode.StockId == "0")
            throw Oops.Bah(L.Text["条码没有仓库信息，请确认!"]);
        // Rejects a summary whose transfer-out warehouse id in the summary values is "0".
        if (summaryInfo.Values.StockId == "0")
            throw Oops.Bah(L.Text["条码选择仓库，请确认!"]);
        // Throws only when both the warehouse and the location match. For example, DcStockId "5"
        // with DcStockLocId "0" against StockId "5" with StockLocId "0" throws, while StockLocId
        // "3" passes, so a move between locations of one warehouse is allowed. In the message, {0}
        // takes the first barcode, {1}-{2} the transfer-in pair and {3}-{4} the transfer-out pair.
        if (summaryInfo.Values.DcStockId == summaryInfo.Values.StockId && summaryInfo.Values.DcStockLocId == summaryInfo.Values.StockLocId)
            throw Oops.Bah(L.Text["条码[{0}]调入仓库[{1} - {2}]和调出仓库[{3} - {4}]不能相同!",
                summaryInfo.PdaBarcodes[0].Barcode, summaryInfo.Values.DcStockId, summaryInfo.Values.DcStockLocId, summaryInfo.Values.StockId, summaryInfo.Values.StockLocId]);

        newRow["FFManagerID__0"] = EmpId;
        newRow["FSManagerID__0"] = EmpId;
        // When the header date is null, this falls back to the submit day at midnight.
        newRow["FDate__0"] = scanHead.Date ?? DateTime.Now.Date;
        newRow["FItemId__1"] = summaryInfo.Values.MaterialId;
        newRow["FUnitId__1"] = summaryInfo.Values.UnitId;
        // scanQty is read-only in this schema, so the quantity written here is the summarized
        // scanned amount, not the barcode's qty.
        newRow["Fauxqty__1"] = summaryInfo.ScanQty;
        // The FDC pair takes the summary values that the dcStockName lookup fills, the FSC pair
        // those that the stockName lookup fills.
        newRow["FDCSPID__1"] = summaryInfo.Values.DcStockLocId;
        newRow["FDCStockID__1"] = summaryInfo.Values.DcStockId;
        newRow["FSCSPID__1"] = summaryInfo.Values.StockLocId;
        newRow["FSCStockID__1"] = summaryInfo.Values.StockId;
        // Read from the summary values by the string key "FICMOInterId", so a misspelt key is not
        // caught at compile time.
        newRow["FSourceInterId__1"] = summaryInfo.Values["FICMOInterId"];
        // Taken from BillLink, so it is "85" and follows any change to SourceKey; BillLink builds
        // a new object on each read.
        newRow["FSourceTranType__1"] = Config.BillSchema.BillLink.SourceKey;
        newRow["FSourceEntryId__1"] = summaryInfo.Values.SourceBillEntryId;
        newRow["FSourceBillNo__1"] = summaryInfo.Values.SourceBillNo;
        newRow["FBatchNo__1"] = summaryInfo.Values.BatchNo;
        // A null ProduceDate becomes DBNull, so the cell stays empty instead of holding a default
        // date.
        newRow["FKFDate__1"] = summaryInfo.Values.ProduceDate != null ? summaryInfo.Values.ProduceDate.Value : DBNull.Value;
        newRow["FKFPeriod__1"] = summaryInfo.Values.ExpPeriod;
    }


    /// <summary>
    /// Declares both warehouse pairs, FDC and FSC. Columns added by name default to the string
    /// type, and rows are filled by name, so the column order here does not affect assignment; a
    /// name written but not declared makes the DataRow indexer throw.
    /// </summary>
    public override DataTable CreateSubmitTable()
    {
        var dt = new DataTable();
        dt.Columns.Add("FFManagerID__0");
        dt.Columns.Add("FSManagerID__0");
        dt.Columns.Add("FDate__0");
        dt.Columns.Add("FItemId__1");
        dt.Columns.Add("FUnitId__1");
        dt.Columns.Add("Fauxqty__1");
        dt.Columns.Add("FDCStockID__1");
        dt.Columns.Add("FDCSPID__1");
        dt.Columns.Add("FSCStockID__1");
        dt.Columns.Add("FSCSPID__1");
        dt.Columns.Add("FSourceInterId__1");
        dt.Columns.Add("FSourceTranType__1");
        dt.Columns.Add("FSourceEntryId__1");
        dt.Columns.Add("FSourceBillNo__1");
        dt.Columns.Add("FBatchNo__1");
        dt.Columns.Add("FKFDate__1");
        dt.Columns.Add("FKFPeriod__1");
        return dt;
    }

    public override void BillDataInitialization(PdaBillData billData)
    {
        base.BillDataInitialization(billData);
        // Runs after the base initialization, so the header field "date", which is the DestHead
        // column's Fieldname, starts at today.
        SetScanHeadValue(billData.TranId, "date", DateTime.Now.Date);
    }

    /// <summary>
    /// 单据配置参数
    /// </summary>
    private class BillParams : PdaWiseBillModelParams
    {
        public BillParams()
        {
            OpType = BarOpType.Transfer;
            FirstStockType = Enum.FirstStockType.Select;

            // Field names come from nameof over PdaBarcodeInfo, so renaming a property breaks
            // compilation here rather than leaving a stale string. The list carries the six Dc
            // fields alongside the plain Stock fields whose Values properties SetSubmitRowValue
            // reads.
            SummaryBillFields = new List<Dto.PdaSummaryBillField>
            {
                new Dto.PdaSummaryBillField{ FieldName = nameof(PdaBarcodeInfo.MaterialId) },
                new Dto.PdaSummaryBillField{ FieldName = nameof(PdaBarcodeInfo.MaterialNumber) },
                new Dto.PdaSummaryBillField{ FieldName = nameof(PdaBarcodeInfo.MaterialName) },
                new Dto.PdaSummaryBillField{ FieldName = nameof(PdaBarcodeInfo.UnitId) },
                new Dto.PdaSummaryBillField{ FieldName = nameof(PdaBarcodeInfo.UnitNumber) },
                new Dto.PdaSummaryBillField{ FieldName = nameof(PdaBarcodeInfo.UnitName) },
                new Dto.PdaSummaryBillField{ FieldName = nameof(PdaBarcodeInfo.BatchNo) },
                new Dto.PdaSummaryBillField{ FieldName = nameof(PdaBarcodeInfo.ProduceDate) },
                new Dto.PdaSummaryBillField{ FieldName = nameof(PdaBarcodeInfo.StockId) },
                new Dto.PdaSummaryBillField{ FieldName = nameof(PdaBarcodeInfo.StockNumber) },
                new Dto.PdaSummaryBillField{ FieldName = nameof(PdaBarcodeInfo.StockName) },
                new Dto.PdaSummaryBillField{ FieldName = nameof(PdaBarcodeInfo.StockLocId) },
                new Dto.PdaSummaryBillField{ FieldName = nameof(PdaBarcodeInfo.StockLocNumber) },
                new Dto.PdaSummaryBillField{ FieldName = nameof(PdaBarcodeInfo.StockLocName) },
                new Dto.PdaSummaryBillField{ FieldName = nameof(PdaBarcodeInfo.SourceBillId) },
                new Dto.PdaSummaryBillField{ FieldName = nameof(PdaBarcodeInfo.SourceBillEntryId) },
                new Dto.PdaSummaryBillField{ FieldName = nameof(PdaBarcodeInfo.SourceBillKey) },
                new Dto.PdaSummaryBillField{ FieldName = nameof(PdaBarcodeInfo.ExpPeriod) },
                new Dto.PdaSummaryBillField{ FieldName = nameof(PdaBarcodeInfo.DcStockId) },
                new Dto.PdaSummaryBillField{ FieldName = nameof(PdaBarcodeInfo.DcStockNumber) },
                new Dto.PdaSummaryBillField{ FieldName = nameof(PdaBarcodeInfo.DcStockName) },
                new Dto.PdaSummaryBillField{ FieldName = nameof(PdaBarcodeInfo.DcStockLocId) },
                new Dto.PdaSummaryBillField{ FieldName = nameof(PdaBarcodeInfo.DcStockLocNumber) },
                new Dto.PdaSummaryBillField{ FieldName = nameof(PdaBarcodeInfo.DcStockLocName) }
            };
        }
    }

    /// <summary>
    /// 单据配置表结构
    /// </summary>
    private class BillSchema : IPdaBillSchema
    {
        /// <summary>
        /// 显示列
        /// </summary>
        public List<PdaColumn> DestHead => new List<PdaColumn>
        {
            new PdaColumn
            {
                // FieldDataKey ties this editable column to ScanHead.Date, which SetSubmitRowValue
                // reads with its today fallback.
                Fieldname = "date",
                Caption = L.Text["日期"],
                Type = "date",
                Readonly = false,
                IsShow = true,
                Lookup = null,
                FieldDataKey = "ScanHead.Date"
            }
        };

        /// <summary>
        /// Built anew on each read. stockName and dcStockName are the only editable columns (Type
        /// "lookup"). Both query t_stock and pair the same six lookup fields (stock id, number and
        /// name, and location id, number and name) with the plain Stock fields and the Dc-prefixed
        /// fields respectively. This is how the two warehouse pairs in SetSubmitRowValue end up
        /// with different values.
        /// </summary>
        public List<PdaColumn> Barcode => new List<PdaColumn>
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
                Caption = L.Text["调出仓库名称"],
                Type = "lookup",
                Readonly = false,
                IsShow = true,
                Lookup = new PdaLookup
                {
                    LookupKey = "t_stock",
                    LookupDataKey = "BarcodeList.StockName",
                    LookupMappings = new List<PdaLookupMapping>
                    {
                        new PdaLookupMapping(nameof(PdaBarcodeInfo.StockId),nameof(PdaBarcodeInfo.StockId)),
                        new PdaLookupMapping(nameof(PdaBarcodeInfo.StockNumber),nameof(PdaBarcodeInfo.StockNumber)),
                        new PdaLookupMapping(nameof(PdaBarcodeInfo.StockName),nameof(PdaBarcodeInfo.StockName)),
                        new PdaLookupMapping(nameof(PdaBarcodeInfo.StockLocId),nameof(PdaBarcodeInfo.StockLocId)),
                        new PdaLookupMapping(nameof(PdaBarcodeInfo.StockLocNumber),nameof(PdaBarcodeInfo.StockLocNumber)),
                        new PdaLookupMapping(nameof(PdaBarcodeInfo.StockLocName),nameof(PdaBarcodeInfo.StockLocName))
                    }
                }
            },
            new PdaColumn
            {
                Fieldname = "stockLocName",
                Caption = L.Text["调出仓位名称"],
                Type = "string",
                Readonly = true,
                IsShow = true,
                Lookup = null
            },
            new PdaColumn
            {
                Fieldname = "dcStockName",
                Caption = L.Text["调入仓库名称"],
                Type = "lookup",
                Readonly = false,
                IsShow = true,
                Lookup = new PdaLookup
                {
                    LookupKey = "t_stock",
                    LookupDataKey = "BarcodeList.DcStockName",
                    LookupMappings = new List<PdaLookupMapping>
                    {
                        new PdaLookupMapping(nameof(PdaBarcodeInfo.DcStockId),nameof(PdaBarcodeInfo.StockId)),
                        new PdaLookupMapping(nameof(PdaBarcodeInfo.DcStockNumber),nameof(PdaBarcodeInfo.StockNumber)),
                        new PdaLookupMapping(nameof(PdaBarcodeInfo.DcStockName),nameof(PdaBarcodeInfo.StockName)),
                        new PdaLookupMapping(nameof(PdaBarcodeInfo.DcStockLocId),nameof(PdaBarcodeInfo.StockLocId)),
                        new PdaLookupMapping(nameof(PdaBarcodeInfo.DcStockLocNumber),nameof(PdaBarcodeInfo.StockLocNumber)),
                        new PdaLookupMapping(nameof(PdaBarcodeInfo.DcStockLocName),nameof(PdaBarcodeInfo.StockLocName))
                    }
                }
            },
            new PdaColumn
            {
                Fieldname = "dcStockLocName",
                Caption = L.Text["调入仓位名称"],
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
                Readonly = true,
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
        /// SourceKey and DestKey joined by an underscore give the model Key "85_41"; SourceKey is
        /// also written as the source transaction type in each row.
        /// </summary>
        public PdaBillLink BillLink => new PdaBillLink
        {
            SourceKey = "85",
            SourceTitle = L.Text["生产任务单"],
            DestKey = "41",
            DestTitle = L.Text["调拨单"],
            Rob = 1
        };

        /// <summary>
        /// Has no initializer or setter, so it always reads as null.
        /// </summary>
        public List<PdaColumn> BillDetail { get; }
    }
}
