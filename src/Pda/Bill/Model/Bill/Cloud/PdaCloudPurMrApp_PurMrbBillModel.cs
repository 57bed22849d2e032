/*
 * Configures a PDA scanning bill that turns a cloud return-material application (PUR_MRAPP) into a
 * purchase return bill (PUR_MRB). Config binds the private BillSchema, which holds the header and
 * barcode grid columns and the bill link, and BillParams, which holds an outbound operation with
 * no stock chosen up front. BillDataInitialization fills today's date and a default organization
 * into the scan head. On submit, CreateSubmitTable defines the columns and SetSubmitRowValue fills
 * one row from a summary entry and the scan head. The column names in those two methods must match
 * exactly, and the return-reason number comes from a header lookup defined in DestHead.
 */
using Furion.Localization;
using Lanvirex.Application.Adapter.K3Cloud;
using Lanvirex.Application.Pda.Bill.Interface.Bill;
using Lanvirex.Application.Pda.Bill.Interface.Bill.Cloud;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Application.Pda.Enum;
using Lanvirex.Core.Enum;
using System.Data;

namespace Lanvirex.Application.Pda.Bill.Model.Bill.Cloud;
/// <summary>
/// 云星空-退料通知单(PUR_MRAPP-PUR_MRB) 单据模型
/// </summary>
public class PdaCloudPurMrApp_PurMrbBillModel : PdaCloudBillModelBase
{
    public PdaCloudPurMrApp_PurMrbBillModel(IServiceProvider serviceProvider, K3CloudInterface k3CloudInterface) : base(serviceProvider, k3CloudInterface) { }

    /// <summary>
    /// The property initializer runs once per model instance, giving each model its own schema and
    /// parameter objects.
    /// </summary>
    public override PdaBillModelConfig Config { get; set; } = new PdaBillModelConfig()
    {
        BillSchema = new BillSchema(),
        BillParams = new BillParams()
    };
    /// <summary>
    /// The part in parentheses is the same hyphenated pair that BillParams uses as RuleId.
    /// </summary>
    public override string Key => "PUR_MRAPP_PUR_MRB(PUR_MRAPP-PUR_MRB)";

