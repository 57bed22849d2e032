/*
 * Runs a handheld bill that turns a K3Cloud production order into a production report, then prints
 * barcodes for the reported quantity. Initialization fills the barcode-rule choices.
 * BillDataInitialization and AfterSetSourceInfo fill the scan head from earlier temp data, the
 * user's saved config and the order's material record, and setting "mpq" also copies that quantity
 * into the first scan detail. Submit builds report rows from the head's "mpq", checks the
 * materials, saves (and optionally audits) in K3Cloud, then builds barcodes from the saved bill,
 * renders the chosen report template and returns one image per rendered page. CustomSubmit later
 * renders the same barcode ids again as a PDF download.
 */
using Admin.NET.Core;
using Furion;
using Furion.DependencyInjection;
using Furion.FriendlyException;
using Furion.UnifyResult;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Lanvirex.Application.Adapter.K3Cloud;
using Lanvirex.Application.Erp.Barcode.Dto;
using Lanvirex.Application.Model;
using Lanvirex.Application.Model.Dto;
using Lanvirex.Application.Pda.Bill.Interface.Bill;
using Lanvirex.Application.Pda.Bill.Interface.Bill.Cloud;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Application.Pda.Dto;
using Lanvirex.Application.Pda.Enum;
using Lanvirex.Application.Pda.Helper;
using Lanvirex.Application.Pda.Interface;
using Lanvirex.Application.Pda.Proxy;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;
using SqlSugar;
using Stimulsoft.Report;
using Stimulsoft.Report.Export;
using System.Data;
using System.IO;
using Yitter.IdGenerator;
using QueryType = Lanvirex.Application.Adapter.K3Cloud.QueryType;

namespace Lanvirex.Application.Pda.Bill.Model.Bill.Cloud;

public class PdaCloudPrdMo_PrdMORPTBillModel : PdaCloudBillModelBase
{
    public override FirstStockType FirstStockType { get; } = FirstStockType.NoStock;

    /// <summary>
    /// Each model holds one Schema instance; Initialization rewrites the options of its barcodeRule
    /// column, and the other methods read the head fields it declares.
    /// </summary>
    public override IPdaBillSchema BillSchema { get; } = new Schema();

    public PdaCloudPrdMo_PrdMORPTBillModel(IServiceProvider serviceProvider, K3CloudInterface k3CloudInterface) : base(serviceProvider, k3CloudInterface)
    {
    }

    /// <summary>
    /// Key combines both form ids with the conversion rule id that RuleId returns.
    /// </summary>
    public override string Key => "PRD_MO_PRD_MORPT(PRD_MO2MORPT)";

    public override string RuleId => "PRD_MO2MORPT";

    public override BarOpType OpType => default;

    /// <summary>
    /// Both properties resolve from the service provider on every access, so K3CloudClient calls
    /// GetK3CloudClient again each time it is used.
    /// </summary>
    private BarBarcodeCodeRuleService CodeRuleService => App.GetService<BarBarcodeCodeRuleService>(_serviceProvider);
    private K3CloudClient K3CloudClient => App.GetService<K3CloudInterface>(_serviceProvider).GetK3CloudClient();

    /// <summary>
    /// Fills a report row from a summary rather than a single scan detail: quantities come from the
    /// summary's ScanQty, and serial numbers and related barcode ids come from the base helpers.
    /// Submit in this class uses SetMakeSubmitRowValue instead.
    /// </summary>
    public override void SetSubmitRowValue(PdaBillData billData, DataRow newRow, PdaScanHead scanHead, PdaSummaryInfo summaryInfo)
    {
        newRow["FDate"] = scanHead.Date ?? (object)DBNull.Value;
        newRow["[FENTITY].FMaterialId.FNumber"] = summaryInfo.Values.MaterialNumber;

        // The qualified quantity is written only when FCheckProduct converts to false; otherwise
        // the column stays DBNull.
        if (!Convert.ToBoolean(summaryInfo.Values["FCheckProduct"]))
        {
            newRow["[FENTITY].FQuaQty"] = summaryInfo.ScanQty;
        }
        
        newRow["[FENTITY].FFinishQty"] = summaryInfo.ScanQty;
        newRow["[FENTITY].FLot.FNumber"] = summaryInfo.Values.BatchNo;
        newRow["[FENTITY].FProduceDate"] = summaryInfo.Values.ProduceDate ?? (object)DBNull.Value;
        newRow["[FENTITY].FExpiryDate"] = summaryInfo.Values.ExpiryDate ?? (object)DBNull.Value;
        newRow["[FENTITY].<FSerialSubEntity>.FSerialNo"] = GetToCloudSerialNo(summaryInfo);
        newRow["[FENTITY]._SourceBillId_"] = summaryInfo.Values.SourceBillId;
        newRow["[FENTITY]._SourceBillEntryId_"] = summaryInfo.Values.SourceBillEntryId;
        newRow["[FENTITY]._RelateData_"] = GetRelateBarcodeIds(summaryInfo);
    }

