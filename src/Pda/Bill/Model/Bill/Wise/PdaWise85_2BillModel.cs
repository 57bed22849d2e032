/*
 * Configures the 85_2 model, which turns barcodes scanned against a production task bill (生产任务单)
 * into product inbound bill rows for submission. BillDataInitialization runs the base setup and
 * then seeds the header date. Config exposes the nested BillSchema and BillParams, which supply
 * the display columns, the bill link and the inbound options. CreateSubmitTable declares the
 * columns that SetSubmitRowValue fills from a scan head and a summary, so the two methods must
 * stay in step column for column.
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
using System.Linq;

namespace Lanvirex.Application.Pda.Bill.Model.Bill.Wise;

/// <summary>
/// 85_2 生产任务单 -> 产品入库
/// </summary>
public class PdaWise85_2BillModel : PdaWiseBillModelBase
{
    /// <summary>
    /// Initialized per instance, so each model owns its own BillSchema and BillParams objects; the
    /// schema's members are expression-bodied and build new objects on every read.
    /// </summary>
    public override PdaBillModelConfig Config { get; set; } = new PdaBillModelConfig
    {
        BillSchema = new BillSchema(),
        BillParams = new BillParams()
    };

    public PdaWise85_2BillModel(IServiceProvider serviceProvider) : base(serviceProvider)
    {
    }

    /// <summary>
    /// 单据KEY
    /// </summary>
    public override string Key => "85_2";

    /// <summary>
    /// 设置提交表行数据
    /// </summary>
    /// <param name="newRow"></param>
    /// <param name="scanHead"></param>
    /// <param name="summaryInfo"></param>
    public override void SetSubmitRowValue(PdaBillData billData, DataRow newRow, PdaScanHead scanHead, PdaSummaryInfo summaryInfo)
    {
        // When the header date is null, this falls back to the submit day at midnight; for
        // example, a cleared date submitted on any day yields that day with time 00:00.
        newRow["FDate__0"] = scanHead.Date ?? DateTime.Now.Date;
        newRow["FFManagerID__0"] = EmpId;
        newRow["FSManagerID__0"] = EmpId;

        newRow["FItemId__1"] = summaryInfo.Values.MaterialId;
        newRow["FUnitId__1"] = summaryInfo.Values.UnitId;
        // Writes the summarized scan quantity, not the barcode's own quantity shown in the qty
        // column; scanQty is the one editable barcode column in this schema.
        newRow["Fauxqty__1"] = summaryInfo.ScanQty;
        newRow["FDCSPID__1"] = summaryInfo.Values.StockLocId;
        newRow["FDCStockID__1"] = summaryInfo.Values.StockId;
        newRow["FSourceInterId__1"] = summaryInfo.Values.SourceBillId;
        // Hard-coded literal that equals BillLink.SourceKey "85", so a change to the link's source
        // key needs this value changed with it.
        newRow["FSourceTranType__1"] = "85";
        newRow["FSourceEntryId__1"] = summaryInfo.Values.SourceBillEntryId;
        newRow["FSourceBillNo__1"] = summaryInfo.Values.SourceBillNo;
        newRow["FBatchNo__1"] = summaryInfo.Values.BatchNo;
        // A null ProduceDate becomes DBNull, so the cell stays empty instead of holding a default
        // date.
        newRow["FKFDate__1"] = summaryInfo.Values.ProduceDate != null ? summaryInfo.Values.ProduceDate.Value : DBNull.Value;
        newRow["FKFPeriod__1"] = summaryInfo.Values.ExpPeriod;
    }

    /// <summary>
    /// Each column is added by name only, which gives it the default string type, so dates and
    /// quantities assigned later are held as text; a name written in SetSubmitRowValue but missing
    /// here makes the DataRow indexer throw ArgumentException.
    /// </summary>
    public override DataTable CreateSubmitTable()
    {
        var dt = new DataTable();
        dt.Columns.Add("FDate__0");
        dt.Columns.Add("FFManagerID__0");
        dt.Columns.Add("FSManagerID__0");
        dt.Columns.Add("FItemId__1");
        dt.Columns.Add("FUnitId__1");
        dt.Columns.Add("Fauxqty__1");
        dt.Columns.Add("FDCStockID__1");
        dt.Columns.Add("FDCSPID__1");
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
        // Runs after the base initialization, so the header field "date", which is the Fieldname
        // of the only DestHead column, starts at today.
        SetScanHeadValue(billData.TranId, "date", DateTime.Now.Date);
    }

    /// <summary>
    /// 单据配置参数
    /// </summary>
    private class BillParams : PdaWiseBillModelParams
    {
        public BillParams()
        {
            OpType = BarOpType.入库;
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
                // FieldDataKey ties this editable column to ScanHead.Date, the value
                // SetSubmitRowValue reads with its today fallback.
                Fieldname = "date",
                Caption = L.Text["日期"],
                Type = "date",
                Readonly = false,
                IsShow = true,
                Lookup = null,
                FieldDataKey = "ScanHead.Date"
            }
        };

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
        /// SourceKey and DestKey joined by an underscore give the model Key "85_2".
        /// </summary>
        public PdaBillLink BillLink => new PdaBillLink
        {
            SourceKey = "85",
            SourceTitle = L.Text["生产任务单"],
            DestKey = "2",
            DestTitle = L.Text["产品入库单"],
            Rob = 1
        };

        /// <summary>
        /// Has no initializer or setter, so it always reads as null.
        /// </summary>
        public List<PdaColumn> BillDetail { get; }
    }
}
