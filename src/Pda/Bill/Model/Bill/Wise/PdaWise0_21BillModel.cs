/*
 * Describes the sales-outbound bill, key 0_21, linked from source type 0 to destination type 21.
 * Its head has a date, a customer lookup, and lookups for the sales business type and the sales
 * method. BillDataInitialization pre-fills both of these lookups with a default id, number and
 * name. SetSubmitRowValue copies each summary entry's material, stock and source-bill references
 * into one row, then rejects the submission if either style or the customer is empty.
 * CreateSubmitTable defines the matching columns.
 */
using System.Data;
using Lanvirex.Application.Pda.Bill.Interface.Bill;
using Lanvirex.Application.Pda.Bill.Interface.Bill.K3Wise;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Application.Pda.Enum;
using Microsoft.Extensions.Logging;
using Furion.Localization;
using Furion.FriendlyException;
using Lanvirex.Core.Enum;

namespace Lanvirex.Application.Pda.Bill.Model.Bill.Wise;

/// <summary>
/// 销售出库单
/// </summary>
public class PdaWise0_21BillModel : PdaWiseBillModelBase
{
    public PdaWise0_21BillModel(IServiceProvider serviceProvider) : base(serviceProvider)
    {
    }

    public override string Key => "0_21";

    /// <summary>
    /// Config is built once per model instance, so its schema lists below are also built once per
    /// instance.
    /// </summary>
    public override PdaBillModelConfig Config { get; set; } = new()
    {
        BillSchema = new BillSchema(),
        BillParams = new BillParams()
    };

    /// <summary>
    /// 构建模型参数
    /// </summary>
    private class BillParams : PdaWiseBillModelParams
    {
        public BillParams()
        {
            // Outbound, with quantity and items allowed beyond the source. No first-stock type is
            // set here.
            OpType = BarOpType.出库;
            IsOverSourceQty = true;
            IsOverSourceItem = true;
        }
    }

    /// <summary>
    /// 构建模型架构
    /// </summary>
    private class BillSchema : IPdaBillSchema
    {
        /// <summary>
        /// Unlike the expression-bodied lists in the other models, these are auto-property
        /// initializers. Each BillSchema instance builds its lists once, with captions localized in
        /// the culture current at construction. Every caller then gets the same list objects, so
        /// changes made to them persist.
        /// </summary>
        public List<PdaColumn> DestHead { get; } = new()
        {
            new PdaColumn
            {
                Fieldname = "date",
                Caption = (string)L.Text["日期"],
                Type = "date",
                Readonly = false,
                IsShow = true,
                Lookup = null,
                FieldDataKey = "ScanHead.Date"
            },
            new PdaColumn
            {
                Fieldname = "customerName",
                Caption = (string)L.Text["购货单位"],
                Type = "lookup",
                Readonly = false,
                IsShow = true,
                Lookup = new PdaLookup
                {
                    LookupKey = "t_Organization",
                    LookupDataKey = "ScanHead.CustomerName",
                    LookupMappings = new List<PdaLookupMapping>
                    {
                        new("CustomerId", "FItemId"),
                        new("CustomerNumber",
                            "FNumber"),
                        new("CustomerName", "FName")
                    }
                }
            },
            new PdaColumn
            {
                Fieldname = "fMarketingStyleName",
                Caption = (string)L.Text["销售业务类型"],
                Type = "lookup",
                Readonly = false,
                IsShow = true,
                Lookup = new PdaLookup
                {
                    LookupKey = "t_submessage106",
                    LookupDataKey = "ScanHead.FMarketingStyleName",
                    LookupMappings = new List<PdaLookupMapping>
                    {
                        new("FMarketingStyle", "FItemId"),
                        new("FMarketingStyleNumber",
                            "FNumber"),
                        new("FMarketingStyleName", "FName")
                    }
                }
            },
            new PdaColumn
            {
                Fieldname = "fSaleStyleName",
                Caption = (string)L.Text["销售方式"],
                Type = "lookup",
                Readonly = false,
                IsShow = true,
                Lookup = new PdaLookup
                {
                    LookupKey = "t_submessage101",
                    LookupDataKey = "ScanHead.FSaleStyleName",
                    LookupMappings = new List<PdaLookupMapping>
                    {
                        new("FSaleStyle", "FItemId"),
                        new("FSaleStyleNumber",
                            "FNumber"),
                        new("FSaleStyleName", "FName")
                    }
                }
            }
        };

