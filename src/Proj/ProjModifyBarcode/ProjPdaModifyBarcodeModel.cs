/*
 * Drives a handheld-terminal screen that changes the quantity on one scanned barcode label and
 * prints it. ScanBarcode finds the label, fills the display cells from its properties, and
 * rebuilds the print template choices, restoring the user's last template for that label kind.
 * SelectFieldData then records a template or a new quantity in the per-transaction data. Submit
 * writes the new quantity to the BarBarcode and BdBarcode rows, with a BdBarcodeLog entry, in one
 * unit of work. The print submit renders the chosen template for the Ble or Server print types,
 * and after each action RefreshShow copies the data into the display object.
 */
using Admin.NET.Core;
using Admin.NET.Core.Service;
using Furion;
using Furion.DataEncryption;
using Furion.FriendlyException;
using Furion.Localization;
using Magicodes.IE.Core;
using Mapster;
using NewLife.Threading;
using Newtonsoft.Json;
using Lanvirex.Application.Pda.Barcode;
using Lanvirex.Application.Pda.Barcode.Dto;
using Lanvirex.Application.Pda.Base;
using Lanvirex.Application.Pda.Bill.Interface.Bill;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Application.Pda.Enum;
using Lanvirex.Application.Pda.Helper;
using Lanvirex.Application.Pda.Scan.Proj;
using Lanvirex.Application.Service.Contract;
using Lanvirex.Application.Service.Pda.Bill.Interface.Bill;
using Lanvirex.Application.Service.Pda.SplitBarcode;
using Lanvirex.Application.Service.Pda.SplitBarcode.Dto;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Extension;
using SqlSugar;
using Stimulsoft.Base;
using Stimulsoft.Report;
using Stimulsoft.Report.Export;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Encodings.Web;
using System.Threading.Tasks;

namespace Lanvirex.Application.Proj.ProjModifyBarcode
{
    public class ProjPdaModifyBarcodeModel : PdaModelBillBase<ProjPdaModifyBarcodeShow, ProjPdaModifyBarcodeData>
    {
        public override string Key { get; } = "ProjPdaModifyBarcodeModel";

        public override IPdaSchema BillSchema { get; } = new PdaSchema();

        #region 基础

        public ProjPdaModifyBarcodeModel(IServiceProvider serviceProvider) : base(serviceProvider)
        {
        }

        public override void Initialization()
        {
        }

        /// <summary>
        /// Copies the cell dictionaries, template columns and submit flag from the data to the
        /// display object; the dictionaries and list are assigned by reference, so the display
        /// shares the same instances as the data rather than holding a snapshot.
        /// </summary>
        public override void RefreshShow(long tranId)
        {
            var pdaData = GetPdaData(tranId);

            var pdaShow = GetPdaShow(tranId);

            pdaShow.BarcodeCells = pdaData.BarcodeCells;
            pdaShow.TemplateCells = pdaData.TemplateCells;
            pdaShow.TemplateValues = pdaData.TemplateValues;
            pdaShow.IsSubmit = pdaData.IsSubmit;
        }

        /// <summary>
        /// Runs on new transaction data: it loads the saved user config by blocking on the task and
        /// falls back to an empty config, so UserConfig is never null for the template lookups in
        /// ScanBarcode and SelectFieldDataTemplate.
        /// </summary>
        public override void BillDataInitialization(IPdaData pdaData)
        {
            var data = (ProjPdaModifyBarcodeData)pdaData;

            var userConfig = GetUserConfig<ProjPdaModifyBarcodeModelUserConfig>()?.GetAwaiter().GetResult();
           
            if (userConfig == null)
            {
                userConfig = new ProjPdaModifyBarcodeModelUserConfig();
            }

            data.UserConfig = userConfig;
        }
        #endregion

        #region 提交逻辑

