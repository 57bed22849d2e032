/*
 * Configures the PDA template that turns a task report with source type "551" into a product
 * receipt with destination type "2", keyed "551_2" with Rob 1. SetSubmitRowValue writes one row
 * per summarized scan. Each row carries the quantity as scanned, the stock in the FDCStockID__1
 * and FDCSPID__1 columns, and a literal source type of "551". BillDataInitialization presets the
 * scan head date, and the nested schema shows only that date in the head plus the barcode grid.
 */
using Lanvirex.Application.Pda.Bill.Interface.Bill;
using Lanvirex.Application.Pda.Bill.Interface.Bill.K3Wise;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Application.Pda.Enum;
using Lanvirex.Core.Enum;
using Furion.Localization;
using System.Data;

namespace Lanvirex.Application.Pda.Bill.Model.Bill.Wise;

/// <summary>
/// 任务单汇报
/// </summary>
public class PdaWise551_2BillModel : PdaWiseBillModelBase
{
    #region 模板配置基类
    /// <summary>
    /// 模板参数
    /// </summary>
    private class BillParams : PdaWiseBillModelParams
    {
        /// <summary>
        /// The operation type is inbound, and here quantities stay positive in SetSubmitRowValue.
        /// </summary>
        public BillParams()
        {
            // 远程操作类型
            OpType = BarOpType.入库;
            // 首笔分录默认仓库   对货主生效  可不配置
            FirstStockType = FirstStockType.Select;
        }
    }
    #endregion

    /// <inheritdoc />
    public override PdaBillModelConfig Config { get; set; } = new()
    {
        BillSchema = new BillSchema(),
        BillParams = new BillParams()
    };
    /// <summary>
    /// 初始化 <see cref="PdaWise551_2BillModel"/> 类的新实例。
    /// </summary>
    public PdaWise551_2BillModel(IServiceProvider serviceProvider) : base(serviceProvider)
    {
    }

    /// <inheritdoc />
    public override string Key { get; } = "551_2";

    /// <inheritdoc />
    public override void SetSubmitRowValue(PdaBillData billData, DataRow newRow, PdaScanHead scanHead, PdaSummaryInfo summaryInfo)
    {
        // A missing scan-head date falls back to today's date. Every column written here is listed
        // in CreateSubmitTable, which the DataRow indexer requires.
        newRow["FDate__0"] = scanHead.Date ?? DateTime.Now.Date;
        newRow["FFManagerID__0"] = EmpId;
        newRow["FSManagerID__0"] = EmpId;
        newRow["FItemId__1"] = summaryInfo.Values.MaterialId;
        newRow["FUnitId__1"] = summaryInfo.Values.UnitId;
        // The quantity is written as scanned, not negated as in the red models, so a scan of 4
        // stays 4.
        newRow["Fauxqty__1"] = summaryInfo.ScanQty;
        newRow["FDCSPID__1"] = summaryInfo.Values.StockLocId;
        // Stock goes into FDCStockID__1, whereas the red models write FSCStockID__1.
        newRow["FDCStockID__1"] = summaryInfo.Values.StockId;
        newRow["FSourceInterId__1"] = summaryInfo.Values.SourceBillId;
        // The source type is the literal "551", the same value as BillLink.SourceKey, rather than
        // being read from the schema.
        newRow["FSourceTranType__1"] = "551";
        newRow["FSourceEntryId__1"] = summaryInfo.Values.SourceBillEntryId;
        newRow["FSourceBillNo__1"] = summaryInfo.Values.SourceBillNo;
        newRow["FBatchNo__1"] = summaryInfo.Values.BatchNo;
        // The object cast lets ?? fall back to DBNull.Value when no produce date is present.
        newRow["FKFDate__1"] = (object)summaryInfo.Values.ProduceDate ?? DBNull.Value;
        newRow["FKFPeriod__1"] = summaryInfo.Values.ExpPeriod;
    }

    /// <inheritdoc />
    public override DataTable CreateSubmitTable()
    {
        // Columns added by name are string typed. Unlike the red models, this table has no FQty__1
        // column, only Fauxqty__1.
        var submitTable = new DataTable
        {
            Columns =
            {
                // 单头
                "FDate__0", "FFManagerID__0", "FSManagerID__0",
                // 单体
                "FItemId__1", "FUnitId__1", "Fauxqty__1", "FDCStockID__1", "FDCSPID__1",
                // 源单信息
                "FSourceInterId__1", "FSourceTranType__1", "FSourceEntryId__1", "FSourceBillNo__1",
                "FBatchNo__1", "FKFDate__1", "FKFPeriod__1"
            }
        };

        return submitTable;
    }

    /// <inheritdoc />
    public override void BillDataInitialization(PdaBillData billData)
    {
        base.BillDataInitialization(billData);

        // The head date is set to today after the base initialization has run.
        SetScanHeadValue(billData.TranId, "date", DateTime.Now.Date);
    }

    #region 内部类 配置架构
    /// <summary>
    /// 模板构架
    /// </summary>
    private class BillSchema : IPdaBillSchema
    {
        /// <inheritdoc />
        public List<PdaColumn> DestHead =>
        [
            new()
            {
                // The head exposes only the editable date, bound to ScanHead.Date, which
                // SetSubmitRowValue reads with its fallback to today.
                Fieldname = "date",
                Caption = L.Text["日期"],
                Type = "date",
                Readonly = false,
                IsShow = true,
                FieldDataKey = "ScanHead.Date",
            },
        ];
        /// <inheritdoc />
        public List<PdaColumn> Barcode => new()
        {
            // 条码内码
            new()
            {
                // The expression body builds a new list on every read. Only scanQty is editable,
                // and the id column is hidden.
                Fieldname = "id",
                Caption = L.Text["条形码内码"],
                Type = "string",
                Readonly = true,
                IsShow = false
            },
            // 条形码
            new() { Fieldname = "barcode",
                Caption = L.Text["条形码"],
                Type = "string",
                Readonly = true,
                IsShow = true },
            // 物料代码
            new()
            {
                Fieldname = "materialNumber",
                Caption = L.Text["物料代码"], Type = "string",
                Readonly = true,
                IsShow = true
            },
            // 物料名称
            new()
            {
                Fieldname = "materialName",
                Caption = L.Text["物料名称"],
                Type = "string",
                Readonly = true,
                IsShow = true
            },
            // 仓库名称
            new()
            {
                Fieldname = "stockName",
                Caption = L.Text["仓库名称"],
                Type = "string",
                Readonly = true,
                IsShow = true
            },
            // 数量
            new()
            {
                Fieldname = "scanQty",
                Caption = L.Text["数量"],
                Type = "number",
                Readonly = false,
                IsShow = true,
                FieldDataKey = "BarcodeList.ScanQty",
            },
            // 条码数量
            new()
            {
                Fieldname = "qty",
                Caption = L.Text["条码数量"],
                Type = "number",
                Readonly = true,
                IsShow = true
            }
        };
        /// <inheritdoc />
        public PdaBillLink BillLink => new()
        {
            SourceKey = "551",
            SourceTitle = L.Text["任务单汇报"],
            DestKey = "2",
            DestTitle = L.Text["产品入库单"],
            Rob = 1
        };
        /// <inheritdoc />
        public List<PdaColumn> BillDetail { get; }

    }
    #endregion
}
