/*
 * Maps barcode scans taken against a production material list into rows for a production feed bill
 * in K3Cloud, under the conversion rule PRD_PPBOM2FEEDMTRL. Config joins the nested BillSchema,
 * which sets the header fields, barcode columns and the source-to-destination link, with
 * BillParams, which marks the bill as outbound and lets quantities exceed the source.
 * BillDataInitialization fills the date and the user's first organization into the scan head.
 * CreateSubmitTable and SetSubmitRowValue must list the same column names. Unlike the return bill,
 * the header has no person lookup, and the entry columns use FEntity with FActualQty.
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
/// 生产用料清单-生产补料单（2024084720）
/// 业务流程：生产管理->生产投料->条码扫描/条码直接下推生产补料单->（保存->自动提交，待扩展自动审核）
/// 支持：新增流程、扫整箱多件、多次扫描量累加等
/// 不支持：反序列化、汇总模式查看、列表模式查看
/// </summary>
public class PdaCloudPrdPpbom_PrdFeedMtrlBillModel : PdaCloudBillModelBase
{
    /// <summary>
    /// A new schema and parameter pair is built for each model instance. The setter lets a caller
    /// swap the whole config.
    /// </summary>
    public override PdaBillModelConfig Config { get; set; } = new()
    {
        BillSchema = new BillSchema(),
        BillParams = new BillParams()
    };
    public PdaCloudPrdPpbom_PrdFeedMtrlBillModel(IServiceProvider serviceProvider, K3CloudInterface k3CloudInterface) : base(serviceProvider, k3CloudInterface)
    {
    }

    /// <summary>
    /// The key joins the source form PRD_PPBOM, the destination form PRD_FeedMtrl and the RuleId
    /// from BillParams.
    /// </summary>
    public override string Key => "PRD_PPBOM_PRD_FeedMtrl(PRD_PPBOM2FEEDMTRL)";


    public override void SetSubmitRowValue(PdaBillData billData, DataRow newRow, PdaScanHead scanHead, PdaSummaryInfo summaryInfo)
    {
        // The date is the only header value written. The boxed date or DBNull.Value is stored as
        // object, so a missing date leaves the DateTime cell empty.
        newRow["FDate"] = scanHead.Date.HasValue ? scanHead.Date : DBNull.Value;

        newRow["[FEntity].FMaterialId.FNumber"] = summaryInfo.Values.MaterialNumber;      //物料编码
        newRow["[FEntity].FStockId.FNumber"] = summaryInfo.Values.StockNumber;            //仓库编码
        newRow["[FEntity].FStockLocId.{stockLoc}.FNumber"] = summaryInfo.Values.StockLocId;     //仓位编码
        // Both quantity columns get the scanned total. For example, a summary with ScanQty 8
        // writes 8 to FAppQty and 8 to FActualQty.
        newRow["[FEntity].FAppQty"] = summaryInfo.ScanQty;                                        //应收数量
        newRow["[FEntity].FActualQty"] = summaryInfo.ScanQty;                                        //实发数量
        newRow["[FEntity].FLot.FNumber"] = summaryInfo.Values.BatchNo;                    //批号
        newRow["[FEntity].FProduceDate"] = summaryInfo.Values.ProduceDate.HasValue ? summaryInfo.Values.ProduceDate : DBNull.Value;   //生产日期
        newRow["[FEntity].FExpiryDate"] = summaryInfo.Values.ExpiryDate.HasValue ? summaryInfo.Values.ExpiryDate : DBNull.Value;    //到期日期
        newRow["[FEntity].FAuxPropId.{auxProp}.FNumber"] = summaryInfo.Values.AuxPropId;  //附属属性
        // The serial number and related barcode id values are built by inherited helpers from this
        // same summary entry.
        newRow["[FEntity].<FSerialSubEntity>.FSerialNo"] = GetToCloudSerialNo(summaryInfo);     //序列号（需特殊处理）
        newRow["[FEntity]._SourceBillId_"] = summaryInfo.Values.SourceBillId;            //来源单据内码
        newRow["[FEntity]._SourceBillEntryId_"] = summaryInfo.Values.SourceBillEntryId;  //来源单据行内码
        newRow["[FEntity]._RelateData_"] = GetRelateBarcodeIds(summaryInfo);   //回填关联条码内码
    }


    /// <summary>
    /// 构建提交表结构
    /// </summary>
    /// <returns></returns>
    public override DataTable CreateSubmitTable()
    {
        var submitTable = new DataTable();
        // Columns declared without a type default to string. Only FDate, FAppQty, FActualQty and
        // the two dates hold typed values.
        submitTable.Columns.AddRange(new[]
        {
            new DataColumn("FDate",typeof(DateTime)),

            new DataColumn("[FEntity].FMaterialId.FNumber"),
            new DataColumn("[FEntity].FStockId.FNumber"),
            new DataColumn("[FEntity].FStockLocId.{stockLoc}.FNumber"),
            new DataColumn("[FEntity].FAppQty",typeof(decimal)),
            new DataColumn("[FEntity].FActualQty",typeof(decimal)),
            new DataColumn("[FEntity].FLot.FNumber"),
            new DataColumn("[FEntity].FProduceDate",typeof(DateTime)),
            new DataColumn("[FEntity].FExpiryDate",typeof(DateTime)),
            new DataColumn("[FEntity].FAuxPropId.{auxProp}.FNumber"),
            new DataColumn("[FEntity].<FSerialSubEntity>.FSerialNo"),
            new DataColumn("[FEntity]._SourceBillId_"),
            new DataColumn("[FEntity]._SourceBillEntryId_"),
            new DataColumn("[FEntity]._RelateData_"),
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
        // With an empty organization list, no org values are set here, and the user picks one
        // through the orgName lookup.
        if (cloudOrgs.Count > 0)
        {
            // When the user has several organizations, the first one returned is taken as the
            // default.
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
            // A feed bill issues material, so it is registered as an outbound operation.
            OpType = BarOpType.出库;
            IsOverSourceQty = true; // 数量是否可以超来源单据剩余数量，不建议
            RuleId = "PRD_PPBOM2FEEDMTRL";
        }
    }
    /// <summary>
    /// 单据模式（用于插件+Rest基础API公共单据体）
    /// </summary>
    private class BillSchema : IPdaBillSchema
    {
        /// <summary>
        /// Every read builds a fresh list. The orgName lookup copies FID, FNumber and FName into
        /// OrgId, OrgNumber and OrgName on the scan head.
        /// </summary>
        public List<PdaColumn> DestHead => new()
        {
            new(){Fieldname="orgName",Caption=L.Text["组织"],Type="lookup",Readonly=false,IsShow=true,Lookup=new(){LookupKey="ORG_Organizations",LookupDataKey="ScanHead.OrgName",LookupMappings=[new ("OrgId","FID"),new("OrgNumber","FNumber"),new("OrgName","FName")]}},
            new(){Fieldname="date",Caption=L.Text["日期"],Type="date",Readonly=false,IsShow=true,Lookup=null,FieldDataKey="ScanHead.Date"},
            new(){Fieldname="moBillNo",Caption=L.Text["生产订单编号"],Type="string",Readonly=true,IsShow=true,Lookup=null,FieldDataKey="ScanHead.MoBillNo"},
        };
        /// <summary>
        /// This list is rebuilt on every read. Only scanQty can be edited on the PDA.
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
        /// The source key PRD_PPBOM and the destination key PRD_FeedMtrl match the two form names
        /// inside Key.
        /// </summary>
        public PdaBillLink? BillLink => new() { SourceKey = "PRD_PPBOM", SourceTitle = L.Text["生产用料清单"], DestKey = "PRD_FeedMtrl", DestTitle = L.Text["生产补料单"], Rob = 1 };
        /// <summary>
        /// With no setter and no initializer, this property always returns null.
        /// </summary>
        public List<PdaColumn>? BillDetail { get; }
    }
}