        /// <summary>
        /// Handles the print submit: it needs a chosen template, parses the posted JSON as
        /// PdaPrintInfo, and loads the report for that template with the current barcode id as its
        /// only parameter, then dispatches on PrintType.
        /// </summary>
        private async Task<object> SubmitReturnDataPrint(long tranId, object submitData)
        {
            var data = GetPdaData(tranId);

            var reportService = App.GetService<SysReportTemplateService>(ServiceProvider);

            if (string.IsNullOrEmpty(data.CurTemplateId))
            {
                throw Oops.Bah(L.Text["请先选择模板"]);
            }

            var printInfo = JsonConvert.DeserializeObject<PdaPrintInfo>(submitData?.ToString() ?? "");

            // CurTemplateId holds the dropdown option value, which is the template id as text, so
            // it converts back to the long id; non-numeric text throws here.
            var templateId = Convert.ToInt64(data.CurTemplateId);

            var reportTypeName = typeof(BarBarcodeService).AssemblyQualifiedName;

            List<string> reportParams = new();
            reportParams.Add(data.CurBarcode.Id.ToString() ?? "");

            var report = await reportService.GetReport(templateId, reportTypeName, reportParams);

            // Ble returns the page images to the caller; Server prints here and then returns a
            // message; PrintService only returns the message; any other type throws.
            switch (printInfo.PrintType)
            {
                case PdaPrintType.Ble:
                    {
                        return await PrintBle(tranId, report, printInfo);
                    }
                case PdaPrintType.Server:
                    {
                        await PrintService(tranId, report, printInfo);
                        return L.Text["打印成功"];
                    }
                case PdaPrintType.PrintService:
                    {
                        return L.Text["打印成功"];
                    }
                default:
                    {
                        throw new NotImplementedException();
                    }
            }
        }

        /// <summary>
        /// Stores the chosen template on the data and remembers it per label kind in the user
        /// config, so it needs a scanned barcode first. The key is built from the barcode's
        /// FuncKey, e.g. FuncKey "abc" gives "bar_abc~barcode". ScanBarcode uses the same key to
        /// load templates, so the choice is restored on the next scan of that kind.
        /// </summary>
        private async Task SelectFieldDataTemplate(long tranId, string fieldValue)
        {
            var data = GetPdaData(tranId);

            data.CurTemplateId = fieldValue;

            data.TemplateValues["template"] = fieldValue;

            var funcKey = "bar_" + data.CurBarcode.FuncKey + "~barcode";

            var setTemplateInfo = data.UserConfig.TemplateInfos.FirstOrDefault(r => r.FuncKey == funcKey);

            if (setTemplateInfo == null)
            {
                data.UserConfig.TemplateInfos.Add(new PdaSplitTemplateInfo()
                {
                    FuncKey = funcKey,
                    CurTemplateId = fieldValue,
                });

                await SetUserConfig(data.UserConfig);
            }
            else
            {
                // Choosing the already saved template again skips the config write.
                if (setTemplateInfo.CurTemplateId == fieldValue)
                {
                    return;
                }

                setTemplateInfo.CurTemplateId = fieldValue;

                await SetUserConfig(data.UserConfig);
            }
        }

