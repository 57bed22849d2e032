/*
 * Configures the 85_551 model, which turns barcodes scanned against a production task bill into
 * task report (任务单汇报) rows. It uses BarOpType.None, and every column in its barcode grid is
 * read-only. SetSubmitRowValue fills the item, warehouse and source-bill columns plus work-shop,
 * work-date and pass/finish quantity columns. CreateSubmitTable must declare every one of those
 * columns. BillDataInitialization seeds the header date after the base setup.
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
/// 85_551 生产任务单 -> 任务单汇报
/// </summary>
public class PdaWise85_551BillModel : PdaWiseBillModelBase
{
    /// <summary>
    /// Initialized per instance, so each model owns its own schema and parameter objects.
    /// </summary>
    public override PdaBillModelConfig Config { get; set; } = new PdaBillModelConfig
    {
        BillSchema = new BillSchema(),
        BillParams = new BillParams()
    };

    public PdaWise85_551BillModel(IServiceProvider serviceProvider) : base(serviceProvider)
    {
    }

    /// <summary>
    /// 单据KEY
    /// </summary>
    public override string Key => "85_551";

    /// <summary>
    /// 设置提交表行数据
    /// </summary>
    /// <param name="newRow"></param>
    /// <param name="scanHead"></param>
    /// <param name="summaryInfo"></param>
    public override void SetSubmitRowValue(PdaBillData billData, DataRow newRow, PdaScanHead scanHead, PdaSummaryInfo summaryInfo)
    {
        newRow["FFManagerID__0"] = EmpId;
        newRow["FSManagerID__0"] = EmpId;
        // When the header date is null, this falls back to the submit day at midnight.
        newRow["FDate__0"] = scanHead.Date ?? DateTime.Now.Date;
        newRow["FItemId__1"] = summaryInfo.Values.MaterialId;
        newRow["FUnitId__1"] = summaryInfo.Values.UnitId;
        newRow["Fauxqty__1"] = summaryInfo.ScanQty;
        // The location goes to the FDC column and the warehouse to the FSC column. The table
        // declares exactly these two and neither FDCStockID__1 nor FSCSPID__1, so assigning either
        // of those would throw.
        newRow["FDCSPID__1"] = summaryInfo.Values.StockLocId;
        newRow["FSCStockID__1"] = summaryInfo.Values.StockId;
        newRow["FSourceInterId__1"] = summaryInfo.Values.SourceBillId;
        // Taken from BillLink, so it is "85"; BillLink builds a new object on each read.
        newRow["FSourceTranType__1"] = Config.BillSchema.BillLink.SourceKey;
        newRow["FSourceEntryId__1"] = summaryInfo.Values.SourceBillEntryId;
        newRow["FSourceBillNo__1"] = summaryInfo.Values.SourceBillNo;
        newRow["FBatchNo__1"] = summaryInfo.Values.BatchNo;
        // A null ProduceDate becomes DBNull, so the cell stays empty instead of holding a default
        // date.
        newRow["FKFDate__1"] = summaryInfo.Values.ProduceDate != null ? summaryInfo.Values.ProduceDate.Value : DBNull.Value;
        newRow["FKFPeriod__1"] = summaryInfo.Values.ExpPeriod;

        // Read from the summary values by the string key "FWorkShopId", unlike the typed
        // properties above.
        newRow["FWorkShopID__1"] = summaryInfo.Values["FWorkShopId"];
        // Both work dates are the submit day at midnight, independent of the editable header date;
        // a header date set to an earlier day still yields today's work dates.
        newRow["FWorkStartDate__1"] = DateTime.Now.Date;
        newRow["FWorkEndDate__1"] = DateTime.Now.Date;
        // One scanned quantity fills three columns: scanning 12 gives Fauxqty, FAuxQtyPass and
        // FAuxQtyFinish a value of 12 each.
        newRow["FAuxQtyPass__1"] = summaryInfo.ScanQty;
        newRow["FAuxQtyFinish__1"] = summaryInfo.ScanQty;
    }

    /// <summary>
    /// Columns added by name default to the string type. Rows are filled by name, so listing
    /// FWorkEndDate before FWorkStartDate has no effect on assignment.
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
        dt.Columns.Add("FSCStockID__1");
        dt.Columns.Add("FDCSPID__1");
        dt.Columns.Add("FSourceInterId__1");
        dt.Columns.Add("FSourceTranType__1");
        dt.Columns.Add("FSourceEntryId__1");
        dt.Columns.Add("FSourceBillNo__1");
        dt.Columns.Add("FBatchNo__1");
        dt.Columns.Add("FKFDate__1");
        dt.Columns.Add("FKFPeriod__1");

        dt.Columns.Add("FWorkShopID__1");
        dt.Columns.Add("FWorkEndDate__1");
        dt.Columns.Add("FWorkStartDate__1");
        dt.Columns.Add("FAuxQtyPass__1");
        dt.Columns.Add("FAuxQtyFinish__1");

        return dt;
    }

    public override void BillDataInitialization(PdaBillData billData)
    {
        base.BillDataInitialization(billData);
        // Runs after the base initialization, so the header field "date" starts at today.
        SetScanHeadValue(billData.TranId, "date", DateTime.Now.Date);
    }

    /// <summary>
    /// 单据配置参数
    /// </summary>
    private class BillParams : PdaWiseBillModelParams
    {
        public BillParams()
        {
            OpType = BarOpType.None;
            FirstStockType = Enum.FirstStockType.Select;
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
        /// Built anew on each read; every column here is read-only, including scanQty, so
        /// quantities come only from scanning.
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
        /// SourceKey and DestKey joined by an underscore give the model Key "85_551".
        /// </summary>
        public PdaBillLink BillLink => new PdaBillLink
        {
            SourceKey = "85",
            SourceTitle = L.Text["生产任务单"],
            DestKey = "551",
            DestTitle = L.Text["任务单汇报"],
            Rob = 1
        };

        /// <summary>
        /// Has no initializer or setter, so it always reads as null.
        /// </summary>
        public List<PdaColumn> BillDetail { get; }
    }
}
