/*
 * Configures a PDA scanning bill that turns a cloud production material list (PRD_PPBOM) into a
 * direct transfer bill (STK_TransferDirect). Config binds the private BillSchema, which holds
 * header and barcode grid columns and the source-to-destination link, and BillParams, which holds
 * the operation type, the stock-first mode, the rule id and extra destination-stock summary
 * fields. When a bill starts, BillDataInitialization fills today's date and a default organization
 * into the scan head. BeforeScanBarcode rejects a barcode that has no stock, or when no
 * destination stock is chosen, or when the barcode's stock and location equal the chosen
 * destination. On submit, CreateSubmitTable defines the columns and SetSubmitRowValue fills a row
 * from one summary entry, so the column names in both methods must match exactly.
 */
using Furion.FriendlyException;
using Furion.Localization;
using Magicodes.ExporterAndImporter.Core.Extension;
using Lanvirex.Application.Adapter.K3Cloud;
using Lanvirex.Application.Pda.Bill.Interface.Bill;
using Lanvirex.Application.Pda.Bill.Interface.Bill.Cloud;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Application.Pda.Dto;
using Lanvirex.Application.Pda.Enum;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;
using Newtonsoft.Json.Linq;
using System.Data;

namespace Lanvirex.Application.Pda.Bill.Model.Bill.Cloud;
/// <summary>
/// 云星空-生产用料清单-直接调拨单(PRD_PPBOM-STK_TransferDirect) 单据模型
/// </summary>
public class PdaCloudPrdPpbom_StkTransferDirectBillModel : PdaCloudBillModelBase
{
    /// <summary>
    /// Passes the service provider and the cloud interface straight to the base model; this class
    /// adds no state of its own.
    /// </summary>
    public PdaCloudPrdPpbom_StkTransferDirectBillModel(IServiceProvider serviceProvider, K3CloudInterface k3CloudInterface) : base(serviceProvider, k3CloudInterface) { }

    /// <summary>
    /// Pairs this model with its private schema and parameter types. The property initializer runs
    /// once per model instance, so each instance gets its own BillSchema and BillParams objects.
    /// </summary>
    public override PdaBillModelConfig Config { get; set; } = new PdaBillModelConfig()
    {
        BillSchema = new BillSchema(),
        BillParams = new BillParams()
    };

