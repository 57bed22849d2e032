/*
 * Abstract base for a handheld-terminal screen that generates product barcodes, pages through and
 * shows them, and prints them either on a printer installed on the server machine or as PNG page
 * images returned to the caller. Initialization fills select options on the schema with code
 * rules, barcode report templates, installed printers and BarcodeType values. Each handler loads
 * the per-transaction PdaBuildBarcodeData through GetPdaData(tranId), changes it, and then calls
 * RefreshShow, which copies the data into the show object and calls DataCacheService.SaveRedis.
 * Subclasses supply ServiceType, whose Name filters rules, templates and barcodes and whose
 * NewBarcodeAsync method is found by reflection. A static per-user dictionary remembers the last
 * template and printer across transactions.
 */
using Admin.NET.Core;
using Furion;
using Furion.DependencyInjection;
using Furion.DynamicApiController;
using Furion.FriendlyException;
using Furion.UnifyResult;
using Mapster;
using Microsoft.AspNetCore.Http;
using Lanvirex.Application;
using Lanvirex.Application.Model;
using Lanvirex.Core;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Drawing.Printing;
using System.Threading.Tasks;
using SqlSugar;
using Stimulsoft.Report.Export;
using System.IO;
using System.Linq;
using Lanvirex.Application.Pda.Base;
using Lanvirex.Application.Pda.Proxy;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Application.Pda.Proxy.Dto;
using Lanvirex.Core.Entity;
using Lanvirex.Application.Pda.Bill.Interface.Bill;
using Lanvirex.Core.Enum;
using Lanvirex.Application.Pda.Helper;
using Lanvirex.Application.Service.Pda.Bill.Interface.Bill;
using Lanvirex.Application.Pda.Barcode.Dto;
using Lanvirex.Application.Erp.Barcode.Dto;

namespace Lanvirex.Application.Pda.Barcode.Wise
{
    public abstract class PdaBuildBarcodeModelBase : PdaModelBillBase<PdaBuildBarcodeShow, PdaBuildBarcodeData>
    {
        public override Type DataType { get; } = typeof(PdaBuildBarcodeData);

        /// <summary>
        /// Resolved from the container on every access of Service; its Name is the FuncKey for all
        /// queries, and Name plus "~barcode" is the FuncKey for report templates.
        /// </summary>
        public abstract Type ServiceType { get; }

        public override abstract string Key { get; }

        public override abstract IPdaSchema BillSchema { get; }

        /// <summary>
        /// Turns one source row into a display cell; RefreshShow calls it once per entry of
        /// data.Sources.
        /// </summary>
        protected abstract PdaApiVanCell GetSourceRefreshShow(Dictionary<string, object> source);

        /// <summary>
        /// Resolved again on each access, so the "build" branch of SelectFieldData makes two
        /// resolutions: one for GetType and one for Invoke.
        /// </summary>
        protected object Service => App.GetService(ServiceType, ServiceProvider);

        protected BarBarcodeCodeRuleService CodeRuleService => App.GetService<BarBarcodeCodeRuleService>(ServiceProvider);

