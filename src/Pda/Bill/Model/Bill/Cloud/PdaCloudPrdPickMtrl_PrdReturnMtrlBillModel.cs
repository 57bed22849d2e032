/*
 * Maps barcode scans taken against a production pick list into rows for a production return bill
 * in K3Cloud, under the conversion rule PRD_PICKMTRL2RETURNMTRL. Config joins the nested
 * BillSchema and BillParams classes. BillSchema tells the PDA which header and barcode fields to
 * show and how lookups fill the scan head. BillParams fixes the operation type and the quantity
 * rule. BillDataInitialization seeds the scan head with today's date and the user's first
 * organization. CreateSubmitTable defines the columns that SetSubmitRowValue fills from one
 * summary entry per row, so both must use the same column names.
 */
using Furion.Localization;
using Lanvirex.Application.Adapter.K3Cloud;
using Lanvirex.Application.Pda.Bill.Interface.Bill;
using Lanvirex.Application.Pda.Bill.Interface.Bill.Cloud;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Core.Enum;
using System.Data;

namespace Lanvirex.Application.Pda.Bill.Model.Bill.Cloud;

/// <summary>
/// 生产领料-生产退料（2024084709）
/// 业务流程：生产管理->生产领料->条码拣货/条码直接下推生产退料->（保存->自动提交，待扩展自动审核）
/// 支持：新增流程等
/// 不支持：反序列化、汇总模式查看、列表模式查看
/// </summary>
public class PdaCloudPrdPickMtrl_PrdReturnMtrlBillModel : PdaCloudBillModelBase
{
    /// <summary>
    /// The property initializer builds a new schema and parameter pair for each model instance. It
    /// has a setter, so a caller can replace the whole config.
    /// </summary>
    public override PdaBillModelConfig Config { get; set; } = new()
    {
        BillSchema = new BillSchema(),
        BillParams = new BillParams()
    };
    public PdaCloudPrdPickMtrl_PrdReturnMtrlBillModel(IServiceProvider serviceProvider, K3CloudInterface k3CloudInterface) : base(serviceProvider, k3CloudInterface)
    {
    }

    /// <summary>
    /// The key joins the source form PRD_PickMtrl, the destination form PRD_ReturnMtrl and the
    /// RuleId set in BillParams.
    /// </summary>
    public override string Key => "PRD_PickMtrl_PRD_ReturnMtrl(PRD_PICKMTRL2RETURNMTRL)";


    public override void SetSubmitRowValue(PdaBillData billData, DataRow newRow, PdaScanHead scanHead, PdaSummaryInfo summaryInfo)
    {
        // The conditional is typed as object, so either the boxed date or DBNull.Value can go into
        // the DateTime column. With no date chosen, the cell stays empty.
        newRow["FDate"] = scanHead.Date.HasValue ? scanHead.Date : DBNull.Value;
        // ReturnerNumber is filled from FNumber by the returnerName lookup mapping below. If no
        // returner was picked, an empty string is written instead of null.
        newRow["FReturnerId.FNumber"] = scanHead["ReturnerNumber"]?.ToString() ?? "";    //退料人编码

        newRow["[FENTITY].FMaterialId.FNumber"] = summaryInfo.Values.MaterialNumber;      //物料编码
        newRow["[FENTITY].FStockId.FNumber"] = summaryInfo.Values.StockNumber;            //仓库编码
        newRow["[FENTITY].FStockLocId.{stockLoc}.FNumber"] = summaryInfo.Values.StockLocId;     //仓位编码
        // Applied and actual quantity both take the same scanned total. For example, a summary
        // with ScanQty 12 writes 12 to both FAPPQty and FQty.
        newRow["[FENTITY].FAPPQty"] = summaryInfo.ScanQty;                                        //应收数量
        newRow["[FENTITY].FQty"] = summaryInfo.ScanQty;                                              //实发数量
        newRow["[FENTITY].FLot.FNumber"] = summaryInfo.Values.BatchNo;                    //批号
        newRow["[FENTITY].FProduceDate"] = summaryInfo.Values.ProduceDate.HasValue ? summaryInfo.Values.ProduceDate : DBNull.Value;   //生产日期
        newRow["[FENTITY].FExpiryDate"] = summaryInfo.Values.ExpiryDate.HasValue ? summaryInfo.Values.ExpiryDate : DBNull.Value;    //到期日期
        newRow["[FENTITY].FAuxPropId.{auxProp}.FNumber"] = summaryInfo.Values.AuxPropId;  //附属属性
        // The serial number and related barcode id values come from helpers in the base hierarchy,
        // and both are computed from the same summary entry as the rest of the row.
        newRow["[FENTITY].<FSerialSubEntity>.FSerialNo"] = GetToCloudSerialNo(summaryInfo);     //序列号（需特殊处理）
        newRow["[FENTITY]._SourceBillId_"] = summaryInfo.Values.SourceBillId;            //来源单据内码
        newRow["[FENTITY]._SourceBillEntryId_"] = summaryInfo.Values.SourceBillEntryId;  //来源单据行内码
        newRow["[FENTITY]._RelateData_"] = GetRelateBarcodeIds(summaryInfo);   //回填关联条码内码
    }