    /// <summary>
    /// The key holds the source and destination form ids twice: once joined by an underscore and
    /// once, in parentheses, by a hyphen. The hyphen form is the same string used as RuleId in
    /// BillParams.
    /// </summary>
    public override string Key => "PRD_PPBOM_STK_TransferDirect(PRD_PPBOM-STK_TransferDirect)";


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
        //单据体字段
        newRow["[FBillEntry].FMaterialId.FNumber"] = summaryInfo.Values.MaterialNumber;
        // Source stock and location come from the scanned barcode's own values. The destination
        // side reads the Dc* values, which BillParams adds to SummaryBillFields for this bill.
        newRow["[FBillEntry].FSrcStockId.FNumber"] = summaryInfo.Values.StockNumber;
        newRow["[FBillEntry].FSrcStockLocId.{stockLoc}.FNumber"] = summaryInfo.Values.StockLocId;
        newRow["[FBillEntry].FDestStockId.FNumber"] = summaryInfo.Values.DcStockNumber;
        newRow["[FBillEntry].FDestStockLocId.{stockLoc}.FNumber"] = summaryInfo.Values.DcStockLocId;
        // The quantity is the summary's ScanQty, not the barcode quantity. The column is typed
        // decimal, so the value must convert to decimal or the assignment throws.
        newRow["[FBillEntry].FQty"] = summaryInfo.ScanQty;
        newRow["[FBillEntry].FLot.FNumber"] = summaryInfo.Values.BatchNo;
        // A DataRow cannot hold a C# null, so missing dates are stored as DBNull. The (object)
        // cast gives both sides of ?? a common type.
        newRow["[FBillEntry].FProduceDate"] = summaryInfo.Values.ProduceDate ?? (object)DBNull.Value;
        newRow["[FBillEntry].FExpiryDate"] = summaryInfo.Values.ExpiryDate ?? (object)DBNull.Value;
        newRow["[FBillEntry].FAuxPropId.{auxProp}.FNumber"] = summaryInfo.Values.AuxPropId;
        // The serial-number sub-entity value is built by the base-class helper from this summary
        // entry.
        newRow["[FBillEntry].<FSerialSubEntity>.FSerialNo"] = GetToCloudSerialNo(summaryInfo);
        //需要配合自定义builder启用关联字段才能生效
        newRow["[FBillEntry]._SourceBillId_"] = summaryInfo.Values.SourceBillId;
        newRow["[FBillEntry]._SourceBillEntryId_"] = summaryInfo.Values.SourceBillEntryId;
        // The barcode ids gathered by the base helper for this summary are written beside the
        // source entry id. Together they tie the submitted entry back to the scans behind it.
        newRow["[FBillEntry]._RelateData_"] = GetRelateBarcodeIds(summaryInfo);
    }
    /// <summary>
    /// 创建待提交的数据表
    /// </summary>
    /// <returns></returns>
    public override DataTable CreateSubmitTable()
    {
        // Only FDate, FQty and the two date columns are given a type here; every other column
        // defaults to string. Each name must match the indexer keys in SetSubmitRowValue, because
        // an unknown column name makes the DataRow indexer throw.
        DataTable dt = new();
        dt.Columns.AddRange(new DataColumn[]
        {
            new ("FDate",typeof(DateTime)),//单据日期
            new ("[FBillEntry].FMaterialId.FNumber"),//物料代码
            new ("[FBillEntry].FSrcStockId.FNumber"),//调出仓库
            new ("[FBillEntry].FSrcStockLocId.{stockLoc}.FNumber"),//调出仓位
            new ("[FBillEntry].FDestStockId.FNumber"),//调入仓库
            new ("[FBillEntry].FDestStockLocId.{stockLoc}.FNumber"),//调入仓位
            new ("[FBillEntry].FQty",typeof(decimal)),//数量
            new ("[FBillEntry].FLot.FNumber"),//批号
            new ("[FBillEntry].FProduceDate",typeof(DateTime)),
            new ("[FBillEntry].FExpiryDate",typeof(DateTime)),
            new ("[FBillEntry].FAuxPropId.{auxProp}.FNumber"),//辅助属性
            new ("[FBillEntry].<FSerialSubEntity>.FSerialNo"),//序列号
            new ("[FBillEntry]._SourceBillId_"),//来源单据内码
            new ("[FBillEntry]._SourceBillEntryId_"),//来源单据分录内码
            new ("[FBillEntry]._RelateData_")//关联扫描条码id，与SourceBillEntryId 共同表达该分录对应扫描条码。用于校验。
        });
        return dt;
    }

    public override void BillDataInitialization(PdaBillData billData)
    {
        // Base initialization runs first, and only after it are this bill's header defaults
        // written for the same transaction id.
        base.BillDataInitialization(billData);
        long tanId = billData.TranId;
        // DateTime.Now.Date gives the server's local date with the time part set to midnight.
        SetScanHeadValue(tanId, "date", DateTime.Now.Date);

        //如果存在用户归属云组织,默认取得第一个组织数据
        List<CloudOrg> userCloudOrgs = GetUserCloudOrgs(tanId);
        // With no cloud organizations the org keys stay unset. With several, the first one in list
        // order is used. Only the in-org keys are filled, and the out-org fields shown in DestHead
        // are left alone.
        if (userCloudOrgs.Count > 0)
        {
            CloudOrg firstOrg = userCloudOrgs.First();
            SetScanHeadValue(tanId, "orgId", firstOrg.OrgId);
            SetScanHeadValue(tanId, "orgNumber", firstOrg.OrgNumber);
            SetScanHeadValue(tanId, "orgName", firstOrg.OrgName);
        }
    }

    /// <summary>
    /// Base checks run before the three transfer rules below. Example: a barcode in stock S1,
    /// location L1, with destination S1/L1 chosen is rejected; with destination S1/L2 chosen it
    /// passes, because only the full pair must differ.
    /// </summary>
    public override void BeforeScanBarcode(long tranId, BarBarcode barcode, PdaScanHead scanHead, List<PdaScanDetail> scanDetails, PdaBillStockInfo stockInfo, List<PdaBarcode> barcodeList)
    {
        base.BeforeScanBarcode(tranId, barcode, scanHead, scanDetails, stockInfo, barcodeList);
        // The string "0" is treated as missing as well as the empty string, so a barcode whose
        // stock id is zero cannot be scanned here.
        if (string.IsNullOrEmpty(barcode.StockId) || barcode.StockId == "0")
        {
            throw Oops.Bah(L.Text["[{0}]条码没有仓库信息!", barcode.Barcode]);
        }
        // A destination stock must be chosen before any barcode is scanned, in line with
        // FirstStockType.Select in BillParams.
        if (string.IsNullOrEmpty(stockInfo.StockId))
        {
            throw Oops.Bah(L.Text["请先选择调入仓库!"]);
        }
        // Stock and location are compared together. A barcode and a destination that both have a
        // null location count as equal when their stocks match.
        if (barcode.StockId == stockInfo.StockId && barcode.StockLocId == stockInfo.StockLocId)
        {
            throw Oops.Bah(L.Text["[{0}]条码仓库不能和调入仓库一致!", barcode.Barcode]);
        }
    }

    /// <summary>
    /// 单据参数
    /// </summary>
    private class BillParams : PdaCloudBillModelParams
    {
        /// <summary>
        /// The operation type is BarOpType.Stock and the destination stock is selected up front.
        /// RuleId repeats the hyphenated source-destination pair used by BillLink.
        /// </summary>
        public BillParams()
        {
            OpType = BarOpType.Stock;
            FirstStockType = FirstStockType.Select;
            RuleId = "PRD_PPBOM-STK_TransferDirect";

            // AddRange appends the six destination-stock fields to the list the base parameters
            // already hold. This puts the Dc* values into the summary for SetSubmitRowValue to
            // read.
            SummaryBillFields.AddRange(new List<PdaSummaryBillField>
            {
                new(){ FieldName = "DcStockId"},
                new(){ FieldName = "DcStockNumber"},
                new(){ FieldName = "DcStockName"},
                new(){ FieldName = "DcStockLocId"},
                new(){ FieldName = "DcStockLocNumber"},
                new(){ FieldName = "DcStockLocName"},
            });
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
            // Each call builds a new list, so changes made to a returned list are not kept for the
            // next call.
            get
            {
                return new List<PdaColumn>(){
                    new ()
                    {
                        // Both organization columns are read-only lookups on ORG_Organizations.
                        // This one maps FID, FNumber and FName into the OutOrg fields of the scan
                        // head, and the next one maps them into the Org fields.
                        Fieldname = "outOrgName",
                        Caption = L.Text["调出组织"],
                        Type = "lookup",
                        Readonly = true,
                        IsShow = true,
                        Lookup = new ()
                        {
                            LookupKey = "ORG_Organizations",
                            LookupDataKey = "ScanHead.OutOrgName",
                            LookupMappings = new List<PdaLookupMapping>()
                            {
                                new (nameof(PdaScanHead.OutOrgId),$"FID"),
                                new (nameof(PdaScanHead.OutOrgNumber),$"FNumber"),
                                new (nameof(PdaScanHead.OutOrgName),$"FName")
                            }
                        }
                    },
                    new ()
                    {
                        Fieldname = "orgName",
                        Caption = L.Text["调入组织"],
                        Type = "lookup",
                        Readonly = true,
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
                    }
                };
            }
        }

        public List<PdaColumn> Barcode
        {
            get
            {
                // The stockName and dcStockName lookups both read from BD_StockStockLoc and pull
                // the same six stock and location fields. The first writes them to the barcode's
                // own stock fields and the second to its Dc* fields. Both location columns are
                // read-only and are filled through these mappings. The hidden id column carries
                // the barcode's internal id.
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
                        Caption = L.Text["调出仓库名称"],
                        Type = "lookup",
                        Readonly = false,
                        IsShow = true,
                        Lookup = new()
                        {
                            LookupKey = "BD_StockStockLoc",
                            LookupDataKey = $"BarcodeList.{nameof(PdaScanDetail.StockName)}",
                            LookupMappings = new List<PdaLookupMapping>()
                            {
                                new (nameof(PdaScanDetail.StockId),$"{nameof(PdaScanDetail.StockId)}"),
                                new (nameof(PdaScanDetail.StockNumber),$"{nameof(PdaScanDetail.StockNumber)}"),
                                new (nameof(PdaScanDetail.StockName),$"{nameof(PdaScanDetail.StockName)}"),
                                new (nameof(PdaScanDetail.StockLocId),$"{nameof(PdaScanDetail.StockLocId)}"),
                                new (nameof(PdaScanDetail.StockLocNumber),$"{nameof(PdaScanDetail.StockLocNumber)}"),
                                new (nameof(PdaScanDetail.StockLocName),$"{nameof(PdaScanDetail.StockLocName)}"),
                            }
                        },
                    },
                    new()
                    {
                        Fieldname = "stockLocName",
                        Caption = L.Text["调出仓位名称"],
                        Type = "string",
                        Readonly = true,
                        IsShow = true,
                        Lookup = null,
                    },

                    new()
                    {
                        Fieldname = "dcStockName",
                        Caption = L.Text["调入仓库名称"],
                        Type = "lookup",
                        Readonly = false,
                        IsShow = true,
                        Lookup = new()
                        {
                            LookupKey = "BD_StockStockLoc",
                            LookupDataKey = $"BarcodeList.{nameof(PdaScanDetail.DcStockName)}",
                            LookupMappings = new List<PdaLookupMapping>()
                            {
                                new (nameof(PdaScanDetail.DcStockId),$"{nameof(PdaScanDetail.StockId)}"),
                                new (nameof(PdaScanDetail.DcStockNumber),$"{nameof(PdaScanDetail.StockNumber)}"),
                                new (nameof(PdaScanDetail.DcStockName),$"{nameof(PdaScanDetail.StockName)}"),
                                new (nameof(PdaScanDetail.DcStockLocId),$"{nameof(PdaScanDetail.StockLocId)}"),
                                new (nameof(PdaScanDetail.DcStockLocNumber),$"{nameof(PdaScanDetail.StockLocNumber)}"),
                                new (nameof(PdaScanDetail.DcStockLocName),$"{nameof(PdaScanDetail.StockLocName)}"),
                            }
                        },
                    },
                    new()
                    {
                        Fieldname = "dcStockLocName",
                        Caption = L.Text["调入仓位名称"],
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
                // Links the production material list as the source with the direct transfer bill
                // as the destination; the form ids and localized titles are shown for each side.
                return new()
                {
                    SourceKey = "PRD_PPBOM",
                    SourceTitle = L.Text["生产用料清单"],
                    DestKey = "STK_TransferDirect",
                    DestTitle = L.Text["直接调拨单"],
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
