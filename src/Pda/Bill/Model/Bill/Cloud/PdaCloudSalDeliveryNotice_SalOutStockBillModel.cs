/*
 * Configures the PDA flow that turns a delivery notice (SAL_DELIVERYNOTICE) into a sales outbound
 * bill (SAL_OUTSTOCK) through the K3Cloud interface. The nested params class sets the outbound
 * operation type and the conversion rule. The nested schema describes the header with a delivery
 * department lookup, the barcode grid and the source-to-destination link. BillDataInitialization
 * presets today's date and the user's first organisation. CreateSubmitTable declares the
 * submission columns that SetSubmitRowValue fills from one summary, with the date and delivery
 * department taken from the scan head.
 */
using Furion.DataValidation;
using Furion.Localization;
using Microsoft.AspNetCore.Mvc;
using Lanvirex.Application.Pda.Bill.Interface.Bill;
using Lanvirex.Application.Pda.Bill.Interface.Bill.Cloud;
using Lanvirex.Application.Pda.Contract;

namespace Lanvirex.Application.Pda.Bill.Model.Bill.Cloud;

/// <summary>
/// 框架自带业务流程-发货通知单引用销售出库-云端
/// </summary>
[PdaRegister("SAL_DELIVERYNOTICE_SAL_OUTSTOCK(DeliveryNotice-OutStock)",
    PdaModule.CloudSalDeliveryNoticeSalOutStock, "sal_deliverynotice_sal_outstock(deliverynotice-outstock)")]