        /// <summary>
        /// Same columns as the other Wise bills; only scanQty is editable. Like DestHead, this list
        /// is built once per schema instance.
        /// </summary>
        public List<PdaColumn> Barcode { get; } = new()
        {
            new PdaColumn
            {
                Fieldname = "id",
                Caption = (string)L.Text["条形码内码"],
                Type = "string",
                Readonly = true,
                IsShow = false,
                Lookup = null
            },
            new PdaColumn
            {
                Fieldname = "barcode",
                Caption = (string)L.Text["条形码"],
                Type = "string",
                Readonly = true,
                IsShow = true,
                Lookup = null
            },
            new PdaColumn
            {
                Fieldname = "materialNumber",
                Caption = (string)L.Text["物料代码"],
                Type = "string",
                Readonly = true,
                IsShow = true,
                Lookup = null
            },
            new PdaColumn
            {
                Fieldname = "materialName",
                Caption = (string)L.Text["物料名称"],
                Type = "string",
                Readonly = true,
                IsShow = true,
                Lookup = null
            },
            new PdaColumn
            {
                Fieldname = "stockName",
                Caption = (string)L.Text["仓库名称"],
                Type = "string",
                Readonly = true,
                IsShow = true,
                Lookup = null
            },
            new PdaColumn
            {
                Fieldname = "scanQty",
                Caption = (string)L.Text["数量"],
                Type = "number",
                Readonly = false,
                IsShow = true,
                Lookup = null,
                FieldDataKey =
                    "BarcodeList.ScanQty"
            },
            new PdaColumn
            {
                Fieldname = "qty",
                Caption = (string)L.Text["条码数量"],
                Type = "number",
                Readonly = true,
                IsShow = true,
                Lookup = null
            }
        };

        /// <summary>
        /// SourceKey "0" is what SetSubmitRowValue writes into every row's FSourceTranType__1.
        /// </summary>
        public PdaBillLink BillLink { get; } = new()
        {
            SourceKey = "0",
            SourceTitle = "",
            DestKey = "21",
            DestTitle = (string)L.Text["销售出库"],
            Rob = 1
        };

        /// <summary>
        /// BillDetail has no initializer and stays null.
        /// </summary>
        public List<PdaColumn> BillDetail { get; }
    }