        public PdaBuildBarcodeModelBase(IServiceProvider serviceProvider) : base(serviceProvider)
        {
        }
        /// <summary>
        /// Changes the schema object returned by BillSchema in place, waiting synchronously on each
        /// query through .Result.
        /// </summary>
        public override void Initialization()
        {
            var schema = (PdaBuildBarcodeSchema)BillSchema;

            // A page size of 100000 puts every rule for this FuncKey in one page unless there are
            // more than that.
            var codeRuleOutputs = CodeRuleService.PageAsync(new BarBarcodeCodeRuleInput()
            {
                FuncKey = ServiceType.Name,
                PageSize = 100000
            }).Result.Items.ToList();

            //获取许多条码规则
            var codeRuleLookupPropertyNames = codeRuleOutputs.GroupBy(r => r.PropertyName);

            var dicCodeRuleLookup = new Dictionary<string, Dictionary<string, string>>();
            // Each property name becomes a value-to-label map, for example rule id 7 gives key
            // "codeRuleId_7" mapped to the rule's name, or null when CodeRule is missing.
            // Dictionary.Add throws if one CodeRuleId appears twice under the same property.
            foreach (var group in codeRuleLookupPropertyNames)
            {
                if (!dicCodeRuleLookup.ContainsKey(group.Key))
                {
                    dicCodeRuleLookup.Add(group.Key, new Dictionary<string, string>());
                }

                foreach (var item in codeRuleOutputs.Where(r => r.PropertyName == group.Key))
                {
                    dicCodeRuleLookup[group.Key].Add($"codeRuleId_{item.CodeRuleId}", item.CodeRule?.Name);
                }
            }


            foreach (var codeRuleLookup in dicCodeRuleLookup)
            {
                // Property names are matched to build cells case-insensitively; groups with no
                // matching cell are skipped.
                var buildCell = schema.BuildCells.Find(r => r.Fieldname.Equals(codeRuleLookup.Key, StringComparison.OrdinalIgnoreCase));
                if (buildCell != null)
                {
                    buildCell.Type = "select";
                    buildCell.Options = codeRuleLookup.Value;
                }
            }

            //获取条码成品模板

            var barcodeTemps = Furion.App.GetService<SysReportTemplateService>(ServiceProvider).PageByKeywordAsync(new SysReportTemplateInput2()
            {
                FuncKey = ServiceType.Name + "~barcode",
                Page = 1,
                PageSize = 10000
            }).Result.Items.ToList();

            // Replacing the options, rather than adding to them, keeps repeated calls from piling
            // up entries; each key is the template Id as text.
            schema.TemplateCell.Options = new Dictionary<string, string>();

            foreach (var item in barcodeTemps)

            {
                
                schema.TemplateCell.Options.Add($"{item.Id}", item.Name);
                
            }
            //获取电脑打印机

            schema.PrintNameCell.Options = new Dictionary<string, string>();
            // Lists printers installed on the machine running this code, not on the handheld; each
            // name is both key and label.
            foreach (string pName in PrinterSettings.InstalledPrinters)
            {
                schema.PrintNameCell.Options.Add(pName, pName);
            }
            // The BarcodeType build cell becomes a select of enum value to label, so the chosen
            // value reaches SelectFieldData as a number string.
            var barcodeTypeCell = schema.BuildCells.Find(r => r.Fieldname.Equals(nameof(Lanvirex.Core.Entity.BarBarcode.BarcodeType), StringComparison.OrdinalIgnoreCase));
            if (barcodeTypeCell != null)
            {
                var barcodeTypeField = ModelUtils.GetEnumOptionSchema(typeof(BarcodeType));
                barcodeTypeCell.Type = "select";
                barcodeTypeCell.Options = new Dictionary<string, string>();
                foreach (var field in barcodeTypeField)
                {
                    barcodeTypeCell.Options.Add($"{field.Value}", field.Label);
                }

            }
            // The same enum select is applied to the cell that displays the barcode chosen through
            // OnShowBarcode.
            var showBarcodeCell = schema.BarcodeCells.Find(r => r.Fieldname.Equals(nameof(Lanvirex.Core.Entity.BarBarcode.BarcodeType), StringComparison.OrdinalIgnoreCase));
            if (showBarcodeCell != null)
            {
                var barcodeTypeField = ModelUtils.GetEnumOptionSchema(typeof(BarcodeType));
                showBarcodeCell.Type = "select";
                showBarcodeCell.Options = new Dictionary<string, string>();
                foreach (var field in barcodeTypeField)
                {
                    showBarcodeCell.Options.Add($"{field.Value}", field.Label);
                }

            }

        }
        /// <summary>
        /// Collections are cleared and refilled from the data so rows from an earlier search or
        /// page do not remain on screen.
        /// </summary>
        public override void RefreshShow(long tranId)
        {
            var data = this.GetPdaData(tranId);
            var show = GetPdaShow(tranId);
            show.SourceCells.Clear();
            foreach (var sC in data.SourceCells)
            {
                show.SourceCells.Add(sC.Key, sC.Value);
            }

            show.BuildCells = data.BuildCells;

            show.Sources.Clear();

            foreach (var source in data.Sources)
            {
                show.Sources.Add(GetSourceRefreshShow(source));
            }

            show.SourcePage = data.SourcePage;

            show.Barcodes.Clear();
            foreach (var output in data.Barcodes)
            {
                // A barcode with Id 15, MaterialNumber "M01", MaterialName "Bolt" and Qty 2 shows
                // as Id "15", Label "[M01]Bolt", Value "2"; a null Barcode shows as an empty
                // title.
                show.Barcodes.Add(new PdaApiVanCell()
                {
                    Id = $"{output.Id}",
                    Title = output.Barcode ?? "",
                    Label = $"[{output.MaterialNumber}]{output.MaterialName}",
                    Value = $"{output.Qty}"
                });
            }

            show.BuildCount = data.BuildCount;
            show.BarcodePage = data.BarcodePage;
            show.TemplateId = $"{data.TemplateId}";
            show.PcPrintName = data.PcPrintName;
            show.ShowBarcode = data.ShowBarcode;

            // Runs at the end of every refresh, and each handler ends with a refresh, so the cache
            // call follows each change.
            DataCacheService.SaveRedis(this.Key, tranId);
        }