    /// <summary>
    /// 构建提交表结构
    /// </summary>
    /// <returns></returns>
    public override DataTable CreateSubmitTable()
    {
        var submitTable = new DataTable();
        // Only FDate, the two quantities and the two dates are given a type. Every other column
        // defaults to string, so the values SetSubmitRowValue writes into them are stored as text.
        submitTable.Columns.AddRange(new[]
        {
            new DataColumn("FDate",typeof(DateTime)),
            new DataColumn("FReturnerId.FNumber"),

            new DataColumn("[FENTITY].FMaterialId.FNumber"),
            new DataColumn("[FENTITY].FStockId.FNumber"),
            new DataColumn("[FENTITY].FStockLocId.{stockLoc}.FNumber"),
            new DataColumn("[FENTITY].FAPPQty",typeof(decimal)),
            new DataColumn("[FENTITY].FQty",typeof(decimal)),
            new DataColumn("[FENTITY].FLot.FNumber"),
            new DataColumn("[FENTITY].FProduceDate",typeof(DateTime)),
            new DataColumn("[FENTITY].FExpiryDate",typeof(DateTime)),
            new DataColumn("[FENTITY].FAuxPropId.{auxProp}.FNumber"),
            new DataColumn("[FENTITY].<FSerialSubEntity>.FSerialNo"),
            new DataColumn("[FENTITY]._SourceBillId_"),
            new DataColumn("[FENTITY]._SourceBillEntryId_"),
            new DataColumn("[FENTITY]._RelateData_"),
        });
        return submitTable;
    }

    public override void BillDataInitialization(PdaBillData billData)
    {
        //默认父级
        base.BillDataInitialization(billData);
        //自定义初始化逻辑
        SetScanHeadValue(billData.TranId, "date", DateTime.Now.Date);
        //通过账户来获取默认组织信息，略
        var cloudOrgs = GetUserCloudOrgs(billData.TranId);
        // If the user has no cloud organizations, the org fields are not set here and must be
        // chosen through the orgName lookup.
        if (cloudOrgs.Count > 0)
        {
            // Only the first organization is used. When the user has several, the order returned
            // by GetUserCloudOrgs decides the default.
            var cloudOrg = cloudOrgs.First();
            SetScanHeadValue(billData.TranId, "orgId", cloudOrg.OrgId);
            SetScanHeadValue(billData.TranId, "orgNumber", cloudOrg.OrgNumber);
            SetScanHeadValue(billData.TranId, "orgName", cloudOrg.OrgName);
        }
    }