    /// <summary>
    /// Both row-filling methods write into these columns by exact name, so renaming a column here
    /// means renaming it there too, or the DataRow indexer throws.
    /// </summary>
    public override DataTable CreateSubmitTable()
    {
        var table = new DataTable();
        table.Columns.AddRange(new DataColumn[]
        {
                new DataColumn("FDate",typeof(DateTime)),
                new DataColumn("[FENTITY].FMaterialId.FNumber"),
                new DataColumn("[FENTITY].FQuaQty",typeof(decimal)),
                new DataColumn("[FENTITY].FFinishQty",typeof(decimal)),
                new DataColumn("[FENTITY].FLot.FNumber"),
                new DataColumn("[FENTITY].FProduceDate",typeof(DateTime)),
                new DataColumn("[FENTITY].FExpiryDate",typeof(DateTime)),
                new DataColumn("[FENTITY].<FSerialSubEntity>.FSerialNo"),
                new DataColumn("[FENTITY]._SourceBillId_"),
                new DataColumn("[FENTITY]._SourceBillEntryId_"),
                new DataColumn("[FENTITY]._RelateData_"),
        });
        return table;
    }

    public override void BillDataInitialization(PdaBillData billData)
    {
        base.BillDataInitialization(billData);
        billData.DataShow.CellAttributes.Add(new PdaCellAttributes("stock", true, false));
        
        // Submit saves temp data when the order is not yet fully reported. In that case the order
        // is reloaded by its source id, and the previous template and rule are put back so the
        // user can keep printing without choosing again.
        var beforeData = billData.GetTempData();
        if (beforeData != null)
        {
            SelectLookupData(billData.TranId, "PRD_MO_PRD_MORPT", beforeData.ScanHead.SourceBillId, "SourceInfo", QueryType.Id);
            
            //重置模板
            SetScanHeadValue(billData.TranId, "ReportTemplateId", beforeData.ScanHead["ReportTemplateId"]);
            SetScanHeadValue(billData.TranId, "ReportTemplateNumber", beforeData.ScanHead["ReportTemplateNumber"]);
            SetScanHeadValue(billData.TranId, "ReportTemplate", beforeData.ScanHead["ReportTemplate"]);

            //编码规则
            SetScanHeadValue(billData.TranId, "barcodeRule", beforeData.ScanHead["barcodeRule"]);
        }
        else
        {
            // Without earlier data the report quantity starts at 0; through the SetScanHeadValue
            // override this also zeroes the first scan detail's ScanQty if one exists.
            SetScanHeadValue(billData.TranId, "mpq", 0);
        }
        
        SetScanHeadValue(billData.TranId, "date", DateTime.Now.Date);
        // If the schema has no barcodeRule column the method returns here, before the dpi field is
        // set.
        var deskBarcodeRule = BillSchema.DestHead.FirstOrDefault(r => r.Fieldname.Equals("barcodeRule",StringComparison.OrdinalIgnoreCase));
        if(deskBarcodeRule is null) return;

        // Picks the first option whose display text equals the production-order label and stores
        // its key (for example codeRuleId_5); when such an option exists it replaces the rule
        // restored from temp data above.
        foreach (var option in deskBarcodeRule.Options.Where(option => option.Value == "生产订单"))
        {
            SetScanHeadValue(billData.TranId, "barcodeRule", option.Key);
            break;
        }

        // The dpi saved by the last successful Submit is reused; with no saved value it falls back
        // to 203, the lowest choice in the dpi column.
        var result = GetUserConfig<PdaCloudPrdMo_PrdMORPTBillModelUserConfig>();
        if (result.Result is not null && !string.IsNullOrEmpty(result.Result.Dpi))
        {
            SetScanHeadValue(billData.TranId, "dpi", result.Result.Dpi);
        }
        else
        {
            SetScanHeadValue(billData.TranId, "dpi", "203");
        }
    }