        /// <summary>
        /// Static, so one instance is shared by every transaction and request in the process. It
        /// maps a user id to the keys "template" and "pcPrintName", lives only in memory, and is
        /// locked on itself for each read and write.
        /// </summary>
        private static Dictionary<string, Dictionary<string, string>> TempDestHead { get; set; } = new Dictionary<string, Dictionary<string, string>>();

        /// <summary>
        /// Loads the code rules and templates into the transaction data, then applies the user's
        /// remembered settings.
        /// </summary>
        public override void BillDataInitialization(IPdaData pdaData, bool isNotReset)
        {
            var data = (PdaBuildBarcodeData)pdaData;

            var codeRuleOutputs = CodeRuleService.PageAsync(new BarBarcodeCodeRuleInput()
            {
                FuncKey = ServiceType.Name,
                PageSize = 100000
            }).Result.Items.ToList();
            data.BarcodeRules = codeRuleOutputs;
            //获取许多条码规则
            var codeRuleLookupPropertyNames = codeRuleOutputs.GroupBy(r => r.PropertyName);

            foreach (var group in codeRuleLookupPropertyNames)
            {
                // Existing groups are kept and entries are added to them, so the lookup must not
                // already hold these codeRuleId keys or Add throws.
                if (!data.CodeRuleLookups.ContainsKey(group.Key))
                {
                    data.CodeRuleLookups.Add(group.Key, new Dictionary<string, string>());
                }

                foreach (var item in codeRuleOutputs.Where(r => r.PropertyName == group.Key))
                {
                    data.CodeRuleLookups[group.Key].Add($"codeRuleId_{item.CodeRuleId}", item.CodeRule?.Name);
                }
            }

            //获取所有模板

            var barcodeTemps = Furion.App.GetService<SysReportTemplateService>(ServiceProvider).PageByKeywordAsync(new SysReportTemplateInput2()
            {
                FuncKey = ServiceType.Name + "~barcode",
                Page = 1,
                PageSize = 10000
            }).Result.Items.ToList();
            data.Templates = barcodeTemps;
            // The first template is the default; with a null or empty list, TemplateId is left
            // unchanged.
            if (data.Templates?.Count > 0)
            {
                data.TemplateId = data.Templates[0].Id;
            }


            // Must run after the default is set so that a remembered template and printer override
            // it. It reloads the data by TranId.
            ResetSettings(pdaData.TranId);
        }
        /// <summary>
        /// With no user-id claim the id falls back to "0", so all such callers share one entry.
        /// Only keys that are present are applied.
        /// </summary>
        private void ResetSettings(long tranId)
        {
            var data = GetPdaData(tranId);
            var userId = App.User.FindFirst(ClaimConst.UserId)?.Value ?? "0";
            lock (TempDestHead)
            {
            if (TempDestHead.ContainsKey(userId))
            {
                if (TempDestHead[userId].ContainsKey("template"))
                {
                    data.TemplateId = Convert.ToInt64(TempDestHead[userId]["template"]);
                }
                if (TempDestHead[userId].ContainsKey("pcPrintName"))
                {
                    data.PcPrintName = TempDestHead[userId]["pcPrintName"];
                }
            }
            }
        }
        /// <summary>
        /// Overwrites both remembered values. It is called only by the two print paths, after the
        /// report has been fetched without error.
        /// </summary>
        private void SaveSettings(long tranId)
        {
            var data = GetPdaData(tranId);
            var userId = App.User.FindFirst(ClaimConst.UserId)?.Value ?? "0";
            lock (TempDestHead)
            {
            if (!TempDestHead.ContainsKey(userId))
            {
                TempDestHead.Add(userId, new Dictionary<string, string>());
            }
            TempDestHead[userId]["template"] = $"{data.TemplateId}";
            TempDestHead[userId]["pcPrintName"] = data.PcPrintName;
            }
        }
        /// <summary>
        /// Resets to page 1, searches by the scanned text, and stores that text so later paging in
        /// OnBarcodePageSearch repeats the same search.
        /// </summary>
        public async override Task ScanBarcode(long tranId, string barcode)
        {
            var data = GetPdaData(tranId);
            data.BarcodePage.Page = 1;
            var page = App.GetService<BarBarcodeService>(ServiceProvider).PageAsync(new BarBarcodeInput()
            {
                Barcode = barcode,
                FuncKey = ServiceType.Name,
                Page = data.BarcodePage.Page,
                PageSize = data.BarcodePage.PageSize
            }).Result;
            data.Barcodes = new(page.Items);
            data.BarcodePage.Total = page.Total;
            data.SearchBarcodeValue = barcode;
            this.RefreshShow(tranId);
        }
        /// <summary>
        /// Keys other than these two are ignored and no refresh follows. A non-numeric valueKey
        /// makes Convert throw.
        /// </summary>
        public async override Task SelectLookupData(long tranId, string lookupKey, string valueKey)
        {
            switch (lookupKey)
            {
                case "barcodePageSearch":
                    OnBarcodePageSearch(tranId, Convert.ToInt32(valueKey));
                    break;
                case "showBarcode":
                    OnShowBarcode(tranId, Convert.ToInt64(valueKey));
                    break;

            }
        }
        /// <summary>
        /// Only searches the barcodes on the current page; an id not on that page sets ShowBarcode
        /// to null.
        /// </summary>
        private void OnShowBarcode(long tranId, long barcodeId)
        {
            var data = GetPdaData(tranId);
            data.ShowBarcode = data.Barcodes.FirstOrDefault(r => r.Id == barcodeId);
            
            RefreshShow(tranId);
        }