public class PdaCloudSalDeliveryNotice_SalOutStockBillModel(IServiceProvider serviceProvider, K3CloudInterface k3CloudInterface)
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
    /// Outbound operation type and a rule id equal to the parenthesised part of Key.
    /// </summary>
    private class BillParams : PdaCloudBillModelParams
    {
        public BillParams()
        {
            OpType = BarOpType.出库;
            RuleId = "DeliveryNotice-OutStock";
        }
    }

    #region 单据模式
    /// <summary>
    /// 单据模式
    /// </summary>
    private class BillSchema : IPdaBillSchema
    {
        /// <summary>
        /// A new list is built on every read of this expression-bodied property, evaluating each
        /// L.Text caption again in the current culture. The customer column is read-only with no
        /// lookup. The delivery department lookup maps DepartmentNumber to FNumber, the value
        /// SetSubmitRowValue later reads from the scan head.
        /// </summary>
        public List<PdaColumn> DestHead => new()
        {
           new ()
           {
               // Organisation lookup pairing OrgId, OrgNumber and OrgName with FID, FNumber and
               // FName, the same three values BillDataInitialization presets.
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
                Caption = L.Text["日期"],
                Type = "date",
                Readonly = false,
                IsShow = true,
                Lookup = null,
                FieldDataKey = "ScanHead.Date"
            },
            new ( )
            {
                Fieldname = "customerName",
                Caption = L.Text["客户"],
                Type = "string",
                Readonly = true,
                IsShow = true
            },
            new ()
            {
                Fieldname ="departmentName",
                Caption = L.Text["发货部门"],
                Type = "lookup",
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
        /// Barcode grid: scanQty is the single editable column, bound to BarcodeList.ScanQty; qty
        /// shows the barcode quantity read-only, and id is carried hidden.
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
                Caption = L.Text["物料名称"],
                Type = "string",
                Readonly = true,
                IsShow = true,
                Lookup = null
            },
            new ()
            {
                Fieldname = "stockName",
                Caption = L.Text["仓库名称"],
                Type = "string",
                Readonly = true,
                IsShow = true,
                Lookup = null
            },
            new ()
            {
                Fieldname = "scanQty",
                Caption = L.Text["数量"],
                Type = "number",
                Readonly = false,
                IsShow = true,
                Lookup = null,
                FieldDataKey= "BarcodeList.ScanQty"
            },
            new ()
            {
                Fieldname = "qty",
                Caption =L.Text["条码数量"],
                Type = "number",
                Readonly = true,
                IsShow = true,
                Lookup = null
            }
        };

        /// <summary>
        /// Source and destination form keys with localized titles, built anew on each read.
        /// </summary>
        public PdaBillLink BillLink => new()
        {
            SourceKey = "SAL_DELIVERYNOTICE",
            SourceTitle = L.Text["发货通知单"],
            DestKey = "SAL_OUTSTOCK",
            DestTitle =L.Text["销售出库单"],
            Rob = 1
        };

        /// <summary>
        /// Without an initializer or setter, this property remains null.
        /// </summary>
        public List<PdaColumn> BillDetail { get; }
    }

    #endregion

    #region 更换条码规则用于构建单据执行
    /// <summary>
    /// 更换条码规则用于构建单据执行
    /// </summary>
    public override string Key => "SAL_DELIVERYNOTICE_SAL_OUTSTOCK(DeliveryNotice-OutStock)";

    /// <summary>
    /// 条码转换接口保存
    /// </summary>
    /// <param name="billData"></param>
    /// <param name="newRow"></param>
    /// <param name="scanHead"></param>
    /// <param name="summaryInfo"></param>
    public override void SetSubmitRowValue(PdaBillData billData, DataRow newRow, PdaScanHead scanHead, PdaSummaryInfo summaryInfo)
    {
        // Date and delivery department come from the scan head; the [FENTITY] columns below come
        // from this row's summary. A null date is stored as DBNull.Value.
        newRow["FDate"] = scanHead.Date == null ? DBNull.Value : scanHead.Date;
        newRow["FDeliveryDeptID.FNumber"] = scanHead.DepartmentNumber;
        // Column names use FENTITY and upper-case ID suffixes; CreateSubmitTable declares the same
        // spellings, and any change must be made in both places.
        newRow["[FENTITY].FMaterialID.FNumber"] = summaryInfo.Values.MaterialNumber;
        newRow["[FENTITY].FStockID.FNumber"] = summaryInfo.Values.StockNumber;
        newRow["[FENTITY].FStockLocID.{stockLoc}.FNumber"] = summaryInfo.Values.StockLocId;
        // Decimal-typed column: ScanQty is converted on assignment, and a value that cannot
        // convert raises ArgumentException.
        newRow["[FENTITY].FRealQty"] = summaryInfo.ScanQty;
        newRow["[FENTITY].FLot.FNumber"] = summaryInfo.Values.BatchNo;
        // Null production or expiry dates become DBNull.Value because the columns are typed
        // DateTime.
        newRow["[FENTITY].FProduceDate"] = summaryInfo.Values.ProduceDate == null ? DBNull.Value : summaryInfo.Values.ProduceDate;
        newRow["[FENTITY].FExpiryDate"] = summaryInfo.Values.ExpiryDate == null ? DBNull.Value : summaryInfo.Values.ExpiryDate;
        newRow["[FENTITY].FAuxPropId.{auxProp}.FNumber"] = summaryInfo.Values.AuxPropId;
        // Serial numbers and related barcode ids come from base-class helpers given the same
        // summary.
        newRow["[FENTITY].<FSerialSubEntity>.FSerialNo"] = GetToCloudSerialNo(summaryInfo);
        newRow["[FENTITY]._SourceBillId_"] = summaryInfo.Values.SourceBillId;
        newRow["[FENTITY]._SourceBillEntryId_"] = summaryInfo.Values.SourceBillEntryId;
        newRow["[FENTITY]._RelateData_"] = GetRelateBarcodeIds(summaryInfo);
    }

    /// <summary>
    /// 创建提交数据表
    /// </summary>
    /// <returns></returns>
    public override DataTable CreateSubmitTable()
    {
        // Every name here is a key that SetSubmitRowValue writes, and the DataRow string indexer
        // throws ArgumentException for a missing one. Untyped columns hold strings; only the date
        // and quantity columns are typed.
        var dataTable = new DataTable();
        dataTable.Columns.AddRange(new[] {
            new DataColumn("FDate", typeof(DateTime)),
            new DataColumn("FDeliveryDeptID.FNumber"),
            new DataColumn("[FENTITY].FMaterialID.FNumber"),
            new DataColumn("[FENTITY].FStockID.FNumber"),
            new DataColumn("[FENTITY].FStockLocID.{stockLoc}.FNumber"),
            new DataColumn("[FENTITY].FRealQty", typeof(decimal)),
            new DataColumn("[FENTITY].FLot.FNumber"),
            new DataColumn("[FENTITY].FProduceDate",typeof(DateTime)),
            new DataColumn("[FENTITY].FExpiryDate",typeof(DateTime)),
            new DataColumn("[FENTITY].FAuxPropId.{auxProp}.FNumber"),
            new DataColumn("[FENTITY].<FSerialSubEntity>.FSerialNo"),
            new DataColumn("[FENTITY]._SourceBillId_"),
            new DataColumn("[FENTITY]._SourceBillEntryId_"),
            new DataColumn("[FENTITY]._RelateData_")
            });
        return dataTable;
    }

    /// <summary>
    /// 单据开始时，断点附加处理
    /// </summary>
    /// <param name="billData"></param>
    public override void BillDataInitialization(PdaBillData billData)
    {
        // Base initialization completes before the header presets below.
        base.BillDataInitialization(billData);
        // Only the calendar day is kept: a bill opened at 16:05 gets midnight of that local day.
        SetScanHeadValue(billData.TranId, "date", DateTime.Now.Date);
        //设置组织
        var orgs = GetUserCloudOrgs(billData.TranId);
        // The first organisation from GetUserCloudOrgs becomes the default, so that list's order
        // decides the preselection. With an empty list nothing is set, and First cannot throw
        // after the Count check.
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