    public override void Initialization()
    {
        base.Initialization();
        // FCheckProduct is added to the summary fields so summaries and details carry the flag
        // that the row-filling methods test before setting the qualified quantity.
        SummaryBillFields.AddRange(new List<PdaSummaryBillField>
        {
            new()
            {
                FieldName = "FCheckProduct"
            }
        });

        // Loads the code rules for the production report barcode function as one page of up to
        // 100000 and blocks on the result; only rules whose PropertyName is Barcode, ignoring
        // case, become options.
        var codeRules = CodeRuleService.PageAsync(new BarBarcodeCodeRuleInput
        {
            FuncKey = "K3CloudPrdMoRptService",
            PageSize = 100000
        }).Result.Items.ToList();
        codeRules = codeRules.Where(r => r.PropertyName.Equals("Barcode", StringComparison.OrdinalIgnoreCase)).ToList();
        var deskBarcodeRule = BillSchema.DestHead.FirstOrDefault(r => r.Fieldname.Equals("barcodeRule", StringComparison.OrdinalIgnoreCase));
        if (deskBarcodeRule is null) return;
        // The options are cleared before being refilled, so calling Initialization again keeps no
        // stale rules; each key is codeRuleId_ plus the rule id and each value is the rule's name,
        // which may be null.
        deskBarcodeRule.Options = [];
        codeRules.ForEach(r => deskBarcodeRule.Options.Add($"codeRuleId_{r.CodeRuleId}", r.CodeRule?.Name));
    }

    /// <summary>
    /// Runs after the source production order is loaded. From the order's material it takes the
    /// minimum package quantity, which becomes the default report quantity, plus an image flag and
    /// a template name that preselects the report template.
    /// </summary>
    public override void AfterSetSourceInfo(PdaBillData billData, DataTable headTable, DataTable detailTable)
    {
        base.AfterSetSourceInfo(billData, headTable, detailTable);
        // With no detail rows there is no material to look up, so the head is left unchanged.
        if(detailTable.Rows.Count <= 0) return;
        //包装数量
        var materialId = detailTable.Rows[0]["MaterialId"];
        // Looks up the material by the id in the first detail row; the custom decimal field is
        // aliased to PackageMinQty.
        var materialData =  K3CloudClient.QueryBillData(new QueryBillParam
        {
            FormId = "BD_MATERIAL",
            FieldKeys = ["FIncreaseQty","F_asdf_Decimal3 AS PackageMinQty"],
            Filters =
            [
                new QueryFilter
                {
                    FieldKey = "FMaterialId",
                    Op = QueryType.Equals,
                    Value = materialId,
                }
            ]
        }).GetAwaiter().GetResult();

        if (materialData.Count <= 0) return;
        
        var packageMinQty = materialData[0]["PackageMinQty"];
        // The same value goes into the read-only ERP package field and into mpq; setting mpq also
        // sets the first scan detail's ScanQty, so a package quantity of 50 shows 50 in both
        // places.
        SetScanHeadValue(billData.TranId, "FIncreaseQty", packageMinQty);
        SetScanHeadValue(billData.TranId, "mpq", packageMinQty);
        
        //图片
        var materialNumber = billData.ScanDetails[0].MaterialNumber;
        // The second lookup goes by the first scan detail's material number, with an extra
        // FMaterialId filter against #FMasterId, and reads the image and the template-name text
        // field.
        var materialDatas = K3CloudInterface.GetK3CloudClient().QueryBillData(new QueryBillParam
        {
            FormId = "BD_MATERIAL",
            FieldKeys = ["FNumber", "FImage1", "F_asdf_Text_ca9"],
            Filters =
            [
                new QueryFilter
                {
                    FieldKey = "FNumber",
                    Op = QueryType.Equals,
                    Value = materialNumber
                },
                new QueryFilter
                {
                    FieldKey = "FMaterialId",
                    Op = QueryType.Equals,
                    Value = "#FMasterId"
                }
            ]
        }).GetAwaiter().GetResult();

        if (materialDatas.Count is 0) return;

        // The head holds only a has-image or no-image label; the image data itself is kept in
        // ExtendArgs under "images".
        if (string.IsNullOrEmpty(materialDatas[0]["FImage1"]?.ToString() ?? ""))
        {
            SetScanHeadValue(billData.TranId,"previewMaterialBmp","无图片");
        }
        else
        {
            SetScanHeadValue(billData.TranId,"previewMaterialBmp","有图片");
            billData.ExtendArgs["images"] =  materialDatas[0]["FImage1"];
        }
        
        //报表模板
        var templateNumber = materialDatas[0]["F_asdf_Text_ca9"]?.ToString() ?? "";
        // If the material has no template name, the template already on the head stays.
        if (string.IsNullOrEmpty(templateNumber)) return;
        
        var sqlSugarRepository = App.GetService<SqlSugarRepository<SysReportTemplate>>(_serviceProvider);
        // Templates are matched by name and by this function key, so a template with the same name
        // under another function is not picked.
        const string funcKey = "K3CloudPrdMoRptService~barcode";
        var template = sqlSugarRepository.Change<SysReportTemplate>().AsQueryable()
            .Where(r => r.Name == templateNumber && r.FuncKey == funcKey).First();
        
        if (template is not null)
        {
            SetScanHeadValue(billData.TranId, "ReportTemplateId", template.Id);
            SetScanHeadValue(billData.TranId, "ReportTemplateNumber", template.Number);
            SetScanHeadValue(billData.TranId, "ReportTemplate", template.Name);
        }
    }