        /// <summary>
        /// Pages through results for the text last stored by ScanBarcode and replaces the list with
        /// that page.
        /// </summary>
        protected virtual void OnBarcodePageSearch(long tranId, int page)
        {
            var data = this.GetPdaData(tranId);
            data.BarcodePage.Page = page;
            var outputs = Furion.App.GetService<BarBarcodeService>(ServiceProvider).PageAsync(new BarBarcodeInput()
            {
                Barcode = data.SearchBarcodeValue,
                FuncKey = ServiceType.Name,
                Page = data.BarcodePage.Page,
                PageSize = data.BarcodePage.PageSize
            }).Result;
            data.Barcodes = new List<BarBarcode>(outputs.Items);
            data.BarcodePage.Total = outputs.Total;
            this.RefreshShow(tranId);
        }
        /// <summary>
        /// Several keys are checked in turn and the screen is refreshed whatever the key.
        /// </summary>
        public async override Task SelectFieldData(long tranId, string fieldKey, string fieldValue)
        {
            var data = this.GetPdaData(tranId);

            if (fieldKey == "build")
            {
                //生成成品条码
                var keys = fieldValue.Split("__");
                // fieldValue is either an id or "id__entryId". "1001__5" gives Id "1001" and
                // EntryId "5"; "1001" gives Id "1001". "a__b__c" splits into three parts, so the
                // whole string stays the Id.
                var erpBarcodeInput = new ErpNewBarcodeInput()
                {
                    ComboIds = new List<ErpComboId>()
                    {
                        new ErpComboId()
                        {
                            Id = fieldValue,
                        }
                    }
                };
                if (keys.Length == 2)
                {
                    erpBarcodeInput = new ErpNewBarcodeInput()
                    {
                        ComboIds = new List<ErpComboId>()
                        {
                            new ErpComboId()
                            {
                                Id = keys[0],
                                EntryId = keys[1]
                            }
                        }
                    };
                }

                // If ServiceType has no public method of this name, nothing is generated and
                // BuildCells stays as it was.
                var methodInfo2 = Service.GetType().GetMethod("NewBarcodeAsync");
                var obj = methodInfo2?.Invoke(Service, new object[] { erpBarcodeInput });
                if (obj != null)
                {
                    // The returned Task is awaited dynamically; its result counts only when it is
                    // a List<BarBarcode>. The first item becomes the build template, and an empty
                    // list leaves BuildCells as it was, or a new BarBarcode when it was null.
                    var taskResult = await ((dynamic)obj).ConfigureAwait(false);
                    if (taskResult is List<BarBarcode> erpNewBarcodeOutput)
                    {
                        if (data.BuildCells == null)
                            data.BuildCells = new BarBarcode();
                        if (erpNewBarcodeOutput.Count > 0)
                        {
                            data.BuildCells = erpNewBarcodeOutput[0];
                        }
                    }
                }

            }

            #region 数据绑定

            if (fieldKey == "template")
            {
                data.TemplateId = Convert.ToInt64(fieldValue);
            }
            if (fieldKey == "pcPrintName")
            {
                data.PcPrintName = fieldValue;
            }
            if (fieldKey == "buildCount")
            {
                data.BuildCount = Convert.ToInt32(fieldValue);
            }

            // Dotted keys address nested cells: "sources.X" sets SourceCells["X"], and "build.Qty"
            // sets the matching BarBarcode property on BuildCells.
            var text = fieldKey.Split(".");
            if (text.Length == 2)
            {
                if (text[0] == "sources")
                {
                    data.SourceCells[text[1]] = fieldValue;
                }
                else if (text[0] == "build")
                {
                    // The property is found case-insensitively, but it is written only when the
                    // schema also lists it as a build cell.
                    var propertyInfo = typeof(BarBarcode).GetProperty(text[1], System.Reflection.BindingFlags.IgnoreCase | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance);
                    if (propertyInfo != null && IsBuildField(text[1]))
                    {
                        // Only these exact types are converted; any other property type receives
                        // the raw string.
                        if (propertyInfo.PropertyType == typeof(decimal))
                        {
                            propertyInfo.SetValue(data.BuildCells, Convert.ToDecimal(fieldValue));
                        }
                        else if (propertyInfo.PropertyType == typeof(long))
                        {
                            propertyInfo.SetValue(data.BuildCells, Convert.ToInt64(fieldValue));
                        }
                        else if (propertyInfo.PropertyType == typeof(int))
                        {
                            propertyInfo.SetValue(data.BuildCells, Convert.ToInt32(fieldValue));
                        }
                        else if (propertyInfo.PropertyType == typeof(uint))
                        {
                            propertyInfo.SetValue(data.BuildCells, Convert.ToUInt32(fieldValue));
                        }
                        else if (propertyInfo.PropertyType == typeof(bool))
                        {
                            propertyInfo.SetValue(data.BuildCells, Convert.ToBoolean(fieldValue));
                        }
                        else if (propertyInfo.PropertyType == typeof(DateTime))
                        {
                            // An empty date string leaves the current value in place.
                            if (!string.IsNullOrEmpty(fieldValue))
                            {
                                propertyInfo.SetValue(data.BuildCells, Convert.ToDateTime(fieldValue));
                            }
                        }
                        else if (propertyInfo.PropertyType.IsEnum)
                        {
                            // Enum.Parse accepts either the member name or its number, such as the
                            // numeric keys set as options in Initialization.
                            propertyInfo.SetValue(data.BuildCells, System.Enum.Parse(propertyInfo.PropertyType, fieldValue));
                        }
                        else
                        {
                            propertyInfo.SetValue(data.BuildCells, fieldValue);
                        }
                    }

                }

            }
            #endregion
            this.RefreshShow(tranId);
        }
        /// <summary>
        /// Both actions change the data, and the refresh after the switch shows the result; unknown
        /// keys only refresh.
        /// </summary>
        public async override Task Submit(long tranId, string submitKey, object submitData, bool isRepeat)
        {
            switch (submitKey)
            {
                case "build":
                    Build(tranId);
                    break;
                case "pcPrintSubmit":
                    PcPrintSubmit(tranId, submitData);
                    break;
            }
            this.RefreshShow(tranId);
        }
        /// <summary>
        /// submitData must be a JSON array of barcode id strings, for example ["12","13"], printed
        /// as one copy on the chosen server printer.
        /// </summary>
        private void PcPrintSubmit(long tranId, object submitData)
        {
            var data = GetPdaData(tranId);
            // Checks run in order: data present, printer chosen, at least one id. Each failure
            // throws before any report is built.
            if (submitData == null)
            {
                throw Oops.Bah("没有打印数据");
            }
            if (string.IsNullOrEmpty(data.PcPrintName))
            {
                throw Oops.Bah("请选择服务器端打印机");
            }
            var ids = JsonConvert.DeserializeObject<List<string>>(submitData.ToString());
            if (ids.Count <= 0)
            {
                throw Oops.Bah("请选择要打印的条码");
            }
            // The report comes from the chosen template and the given ids; settings are saved only
            // once this succeeds.
            var report = Furion.App.GetService<SysReportTemplateService>(ServiceProvider).GetReport(data.TemplateId, typeof(BarBarcodeService).AssemblyQualifiedName, ids).Result;
            SaveSettings(tranId);

            Furion.App.GetService<PdaServerPrintService>(ServiceProvider).Prints(new List<PdaReportPrintInfo>()
            {
                new PdaReportPrintInfo()
                {
                    Report = report,
                    PrintName = data.PcPrintName,
                    Count = 1
                }
            });
        }
        /// <summary>
        /// Builds BuildCount barcodes from the current build cells, then lists the ones just
        /// created.
        /// </summary>
        protected void Build(long tranId)
        {
            var data = GetPdaData(tranId);



            var billService = Furion.App.GetService<BarBarcodeService>(ServiceProvider);


            var barcodes = new List<BarBarcode>()
            {
                data.BuildCells
            };

            // The limit is checked before anything is built, so BuildCount 101 creates nothing.
            if (data.BuildCount > 100)
            {
                throw Oops.Bah($"生成份数不能大于100");
            }

            // BuildCount 3 gives the original plus two Adapt copies, three in all; 0 or 1 gives
            // just the original.
            if (data.BuildCount > 1)
            {
                for (int i = 1; i < data.BuildCount; i++)
                {
                    barcodes.Add(data.BuildCells.Adapt<BarBarcode>());
                }
            }
            // The returned id tags this build and is passed as BuildTranId to fetch only the
            // barcodes it created, newest first.
            var tranId1 = billService.BuildAsync(new BarBarcodeBuildInput()
            {
                Barcodes = barcodes
            }).Result;


            var page = billService.PageAsync(new BarBarcodeInput()
            {
                Page = 1,
                PageSize = 10000,
                Order = "descending",
                FuncKey = ServiceType.Name,
                BuildTranId = tranId1
            }).Result;
            // The list is replaced but BarcodePage is not updated here.
            data.Barcodes = new(page.Items);


        }