    /// <summary>
    /// 单据预设参数（用于插件+Rest基础API公共单据体）
    /// </summary>
    private class BillParams : PdaCloudBillModelParams
    {
        public BillParams()
        {
            // A production return is registered as an inbound operation.
            OpType = BarOpType.入库;
            IsOverSourceQty = false; // 数量是否可以超来源单据剩余数量，不建议超额，不支持随便超额，目前是搞不了，超额没意义，这种要求保存报错（现实不支持这样做，单据报错）
            RuleId = "PRD_PICKMTRL2RETURNMTRL";
        }
    }
    /// <summary>
    /// 单据模式（用于插件+Rest基础API公共单据体）
    /// </summary>
    private class BillSchema : IPdaBillSchema
    {
        /// <summary>
        /// This is expression-bodied, so each read builds a new list, and changes made to a
        /// returned list are not kept. The returnerName lookup copies FNumber into ReturnerNumber,
        /// which SetSubmitRowValue reads.
        /// </summary>
        public List<PdaColumn> DestHead => new()
        {
            new(){Fieldname="orgName",Caption=L.Text["组织"],Type="lookup",Readonly=false,IsShow=true,Lookup=new(){LookupKey="ORG_Organizations",LookupDataKey="ScanHead.OrgName",LookupMappings=[new ("OrgId","FID"),new("OrgNumber","FNumber"),new("OrgName","FName")]}},
            new(){Fieldname="date",Caption=L.Text["日期"],Type="date",Readonly=false,IsShow=true,Lookup=null,FieldDataKey="ScanHead.Date"},
            new(){Fieldname="moBillNo",Caption=L.Text["生产订单编号"],Type="string",Readonly=true,IsShow=true,Lookup=null,FieldDataKey="ScanHead.MoBillNo"},
            new(){Fieldname="returnerName",Caption=L.Text["退料人"],Type="lookup",Readonly=false,IsShow=true,Lookup=new(){LookupKey="BD_NEWSTAFF",LookupDataKey="ScanHead.ReturnerName",LookupMappings=[new ("ReturnerId","FID"),new("ReturnerNumber","FNumber"),new("ReturnerName","FName"), new("ReturnerStaffNumber","FStaffNumber")]}},
        };
        /// <summary>
        /// Like DestHead, this list is rebuilt on every read. Only scanQty is editable; the other
        /// barcode columns are read-only.
        /// </summary>
        public List<PdaColumn> Barcode => new()
        {
            new(){Fieldname="id",Caption=L.Text["条形码内码"],Type="string",Readonly=true,IsShow=false,Lookup=null},
            new(){Fieldname="barcode",Caption=L.Text["条形码"],Type="string",Readonly=true,IsShow=true,Lookup=null},
            new(){Fieldname="materialNumber",Caption=L.Text["物料代码"],Type="string",Readonly=true,IsShow=true,Lookup=null},
            new(){Fieldname="materialName",Caption=L.Text["物料名称"],Type="string",Readonly=true,IsShow=true,Lookup=null},
            new(){Fieldname="stockName",Caption=L.Text["仓库名称"],Type="string",Readonly=true,IsShow=true,Lookup=null},
            new(){Fieldname="scanQty",Caption=L.Text["数量"],Type="number",Readonly=false,IsShow=true,Lookup=null,FieldDataKey ="BarcodeList.ScanQty"}, // 建议从条码扫描带出来。注：value值，网页是数字格式，但实际条码表中scanQty是string，自行转换为数字格式返回
            new(){Fieldname="qty",Caption=L.Text["条码数量"],Type="number",Readonly=true,IsShow=true,Lookup=null},
        };
        /// <summary>
        /// The source and destination keys here match the two form names inside Key.
        /// </summary>
        public PdaBillLink? BillLink => new() { SourceKey = "PRD_PickMtrl", SourceTitle = L.Text["生产领料单"], DestKey = "PRD_ReturnMtrl", DestTitle = L.Text["生产退料单"], Rob = 1 };
        /// <summary>
        /// This property has no setter and no initializer, so it is always null.
        /// </summary>
        public List<PdaColumn>? BillDetail { get; }
    }
}
