/*
 * Configures the PDA flow that converts a receipt notice (PUR_ReceiveBill) into a purchase inbound
 * bill (STK_InStock) through the K3Cloud interface. The nested params class fixes the inbound
 * operation type and the conversion rule. The nested schema describes the header fields, the
 * barcode grid and the source-to-destination link the handheld shows. BillDataInitialization seeds
 * the header with today's date and the user's first organisation. CreateSubmitTable and
 * SetSubmitRowValue define and fill the submission rows, so the column names in the two methods
 * must match exactly.
 */
using Furion.DataValidation;
using Furion.Localization;
using Microsoft.AspNetCore.Mvc;
using Lanvirex.Application.Pda.Bill.Interface.Bill;
using Lanvirex.Application.Pda.Bill.Interface.Bill.Cloud;
using Lanvirex.Application.Pda.Contract;

namespace Lanvirex.Application.Pda.Bill.Model.Bill.Cloud;

/// <summary>
/// 框架自带业务流程-采购入库-云端
/// </summary>
[PdaRegister("PUR_ReceiveBill_STK_InStock(PUR_ReceiveBill-STK_InStock)",
    PdaModule.CloudPurReceiveBillStkInStock, "pur_receivebill_stk_instock(pur_receivebill-stk_instock)")]
public class PdaCloudPurReceiveBill_StkInStockBillModel(IServiceProvider serviceProvider, K3CloudInterface k3CloudInterface)
    : PdaCloudBillModelBase(serviceProvider, k3CloudInterface)
{
    /// <summary>
    /// 单据模型配置
    /// </summary>
    public override PdaBillModelConfig Config { get; set; } = new()
    {
        BillSchema = new BillSchema(),
        BillParams = new BillParams()
    };

    /// <summary>
    /// Fixed parameters: an inbound operation type and a rule id equal to the text inside the
    /// parentheses of Key.
    /// </summary>
    private class BillParams : PdaCloudBillModelParams
    {
        public BillParams()
        {
            OpType = BarOpType.入库;
            RuleId = "PUR_ReceiveBill-STK_InStock";
        }
    }

    #region 单据模式
    /// <summary>
    /// 单据模式
    /// </summary>
    private class BillSchema : IPdaBillSchema
    {
        /// <summary>
        /// This property is expression-bodied, so every read builds a new list and runs each L.Text
        /// lookup again; captions follow the culture current at read time.
        /// </summary>
        public List<PdaColumn> DestHead => new()
        {
           new ()
           {
               // The lookup's mapping pairs OrgId, OrgNumber and OrgName with FID, FNumber and
               // FName; BillDataInitialization writes defaults for the same three values.
               Fieldname ="orgName",
               Caption = L.Text["组织"],
                Type ="lookup",
                Readonly = false,
                IsShow = true,
                Lookup = new ()
                {
                    LookupKey = "ORG_Organizations",
                    LookupDataKey ="ScanHead.OrgName",
                    LookupMappings = new ()
                    {
                        new("OrgId","FID"),
                        new ("OrgNumber","FNumber"),
                        new("OrgName","FName")
                    }
                }
           },
            new ()
            {
                Fieldname ="date",
                Caption = L.Text["日期"],
                Type ="date",
                Readonly = false,
                IsShow = true,
                Lookup = null,
                FieldDataKey = "ScanHead.Date"
            },
            new ( )
            {
                Fieldname = "supplierName",
                Caption =  L.Text["供应商"],
                Type = "string",
                Readonly = true,
                IsShow = true
            }
        };

        /// <summary>
        /// Only scanQty is editable, and it is bound to BarcodeList.ScanQty; qty shows the barcode
        /// quantity read-only beside it, and id is kept but hidden.
        /// </summary>
        public List<PdaColumn> Barcode => new()
        {
            new ()
            {
                Fieldname ="id",
           Caption = L.Text["条形码内码"],
                Type = "string",
                Readonly = true,
                IsShow = false,
                Lookup = null
            },
            new ()
            {
                Fieldname = "barcode",
                Caption =  L.Text["条形码"],
                Type = "string",
                Readonly = true,
                IsShow = true,
                Lookup = null
            },
            new ()
            {
                Fieldname = "materialNumber",
                Caption =  L.Text["物料代码"],
                Type = "string",
                Readonly = true,
                IsShow = true,
                Lookup = null
            },
            new ()
            {
                Fieldname = "materialName",
                Caption =  L.Text["物料名称"],
                Type = "string",
                Readonly = true,
                IsShow = true,
                Lookup = null
            },
            new ()
            {
                Fieldname = "stockName",
                Caption =  L.Text["仓库名称"],
                Type = "string",
                Readonly = true,
                IsShow = true,
                Lookup = null
            },
            new ()
            {
                Fieldname = "scanQty",
                Caption =  L.Text["数量"],
                Type = "number",
                Readonly = false,
                IsShow = true,
                Lookup = null,
                FieldDataKey= "BarcodeList.ScanQty"
            },
            new ()
            {
                Fieldname = "qty",
                Caption =  L.Text["条码数量"],
                Type = "number",
                Readonly = true,
                IsShow = true,
                Lookup = null
            }
        };

        /// <summary>
        /// Source and destination form keys with localized titles, rebuilt on each read like the
        /// column lists.
        /// </summary>
        public PdaBillLink BillLink => new()
        {
            SourceKey = "PUR_ReceiveBill",
            SourceTitle = L.Text["收料通知单"],
            DestKey = "STK_InStock",
            DestTitle = L.Text["采购入库单"],
            Rob = 1
        };

        /// <summary>
        /// Get-only with no initializer or constructor assignment, so it stays null here.
        /// </summary>
        public List<PdaColumn> BillDetail { get; }
    }

    #endregion

    #region 更换条码规则用于构建单据执行
    /// <summary>
    /// 更换条码规则用于构建单据执行
    /// </summary>
    public override string Key => "PUR_ReceiveBill_STK_InStock(PUR_ReceiveBill-STK_InStock)";

    /// <summary>
    /// 条码转换接口保存
    /// </summary>
    /// <param name="billData"></param>
    /// <param name="newRow"></param>
    /// <param name="scanHead"></param>
    /// <param name="summaryInfo"></param>
    public override void SetSubmitRowValue(PdaBillData billData, DataRow newRow, PdaScanHead scanHead, PdaSummaryInfo summaryInfo)
    {
        // A null scan-head date goes in as DBNull.Value, the DataRow form of an absent value.
        // FDate is the only column taken from the scan head; every [FInStockEntry] column comes
        // from this row's summary.
        newRow["FDate"] = scanHead.Date == null ? DBNull.Value : scanHead.Date;
        newRow["[FInStockEntry].FMaterialId.FNumber"] = summaryInfo.Values.MaterialNumber;
        newRow["[FInStockEntry].FStockId.FNumber"] = summaryInfo.Values.StockNumber;
        newRow["[FInStockEntry].FStockLocId.{stockLoc}.FNumber"] = summaryInfo.Values.StockLocId;
        // The column is typed decimal, so ScanQty is converted on assignment; a value that cannot
        // convert raises ArgumentException.
        newRow["[FInStockEntry].FRealQty"] = summaryInfo.ScanQty;
        newRow["[FInStockEntry].FLot.FNumber"] = summaryInfo.Values.BatchNo;
        // Same null-to-DBNull handling as FDate, since both date columns are typed DateTime.
        newRow["[FInStockEntry].FProduceDate"] = summaryInfo.Values.ProduceDate == null ? DBNull.Value : summaryInfo.Values.ProduceDate;
        newRow["[FInStockEntry].FExpiryDate"] = summaryInfo.Values.ExpiryDate == null ? DBNull.Value : summaryInfo.Values.ExpiryDate;
        newRow["[FInStockEntry].FAuxPropId.{auxProp}.FNumber"] = summaryInfo.Values.AuxPropId;
        // Serial numbers and related barcode ids come from base-class helpers fed the same
        // summary.
        newRow["[FInStockEntry].<FSerialSubEntity>.FSerialNo"] = GetToCloudSerialNo(summaryInfo);
        newRow["[FInStockEntry]._SourceBillId_"] = summaryInfo.Values.SourceBillId;
        newRow["[FInStockEntry]._SourceBillEntryId_"] = summaryInfo.Values.SourceBillEntryId;
        newRow["[FInStockEntry]._RelateData_"] = GetRelateBarcodeIds(summaryInfo);
    }

    /// <summary>
    /// 创建提交数据表
    /// </summary>
    /// <returns></returns>
    public override DataTable CreateSubmitTable()
    {
        // Each name here is a key that SetSubmitRowValue writes. The DataRow string indexer throws
        // ArgumentException for a name missing from the table, so add or rename columns in both
        // methods together. Columns given no type default to string.
        var dataTable = new DataTable();
        dataTable.Columns.AddRange(new[] {
            new DataColumn("FDate", typeof(DateTime)),
             new DataColumn("[FInStockEntry].FMaterialId.FNumber"),
            new DataColumn("[FInStockEntry].FStockId.FNumber"),
            new DataColumn("[FInStockEntry].FStockLocId.{stockLoc}.FNumber"),
            new DataColumn("[FInStockEntry].FRealQty", typeof(decimal)),
            new DataColumn("[FInStockEntry].FLot.FNumber"),
            new DataColumn("[FInStockEntry].FProduceDate",typeof(DateTime)),
            new DataColumn("[FInStockEntry].FExpiryDate",typeof(DateTime)),
            new DataColumn("[FInStockEntry].FAuxPropId.{auxProp}.FNumber"),
            new DataColumn("[FInStockEntry].<FSerialSubEntity>.FSerialNo"),
            new DataColumn("[FInStockEntry]._SourceBillId_"),
            new DataColumn("[FInStockEntry]._SourceBillEntryId_"),
            new DataColumn("[FInStockEntry]._RelateData_")
            });
        return dataTable;
    }

    /// <summary>
    /// 单据开始时，断点附加处理
    /// </summary>
    /// <param name="billData"></param>
    public override void BillDataInitialization(PdaBillData billData)
    {
        // Base setup runs first, so the date and organisation below are written after anything it
        // prepares.
        base.BillDataInitialization(billData);
        // Date keeps only the local calendar day: opening a bill at 14:35 stores midnight of that
        // day.
        SetScanHeadValue(billData.TranId, "date", DateTime.Now.Date);
        //设置组织
        var orgs = GetUserCloudOrgs(billData.TranId);
        // A default is chosen only when the user has at least one organisation, and the first in
        // GetUserCloudOrgs' order wins; with none, the org keys are not set here. First cannot
        // throw after the Count check.
        if (orgs.Count > 0)
        {
            CloudOrg first = orgs.First();
            SetScanHeadValue(billData.TranId, "orgId", first.OrgId);
            SetScanHeadValue(billData.TranId, "orgNumber", first.OrgNumber);
            SetScanHeadValue(billData.TranId, "orgName", first.OrgName);
        }
    }


    #endregion
}