        /// <summary>
        /// Only "printSubmit" returns data; any other key yields null.
        /// </summary>
        public override Task<object> SubmitReturnData(long tranId, string submitKey, object submitData, bool isRepeat)
        {
            switch (submitKey)
            {

                case "printSubmit":
                    return PrintSubmit(tranId, submitData);
            }
            return null;
        }
        /// <summary>
        /// Renders the report and returns one base64 string per rendered page, each exported as PNG
        /// at resolution 203 and passed through PdaHelper.GetBitmapData. A null submitData returns
        /// null without error.
        /// </summary>
        protected virtual async Task<object> PrintSubmit(long tranId, object submitData)
        {
            var data = GetPdaData(tranId);

            if (submitData == null)
            {
                return null;
            }
            var ids = JsonConvert.DeserializeObject<List<string>>(submitData.ToString());
            if (ids.Count <= 0)
            {
                throw Oops.Bah("请选择要打印的条码");
            }
            var report = Furion.App.GetService<SysReportTemplateService>(ServiceProvider).GetReport(data.TemplateId, typeof(BarBarcodeService).AssemblyQualifiedName, ids).Result;
            report.Render();
            var bases = new List<string>();
            var exp = new StiPngExportService();
            for (int i = 0; i < report.RenderedPages.Count; i++)
            {
                var memoryStream = new MemoryStream();

                var s = new StiPngExportSettings();
                // Page ranges are 1-based, so loop index 0 exports page 1.
                s.PageRange = new Stimulsoft.Report.StiPagesRange(i + 1);
                s.ImageResolution = 203;


                exp.ExportImage(report, memoryStream, s);
                memoryStream.Seek(0, System.IO.SeekOrigin.Begin);
                var base64 = Convert.ToBase64String(PdaHelper.GetBitmapData(memoryStream.ToArray()));
                bases.Add(base64);
            }


            // Saved after every page is exported, so a failed render keeps the previous remembered
            // settings.
            SaveSettings(tranId);
            return bases;
        }
        /// <summary>
        /// True only when the schema has a build cell with this name, compared case-insensitively;
        /// false when BuildCells is null.
        /// </summary>
        private bool IsBuildField(string fieldName)
        {
            var schema = (PdaBuildBarcodeSchema)BillSchema;
            return schema.BuildCells?.Exists(r => string.Equals(r.Fieldname, fieldName, StringComparison.OrdinalIgnoreCase)) == true;
        }
        /// <summary>
        /// A missing key gives an empty string instead of throwing.
        /// </summary>
        public string GetCellValue(Dictionary<string, string> cells, string fieldName)
        {
            if (!cells.ContainsKey(fieldName))
            {
                return "";
            }
            return cells[fieldName];
        }
    }
}