        /// <summary>
        /// Saves the typed quantity onto the scanned label. It returns at once if this scan was
        /// already submitted; IsSubmit is cleared only by the next ScanBarcode, so repeated submits
        /// of one scan write once.
        /// </summary>
        private async Task SubmitSubmit(long tranId, object jsonStr)
        {
            var data = GetPdaData(tranId);

            if(data.IsSubmit)
            {
                return;
            }

            var submitInfo = JsonConvert.DeserializeObject<PdaSplitBarcodeSubmitInfo>(jsonStr?.ToString() ?? "");

            if(data.CurBarcode == null)
            {
                throw Oops.Bah(L.Text["请先扫描需要拆标的条码"]);
            }

            // A template is demanded only when the request lists print templates.
            if (submitInfo.PrintTemplates != null && submitInfo.PrintTemplates.Count > 0 && string.IsNullOrEmpty(data.CurTemplateId))
            {
                throw Oops.Bah(L.Text["请先选择打印模板"]);
            }

            // IsEmptyValue treats "0" as empty, so a quantity of zero is rejected with the same
            // message as no input; a scan alone adds no ModifyQty (none typed yet).
            if(IsEmptyValue(data.BarcodeCells.GetValueOrDefault("ModifyQty")))
            {
                throw Oops.Bah(L.Text["请输入修改数量"]);
            }

            // The raw text stored by SelectFieldDataModifyQty is parsed here, so text that is not
            // a number throws before any database work.
            var modifyQty = decimal.Parse(data.BarcodeCells["ModifyQty"]);

            // Opens a unit of work so the log insert and both updates commit together; if anything
            // throws before Commit, the finally block disposes it without committing.
            var uow = Rep.RootContext.CreateContext(Rep.Context.Ado.IsNoTran());

            try
            {
                // Both tables are read by the same id, the id of the scanned BarBarcode.
                var bar = await Rep.Change<BarBarcode>().AsQueryable()
                        .FirstAsync(r => r.Id == data.CurBarcode.Id);

                //获取bd条码
                var bdBar = await Rep.Change<BdBarcode>().AsQueryable()
                        .FirstAsync(r => r.Id == data.CurBarcode.Id);

                //更新原条码信息
                bar.Qty = modifyQty;

                //创建日志
                var bdBarLog = new BdBarcodeLog()
                {
                    OpTranId = 0,
                    BarcodeId = bdBar.Id,
                    Barcode = bdBar.Barcode,
                    OriginQty = bdBar.Qty,
                    OpQty = modifyQty,
                    UnitId = bdBar.UnitId,
                    OriginStatus = bdBar.Status,
                    CurStatus = bdBar.Status,
                    MaterialId = bdBar.MaterialId,
                    BatchNo = bdBar.BatchNo,
                    ProduceDate = bdBar.ProduceDate,
                    ExpiryDate = bdBar.ExpiryDate,
                    RelBillKey = bdBar.SrcBillKey,
                    RelBillId = bdBar.SrcBillId,
                    RelBillEntryId = bdBar.SrcBillEntryId,
                    RelBillNo = bdBar.SrcBillNo,
                    RelBillType = "ModifyBarcode",
                    RelBillEntrySeq = bdBar.SrcBillEntrySeq,
                    SrcWhAreaId = bdBar.WhAreaId,
                    SrcWhLocId = bdBar.WhLocId,
                    DestWhAreaId= bdBar.WhAreaId,
                    DestWhLocId= bdBar.WhLocId,
                    OriginBarcodeJson = ObjectExtension.ToJson(bdBar),
                    SrcBillKey = bdBar.SrcBillKey,
                    SrcBillType = "ModifyBarcode",
                    SrcBillId = bdBar.SrcBillId,
                    SrcBillEntryId = bdBar.SrcBillEntryId,
                    SrcBillNo = bdBar.SrcBillNo,
                    SrcBillEntrySeq = bdBar.SrcBillEntrySeq,
                };
                // The log is built before this line so OriginQty keeps the old value. With 10 on
                // the label and 8 typed, the log records OriginQty 10 and OpQty 8, and both rows
                // then hold 8. Status and warehouse area and location are copied unchanged into
                // the origin/current and source/destination fields.
                bdBar.Qty = modifyQty;

                // Order: log insert, then the BarBarcode update, then the BdBarcode update, all
                // inside the same unit of work.
                await Rep.Change<BdBarcodeLog>().InsertAsync(bdBarLog);

                await Rep.Change<BarBarcode>().UpdateAsync(bar);

                await Rep.Change<BdBarcode>().UpdateAsync(bdBar);

                uow.Commit();

                // Set only after Commit returns, so a submit that threw can be sent again.
                data.IsSubmit = true;
            }
            finally
            {
                if (uow != null) uow.Dispose();
            }
        }

        /// <summary>
        /// Returns true for null, for an empty string or for the exact text "0"; any other text,
        /// including "0.0" or "00", counts as a value.
        /// </summary>
        public bool IsEmptyValue(object value)
        {
            if (value == null)
            {
                return true;
            }

            if ((value?.ToString() ?? "") == "")
            {
                return true;
            }

            if ((value?.ToString() ?? "") == "0")
            {
                return true;
            }

            return false;
        }

        #endregion

        #region 打印

        /// <summary>
        /// Renders the report and exports each rendered page to its own PNG at the requested DPI,
        /// which is 0 when Dpi is null. The bytes pass through PdaHelper.GetBitmapData, and one
        /// Base64 string is returned per page, so a three-page report yields a list of three.
        /// </summary>
        private async Task<object> PrintBle(long tranId, StiReport report, PdaPrintInfo printInfo)
        {
            await report.RenderAsync();

            var base64List = new List<string>();

            //循环页
            for (int k = 0; k < report.RenderedPages.Count; k++)
            {
                //图片流
                var imgStream = new MemoryStream();

                //导出图片设置
                StiPngExportSettings setting = new StiPngExportSettings
                {
                    PageRange = new StiPagesRange(k + 1),      //页码范围
                    ImageResolution = printInfo.Dpi.GetValueOrDefault(),
                };

                //导出图片服务
                var service = new StiPngExportService();

                service.ExportImage(report, imgStream, setting);

                imgStream.Seek(0, SeekOrigin.Begin);

                var base64 = Convert.ToBase64String(PdaHelper.GetBitmapData(imgStream.ToArray()));

                base64List.Add(base64);

            }

            return base64List;
        }

        /// <summary>
        /// Hands the report to the server print service for one copy on the named printer; the call
        /// runs synchronously and the method returns an already completed task.
        /// </summary>
        private Task PrintService(long tranId, StiReport report, PdaPrintInfo printInfo)
        {
            var serverService = App.GetService<PdaServerPrintService>(ServiceProvider);

            serverService.Prints(new List<PdaReportPrintInfo>() {
                new PdaReportPrintInfo(){Report = report,PrintName = printInfo.PrintName,Count = 1 }
            });

            return Task.CompletedTask;
        }
        #endregion

