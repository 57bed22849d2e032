/*
 * Runs the handheld flow that splits one scanned label into several new labels and prints them.
 * ScanBarcode loads a label that is not packed and fills the display cells from the schema by
 * reflection. It also loads the print templates for the label's function key and restores the
 * user's last choice. Submit with "submit" reloads the label, checks the split quantities, and
 * inserts the new labels in one unit of work. SubmitReturnData with "print" renders the chosen
 * labels through the selected template. Each action reads and writes the per-transaction
 * PdaSplitBarcodeData from GetPdaData(tranId), then RefreshShow pushes it to the display object,
 * so a scan must come before a split and a split before a print.
 */
using System.Threading.Tasks;
using Admin.NET.Core;
using Furion.FriendlyException;
using Furion.Localization;
using Mapster;
using Microsoft.Extensions.DependencyInjection;
using Lanvirex.Application.Pda.Base;
using Lanvirex.Application.Pda.Barcode;
using Lanvirex.Application.Pda.Barcode.Dto;
using Lanvirex.Application.Pda.Bill.Interface.Bill;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Application.Pda.Enum;
using Lanvirex.Application.Pda.Helper;
using Lanvirex.Application.Service;
using Lanvirex.Application.Service.Pda;
using Lanvirex.Application.Service.Pda.Bill.Interface.Bill;
using Lanvirex.Application.Service.Pda.SplitBarcode.Dto;
using Lanvirex.Core.Entity;
using Newtonsoft.Json;
using SqlSugar;
using Stimulsoft.Report;
using Stimulsoft.Report.Export;
using Yitter.IdGenerator;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System;
using System.Reflection;

namespace Lanvirex.Application.Service.Pda.SplitBarcode
{
    /// <summary>
    /// Works on one PdaSplitBarcodeData per transaction id. Steps pass nothing to each other except
    /// through that data object and the saved user config.
    /// </summary>
    public class PdaSplitBarcodeModel : PdaModelBillBase<PdaSplitBarcodeShow, PdaSplitBarcodeData>
    {
        public PdaSplitBarcodeModel(IServiceProvider serviceProvider) : base(serviceProvider)
        {
        }

        public override string Key { get; } = "PdaSplitBarcodeModel";

        /// <summary>
        /// ScanBarcode casts this back to PdaSchema to read BarcodeCells, so it must stay a
        /// PdaSchema instance.
        /// </summary>
        public override IPdaSchema BillSchema { get; } = new PdaSchema();
        
        public override void Initialization()
        {
        }

        /// <summary>
        /// Assigns the data's barcode cells, template cells, template values and submit flag onto
        /// the show object of the same transaction. ScanBarcode, SelectFieldData and Submit all
        /// call it at their end so the screen matches the data.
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
        /// Blocks on the async user-config read and falls back to an empty config, so TemplateInfos
        /// can be searched and added to without a null check later.
        /// </summary>
        public override void BillDataInitialization(IPdaData pdaData)
        {
            var tmpPdaData = (PdaSplitBarcodeData)pdaData;
            tmpPdaData.UserConfig = GetUserConfig<PdaSplitBarcodeModelUserConfig>().GetAwaiter().GetResult() ?? new PdaSplitBarcodeModelUserConfig();
        }

