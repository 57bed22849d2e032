/*
 * Configures the PDA flow that builds a sales return bill (SAL_RETURNSTOCK) from a consignment
 * settlement (SAL_ConsignmentSettle) through the K3Cloud interface. The nested params class marks
 * the scan as inbound and names the conversion rule. The nested schema lays out the header,
 * including return reason and stock department lookups, plus the barcode grid and the
 * source-to-destination link. BillDataInitialization presets today's date and the user's first
 * organisation. CreateSubmitTable defines the submission columns, and SetSubmitRowValue fills one
 * row from a summary, taking three header-level values from the scan head.
 */
using Furion.DataValidation;
using Furion.Localization;
using Microsoft.AspNetCore.Mvc;
using Lanvirex.Application.Pda.Bill.Interface.Bill;
using Lanvirex.Application.Pda.Bill.Interface.Bill.Cloud;
using Lanvirex.Application.Pda.Contract;

namespace Lanvirex.Application.Pda.Bill.Model.Bill.Cloud;

/// <summary>
/// 框架自带业务流程-销售退货单引用寄售结算-云端
/// </summary>
[PdaRegister("SAL_ConsignmentSettle_SAL_RETURNSTOCK(ConsignmentSettle-ReturnStock)",
    PdaModule.CloudSalConsignmentSettleSalReturnStock, "sal_consignmentsettle_sal_returnstock(consignmentsettle-returnstock)")]