    /// <summary>
    /// Template and barcode rule are both checked before anything is built, because the barcode
    /// build and the print after the save need them; a missing one stops the report from being
    /// saved at all.
    /// </summary>
    public override string Submit(long tranId, PdaBillData billData, bool isRepeat, ExtensionObject properties)
    {
        var reportTemplateId = billData.ScanHead["ReportTemplateId"]?.ToString() ?? "";
        if(string.IsNullOrEmpty(reportTemplateId)) throw Oops.Bah("请选择打印模板 ");
        var numberRule = billData.ScanHead["barcodeRule"]?.ToString() ?? "";
        if (string.IsNullOrEmpty(numberRule)) throw Oops.Bah("请选择条码规则 ");
        
        // Each scan detail yields one candidate row filled from the head's mpq; rows rejected by
        // ValidateSubmitRowBeforeAdd are dropped, and if none remain the submit fails.
        var submitDataTable = CreateSubmitTable();
        foreach (var detail in billData.ScanDetails)
        {
            var newRow = submitDataTable.NewRow();
            SetMakeSubmitRowValue(billData, newRow, billData.ScanHead, detail);
            if (ValidateSubmitRowBeforeAdd(newRow))
            {
                submitDataTable.Rows.Add(newRow);
            }
        }

        if (submitDataTable.Rows.Count <= 0) throw Oops.Bah("没有提交的明细!");

        // All disabled or unaudited materials are reported together in one comma-joined error,
        // before anything is saved.
        var cantUseMaterialError = CheckMaterialCanUse(tranId, submitDataTable);
        if (cantUseMaterialError.Count > 0) throw Oops.Bah(string.Join(",", cantUseMaterialError) ?? "");

        Logger.LogInformation($"SourceKey:{BillSchema.BillLink.SourceKey} - DestKey:{BillSchema.BillLink.DestKey} - Rob:{BillSchema.BillLink.Rob}");
        Logger.LogInformation(JsonConvert.SerializeObject(submitDataTable) ?? "");

        // An ErrCode of 0 from the save means success; the audit runs only then and only when
        // IsAutoAudit is on, and its message plus the new bill id are appended to the save
        // message.
        var operater = OnHandleSave(tranId, submitDataTable, null);

        if (operater.ErrCode == 0 && IsAutoAudit)
        {
            var auditOperater = HandleAudit(tranId, operater);
            operater.Message = operater.Message + ";" + auditOperater.Message + "单据Id:" + operater.InterId;
        }

        // All barcode and print work happens only after a successful save, and it uses
        // operater.InterId as the saved bill's id.
        if (operater.ErrCode == 0)
        {
            //生成条码
            if (!billData.ScanDetails.All(r => r.ScanQty >= r.Qty))
            {
                // If any detail is still below its order quantity the bill is kept as temp data
                // for the next BillDataInitialization. For example, ScanQty 50 against Qty 200
                // keeps it, while every detail at or above Qty clears it.
                billData.SaveTempData();
            }
            else
            {
                billData.ResetTempData();
            }

            // Stores the chosen dpi as this user's default for the next initialization; the call
            // blocks until it finishes.
            SetUserConfig(new PdaCloudPrdMo_PrdMORPTBillModelUserConfig
            {
                Dpi = billData.ScanHead["dpi"]?.ToString() ?? ""
            }).GetAwaiter().GetResult();
            
            // The cached bill and temp store are removed here, but the in-memory billData is still
            // read below for the shift, lot and version values.
            PdaCacheService.DelBillData(tranId);
            PdaCacheService.DeleteTempStore(tranId);
            var barModelController = App.GetService<BarModelController>(_serviceProvider);
            // Prepares barcode data for the saved report bill by its id; the barcodes read back
            // after BuildAsync are the ones recorded from this data.
            var barcodes = barModelController.NewBarcodeAsync("BarK3CloudPrdMoRptModel",
                    JObject.FromObject(new ErpNewBarcodeInput
                    {
                        ComboIds = [new ErpComboId { Id = operater.InterId ?? "" }]
                    })
            ).Result;
            //填充批次
            FillLotAsync(billData.ScanDetails).GetAwaiter().GetResult();
            // FillLotAsync has already run at this point, so FHeadSelfJ0198BatchNo is set on the
            // details before it is copied. Every barcode takes its values from the first scan
            // detail only.
            foreach (var barcode in barcodes)
            {
                var scanDetail = billData.ScanDetails[0];
                barcode.FWorkGroupId = scanDetail["F_asdf_Combo"]?.ToString() ?? "";
                // Shift code 1 maps to the day-shift label, 2 to the night-shift label, and any
                // other value to an empty string; FWorkGroupId keeps the raw code.
                barcode.FWorkGroupNumber = (scanDetail["F_asdf_Combo"]?.ToString() ?? "") == "1" ? "白班" : (scanDetail["F_asdf_Combo"]?.ToString() ?? "") == "2" ? "晚班" : "";
                barcode.FWorkGroupName = (scanDetail["F_asdf_Combo"]?.ToString() ?? "") == "1" ? "白班" : (scanDetail["F_asdf_Combo"]?.ToString() ?? "") == "2" ? "晚班" : "";
                barcode.FHeadSelfJ0198 = scanDetail["F_SBRV_Base"]?.ToString() ?? "";
                barcode.FHeadSelfJ0198Number = scanDetail["F_SBRV_BaseNumber"]?.ToString() ?? "";
                barcode.FHeadSelfJ0198Name = scanDetail["F_SBRV_BaseName"]?.ToString() ?? "";
                barcode.FHeadSelfJ0198BatchNo = scanDetail["FHeadSelfJ0198BatchNo"]?.ToString() ?? "";
                barcode.Version = scanDetail["Version"]?.ToString() ?? ""; 
                // An empty FNoStockInQty becomes 0; any other value must convert to decimal, or
                // the submit throws after the bill has already been saved.
                barcode.FNoStockInQty = string.IsNullOrEmpty(scanDetail["FNoStockInQty"]?.ToString() ?? "") ? 0 : Convert.ToDecimal(scanDetail["FNoStockInQty"]); 
                // Barcode holds the selected rule key, for example codeRuleId_5, when the list is
                // passed to BuildAsync.
                barcode.Barcode = numberRule;
            }

            // BuildAsync returns a build transaction id, and the barcodes it created are read back
            // by that id, so the printed ids and texts are the stored ones.
            var buildTranId = barModelController.BuildAsync(new BarModelControllerBuildInput()
            {
                Key = "BarK3CloudPrdMoRptModel",
                Barcodes = barcodes
            }).Result;
            var createdBarcodes = App.GetService<SqlSugarRepository<BarBarcode>>(_serviceProvider).AsQueryable()
                .Where(r => r.BuildTranId == buildTranId).ToList();

            var sysReportTemplateService = App.GetService<SysReportTemplateService>(_serviceProvider);
            // Ids are passed to the report as strings; the same list goes back to the client so
            // CustomSubmit can print these barcodes again.
            var ids = createdBarcodes.Select(r => r.Id + "").ToList();
            //打印起来
            StiReport report = sysReportTemplateService.GetReport(
                Convert.ToInt64(reportTemplateId), typeof(BarBarcodeService).AssemblyQualifiedName, ids).Result;
            report.Render();
                    
            List<string> base64s = [];
            var service = new StiPngExportService();
            var dpi  = Convert.ToInt32(billData.ScanHead["dpi"]);
            // Each rendered page is exported on its own, with pageIndex + 1 as the page number, at
            // the head's dpi; three rendered pages give three base64 images in page order.
            for (var pageIndex= 0; pageIndex < report.RenderedPages.Count; pageIndex++)
            {
                var stream = new MemoryStream();
                var settings = new StiPngExportSettings()
                {
                    PageRange = new StiPagesRange(pageIndex + 1),
                    ImageResolution = dpi
                };
                service.ExportImage(report, stream, settings);
                stream.Seek(0, SeekOrigin.Begin);
                // The PNG bytes go through PdaHelper.GetBitmapData before base64 encoding, so the
                // client receives that helper's output.
                var base64 = Convert.ToBase64String(PdaHelper.GetBitmapData(stream.ToArray()));
                base64s.Add(base64);
            }
            // The images, ids, a confirmation title listing the barcode texts, and the template id
            // go out through UnifyContext with code P999; the method still returns the save
            // message.
            UnifyContext.Fill(new PdaExtrasRestfulResult<Dictionary<string, object>>
            {
                Code = (int)PdaRestfulCode.P999,
                Data = new Dictionary<string, object>
                {
                    {"img64s", base64s},
                    {"ids", ids},
                    {"titleMsg","已生成条码["+string.Join(",", createdBarcodes.Select(r => r.Barcode)) + "],确认打印"},
                    {"templateId", reportTemplateId}
                },
                Timestamp = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds()
            });
        }

        return operater.Message ?? "";
    }