        /// <summary>
        /// Prints labels made by the last split. Each entry in SplitBarcodes carries key "a" for
        /// the remainder label or "b" for a split part. Only entries whose key appears in
        /// printInfo.PrintTemplates are printed; for example, PrintTemplates ["b"] prints just the
        /// split parts.
        /// </summary>
        private async Task<object> SubmitReturnDataPrint(long tranId, object submitData)
        {
            var pdaData = GetPdaData(tranId);

            var sysReportTemplateService = ServiceProvider.GetService<SysReportTemplateService>();

            // The template comes from an earlier SelectFieldData or from the choice restored
            // during the scan.
            if (string.IsNullOrEmpty(pdaData.CurTemplateId))
            {
                throw Oops.Bah(L.Text["请先选择模板"]);
            }

            var printInfo = JsonConvert.DeserializeObject<PdaPrintInfo>(submitData?.ToString() ?? "");
            var barcodeIds = pdaData.SplitBarcodes.Where(r => printInfo.PrintTemplates.Contains(r.Key)).Select(r => r.Barcode.Id.ToString() ?? "").ToList();
            if (barcodeIds.Count <= 0)
            {
                throw Oops.Bah(L.Text["没有需要打印的条码"]);
            }

            // Builds the report from the selected template id, passing the BarBarcodeService type
            // name and the chosen label ids as strings; .Result waits synchronously for it.
            var report = sysReportTemplateService.GetReport(Convert.ToInt64(pdaData.CurTemplateId), typeof(BarBarcodeService).AssemblyQualifiedName, barcodeIds).Result;
            // Ble returns page images for the device to print, Server sends the report to
            // PdaServerPrintService, and PrintService returns only the success text. Any other
            // type throws.
            switch (printInfo.PrintType)
            {
                case PdaPrintType.Ble:
                    return await PrintBle(tranId, report, printInfo);
                case PdaPrintType.PrintService:
                    return L.Text["打印成功"];
                case PdaPrintType.Server:
                    await PrintService(tranId, report, printInfo);
                    return L.Text["打印成功"];
                default:
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Makes the picked template current and remembers it per function key in the user config.
        /// The config is written only when an entry is added or its template changes.
        /// </summary>
        private async Task SelectFieldDataTemplate(long tranId, string fieldValue)
        {
            var pdaData = GetPdaData(tranId);

            pdaData.CurTemplateId = fieldValue;
            pdaData.TemplateValues["template"] = fieldValue;

            // Needs a scanned label. The key has the form "bar_" + FuncKey + "~barcode", for
            // example "bar_stock~barcode" when FuncKey is "stock", the same form ScanBarcode uses
            // to load templates.
            var funcKey = "bar_" + pdaData.CurBarcode.FuncKey + "~barcode";
            var tmp = pdaData.UserConfig.TemplateInfos.FirstOrDefault(r => r.FuncKey == funcKey);
            if (tmp == null)
            {
                pdaData.UserConfig.TemplateInfos.Add(new PdaSplitTemplateInfo()
                {
                    FuncKey = funcKey,
                    CurTemplateId = fieldValue
                });
                await SetUserConfig(pdaData.UserConfig);
            }
            else
            {
                // Same template as remembered, so nothing needs saving.
                if (tmp.CurTemplateId == fieldValue)
                {
                    return;
                }

                tmp.CurTemplateId = fieldValue;
                await SetUserConfig(pdaData.UserConfig);
            }
        }

        private async Task SubmitSubmit(long tranId, object jsonStr)
        {
            var pdaData = GetPdaData(tranId);

            // A transaction that has already split ignores repeated submits; the next scan resets
            // IsSubmit to allow a new split.
            if (pdaData.IsSubmit)
            {
                return;
            }
            
            var submitInfo = JsonConvert.DeserializeObject<PdaSplitBarcodeSubmitInfo>(jsonStr?.ToString() ?? "");
            if (submitInfo.SplitQtys.Count <= 0)
            {
                throw Oops.Bah(L.Text["请确认拆分数量"]);
            }

            if (pdaData.CurBarcode == null)
            {
                throw Oops.Bah(L.Text["请先扫描需要拆标的条码"]);
            }
            var curBarcodeId = pdaData.CurBarcode.Id;
            // Reloads the label from the database so the quantity and package checks below use
            // current values rather than those seen at scan time.
            pdaData.CurBarcode = await Rep.Change<BarBarcode>().AsQueryable().FirstAsync(r => r.Id == curBarcodeId) ?? throw Oops.Bah(L.Text["没有找到条码[{0}]", pdaData.CurBarcode.Barcode]);

            if (submitInfo.SplitQtys.Any(r => r < 0))
            {
                throw Oops.Bah(L.Text["拆分数量有负数数量"]);
            }
            // The sum may equal the label quantity; the remainder is then 0 and no "a" label is
            // created.
            if (submitInfo.SplitQtys.Sum() > pdaData.CurBarcode.Qty)
            {
                throw Oops.Bah(L.Text["拆分数量不能大于原条码数量"]);
            }

            // A template is required only when printing is requested with the submit.
            if (submitInfo.PrintTemplates != null && submitInfo.PrintTemplates.Count > 0 && string.IsNullOrEmpty(pdaData.CurTemplateId))
            {
                throw Oops.Bah(L.Text["请先选择打印模板"]);
            }
            
            // Checked again at submit, on the label reloaded above, as it may have been boxed since the scan.
            if (pdaData.CurBarcode.ParentPackageId != null && pdaData.CurBarcode.ParentPackageId != 0)
            {
                throw Oops.Bah(L.Text["已装箱条码不能拆条码"]);
            }
            
            // The first entry is the remainder, keyed "a", then one "b" entry per requested
            // quantity. For example, quantity 10 with SplitQtys [3,4] gives ("a",3), ("b",3),
            // ("b",4).
            var splits = new List<(string, decimal)>()
            {
                ("a", pdaData.CurBarcode.Qty- submitInfo.SplitQtys.Sum())
            };
            foreach(var split in submitInfo.SplitQtys)
            {
                splits.Add(("b", split));
            }
            
            // New labels are named from the original text plus a dash and a sequence number.
            var startBar = pdaData.CurBarcode.Barcode + "-";
            
            // All inserts of one split commit together through this unit of work.
            using (var uow = Rep.RootContext.CreateContext(Rep.Context.Ado.IsNoTran()))
            {
                foreach (var splitQty in splits)
                {
                    // Skips zero quantities, both a zero remainder and zero split entries, so no
                    // empty labels are made.
                    if (splitQty.Item2 <= 0)
                    {
                        continue;
                    }
                    
                    // Reads inside the loop, with a waiting lock on the matching rows, so each
                    // pass sees labels inserted by earlier passes and concurrent splits of the
                    // same label wait their turn.
                    var barcodes = await Rep.Change<BarBarcode>().AsQueryable()
                                            .TranLock(DbLockType.Wait).Where(r => r.Barcode.StartsWith(startBar)).ToListAsync();
                    // Keeps only direct children of this label. With prefix "B1-", "B1-2" stays,
                    // while "B1-2-1" is dropped because the part after the prefix still has a
                    // dash.
                    barcodes = barcodes.Where(r => !r.Barcode.Substring(startBar.Length, r.Barcode.Length - startBar.Length).Contains("-")).ToList();
                    var maxSeq = 0;
                    if (barcodes.Count > 0)
                    {
                        // Takes the text after the last dash as the sequence, counting non-numeric
                        // text as 0. With "B1-1" and "B1-3" existing, maxSeq is 3 and the next
                        // label is "B1-4".
                        maxSeq = barcodes.Select(r =>
                        {
                            var endBarSplits = r.Barcode.Split("-");
                            var endSeq = endBarSplits[endBarSplits.Length - 1];
                            var i = 0;
                            int.TryParse(endSeq, out i);
                            return i;
                        }).Max();
                    }
                    
                    var splitBarcode = $"{pdaData.CurBarcode.Barcode}-{maxSeq + 1}";
                    // Mapster maps the current label into a new object, then id, text, audit
                    // fields and quantity are overwritten. Every other field, such as material,
                    // stock and batch, is kept from the original.
                    var newBarcode = pdaData.CurBarcode.Adapt<BarBarcode>();
                    newBarcode.Barcode = splitBarcode;
                    newBarcode.Id = YitIdHelper.NextId();
                    newBarcode.CreateTime = DateTime.Now;
                    newBarcode.CreateUserId = CurUserId;
                    newBarcode.CreateUserName = CurUserName;
                    newBarcode.UpdateTime = DateTime.Now;
                    newBarcode.UpdateUserId = CurUserId;
                    newBarcode.UpdateUserName = CurUserName;
                    newBarcode.Qty = splitQty.Item2;
                    // Recorded with its "a"/"b" key so a later print can pick labels by that key.
                    pdaData.SplitBarcodes.Add(new PdaSplitBarcode()
                    {
                        Key = splitQty.Item1,
                        Barcode = newBarcode
                    });
                    await Rep.Change<BarBarcode>().InsertAsync(newBarcode);
                }
                
                uow.Commit();

                // Set only after commit, so a failed insert leaves the transaction open for
                // another submit.
                pdaData.IsSubmit = true;
            }
        }

        /// <summary>
        /// Renders the report and exports each page separately as PNG at the requested DPI, using 0
        /// when none is given. Each page goes through PdaHelper.GetBitmapData and is
        /// Base64-encoded, giving one string per page in page order.
        /// </summary>
        private async Task<object> PrintBle(long tranId, StiReport report, PdaPrintInfo printInfo)
        {
            await report.RenderAsync();
            
            var results = new List<string>();

            var pngExportService = new StiPngExportService();

            for (int i = 0; i < report.RenderedPages.Count; i++)
            {
                var ms = new MemoryStream();
                StiPngExportSettings settings = new StiPngExportSettings()
                {
                    PageRange = new StiPagesRange(i + 1),
                    ImageResolution = printInfo.Dpi.GetValueOrDefault()
                };
                pngExportService.ExportImage(report, ms, settings);
                // Rewinds the stream after export.
                ms.Seek(0, SeekOrigin.Begin);
                var data = Convert.ToBase64String(PdaHelper.GetBitmapData(ms.ToArray()));
                results.Add(data);
            }
            
            return results;
        }

        /// <summary>
        /// Sends one copy of the report to the printer named in printInfo. The work is a
        /// synchronous call, so it returns an already completed task.
        /// </summary>
        private Task PrintService(long tranId, StiReport report, PdaPrintInfo printInfo)
        {
            var tmpPrintService = ServiceProvider.GetService<PdaServerPrintService>();
            tmpPrintService.Prints(new List<PdaReportPrintInfo>()
            {
                new PdaReportPrintInfo()
                {
                    Report = report,
                    PrintName = printInfo.PrintName,
                    Count = 1
                }
            });
            
            return Task.CompletedTask;
        }

        public override async Task ScanBarcode(long tranId, string barcode, bool isRepeat, ExtensionObject ext)
        {
            // Takes the label whose text equals the scanned value, else the first label whose
            // text contains it, so a partial scan can match.
            var tmpBarcode = await Rep.Change<BarBarcode>().AsQueryable()
                                      .FirstAsync(r => r.Barcode == barcode)
                             ?? await Rep.Change<BarBarcode>().AsQueryable()
                                      .FirstAsync(r => r.Barcode.Contains(barcode));
           
            // Neither an exact nor a partial match was found.
            if (tmpBarcode == null)
            {
                throw Oops.Bah(L.Text["没有找到条码[{0}]", barcode]);
            }
            
            // Labels that belong to a package cannot be split.
            if (tmpBarcode.ParentPackageId != null && tmpBarcode.ParentPackageId != 0)
            {
                throw Oops.Bah(L.Text["已装箱条码不能拆条码"]);
            }
            
            var schema = (PdaSchema)BillSchema;
            var pdaData = GetPdaData(tranId);
            
            // Each schema field name is matched to a public property of the label, ignoring case,
            // so "stockName" reads StockName. A missing property throws, and a null value is shown
            // as "".
            foreach (var tmp in schema.BarcodeCells)
            {
                var property = tmpBarcode.GetType().GetProperty(tmp.Fieldname, BindingFlags.IgnoreCase | BindingFlags.Instance | BindingFlags.Public);
                if (property == null)
                {
                    throw Oops.Bah(L.Text["条码不存在字段[{0}]", tmp.Fieldname]);
                }

                var value = property.GetValue(tmpBarcode);
                pdaData.BarcodeCells[tmp.Fieldname] = value?.ToString() ?? "";
            }
            
            // Set only after all checks pass, so a failed scan keeps the previous label.
            pdaData.CurBarcode = tmpBarcode;
            
            var funcKey = "bar_" + pdaData.CurBarcode.FuncKey + "~barcode";
            // Loads the templates tied to this label's function key, ordered by Number, for the
            // template picker.
            var templates = await Rep.Change<SysReportTemplate>().AsQueryable()
                                     .Where(r => r.FuncKey == funcKey)
                                     .OrderBy(r => r.Number)
                                     .ToListAsync();
            pdaData.Templates = templates;

            // First throws if the template cells have no "template" field. The old options and
            // selection are cleared so nothing from a previous label is left.
            var templateObj = pdaData.TemplateCells.First(r => r.Fieldname == "template");
            templateObj.Options.Clear();
            pdaData.TemplateValues["template"] = "";
            pdaData.CurTemplateId = "";
            pdaData.Templates.ForEach(r =>
            {
                templateObj.Options.Add(new PdaColumnOption(r.Id.ToString() ?? "", r.Name));
            });

            // Restores the remembered template only if it is still among the templates just loaded
            // for this key.
            if (pdaData.UserConfig != null && pdaData.UserConfig.TemplateInfos.Count > 0)
            {
                var templateInfo = pdaData.UserConfig.TemplateInfos.FirstOrDefault(r => r.FuncKey == funcKey);
                if (templateInfo != null && pdaData.Templates.Any(r => (r.Id.ToString() ?? "") == templateInfo.CurTemplateId))
                {
                    pdaData.TemplateValues["template"] = templateInfo.CurTemplateId;
                    pdaData.CurTemplateId = templateInfo.CurTemplateId;
                }
            }
            
            // A new scan starts a fresh split: the submit flag is reset and the previous split's
            // labels are dropped from print selection.
            pdaData.IsSubmit = false;
            pdaData.SplitBarcodes.Clear();
            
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

        public override async Task SelectFieldData(long tranId, string fieldKey, string fieldValue)
        {
            // Only the template picker is handled here.
            if (fieldKey == "template.template")
            {
                await SelectFieldDataTemplate(tranId, fieldValue);
            }
            else
            {
                throw new NotImplementedException();
            }
                
            RefreshShow(tranId);
        }

        public override Task DeleteData(long tranId, string dataKey, string valueKey)
        {
            throw new NotImplementedException();
        }

        public override async Task Submit(long tranId, string submitKey, object submitData, bool isRepeat)
        {
            // Only the "submit" key triggers a split; the screen is refreshed after it.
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

        public override async Task<object> SubmitReturnData(long tranId, string submitKey, object submitData, bool isRepeat)
        {
            // Only the "print" key returns data to the device.
            if (submitKey == "print")
            {
                return await SubmitReturnDataPrint(tranId, submitData);
            }

            throw new NotImplementedException();
        }
        
        /// <summary>
        /// Defines the label fields shown after a scan. Each Fieldname must match a BarBarcode
        /// property name ignoring case, or ScanBarcode throws.
        /// </summary>
        public class PdaSchema : IPdaSchema
        {
            public List<PdaColumn> BarcodeCells { get; } = new List<PdaColumn>()
            {
                new PdaColumn()
                {
                    Fieldname = "barcode",
                    Caption = L.Text["条码"],
                    Type = "string",
                    Readonly = true,
                    IsShow = true,
                },
                new PdaColumn()
                {
                    Fieldname = "qty",
                    Caption = L.Text["数量"],
                    Type = "string",
                    Readonly = true,
                    IsShow = true,
                },
                new PdaColumn()
                {
                    Fieldname = "stockName",
                    Caption = L.Text["仓库名称"],
                    Type = "string",
                    Readonly = true,
                    IsShow = true,
                },
                new PdaColumn()
                {
                    Fieldname = "stockLocName",
                    Caption = L.Text["仓位名称"],
                    Type = "string",
                    Readonly = true,
                    IsShow = true,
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
                }
            };
        }
    }
}