        #region HttpAction

        /// <summary>
        /// Resolves a scan to a single label and prepares the screen for it. Only the text before
        /// the first ';' is used for the local search, e.g. "ABC;5" searches for "ABC".
        /// </summary>
        public override async Task ScanBarcode(long tranId, string barcode, bool isRepeat)
        {
            var barStr = (barcode??"").Split(';')[0];
            // Contains is a substring match, so a short code can hit a longer label; only Normal-status
            // rows are taken.
            var barBarcode = await Rep.Change<BarBarcode>().AsQueryable().FirstAsync(r => r.Barcode.Contains(barStr) && r.Status == BarcodeStatus.Normal);

           
            if (barBarcode == null)
            {
                // When no local row matches, the full scanned string is synced from elsewhere and
                // looked up again by id, still requiring Normal status.
                var scanService = App.GetService<ProjLocalBillBarcodeOperationService>(ServiceProvider);

                var bd = scanService.SyncBarcode(new Pda.Contract.PdaLocalBillScanBarcodeArgs() { BarcodeString = barcode}, null);

                if(bd == null)
                {
                    throw Oops.Bah(L.Text["没有找到条码[{0}]", barcode]);
                }

                barBarcode = await Rep.Change<BarBarcode>().AsQueryable().FirstAsync(r => r.Id == bd.Id && r.Status == BarcodeStatus.Normal);
            }

            if (barBarcode == null)
            {
                throw Oops.Bah(L.Text["没有找到条码[{0}]",barStr]);
            }

            // Labels inside a package, meaning ParentPackageId is set and is not 0, are rejected.
            if(barBarcode.ParentPackageId != null && barBarcode.ParentPackageId != 0)
            {
                throw Oops.Bah(L.Text["已装箱条码不能修改数量"]);
            }

            // Every rejection happens above this point, so a failed scan leaves the previous
            // label, cells and templates unchanged.
            var schema = (PdaSchema)BillSchema;
            var data = GetPdaData(tranId);

            // Each schema column is matched to a BarBarcode property by name, ignoring case, and
            // the value is stored as text under the column's Fieldname. Columns without a matching
            // property keep whatever entry they already had.
            foreach (var item in schema.BarcodeCells)
            {
                var property = barBarcode.GetType().GetProperty(item.Fieldname, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);

                if (property != null)
                {
                    var value = property.GetValue(barBarcode);
                    data.BarcodeCells[item.Fieldname] = value?.ToString() ?? "";
                }
            }

            data.CurBarcode = barBarcode;

            var funcKey = "bar_" + data.CurBarcode.FuncKey + "~barcode";

            // The templates registered for this label kind, in ascending Number order, become the
            // dropdown options, with the id as value and the name as text.
            var templates = await Rep.Change<SysReportTemplate>().AsQueryable().Where(r => r.FuncKey == funcKey).OrderBy(r => r.Number, OrderByType.Asc).ToListAsync();

            data.Templates = templates;

            // First throws if TemplateCells has no column named "template".
            var templateObj = data.TemplateCells.First(r => r.Fieldname == "template");
            templateObj.Options.Clear();

            // The selection is cleared before the rebuild. It is then restored from the user
            // config only if the saved id is still among the loaded templates; otherwise no
            // template stays selected.
            data.TemplateValues["template"] = "";
            data.CurTemplateId = "";

            data.Templates.ForEach(r =>
            {
                templateObj.Options.Add(new PdaColumnOption($"{r.Id}", r.Name));
            });

            if (data.UserConfig != null && data.UserConfig.TemplateInfos.Count > 0)
            {
                var info = data.UserConfig.TemplateInfos.FirstOrDefault(r => r.FuncKey == funcKey);

                if (info != null && data.Templates.Any(r => $"{r.Id}" == info.CurTemplateId) == true)
                {
                    data.TemplateValues["template"] = info.CurTemplateId;
                    data.CurTemplateId = info.CurTemplateId;
                }
            }

            // A new scan allows a new submit.
            data.IsSubmit = false;

            RefreshShow(tranId);
        }

        public override Task<List<PdaLookupOutput>> LookupQuery(long tranId, string lookupKey, string lookupValue)
        {
            throw new NotImplementedException();
        }

