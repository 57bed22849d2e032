/*
 * Runs a handheld workflow that splits one stock barcode into several new barcodes and prints
 * labels for them. ScanBarcode loads a barcode that is not Void and not boxed, fills the display
 * cells, and loads the report templates for its function key, restoring the user's saved template
 * choice. SelectFieldData changes that choice and saves it per function key in the user config.
 * Submit checks the split quantities against a locked copy of the barcode, retires the original
 * and builds numbered child barcodes, one of them holding any remainder. The "print"
 * SubmitReturnData renders the chosen template for those children, either as page images for the
 * device or on a server printer. Each operation reads and writes the per-transaction
 * PdaSplitBdBarcodeData and ends by calling RefreshShow.
 */
using Admin.NET.Core.Service;
using Furion;
using Furion.DependencyInjection;
using Furion.FriendlyException;
using Furion.Localization;
using Mapster;
using Microsoft.Extensions.DependencyInjection;
using Lanvirex.Application.ErrorCodes;
using Lanvirex.Application.Pda.Barcode;
using Lanvirex.Application.Pda.Barcode.Dto;
using Lanvirex.Application.Pda.Base;
using Lanvirex.Application.Pda.Bill;
using Lanvirex.Application.Pda.Bill.Interface.Bill;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Application.Pda.Enum;
using Lanvirex.Application.Pda.Helper;
using Lanvirex.Application.Pda.Interface;
using Lanvirex.Application.Pda.Model;
using Lanvirex.Application.Service.Pda.Bill.Interface.Bill;
using Lanvirex.Application.Service.Pda.SplitBarcode;
using Lanvirex.Application.Service.Pda.SplitBarcode.Dto;
using Lanvirex.Application.Service.Pda.SplitBdBarcode.Dto;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Extension;
using Newtonsoft.Json;
using Stimulsoft.Report.Export;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Yitter.IdGenerator;
using StiReport = Stimulsoft.Report.StiReport;

namespace Lanvirex.Application.Service.Pda.SplitBdBarcode
{
    /// <summary>
    /// 拆分BD码条码
    /// </summary>
    public class PdaSplitBdBarcodeModel : PdaModelBillBase<PdaSplitBdBarcodeShow, PdaSplitBdBarcodeData>
    {
        public override string Key => "PdaSplitBdBarcodeModel";
        /// <summary>
        /// ScanBarcode casts this back to PdaSchema to read BarcodeCells, so assigning any other
        /// IPdaSchema implementation here would make that cast throw.
        /// </summary>
        public override IPdaSchema BillSchema { get; } = new PdaSchema();

        public PdaSplitBdBarcodeModel(IServiceProvider serviceProvider) : base(serviceProvider)
        {
        }

        /// <summary>
        /// 设备配置
        /// </summary>
        /// <returns></returns>
        public override void Initialization()
        {
        }

        /// <summary>
        /// 刷新显示数据
        /// </summary>
        /// <param name="tranId"></param>
        public override void RefreshShow(long tranId)
        {
            // Copies the current transaction state into the display object; every public operation
            // that changes state calls this last so the device sees the result.
            var data = GetPdaData(tranId);
            var show = GetPdaShow(tranId);

            show.BarcodeCells = data.BarcodeCells;
            show.TemplateCells = data.TemplateCells;
            show.TemplateValues = data.TemplateValues;
            show.IsSubmit = data.IsSubmit;
        }

        /// <summary>
        /// 单据数据初始化
        /// </summary>
        /// <param name="pdaData"></param>
        /// <returns></returns>
        public override void BillDataInitialization(IPdaData pdaData)
        {
            ((PdaSplitBdBarcodeData)pdaData).UserConfig = GetUserConfig<PdaSplitBdBarcodeModelUserConfig>().GetAwaiter().GetResult() ?? new PdaSplitBdBarcodeModelUserConfig();
        }