    /// <summary>
    /// 检查物料禁用 未审核
    /// </summary>
    private List<string> CheckMaterialCanUse(long tranId,DataTable submitTable)
    {
        // Collects the material number of every submit row, duplicates included, and queries those
        // materials with the #FMasterId filter on FMATERIALID. One material can add two messages:
        // one when FForbidStatus is B and one when FDocumentStatus is not C. An empty list lets
        // Submit continue.
        var materialNumberList = submitTable.AsEnumerable().Select(r => r["[FENTITY].FMaterialId.FNumber"]?.ToString() ?? "").ToList();

        var data = App.GetService<K3CloudInterface>(_serviceProvider).GetK3CloudClient().QueryBillData(new QueryBillParam
        {
            FormId = "BD_MATERIAL",
            FieldKeys = ["FForbidStatus", "FDocumentStatus", "FNumber", "FName"],
            Filters =
            [
                new QueryFilter("FMATERIALID", QueryType.Equals, "#FMasterId", ""),
                new QueryFilter("FNumber", QueryType.StdIn, materialNumberList, ""),
            ]
        }).Result;

        var messageList = new List<string>();
        foreach(var row in data)
        {
            if ((row["FForbidStatus"]?.ToString() ?? "") == "B")
            {
                messageList.Add($"物料[{row["FNumber"]}]已禁用");
            }

            if ((row["FDocumentStatus"]?.ToString() ?? "") != "C")
            {
                messageList.Add($"物料[{row["FNumber"]}]未审核");
            }
        }

        return messageList;
    }