    /// <summary>
    /// 设置待提交表行与值
    /// </summary>
    /// <param name="billData">单据数据</param>
    /// <param name="newRow">待提交表行</param>
    /// <param name="scanHead"></param>
    /// <param name="summaryInfo">汇总信息</param>
    public override void SetSubmitRowValue(PdaBillData billData,
        DataRow newRow, PdaScanHead scanHead, PdaSummaryInfo summaryInfo)
    {
        //单据字段
        newRow["FDate"] = scanHead.Date ?? (object)DBNull.Value;
        // The return reason is read from the scan head by its string key, MrReasonNumber. The
        // mrReasonName lookup in DestHead fills that key from the chosen reason's FNumber.
        newRow["FMRREASON.FNumber"] = scanHead["MrReasonNumber"];
        //单据体字段
        newRow["[FPURMRBENTRY].FMATERIALID.FNumber"] = summaryInfo.Values.MaterialNumber;
        // Stock and location come from the summary's barcode values. This bill has no destination
        // stock columns.
        newRow["[FPURMRBENTRY].FSTOCKID.FNumber"] = summaryInfo.Values.StockNumber;
        newRow["[FPURMRBENTRY].FSTOCKLOCID.{stockLoc}.FNumber"] = summaryInfo.Values.StockLocId;
        // The actual return quantity column gets the summary's ScanQty and is typed decimal, so
        // the value must convert to decimal.
        newRow["[FPURMRBENTRY].FRMREALQTY"] = summaryInfo.ScanQty;
        newRow["[FPURMRBENTRY].FLot.FNumber"] = summaryInfo.Values.BatchNo;
        // A DataRow cannot hold a C# null, so missing dates become DBNull. The (object) cast lets
        // both operands of ?? share a type.
        newRow["[FPURMRBENTRY].FProduceDate"] = summaryInfo.Values.ProduceDate ?? (object)DBNull.Value;
        newRow["[FPURMRBENTRY].FEXPIRYDATE"] = summaryInfo.Values.ExpiryDate ?? (object)DBNull.Value;
        newRow["[FPURMRBENTRY].FAuxPropID.{auxProp}.FNumber"] = summaryInfo.Values.AuxPropId;
        // The serial-number sub-entity value is produced by the base-class helper for this summary
        // entry.
        newRow["[FPURMRBENTRY].<FSerialSubEntity>.FSerialNo"] = GetToCloudSerialNo(summaryInfo);
        //需要配合自定义builder启用关联字段才能生效
        newRow["[FPURMRBENTRY]._SourceBillId_"] = summaryInfo.Values.SourceBillId;
        newRow["[FPURMRBENTRY]._SourceBillEntryId_"] = summaryInfo.Values.SourceBillEntryId;
        // The barcode ids behind this summary are written beside the source entry id, so the
        // submitted entry can be matched to its scans.
        newRow["[FPURMRBENTRY]._RelateData_"] = GetRelateBarcodeIds(summaryInfo);
    }
    /// <summary>
    /// 创建待提交的数据表
    /// </summary>
    /// <returns></returns>
    public override DataTable CreateSubmitTable()
    {
        // FDate, the quantity and the two date columns are typed; every other column defaults to
        // string. An indexer key in SetSubmitRowValue that is missing here makes the DataRow
        // indexer throw.
        DataTable dt = new();
        dt.Columns.AddRange(new DataColumn[]
        {
            new ("FDate",typeof(DateTime)),//单据日期
            new ("FMRREASON.FNumber"),//退料原因
            new ("[FPURMRBENTRY].FMATERIALID.FNumber"),//物料代码
            new ("[FPURMRBENTRY].FSTOCKID.FNumber"),//仓库
            new ("[FPURMRBENTRY].FSTOCKLOCID.{stockLoc}.FNumber"),//仓位
            new ("[FPURMRBENTRY].FRMREALQTY",typeof(decimal)),//数量
            new ("[FPURMRBENTRY].FLot.FNumber"),//批号
            new ("[FPURMRBENTRY].FProduceDate",typeof(DateTime)),//生产日期
            new ("[FPURMRBENTRY].FEXPIRYDATE",typeof(DateTime)),//到期日期
            new ("[FPURMRBENTRY].FAuxPropID.{auxProp}.FNumber"),//辅助属性
            new ("[FPURMRBENTRY].<FSerialSubEntity>.FSerialNo"),//序列号
            new ("[FPURMRBENTRY]._SourceBillId_"),//来源单据内码
            new ("[FPURMRBENTRY]._SourceBillEntryId_"),//来源单据分录内码
            new ("[FPURMRBENTRY]._RelateData_")//关联扫描条码id，与SourceBillEntryId 共同表达该分录对应扫描条码。用于校验。
        });
        return dt;
    }

    public override void BillDataInitialization(PdaBillData billData)
    {
        // Base initialization runs first, and then the date and organization defaults are written
        // for the same transaction id.
        base.BillDataInitialization(billData);
        long tanId = billData.TranId;
        // The header date defaults to the server's local date with the time part set to midnight.
        SetScanHeadValue(tanId, "date", DateTime.Now.Date);

        //如果存在用户归属云组织,默认取得第一个组织数据
        List<CloudOrg> userCloudOrgs = GetUserCloudOrgs(tanId);
        // With no cloud organizations the org keys stay empty. Otherwise the first one in list
        // order is used. The organization header column is not read-only in this schema, so the
        // default can be replaced through its lookup.
        if (userCloudOrgs.Count > 0)
        {
            CloudOrg firstOrg = userCloudOrgs.First();
            SetScanHeadValue(tanId, "orgId", firstOrg.OrgId);
            SetScanHeadValue(tanId, "orgNumber", firstOrg.OrgNumber);
            SetScanHeadValue(tanId, "orgName", firstOrg.OrgName);
        }
    }

    /// <summary>
    /// 单据参数
    /// </summary>
    private class BillParams : PdaCloudBillModelParams
    {
        public BillParams()
        {
            // The operation is BarOpType.出库 and FirstStockType.NoStock, so no stock is chosen
            // before scanning. The class adds no barcode check before scanning beyond what the
            // base does.
            OpType = BarOpType.出库;
            FirstStockType = FirstStockType.NoStock;
            RuleId = "PUR_MRAPP-PUR_MRB";
        }

    }