    /// <summary>
    /// The entry columns are filled before the head checks run. If a check throws, newRow is left
    /// partly filled, and the style and customer columns stay unset.
    /// </summary>
    public override void SetSubmitRowValue(PdaBillData billData, DataRow newRow,
        PdaScanHead scanHead, PdaSummaryInfo summaryInfo)
    {
        newRow["FFManagerID__0"] = EmpId;
        newRow["FSManagerID__0"] = EmpId;
        newRow["FDate__0"] = scanHead.Date ?? DateTime.Now.Date;

        newRow["FItemId__1"] = summaryInfo.Values.MaterialId;
        newRow["FUnitId__1"] = summaryInfo.Values.UnitId;
        newRow["Fauxqty__1"] = summaryInfo.ScanQty;
        newRow["FDCSPID__1"] = summaryInfo.Values.StockLocId;
        newRow["FDCStockID__1"] = summaryInfo.Values.StockId;
        newRow["FSourceInterId__1"] = summaryInfo.Values.SourceBillId;
        // The source type comes from the schema's BillLink rather than the summary entry, so it is
        // "0" on every row.
        newRow["FSourceTranType__1"] = Config.BillSchema.BillLink.SourceKey;
        newRow["FSourceEntryId__1"] = summaryInfo.Values.SourceBillEntryId;
        newRow["FSourceBillNo__1"] = summaryInfo.Values.SourceBillNo;

        newRow["FBatchNo__1"] = summaryInfo.Values.BatchNo;
        newRow["FKFDate__1"] = summaryInfo.Values.ProduceDate ?? Convert.DBNull;
        newRow["FKFPeriod__1"] = summaryInfo.Values.ExpPeriod;


        // String interpolation turns null into an empty string, so a null and an empty
        // FMarketingStyle both fail this check.
        if ($"{scanHead["FMarketingStyle"]}" == "")
        {
            throw Oops.Bah((string)L.Text["销售业务类型不能为空!"]);
        }

        // Same rule for the sales method: a null or empty FSaleStyle throws.
        if ($"{scanHead["FSaleStyle"]}" == "")
        {
            throw Oops.Bah((string)L.Text["销售方式不能为空!"]);
        }

        // The customer is checked last. With both styles set but no CustomerId, the customer
        // message is the one thrown.
        if (string.IsNullOrEmpty(scanHead.CustomerId))
        {
            throw Oops.Bah((string)L.Text["购货单位不能为空!"]);
        }


        // The style ids are copied from the scan head as stored. FSupplyId__0 receives the
        // customer id.
        newRow["FMarketingStyle__0"] = scanHead["FMarketingStyle"];
        newRow["FSaleStyle__0"] = scanHead["FSaleStyle"];
        newRow["FSupplyId__0"] = scanHead.CustomerId;
    }

    /// <summary>
    /// The columns use the default string type. The __0 style and customer columns come last,
    /// matching the order in which SetSubmitRowValue writes them.
    /// </summary>
    public override DataTable CreateSubmitTable()
    {
        var dataTable = new DataTable();
        dataTable.Columns.Add("FFManagerID__0");
        dataTable.Columns.Add("FSManagerID__0");
        dataTable.Columns.Add("FDate__0");
        dataTable.Columns.Add("FItemId__1");
        dataTable.Columns.Add("FUnitId__1");
        dataTable.Columns.Add("Fauxqty__1");
        dataTable.Columns.Add("FDCStockID__1");
        dataTable.Columns.Add("FDCSPID__1");
        dataTable.Columns.Add("FSourceInterId__1");
        dataTable.Columns.Add("FSourceTranType__1");
        dataTable.Columns.Add("FSourceEntryId__1");
        dataTable.Columns.Add("FSourceBillNo__1");
        dataTable.Columns.Add("FBatchNo__1");
        dataTable.Columns.Add("FKFDate__1");
        dataTable.Columns.Add("FKFPeriod__1");

        dataTable.Columns.Add("FMarketingStyle__0");
        dataTable.Columns.Add("FSupplyId__0");
        dataTable.Columns.Add("FSaleStyle__0");
        return dataTable;
    }

    /// <summary>
    /// 单据数据初始化
    /// </summary>
    public override void BillDataInitialization(PdaBillData billData)
    {
        // The base initialization runs first, then the date is set to today.
        base.BillDataInitialization(billData);
        SetScanHeadValue(billData.TranId, "date", DateTime.Now.Date);
        // Each default is an id, number and localized name triple, using the same scan-head keys
        // as the two head lookups' mappings. A new bill therefore passes the style checks in
        // SetSubmitRowValue unless the user clears these values.
        SetScanHeadValue(billData.TranId, "FMarketingStyle", "12530");
        SetScanHeadValue(billData.TranId, "FMarketingStyleNumber", "XSLX01");
        SetScanHeadValue(billData.TranId, "FMarketingStyleName", L.Text["销售出库类型"]);
        SetScanHeadValue(billData.TranId, "FSaleStyle", "101");
        SetScanHeadValue(billData.TranId, "FSaleStyleNumber", "FXF02");
        SetScanHeadValue(billData.TranId, "FSaleStyleName", L.Text["赊销"]);
    }
}