    /// <summary>
    /// Submit calls this for each scan detail. Both quantity columns take the head's mpq, not the
    /// detail's own quantity, so with mpq 50 every row reports 50 finished. The qualified quantity
    /// is set only when the detail's FCheckProduct converts to false, and this method writes no
    /// serial or related-data column itself.
    /// </summary>
    protected override void SetMakeSubmitRowValue(PdaBillData billData, DataRow newRow, PdaScanHead scanHead, PdaScanDetail detail)
    {
        base.SetMakeSubmitRowValue(billData, newRow, scanHead, detail);
        newRow["FDate"] = scanHead.Date ?? (object)DBNull.Value;
        newRow["[FENTITY].FMaterialId.FNumber"] = detail.MaterialNumber;

        if (!Convert.ToBoolean(detail["FCheckProduct"]))
        {
            // A null mpq converts to 0; text that is not a number throws.
            newRow["[FENTITY].FQuaQty"] = Convert.ToDecimal(scanHead["mpq"]);
        }

        newRow["[FENTITY].FFinishQty"] = Convert.ToDecimal(scanHead["mpq"]);
        newRow["[FENTITY].FLot.FNumber"] = detail.BatchNo;
        newRow["[FENTITY].FProduceDate"] = detail.ProduceDate ?? (object)DBNull.Value;
        newRow["[FENTITY].FExpiryDate"] = detail.ExpiryDate ?? (object)DBNull.Value;
        newRow["[FENTITY]._SourceBillId_"] = detail.SourceBillId;
        newRow["[FENTITY]._SourceBillEntryId_"] = detail.SourceBillEntryId;
    }

    /// <summary>
    /// Every head write goes to the base first. Only for the exact, case-sensitive name mpq, the
    /// cached bill's first scan detail then gets the same value as ScanQty, which keeps Submit's
    /// completeness check in step with the report quantity; other details are untouched.
    /// </summary>
    public override void SetScanHeadValue(long tranId, string fieldName, object value)
    {
        base.SetScanHeadValue(tranId, fieldName, value);
        if (fieldName.Equals("mpq"))
        {
            var billData = App.GetService<PdaCacheService>(_serviceProvider).GetBillData(tranId);
            if (billData.ScanDetails.Count > 0)
            {
                // A null value converts to 0; text that is not a number throws.
                billData.ScanDetails[0].ScanQty = Convert.ToDecimal(value);
            }
        }
    }