        public override Task SelectLookupData(long tranId, string lookupKey, string valueKey)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Routes a field change by its key; an unknown key throws, and the display is refreshed
        /// only after a handled change.
        /// </summary>
        public override async Task SelectFieldData(long tranId, string fieldKey, string fieldValue)
        {
            switch (fieldKey)
            {
                case "template.template":
                    {
                        await SelectFieldDataTemplate(tranId, fieldValue);
                        break;
                    }
                case "BarcodeCells.ModifyQty":
                    {
                        await SelectFieldDataModifyQty(tranId, fieldValue); 
                        break;
                    }
                default:
                    {
                        throw new NotImplementedException();
                    }

            }

            RefreshShow(tranId);
        }

        /// <summary>
        /// Keeps the typed text as it is; the text is checked and parsed only in SubmitSubmit.
        /// </summary>
        private Task SelectFieldDataModifyQty(long tranId, string fieldValue)
        {
            var data = GetPdaData(tranId);
            data.BarcodeCells["ModifyQty"] = fieldValue;
            return Task.CompletedTask;
        }


        public override Task DeleteData(long tranId, string dataKey, string valueKey)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Only the "submit" key is handled; any other key throws before RefreshShow.
        /// </summary>
        public override async Task Submit(long tranId, string submitKey, object submitData, bool isRepeat)
        {
            if (submitKey == "submit")
            {
                await SubmitSubmit(tranId, submitData);
            }
            else
            {
                throw new NotImplementedException();
            }

            RefreshShow(tranId);
        }

        /// <summary>
        /// Only "print" returns data, either the page images or a message from
        /// SubmitReturnDataPrint.
        /// </summary>
        public override async Task<object> SubmitReturnData(long tranId, string submitKey, object submitData, bool isRepeat)
        {

            if (submitKey == "print")
            {
                return await SubmitReturnDataPrint(tranId, submitData);
            }

            throw new NotImplementedException();
        }
        #endregion

        /// <summary>
        /// Column layout for the barcode panel. Each Fieldname is both the property looked up on
        /// BarBarcode during a scan and the key written into BarcodeCells. modifyQty is the only
        /// editable column, and its FieldDataKey matches the case handled by SelectFieldData.
        /// </summary>
        public class PdaSchema : IPdaSchema
        {
            public List<PdaColumn> BarcodeCells { get; } = new List<PdaColumn>()
            {
                new PdaColumn()
                {
                    Fieldname = "modifyQty",
                    Caption = L.Text["修改后数量"],
                    Type = "number",
                    Readonly = false,
                    IsShow = true,
                    FieldDataKey = "BarcodeCells.ModifyQty",
                },
                new PdaColumn()
                {
                    Fieldname = "qty",
                    Caption = L.Text["数量"],
                    Type = "string",
                    Readonly = true,
                    IsShow = true
                },
                new PdaColumn()
                {
                    Fieldname = "barcode",
                    Caption = L.Text["条码"],
                    Type = "string",
                    Readonly = true,
                    IsShow = true
                },
                new PdaColumn()
                {
                    Fieldname = "extStr01",
                    Caption = L.Text["箱号"],
                    Type = "string",
                    Readonly = true,
                    IsShow = true
                },
                new PdaColumn()
                {
                    Fieldname = "stockName",
                    Caption = L.Text["仓库名称"],
                    Type = "string",
                    Readonly = true,
                    IsShow = true
                },
                new PdaColumn()
                {
                    Fieldname = "stockLocName",
                    Caption = L.Text["仓位名称"],
                    Type = "string",
                    Readonly = true,
                    IsShow = true
                },
                new PdaColumn()
                {
                    Fieldname = "materialNumber",
                    Caption = L.Text["物料编码"],
                    Type = "string",
                    Readonly = true,
                    IsShow = true
                },
                new PdaColumn()
                {
                    Fieldname = "materialName",
                    Caption = L.Text["物料名称"],
                    Type = "string",
                    Readonly = true,
                    IsShow = true
                },
                new PdaColumn()
                {
                    Fieldname = "materialSpec",
                    Caption = L.Text["规格型号"],
                    Type = "string",
                    Readonly = true,
                    IsShow = true
                },
                new PdaColumn()
                {
                    Fieldname = "batchNo",
                    Caption = L.Text["批号"],
                    Type = "string",
                    Readonly = true,
                    IsShow = true
                },
            };
        }

    }

    /// <summary>
    /// Per-user saved settings: one remembered template id per label kind, keyed by FuncKey; on a
    /// new instance the list starts empty, not null.
    /// </summary>
    public class ProjPdaModifyBarcodeModelUserConfig : IModelUserConfig
    {
        public List<PdaSplitTemplateInfo> TemplateInfos { get; set; } = new List<PdaSplitTemplateInfo>();
    }
}