        /// <summary>
        /// 提交返回数据打印
        /// </summary>
        /// <param name="tranId"></param>
        /// <param name="submitData"></param>
        /// <returns></returns>
        private async Task<object> SubmitReturnDataPrint(long tranId, object submitData)
        {
            var data = GetPdaData(tranId);
            SysReportTemplateService svc = App.GetService<SysReportTemplateService>(ServiceProvider);

            // CurTemplateId is reset to "" on every scan and is set again only by a still-valid
            // saved choice or by SelectFieldDataTemplate.
            if (string.IsNullOrEmpty(data.CurTemplateId))
            {
                throw Oops.Bah(L.Text["请先选择模板"]);
            }

            // PrintTemplates holds keys of split entries, not template ids: "a" marks the
            // remainder barcode and "b" each requested part, so ["b"] prints only the requested
            // parts and skips the remainder.
            var printInfo = JsonConvert.DeserializeObject<PdaPrintInfo>(submitData?.ToString() ?? "");
            // SplitBarcodes is filled only by a successful submit and is cleared on each scan, so
            // printing before submitting finds no ids and throws below.
            var uks = data.SplitBarcodes.Where(r => printInfo.PrintTemplates.Contains(r.Key)).Select(r => r.Barcode.Id.ToString() ?? "").ToList();
            if (uks.Count <= 0)
            {
                throw Oops.Bah(L.Text["没有需要打印的条码"]);
            }

            // The report is built from the chosen template, with BdBarcodeService as the data
            // source type and the child barcode ids; Result blocks until the report is ready.
            var report = svc.GetReport(Convert.ToInt64(data.CurTemplateId), typeof(BdBarcodeService).AssemblyQualifiedName, uks).Result;

            switch (printInfo.PrintType)
            {
                // Ble returns one base64 image per page for the device to print; Server prints on
                // the server; PrintService only returns the success text.
                case PdaPrintType.Ble:
                    return await PrintBle(tranId, report, printInfo);
                case PdaPrintType.Server:
                    await PrintService(tranId, report, printInfo);
                    return L.Text["打印成功"];

                case PdaPrintType.PrintService:
                    return L.Text["打印成功"];

                default:
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        /// 选择字段数据模板
        /// </summary>
        /// <param name="tranId"></param>
        /// <param name="fieldValue"></param>
        /// <returns></returns>
        private async Task SelectFieldDataTemplate(long tranId, string fieldValue)
        {
            // Stores the selection for this transaction and persists it so the next scan of a
            // barcode with the same function key preselects it.
            var data = GetPdaData(tranId);
            data.CurTemplateId = fieldValue;
            data.TemplateValues["template"] = fieldValue;

            // The key must match the one ScanBarcode uses to query templates; a barcode must
            // already have been scanned, because CurBarcode is read here.
            string funcKey = data.CurBarcode.FuncKey + "|bdBarcode";

            var info = data.UserConfig.TemplateInfos.FirstOrDefault(r => r.FuncKey == funcKey);
            if (info == null)
            {
                data.UserConfig.TemplateInfos.Add(new PdaSplitTemplateInfo { FuncKey = funcKey, CurTemplateId = fieldValue });
                await SetUserConfig(data.UserConfig);
            }
            else
            {
                // An unchanged choice returns without writing the user config again.
                if (info.CurTemplateId == fieldValue)
                {
                    return;
                }

                info.CurTemplateId = fieldValue;
                await SetUserConfig(data.UserConfig);
            }
        }

        /// <summary>
        /// 提交拆分条码
        /// </summary>
        /// <param name="tranId"></param>
        /// <param name="jsonStr"></param>
        /// <returns></returns>
        private async Task SubmitSubmit(long tranId, object jsonStr)
        {
            var data = GetPdaData(tranId);
            // A repeated submit does nothing until the next scan clears IsSubmit, so one scan
            // cannot split the same original twice.
            if (data.IsSubmit)
            {
                return;
            }

            // The JSON carries SplitQtys, one quantity per new barcode, and optional
            // PrintTemplates keys.
            var submitInfo = JsonConvert.DeserializeObject<PdaSplitBarcodeSubmitInfo>(jsonStr?.ToString() ?? "");
            if (submitInfo.SplitQtys.Count <= 0)
            {
                throw Oops.Bah(L.Text["请确认拆分数量"]);
            }
            if (data.CurBarcode == null)
            {
                throw Oops.Bah(L.Text["请先扫描需要拆标的条码"]);
            }

            // The locked reads, the retire call and the build call below all run in this unit of
            // work; an exception thrown before Commit means Commit is never reached.
            using var uow = Rep.RootContext.CreateContext(Rep.Context.Ado.IsNoTran());
            var curBarcodeId = data.CurBarcode.Id;
            // The barcode is reloaded with a row lock and Void rows are excluded, so a barcode
            // already retired by a concurrent split is not found and the submit fails.
            var curBarcode = await Rep.Change<BdBarcode>().AsQueryable().TranLock().IncludeNavCol().FirstAsync(r => r.Id == curBarcodeId && r.Status != BdBarcodeStatus.Void);
            if (curBarcode == null)
            {
                throw Oops.Bah(L.Text["没有找到条码[{0}]", data.CurBarcode.Barcode]);
            }
            data.CurBarcode = curBarcode;

            // Zero is allowed here; zero-quantity entries are skipped when the barcodes are built.
            if (submitInfo.SplitQtys.Any(r => r < decimal.Zero))
            {
                throw Oops.Bah(L.Text["拆分数量有负数数量"]);
            }

            // Example: Qty 10 with splits [3, 4] passes and leaves 3; splits [6, 5] total 11 and
            // are rejected. A total equal to Qty leaves a remainder of 0, so no remainder barcode
            // is built.
            if (submitInfo.SplitQtys.Sum() > data.CurBarcode.Qty)
            {
                throw Oops.Bah(L.Text["拆分数量不能大于原条码数量"]);
            }

            if (submitInfo.PrintTemplates != null && submitInfo.PrintTemplates.Count > 0 && string.IsNullOrEmpty(data.CurTemplateId))
            {
                throw Oops.Bah(L.Text["请先选择打印模板"]);
            }

            // The container is checked again here as well as in ScanBarcode, because the code may
            // have been boxed since the scan; CurBarcode is reloaded under lock above.
            if (data.CurBarcode.ContainerId.HasValue && data.CurBarcode.ContainerId != 0)
            {
                throw Oops.Bah(L.Text["已装箱条码不能拆条码"]);
            }

            ////条码均分后剩余数量
            List<(string key, decimal qty)> splitQtys = new List<(string key, decimal qty)>() { ("a", data.CurBarcode.Qty - submitInfo.SplitQtys.Sum()) };

            // The remainder comes first with key "a", then each requested part with key "b"; for
            // Qty 10 and [3, 4] the list is (a,3), (b,3), (b,4).
            foreach (var splitQty in submitInfo.SplitQtys)
            {
                splitQtys.Add(("b", splitQty));
            }

            ////拆后条码
            var startBar = data.CurBarcode.Barcode + "-";
            // Results from an earlier submit are dropped before the new children are built.
            data.SplitBarcodes.Clear();

            ////查询已拆条码最大序列
            var tempBarcodes = await Rep.Change<BdBarcode>().AsQueryable().TranLock().Where(r => r.Barcode.StartsWith(startBar)).ToListAsync();
            // Only direct children are kept: with prefix "X-", "X-2" stays and "X-2-1" is dropped
            // because its suffix contains another "-".
            tempBarcodes = tempBarcodes.Where(r => !r.Barcode.Substring(startBar.Length, r.Barcode.Length - startBar.Length).Contains("-")).ToList();

            int maxIndex = 0;
            if (tempBarcodes.Count > 0)
            {
                // The highest numeric suffix among existing children is used; suffixes that do not
                // parse count as 0. With X-1 and X-3 present, maxIndex is 3 and numbering
                // continues at 4.
                maxIndex = tempBarcodes.Select(r =>
                {
                    var strArray = r.Barcode.Split("-");
                    var str = strArray[strArray.Length - 1];

                    int.TryParse(str, out int index);
                    return index;
                }).Max();
            }

            foreach (var item in splitQtys)
            {
                // The index is advanced before zero quantities are skipped, so a skipped entry
                // still uses a number; with maxIndex 3, Qty 10 and splits [10], the remainder
                // skips 4 and the part becomes X-5.
                maxIndex++;
                if (item.qty <= decimal.Zero)
                {
                    continue;
                }

                string barcode = $"{data.CurBarcode.Barcode}-{maxIndex}";

                // Each child is a Mapster copy of the original, so material, location, batch and
                // other fields are inherited; it gets a new id, new audit fields and its own
                // quantity.
                var barcodeData = data.CurBarcode.Adapt<BdBarcode>();
                barcodeData.Barcode = barcode;
                barcodeData.Id = YitIdHelper.NextId();
                barcodeData.CreateTime = DateTime.Now;
                barcodeData.CreateUserId = CurUserId;
                barcodeData.CreateUserName = CurUserName;
                barcodeData.UpdateTime = DateTime.Now;
                barcodeData.UpdateUserId = CurUserId;
                barcodeData.UpdateUserName = CurUserName;
                barcodeData.Qty = item.qty;

                data.SplitBarcodes.Add(new PdaSplitBdBarcode { Key = item.key, Barcode = barcodeData });
            }

            var barcodeService = ServiceProvider.GetService<BdBarcodeService>();
            // The original is retired before the children are built, inside the same unit of work.
            await barcodeService.DisuseWithoutCheckStatus(new BdBarcodeDisuseInput { BarcodeIds = new List<long>() { data.CurBarcode.Id } });

            ////生成新条码
            await barcodeService.BuildAsync(new BdBarcodeBuildInput { Barcodes = data.SplitBarcodes.Select(r => r.Barcode).ToList(), IsStrictControlMadeQty = true });

            // IsSubmit is set only after Commit, so a failed submit can be retried without
            // scanning again.
            uow.Commit();

            data.IsSubmit = true;
        }

        /// <summary>
        /// 本地打印
        /// </summary>
        /// <param name="tranId"></param>
        /// <param name="report"></param>
        /// <param name="printInfo"></param>
        /// <returns></returns>
        private async Task<object> PrintBle(long tranId, StiReport report, PdaPrintInfo printInfo)
        {
            // The report is rendered first, and then each rendered page is exported on its own as
            // a PNG.
            await report.RenderAsync();

            List<string> result = new List<string>();

            StiPngExportService printer = new StiPngExportService();

            for (int i = 0; i < report.RenderedPages.Count; i++)
            {
                MemoryStream ms = new MemoryStream();

                StiPngExportSettings settings = new StiPngExportSettings();
                // StiPagesRange takes a 1-based page number, so loop index i selects page i + 1.
                settings.PageRange = new Stimulsoft.Report.StiPagesRange(i + 1);
                // A missing Dpi is passed as 0.
                settings.ImageResolution = printInfo.Dpi ?? 0;

                printer.ExportImage(report, ms, settings);
                ms.Seek(0, SeekOrigin.Begin);
                // Each page image is converted by PdaHelper.GetBitmapData and then base64-encoded,
                // giving one string per page in page order.
                var res = Convert.ToBase64String(PdaHelper.GetBitmapData(ms.ToArray()));
                result.Add(res);
            }

            return result;
        }

        /// <summary>
        /// 服务端打印
        /// </summary>
        /// <param name="tranId"></param>
        /// <param name="report"></param>
        /// <param name="printInfo"></param>
        private Task PrintService(long tranId, StiReport report, PdaPrintInfo printInfo)
        {
            var barSvc = App.GetService<PdaServerPrintService>(ServiceProvider);
            // One copy of the report is sent to the printer named by the device; the method then
            // returns a completed task.
            barSvc.Prints(new List<PdaReportPrintInfo> { new PdaReportPrintInfo { Report = report, PrintName = printInfo.PrintName, Count = 1 } });
            return Task.CompletedTask;
        }

        #region Pda单据标准操作

        public override async Task ScanBarcode(long tranId, string barcode, bool isRepeat, ExtensionObject ext)
        {
            // Retired (Void) codes are excluded, so retired originals cannot be split again.
            var bdBarcode = await Rep.Change<BdBarcode>().AsQueryable().IncludeNavCol().FirstAsync(r => r.Barcode == barcode && r.Status != BdBarcodeStatus.Void);
            // If no barcode matches the raw input, the input is tried as a comma-separated unique
            // code with exactly five fields whose first field is the barcode, e.g. "X,a,b,c,d"
            // looks up "X".
            if (bdBarcode == null)
            {
                ////查找是否是唯一码
                var info = barcode.Split(',');
                if (info.Length != 5)
                {
                    throw Oops.Bah(PdaErrorCode.Pda1013, barcode);
                }
                else
                {
                    if (string.IsNullOrEmpty(info[0]))
                    {
                        throw Oops.Bah("唯一码不存在");
                    }
                    bdBarcode = await Rep.Change<BdBarcode>().AsQueryable().IncludeNavCol().FirstAsync(r => r.Barcode == info[0] && r.Status != BdBarcodeStatus.Void);
                    if (bdBarcode == null)
                    {
                        throw Oops.Bah(L.Text["没有找到条码[{0}]", barcode]);
                    }
                }
            }
            // Boxed barcodes are rejected at scan time; SubmitSubmit checks this again on the
            // locked copy.
            if (bdBarcode.ContainerId.HasValue && bdBarcode.ContainerId != 0)
            {
                throw Oops.Bah(L.Text["已装箱条码不能拆条码"]);
            }

            var schema = (PdaSchema)BillSchema;

            var data = GetPdaData(tranId);
            // Each schema column's Fieldname is read from the loaded barcode as it stands;
            // IncludeNavCol above loads the navigation values that names such as material|||Name
            // refer to.
            schema.BarcodeCells.ForEach(r => data.BarcodeCells[r.Fieldname] = PdaLocalBillHelper.GetValue(bdBarcode, r.Fieldname)?.ToString() ?? "");
            data.CurBarcode = bdBarcode;

            string funcKey = data.CurBarcode.FuncKey + "|bdBarcode";
            // Templates are those whose FuncKey is the barcode's function key plus "|bdBarcode",
            // ordered by Number.
            var templates = await Rep.Change<SysReportTemplate>().AsQueryable().Where(r => r.FuncKey == funcKey).OrderBy(r => r.Number).ToListAsync();
            data.Templates = templates;

            ////选择打印模板初始化
            var templateObj = data.TemplateCells.First(r => r.Fieldname == "template");
            templateObj.Options.Clear();
            data.TemplateValues["template"] = "";
            data.CurTemplateId = "";

            data.Templates.ForEach(r => templateObj.Options.Add(new PdaColumnOption(r.Id.ToString() ?? "", r.Name)));

            // A saved choice is restored only if that template id is still among the loaded
            // templates; otherwise no template is selected.
            if (data.UserConfig != null && data.UserConfig.TemplateInfos.Count > 0)
            {
                var info = data.UserConfig.TemplateInfos.FirstOrDefault(r => r.FuncKey == funcKey);
                if (info != null)
                {
                    if (data.Templates.Any(r => (r.Id.ToString() ?? "") == info.CurTemplateId))
                    {
                        data.TemplateValues["template"] = info.CurTemplateId;
                        data.CurTemplateId = info.CurTemplateId;
                    }
                }
            }

            // A new scan allows a new submit and clears the children from the previous split.
            data.IsSubmit = false;
            data.SplitBarcodes.Clear();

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
        /// 选择字段数据
        /// </summary>
        /// <param name="tranId"></param>
        /// <param name="fieldKey"></param>
        /// <param name="fieldValue"></param>
        /// <returns></returns>
        public override async Task SelectFieldData(long tranId, string fieldKey, string fieldValue)
        {
            // Only the template picker field is handled; any other key throws, and RefreshShow is
            // not reached.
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

        /// <summary>
        /// 提交
        /// </summary>
        /// <param name="tranId"></param>
        /// <param name="submitKey"></param>
        /// <param name="submitData"></param>
        /// <param name="isRepeat"></param>
        /// <returns></returns>
        public override async Task Submit(long tranId, string submitKey, object submitData, bool isRepeat)
        {
            // Only the "submit" key is handled; any other key throws before RefreshShow.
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
        /// 提交并返回其他数据
        /// </summary>
        /// <param name="tranId"></param>
        /// <param name="submitKey"></param>
        /// <param name="submitData"></param>
        /// <param name="isRepeat"></param>
        /// <returns></returns>
        public override async Task<object> SubmitReturnData(long tranId, string submitKey, object submitData, bool isRepeat)
        {
            // Only "print" returns data: either the list of page images or a success text.
            return submitKey switch
            {
                "print" => await SubmitReturnDataPrint(tranId, submitData),
                _ => throw new NotImplementedException()
            };
        }

        #endregion

        #region PdaSchema

        /// <summary>
        /// Read-only columns shown for the scanned barcode; each Fieldname is also the key
        /// ScanBarcode writes into data.BarcodeCells.
        /// </summary>
        public class PdaSchema : IPdaSchema
        {
            /// <summary>
            /// 条码单头
            /// </summary>
            public List<PdaColumn> BarcodeCells { get; } = new List<PdaColumn>
            {
                new PdaColumn { Fieldname = "barcode", Caption = L.Text["条码"], Type = "string",Readonly=true,IsShow=true },
                new PdaColumn { Fieldname = "qty", Caption = L.Text["数量"], Type = "string",Readonly=true,IsShow=true },
                new PdaColumn { Fieldname = "whArea|||Name", Caption = L.Text["仓库名称"], Type = "string",Readonly=true,IsShow=true },
                new PdaColumn { Fieldname = "whLoc|||Name", Caption = L.Text["仓位名称"], Type = "string",Readonly=true,IsShow=true },
                new PdaColumn { Fieldname = "material|||Number", Caption = L.Text["物料编码"], Type = "string",Readonly=true,IsShow=true },
                new PdaColumn { Fieldname = "material|||Name", Caption = L.Text["物料名称"], Type = "string",Readonly=true,IsShow=true },
                new PdaColumn { Fieldname = "material|||Specification", Caption = L.Text["规格型号"], Type = "string",Readonly=true,IsShow=true },
                new PdaColumn { Fieldname = "batchNo", Caption = L.Text["批号"], Type = "string",Readonly=true,IsShow=true },
            };
        }

        #endregion
    }
}