public class PdaCloudSalConsignmentSettle_SalReturnStockBillModel(IServiceProvider serviceProvider, K3CloudInterface k3CloudInterface)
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
    /// Inbound operation type and a rule id matching the parenthesised part of Key.
    /// </summary>
    private class BillParams : PdaCloudBillModelParams
    {
        public BillParams()
        {
            OpType = BarOpType.入库;
            RuleId = "ConsignmentSettle-ReturnStock";
        }
    }

    #region 单据模式
    /// <summary>
    /// 单据模式
    /// </summary>
    private class BillSchema : IPdaBillSchema
    {
        /// <summary>
        /// Each read of this expression-bodied property builds a fresh list and evaluates every
        /// L.Text caption again. The customer column is read-only with neither a lookup nor a data
        /// key. Return reason and department are lookups whose number fields SetSubmitRowValue
        /// later reads from the scan head.
        /// </summary>
        public List<PdaColumn> DestHead => new()
        {
           new ()
           {
               // Organisation lookup on ORG_Organizations pairing OrgId, OrgNumber and OrgName
               // with FID, FNumber and FName; BillDataInitialization presets those three values.
               Fieldname ="orgName",
               Caption=L.Text["组织"],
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
                Caption =L.Text["日期"],
                Type ="date",
                Readonly = false,
                IsShow = true,
                Lookup = null,
                FieldDataKey = "ScanHead.Date"
            },
            new ( )
            {
                Fieldname = "customerName",
                Caption = L.Text["退货客户"],
                Type = "string",
                Readonly = true,
                IsShow = true
            },
            new ()
            {
                Fieldname ="returnReasonName",
                Caption =L.Text["退货原因"],
                Type ="lookup",
                Readonly = false,
                IsShow = true,
                Lookup = new ()
                {
                    LookupKey = "_AssData_ReturnReason",
                    LookupDataKey ="ScanHead.ReturnReasonName",
                    LookupMappings =
                    [
                        new ("ReturnReasonId", "FID"),
                        new ("ReturnReasonNumber", "FNumber"),
                        new ("ReturnReasonName", "FName")
                    ]
                }
            },
            new ()
            {
                Fieldname ="departmentName",
                Caption =L.Text["库存部门"],
                Type ="lookup",
                Readonly = false,
                IsShow = true,
                Lookup = new ()
                {
                    LookupKey = "BD_Department",
                    LookupDataKey ="ScanHead.DepartmentName",
                    LookupMappings =
                    [
                        new ("DepartmentId", "FID"),
                        new ("DepartmentNumber", "FNumber"),
                        new ("DepartmentName", "FName")
                    ]
                }
            }
        };

        /// <summary>
        /// Grid columns for scanned barcodes: only scanQty can be edited, and it is bound to
        /// BarcodeList.ScanQty, while qty displays the barcode's own quantity read-only.
        /// </summary>
        public List<PdaColumn> Barcode => new()
        {
            new ()
            {
                Fieldname ="id",
                Caption =L.Text["条形码内码"],
                Type = "string",
                Readonly = true,
                IsShow = false,
                Lookup = null
            },
            new ()
            {
                Fieldname = "barcode",
                Caption =L.Text["条形码"],
                Type = "string",
                Readonly = true,
                IsShow = true,
                Lookup = null
            },
            new ()
            {
                Fieldname = "materialNumber",
                Caption = L.Text["物料代码"],
                Type = "string",
                Readonly = true,
                IsShow = true,
                Lookup = null
            },
            new ()
            {
                Fieldname = "materialName",
                Caption =L.Text["物料名称"],
                Type = "string",
                Readonly = true,
                IsShow = true,
                Lookup = null
            },
            new ()
            {
                Fieldname = "stockName",
                Caption =L.Text["仓库名称"],
                Type = "string",
                Readonly = true,
                IsShow = true,
                Lookup = null
            },
            new ()
            {
                Fieldname = "scanQty",
                Caption =L.Text["数量"],
                Type = "number",
                Readonly = false,
                IsShow = true,
                Lookup = null,
                FieldDataKey= "BarcodeList.ScanQty"
            },
            new ()
            {
                Fieldname = "qty",
                Caption = L.Text["条码数量"],
                Type = "number",
                Readonly =true,
                IsShow = true,
                Lookup = null
            }
        };

        /// <summary>
        /// Source and destination form keys and localized titles, rebuilt on every read.
        /// </summary>
        public PdaBillLink BillLink => new()
        {
            SourceKey = "SAL_ConsignmentSettle",
            SourceTitle = L.Text["寄售结算单"],
            DestKey = "SAL_RETURNSTOCK",
            DestTitle = L.Text["销售退货单"],
            Rob = 1
        };

        /// <summary>
        /// No initializer and no setter, so this stays null for the flow.
        /// </summary>
        public List<PdaColumn> BillDetail { get; }
    }

    #endregion

    #region 更换条码规则用于构建单据执行
    /// <summary>
    /// 更换条码规则用于构建单据执行
    /// </summary>
    public override string Key => "SAL_ConsignmentSettle_SAL_RETURNSTOCK(ConsignmentSettle-ReturnStock)";

    /// <summary>
    /// 条码转换接口保存
    /// </summary>
    /// <param name="billData"></param>
    /// <param name="newRow"></param>
    /// <param name="scanHead"></param>
    /// <param name="summaryInfo"></param>
    public override void SetSubmitRowValue(PdaBillData billData, DataRow newRow, PdaScanHead scanHead, PdaSummaryInfo summaryInfo)
    {
        // Date, return reason and stock department are taken from the scan head, while the
        // [FEntity] columns that follow come from this row's summary. A null date becomes
        // DBNull.Value, the DataRow form of a missing value.
        newRow["FDate"] = scanHead.Date == null ? DBNull.Value : scanHead.Date;
        // The key matches the ReturnReasonNumber name in the return reason lookup mapping above;
        // the department number is read through a typed property instead.
        newRow["FReturnReason.FNumber"] = scanHead["ReturnReasonNumber"];
        newRow["FStockDeptId.FNumber"] = scanHead.DepartmentNumber;
        newRow["[FEntity].FMaterialId.FNumber"] = summaryInfo.Values.MaterialNumber;
        newRow["[FEntity].FStockId.FNumber"] = summaryInfo.Values.StockNumber;
        // The column name spells FStocklocId with a lower-case l, and CreateSubmitTable uses the
        // identical spelling, so the two stay matched.
        newRow["[FEntity].FStocklocId.{stockLoc}.FNumber"] = summaryInfo.Values.StockLocId;
        // FRealQty is typed decimal, so ScanQty is converted on assignment, and a non-convertible
        // value raises ArgumentException.
        newRow["[FEntity].FRealQty"] = summaryInfo.ScanQty;
        newRow["[FEntity].FLot.FNumber"] = summaryInfo.Values.BatchNo;
        // Null production and expiry dates also become DBNull.Value because both columns are typed
        // DateTime.
        newRow["[FEntity].FProduceDate"] = summaryInfo.Values.ProduceDate == null ? DBNull.Value : summaryInfo.Values.ProduceDate;
        newRow["[FEntity].FExpiryDate"] = summaryInfo.Values.ExpiryDate == null ? DBNull.Value : summaryInfo.Values.ExpiryDate;
        newRow["[FEntity].FAuxPropId.{auxProp}.FNumber"] = summaryInfo.Values.AuxPropId;
        // Serial numbers and related barcode ids are built by base-class helpers from this same
        // summary.
        newRow["[FEntity].<FSerialSubEntity>.FSerialNo"] = GetToCloudSerialNo(summaryInfo);
        newRow["[FEntity]._SourceBillId_"] = summaryInfo.Values.SourceBillId;
        newRow["[FEntity]._SourceBillEntryId_"] = summaryInfo.Values.SourceBillEntryId;
        newRow["[FEntity]._RelateData_"] = GetRelateBarcodeIds(summaryInfo);
    }

    /// <summary>
    /// 创建提交数据表
    /// </summary>
    /// <returns></returns>
    public override DataTable CreateSubmitTable()
    {
        // The DataRow string indexer throws ArgumentException when SetSubmitRowValue writes a name
        // absent here, so any column added, removed or renamed must change in both methods.
        // Columns declared without a type default to string.
        var dataTable = new DataTable();
        dataTable.Columns.AddRange(new[] {
            new DataColumn("FDate", typeof(DateTime)),
            new DataColumn("FReturnReason.FNumber"),
            new DataColumn("FStockDeptId.FNumber"),
            new DataColumn("[FEntity].FMaterialId.FNumber"),
            new DataColumn("[FEntity].FStockId.FNumber"),
            new DataColumn("[FEntity].FStocklocId.{stockLoc}.FNumber"),
            new DataColumn("[FEntity].FRealQty", typeof(decimal)),
            new DataColumn("[FEntity].FLot.FNumber"),
            new DataColumn("[FEntity].FProduceDate",typeof(DateTime)),
            new DataColumn("[FEntity].FExpiryDate",typeof(DateTime)),
            new DataColumn("[FEntity].FAuxPropId.{auxProp}.FNumber"),
            new DataColumn("[FEntity].<FSerialSubEntity>.FSerialNo"),
            new DataColumn("[FEntity]._SourceBillId_"),
            new DataColumn("[FEntity]._SourceBillEntryId_"),
            new DataColumn("[FEntity]._RelateData_")
            });
        return dataTable;
    }

    /// <summary>
    /// 单据开始时，断点附加处理
    /// </summary>
    /// <param name="billData"></param>
    public override void BillDataInitialization(PdaBillData billData)
    {
        // Base setup runs first; the date and organisation are written after it.
        base.BillDataInitialization(billData);
        // DateTime.Now.Date drops the time of day, so a bill started at 09:20 gets midnight of the
        // same local day.
        SetScanHeadValue(billData.TranId, "date", DateTime.Now.Date);
        //设置组织
        var orgs = GetUserCloudOrgs(billData.TranId);
        // A default organisation is set only when the user has one, and the first in
        // GetUserCloudOrgs' order wins. First cannot throw after the Count check, and with no
        // organisations the org keys are not set here.
        if (orgs.Count > 0)
        {
            var first = orgs.First();
            SetScanHeadValue(billData.TranId, "orgId", first.OrgId);
            SetScanHeadValue(billData.TranId, "orgNumber", first.OrgNumber);
            SetScanHeadValue(billData.TranId, "orgName", first.OrgName);
        }
    }

    #endregion
}