    /// <summary>
    /// Renders earlier barcodes again as a PDF. The payload must hold templateId and ids, with ids
    /// as JSON array text; a missing key fails at the dictionary lookup, and an empty or
    /// non-numeric templateId fails at Convert.ToInt64.
    /// </summary>
    public override object CustomSubmit(long tranId, string key, object? json)
    {
        var jsonStr = (json?.ToString() ?? "");
        var jsonDic = JsonConvert.DeserializeObject<Dictionary<string, object>>(jsonStr);
        var templateId = jsonDic["templateId"]?.ToString() ?? ""; 
        var ids  = JsonConvert.DeserializeObject<List<string>>(jsonDic["ids"]?.ToString() ?? "");
        if (ids is null || ids.Count <= 0) throw Oops.Bah("数据错误,没有条码内码");
        // Ids are compared as text against the barcode Id, so each one is trimmed and stripped of
        // CR and LF before matching.
        ids = ids.Select(r => r.Trim().Replace("\r", "").Replace("\n", "")).ToList();
        // Ids with no stored barcode drop out here, so the report gets only the ids that matched.
        var barcodes = App.GetService<SqlSugarRepository<BarBarcode>>(_serviceProvider).AsQueryable()
            .Where(r => ids.Contains(r.Id + "")).ToList();
        var sysReportTemplateService = App.GetService<SysReportTemplateService>(_serviceProvider);
        StiReport report = sysReportTemplateService.GetReport(
            Convert.ToInt64(templateId), typeof(BarBarcodeService).AssemblyQualifiedName, barcodes.Select(r => r.Id + "").ToList()).Result;
        report.Render();
        
        //导出pdf
        var fileStream = new MemoryStream();
        // The PDF is written to memory and rewound so the FileStreamResult reads it from the
        // start; the file name joins the report file name with a yyyyMMddHHmmss timestamp.
        report.ExportDocument(StiExportFormat.Pdf, fileStream);
        fileStream.Seek(0, SeekOrigin.Begin);
        return new FileStreamResult(fileStream, "application/octet-stream") {
            FileDownloadName = $"{report.ReportFile}_{DateTime.Now:yyyyMMddHHmmss}.pdf"
        };
    }

    /// <summary>
    /// Fills FHeadSelfJ0198BatchNo on each detail from a single query to the custom form, matching
    /// the detail's F_SBRV_Base against the form's FID as text. Details without a match keep their
    /// value, and when several rows share an FID the first one wins.
    /// </summary>
    private async Task FillLotAsync(List<PdaScanDetail> scanDetails)
    {
        var result = await K3CloudInterface.GetK3CloudClient().QueryBillData(new QueryBillParam
        {
            FormId = "kbb874c83239f4b93961676ed0e53906e",
            FieldKeys = ["F_asdf_Text", "FID AS FID"],
            Filters =
            [
                new QueryFilter
                {
                    FieldKey = "FID",
                    Op = QueryType.StdIn,
                    Value = scanDetails.Select(r => r["F_SBRV_Base"]?.ToString() ?? "").ToList()
                }
            ]
        });

        foreach (var detail in scanDetails)
        {
            var v =  detail["F_SBRV_Base"]?.ToString() ?? "";
            var ret = result.FirstOrDefault(r => (r["FID"]?.ToString() ?? "") == v);
            if (ret is not null)
            {
                detail["FHeadSelfJ0198BatchNo"] = ret["F_asdf_Text"];
            }
        }
    }

    /// <summary>
    /// Only the previewMaterialBmp lookup is handled here; all other keys go to the base. It needs
    /// a cached bill whose first scan detail has a material number, otherwise the user is asked to
    /// pick a production order first.
    /// </summary>
    public override List<PdaLookupOutput> QueryLookupData(long tranId, string lookupKey, string lookupValue)
    {
        if (lookupKey.Equals("previewMaterialBmp"))
        {
            var billData = App.GetService<PdaCacheService>(_serviceProvider).GetBillData(tranId);
            if(billData.ScanDetails.Count <= 0) throw Oops.Bah("请先选择生产订单");
            var materialNumber = billData.ScanDetails[0].MaterialNumber;
            if (string.IsNullOrEmpty(materialNumber)) throw Oops.Bah("请先选择生产订单");
            var queryResults = K3CloudInterface.GetK3CloudClient().QueryBillData(new QueryBillParam
            {
                FormId = "BD_MATERIAL",
                FieldKeys = ["FNumber", "FImage1"],
                Filters =
                [
                    new QueryFilter
                    {
                        FieldKey = "FNumber",
                        Op = QueryType.Equals,
                        Value = materialNumber
                    },
                    new QueryFilter
                    {
                        FieldKey = "FMasterId",
                        Op = QueryType.IsNotNull,
                        Value = "#MaterialId"
                    }
                ]
            }).GetAwaiter().GetResult();

            // When no material is found an empty list comes back with no message, while a found
            // material without an image throws.
            if (queryResults.Count <= 0) return [];

            var image64 = queryResults[0]["FImage1"]?.ToString() ?? "";
            if (string.IsNullOrEmpty(image64)) throw Oops.Bah("没有物料图片");
            
            // The image travels in the unified result with code 203, and the returned list stays
            // empty.
            UnifyContext.Fill(new PdaExtrasRestfulResult<string>()
            {
                Code = 203,
                Data = image64,
                Timestamp = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds()
            });
            return [];
        }
        
        return base.QueryLookupData(tranId, lookupKey, lookupValue);
    }