    /// <summary>
    /// 单据架构定义
    /// </summary>
    private class BillSchema : IPdaBillSchema
    {
        /// <summary>
        /// 前端头部栏位定义结构
        /// </summary>
        public List<PdaColumn> DestHead
        {
            // A new list is built on every call. The supplier column has no lookup or data key,
            // and the return-reason lookup maps FID, FNumber and FName from _AssData_MrReason into
            // three MrReason* keys of the scan head.
            get
            {
                return new List<PdaColumn>(){
                    new()
                    {
                        Fieldname = "orgName",
                        Caption = L.Text["组织"],
                        Type = "lookup",
                        Readonly = false,
                        IsShow = true,
                        Lookup = new ()
                        {
                            LookupKey = "ORG_Organizations",
                            LookupDataKey = "ScanHead.OrgName",
                            LookupMappings = new List<PdaLookupMapping>()
                            {
                                new (nameof(PdaScanHead.OrgId),$"FID"),
                                new (nameof(PdaScanHead.OrgNumber),$"FNumber"),
                                new (nameof(PdaScanHead.OrgName),$"FName")
                            }
                        }
                    },
                    new()
                    {
                        Fieldname = "date",
                        Caption = L.Text["日期"],
                        Type = "date",
                        Readonly = false,
                        IsShow = true,
                        Lookup = null,
                        FieldDataKey = $"ScanHead.{nameof(PdaScanHead.Date)}"
                    },
                    new()
                    {
                        Fieldname = "supplierName",
                        Caption = L.Text["供应商"],
                        Type = "string",
                        Readonly = true,
                        IsShow = true
                    },
                    new()
                    {
                        Fieldname = "mrReasonName",
                        Caption = L.Text["退料原因"],
                        Type = "lookup",
                        Readonly = false,
                        IsShow = true,
                        Lookup = new ()
                        {
                            LookupKey = "_AssData_MrReason",
                            LookupDataKey = "ScanHead.MrReasonName",
                            LookupMappings = new List<PdaLookupMapping>()
                            {
                                new ("MrReasonId","FID"),
                                new ("MrReasonNumber","FNumber"),
                                new ("MrReasonName","FName")
                            }
                        }
                    },
                };
            }
        }

        public List<PdaColumn> Barcode
        {
            get
            {
                // The grid shows only the barcode's own stock, as a read-only column. Only scanQty
                // is editable and bound to the detail's ScanQty, while qty shows the barcode
                // quantity and id stays hidden.
                return new List<PdaColumn>(){
                    new()
                    {
                        Fieldname = "id",
                        Caption = L.Text["条形码内码"],
                        Type = "string",
                        Readonly = true,
                        IsShow = false,
                        Lookup = null,
                    },
                    new()
                    {
                        Fieldname = "barcode",
                        Caption = L.Text["条形码"],
                        Type = "string",
                        Readonly = true,
                        IsShow = true,
                        Lookup = null,

                    },
                    new()
                    {
                        Fieldname = "materialNumber",
                        Caption = L.Text["物料代码"],
                        Type = "string",
                        Readonly = true,
                        IsShow = true,
                        Lookup = null,

                    },
                    new()
                    {
                        Fieldname = "materialName",
                        Caption = L.Text["物料名称"],
                        Type = "string",
                        Readonly = true,
                        IsShow = true,
                        Lookup = null,

                    },
                    new()
                    {
                        Fieldname = "stockName",
                        Caption = L.Text["仓库名称"],
                        Type = "string",
                        Readonly = true,
                        IsShow = true,
                        Lookup = null,
                    },
                    new()
                    {
                        Fieldname = "scanQty",
                        Caption = L.Text["数量"],
                        Type = "number",
                        Readonly = false,
                        IsShow = true,
                        Lookup = null,
                        FieldDataKey = $"BarcodeList.{nameof(PdaScanDetail.ScanQty)}"
                    },
                    new()
                    {
                        Fieldname = "qty",
                        Caption = L.Text["条码数量"],
                        Type = "number",
                        Readonly = true,
                        IsShow = true,
                        Lookup = null,

                    },

                };
            }
        }

        /// <summary>
        /// 单据转换适配定义(另存为PdaBillLinkRuleConvert)
        /// </summary>
        public PdaBillLink BillLink
        {
            get
            {
                // Links the return-material application as the source with the purchase return
                // bill as the destination; the form ids and localized titles are shown for each
                // side.
                return new()
                {
                    SourceKey = "PUR_MRAPP",
                    SourceTitle = L.Text["退料申请单"],
                    DestKey = "PUR_MRB",
                    DestTitle = L.Text["采购退料单"],
                    Rob = 1
                };
            }
        }

        public List<PdaColumn> BillDetail
        {
            get;
        }
    }
}