    /// <summary>
    /// Declares the head, barcode and link layout. The reportTemplate lookup maps Id, Number and
    /// Name into ReportTemplateId, ReportTemplateNumber and ReportTemplate, the head keys that
    /// Submit and BillDataInitialization use.
    /// </summary>
    class Schema : IPdaBillSchema
    {
        public List<PdaColumn> BillDetail { get; }
        /// <summary>
        /// barcodeRule starts with no options until Initialization fills them. dpi offers 203, 300
        /// and 600, and the stored text is parsed with Convert.ToInt32 at print time.
        /// </summary>
        public List<PdaColumn> DestHead { get; set; } =
        [
            new() { Fieldname = "orgName", Caption = "组织", Type = "string", Readonly = true, IsShow = true, FieldDataKey = "ScanHead.OrgName" },
            new() { Fieldname = "date", Caption = "日期", Type = "date", Readonly = false, IsShow = true , FieldDataKey = "ScanHead.Date"},
            new() { Fieldname = "fIncreaseQty", Caption = "Erp最小包装量", Type = "string", Readonly = true, IsShow = true, FieldDataKey = "ScanHead.FIncreaseQty" },
            new() { Fieldname = "mpq", Caption = "汇报数量", Type = "number", Readonly = false, IsShow = true, FieldDataKey = "ScanHead.mpq" },
            new()
            {
                Fieldname = "reportTemplate",
                Caption = "打印模板",
                Type = "lookup",
                Readonly = false,
                IsShow = true,
                Lookup = new PdaLookup
                {
                    LookupKey = "CloudPrdMoPrtReportTemplate",
                    LookupDataKey = "ScanHead.ReportTemplate",
                    LookupMappings =
                    [
                        new PdaLookupMapping("ReportTemplateId", "Id"),
                        new PdaLookupMapping("ReportTemplateNumber", "Number"),
                        new PdaLookupMapping("ReportTemplate", "Name")
                    ]
                }
            },
            new()
            {
                Fieldname = "barcodeRule",
                Caption = "编码规则",
                Type = "select",
                Readonly = false,
                IsShow = true,
                FieldDataKey = "ScanHead.barcodeRule",
                Options = new Dictionary<string, string>()
            },
            new()
            {
                Fieldname = "previewMaterialBmp",
                Caption = "物料图片",
                Type = "lookup",
                Readonly = false,
                IsShow = true,
                Lookup = new PdaLookup
                {
                    LookupKey = "previewMaterialBmp",
                    LookupDataKey = "ScanHead.previewMaterialBmp",
                    LookupMappings = []
                }
            },
            new()
            {
                Fieldname = "dpi",
                Caption = "蓝牙打印Dpi",
                Type = "select",
                Readonly = false,
                IsShow = true,
                Options = new Dictionary<string, string>
                {
                    {"203","203"},
                    {"300","300"},
                    {"600","600"},
                },
                FieldDataKey = "ScanHead.dpi"
            }
        ];
        public List<PdaColumn> Barcode { get; set; } =
        [
            new() { Fieldname = "id", Caption = "条形码内码", Type = "string", Readonly = true, IsShow = false },
            new() { Fieldname = "barcode", Caption = "条形码", Type = "string", Readonly = true, IsShow = true },
            new() { Fieldname = "materialNumber", Caption = "物料代码", Type = "string", Readonly = true, IsShow = true },
            new() { Fieldname = "materialName", Caption = "物料名称", Type = "string", Readonly = true, IsShow = true },
            new() { Fieldname = "stockName", Caption = "仓库名称", Type = "string", Readonly = true, IsShow = true },
            new() { Fieldname = "scanQty", Caption = "数量", Type = "number", Readonly = false, IsShow = true , FieldDataKey = "BarcodeList.ScanQty"},
            new() { Fieldname = "qty", Caption = "条码数量", Type = "number", Readonly = true, IsShow = true }
        ];
        /// <summary>
        /// Sets the production order as the source and the production report as the destination;
        /// Submit logs these keys and Rob before saving.
        /// </summary>
        public PdaBillLink BillLink { get; set; } = new()
        {
            SourceKey = "PRD_MO", SourceTitle = "生产订单", DestKey = "PRD_MORPT", DestTitle = "生产汇报单", Rob = 1
        };
    }
}
