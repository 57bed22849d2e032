/*
 * Runs a handheld screen that loads cartons onto a pallet package or takes them off it. Each
 * session keeps its state in a PdaPalleteExData that GetPdaData fetches by tranId. The first
 * scanned code becomes the pallet, or choosing IsNew builds an empty pallet from the chosen code
 * rule. Later scans either add cartons after material and capacity checks (In) or pick child
 * cartons to remove (Out). Every scan or field change ends in RefreshShow, which copies the data
 * into the show object. Submit gathers the barcodes behind the listed cartons, checks the total in
 * In mode and calls BindPalletAsync inside a unit of work; SubmitReturnData prints a label for the
 * pallet.
 */
using Admin.NET.Core;
using Admin.NET.Core.Service;
using Furion;
using Furion.FriendlyException;
using Furion.Localization;
using Magicodes.ExporterAndImporter.Core.Extension;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Application.Pda.Helper;
using Lanvirex.Application.Pda.PackageEx;
using Lanvirex.Application.Pda.PackageEx.Dto;
using Lanvirex.Application.Pda.Package.Data;
using Lanvirex.Application.Pda.Package.Dto;
using Lanvirex.Application.Pda.Barcode;
using Lanvirex.Application.Pda.Barcode.Dto;
using Lanvirex.Application.Pda.Base;
using Lanvirex.Application.Pda.Bill.Interface;
using Lanvirex.Application.Pda.Bill.Interface.Bill;
using Lanvirex.Application.Pda.Enum;
using Lanvirex.Application.Service.Contract;
using Lanvirex.Application.Service.Pda.Bill.Interface.Bill;
using Lanvirex.Core.Entity;
using Newtonsoft.Json;
using System;
using Mapster;
using SqlSugar;
using Stimulsoft.Report;
using Stimulsoft.Report.Export;
using Lanvirex.Application.Service.Pda.SplitBarcode.Dto;

namespace Lanvirex.Application.Pda.PalletEx
{
    public class PdaPalleteExModel : PdaModelBillBase<PdaPalleteExShow, PdaPalleteExData>
    {
        /// <summary>
        /// Resolves the same service type as PackageService below; these properties look the
        /// service up from ServiceProvider on every access.
        /// </summary>
        private BarPackageService PalletService => App.GetService<BarPackageService>(ServiceProvider);

        private SqlSugarRepository<BarPackage> PackageRep => App.GetService<SqlSugarRepository<BarPackage>>(ServiceProvider);
        private BarPackageService PackageService => App.GetService<BarPackageService>(ServiceProvider);

        private BarBarcodeService BarcodeService => App.GetService<BarBarcodeService>(ServiceProvider);
        private SqlSugarRepository<BarBarcode> BarcodeRep => App.GetService<SqlSugarRepository<BarBarcode>>(ServiceProvider);

        public override string Key { get; } = "PalletEx";
        /// <summary>
        /// One schema instance per model; Initialization casts back to this nested type to reach
        /// its two select cells and fill their options.
        /// </summary>
        public override IPdaSchema BillSchema { get; } = new PdaPackageExSchema();

        public PdaPalleteExModel(IServiceProvider serviceProvider) : base(serviceProvider)
        {
        }

        public override void Initialization()
        {
            var billSchema = (PdaPackageExSchema)BillSchema;
            // Only enabled code rules for the BarPackage entity are offered; Change<> reuses the
            // barcode repository to query another table.
            var packageRules = BarcodeRep.Change<SysCodeRule>().GetList(u => u.EntityName == "BarPackage" && u.IsForbid == false);
            var codeRuleCell = billSchema.BillCells.Find(r => r.Fieldname == "codeRule");
            // Options is a dictionary, so clearing before refilling stops a repeated
            // Initialization from adding the same Id key twice, which Add would reject.
            codeRuleCell.Options.Clear();
            // Keys are rule Ids as text; SelectFieldData stores the chosen key under codeRule, and
            // SelectFieldDataIsNew parses it back with long.Parse.
            packageRules.ForEach(r => { codeRuleCell.Options.Add(r.Id.ToString() ?? "", r.Name); });

            // 托码打印模板
            var reportTemplates = BarcodeRep.Change<SysReportTemplate>().GetList(u => u.FuncKey == "/bar/BarPackage");
            var templateCell = billSchema.BillCells.Find(r => r.Fieldname == "template");
            templateCell.Options.Clear();
            reportTemplates.ForEach(r => { templateCell.Options.Add(r.Id.ToString() ?? "", r.Name); });
        }

        public override void RefreshShow(long tranId)
        {
            var pdaData = GetPdaData(tranId);
            var pdaShow = GetPdaShow(tranId);
            pdaShow.IsNew = pdaData.IsNew;
            // Maps the mode to screen codes: In gives "1", Out gives "2", anything else "0".
            // SelectFieldDataStatus accepts the same "1" and "2" back.
            pdaShow.Status = pdaData.Status == PdaPackageExStatus.In ? "1" : pdaData.Status == PdaPackageExStatus.Out ? "2" : "0";
            pdaShow.PackageNo = pdaData.Package?.PackageBarcode ?? "";
            pdaShow.BarcodeCount = pdaData.BarcodeCount;
            pdaShow.BarcodeCountQty = pdaData.BarcodeCountQty;

            pdaShow.Barcodes.Clear();
            // Each listed carton is shown as one row with Qty fixed at 1; barcode totals come from
            // the counters above, not from these rows.
            pdaData.Packages.ForEach(r =>
            {
                pdaShow.Barcodes.Add(new PdaPackageData.PdaPackageDataBarcodeInfo()
                {
                    BarcodeId = r.Id,
                    Title = r.PackageBarcode,
                    Label = r.MaterialNumber,
                    Value = r.MaterialName,
                    Qty = 1
                });
            });
            // PalleteSumCount holds the pallet's raw Qty, so the screen shows it divided by 1000,
            // the same scaling the capacity checks use; for example 24000 shows as 24.
            pdaShow.PalleteSumCount = pdaData.PalleteSumCount / 1000;

            // Bill cells are copied fresh each time, so values set through SelectFieldData appear
            // on the screen.
            pdaShow.BillCells.Clear();
            foreach (var item in pdaData.BillCells)
            {
                pdaShow.BillCells.Add(item.Key, item.Value);
            }
        }

        public override void BillDataInitialization(IPdaData pdaData, bool isNotReset)
        {
            var pdaPackageExData = GetPdaData(pdaData.TranId);
            // The show is rebuilt from the current session data whatever isNotReset holds.
            RefreshShow(pdaData.TranId);
        }

        #region 字段选择

        private Task SelectFieldDataStatus(long tranId, string fieldValue)
        {
            var pdaData = GetPdaData(tranId);
            switch (fieldValue)
            {
                case "1": pdaData.Status = PdaPackageExStatus.In; break;
                // Entering Out mode empties the carton list and zeroes both counters, because Out
                // scans build a separate list of cartons to take off. Entering In mode keeps
                // whatever is already listed.
                case "2":
                    {
                        pdaData.Status = PdaPackageExStatus.Out;
                        pdaData.Packages.Clear();
                        pdaData.BarcodeCount = 0;
                        pdaData.BarcodeCountQty = 0;
                    }
                    break;
                default:
                    // Any code other than "1" or "2" throws.
                    throw new NotImplementedException();
            }

            return Task.CompletedTask;
        }

        private async Task SelectFieldDataIsNew(long tranId, string fieldValue)
        {
            var pdaData = GetPdaData(tranId);
            // Once a pallet is held, the new-pallet choice can no longer change, so this path
            // builds at most one pallet while Package is set.
            if (pdaData.Package != null) { throw Oops.Bah("已有箱码,不能更改是否生成新箱"); }
            // bool.TryParse accepts "true" or "false" in any letter case; any other text throws.
            if (!bool.TryParse(fieldValue, out bool isNew)) { throw Oops.Bah("转换bool类型出错"); }
            pdaData.IsNew = isNew;
            // The build below runs only for the exact lowercase text "true". "false", or "True",
            // only records the flag.
            if (fieldValue.Equals("true"))
            {
                if (!pdaData.IsNew && pdaData.Package == null) { throw Oops.Bah("请先扫描箱码, 或选择生成新箱的规则信息"); }

                // Wraps the pallet build in a unit of work; the build is committed only when
                // Commit below is reached.
                using var uow = Rep.RootContext.CreateContext(Rep.Context.Ado.IsNoTran());

                if (pdaData.Package == null && pdaData.IsNew)
                {
                    // The code rule comes from the bill cell stored by SelectFieldData. Empty
                    // means none was chosen, and non-numeric text would fail in long.Parse.
                    var codeRuleId = GetDictionaryValue("codeRule", pdaData.BillCells);
                    if (codeRuleId == "") { throw Oops.Bah("请选择箱码生成规则"); }
                    // Builds exactly one empty package and returns the id of that build run, which
                    // is then used to read the created row back.
                    var buildTranId = await PackageService.BuildEmptyAsync(new BuildEmptyInput() { CodeRuleId = long.Parse(codeRuleId), PackageCount = 1 });
                    var package = await Rep.Change<BarPackage>().GetFirstAsync(r => r.BuildTranId == buildTranId);
                    pdaData.Package = package;

                    uow.Commit();

                    // Refreshes at once so the new pallet number appears; SelectFieldData
                    // refreshes again afterwards.
                    RefreshShow(tranId);
                }
            }
        }

        Task SelectFieldDataDelBarcode(long tranId, string fieldValue)
        {
            var pdaData = GetPdaData(tranId);
            // fieldValue is the Id of a listed carton (the BarcodeId that RefreshShow shows), not
            // barcode text; non-numeric values throw in long.Parse.
            var barcodeId = long.Parse(fieldValue);
            var packageBarcode = pdaData.Packages.FirstOrDefault(r => r.Id == barcodeId);
            if (packageBarcode == null) { throw Oops.Bah("箱内没找到条码"); }
            // Removes the carton from the session list only; the database is untouched until
            // Submit, which works from this list.
            pdaData.Packages.Remove(packageBarcode);
            return Task.CompletedTask;
        }

        #endregion

        #region 扫描内容逻辑

        public override async Task ScanBarcode(long tranId, string barcode)
        {
            var pdaData = GetPdaData(tranId);
            // With no pallet held, the scanned code is taken as the pallet itself.
            if (pdaData.Package == null)
            {
                var package = await PackageService.GetPackageByPackageBarcode(new GetPackageByPackageBarcodeInput() { PackageBarcode = barcode, });

                if (package == null)
                {
                    throw Oops.Bah("没找到箱码: " + barcode);
                }
                else if (package.Qty == null || package.Qty <= 0)
                {
                    // A pallet needs a positive Qty because its capacity is derived from it.
                    throw Oops.Bah("箱码没有数量值: " + barcode);
                }

                // The pallet is stored before the parent check, so a rejection below leaves it
                // held in the session.
                pdaData.Package = package;

                // A pallet that has a parent is rejected if that parent is not yet submitted.
                if (package.ParentPackageId > 0)
                {
                    await QueryExistPackage(package);
                }

                // In any mode except Out, cartons already attached to this pallet and not
                // submitted are preloaded, so loading continues from what is there. In Out mode
                // the list starts empty and fills with the cartons scanned for removal.
                if (pdaData.Status != PdaPackageExStatus.Out)
                {
                    var packages = await PackageRep.GetListAsync(r => r.ParentPackageId == package.Id && r.Status != PackageStatus.Submit && !r.IsDelete);
                    pdaData.Packages.AddRange(packages);
                }

                // Keeps the raw Qty; RefreshShow and the capacity checks divide it by 1000.
                pdaData.PalleteSumCount = package.Qty;
            }
            else
            {
                if (pdaData.Status == PdaPackageExStatus.In)
                {
                    if (pdaData.Packages.Any(r => r.PackageBarcode == barcode)) { throw Oops.Bah($"箱码:{barcode} 已在箱"); }
                    var packageFirst = await PackageService.GetPackageByPackageBarcode(new GetPackageByPackageBarcodeInput() { PackageBarcode = barcode });
                    if (packageFirst == null)
                    {
                        throw Oops.Bah("没找到箱码: " + barcode);
                    }

                    if (packageFirst.ParentPackageId > 0)
                    {
                        await QueryExistPackage(packageFirst);
                    }

                    // The carton must have at least one barcode returned by
                    // QueryPackageBarcodeNotError, or it cannot be loaded.
                    var barcodes = await PackageService.QueryPackageBarcodeNotError(barcode);
                    if (barcodes == null || barcodes.Any() == false)
                    {
                        throw Oops.Bah("当前扫描的箱码内暂无条码");
                    }

                    // Barcodes directly under the scanned carton that are neither submitted nor
                    // deleted; these drive the material and quantity checks below.
                    var changeBarcodes = BarcodeRep.GetList(r=>
                        r.ParentPackageId == packageFirst.Id && 
                        r.Status != BarcodeStatus.Submit && 
                        !r.IsDelete);
                    // With cartons already listed, the scanned carton's set of material Ids must
                    // equal the last listed carton's set exactly; for example {A} against {A,B}
                    // fails because B is missing on one side.
                    if (pdaData.Packages.Count > 0)
                    {
                        var packageFirstMaterialIds = changeBarcodes.Select(p => p.MaterialId).Distinct().ToHashSet();
                        var lastPackage = pdaData.Packages.Last();
                        var lastPackageMaterialIds = BarcodeRep.GetList(r => 
                            r.ParentPackageId == lastPackage.Id && 
                            r.Status != BarcodeStatus.Submit && 
                            !r.IsDelete).Select(p => p.MaterialId).Distinct().ToHashSet();
                        if (packageFirstMaterialIds.Except(lastPackageMaterialIds).Any() || lastPackageMaterialIds.Except(packageFirstMaterialIds).Any())
                        { throw Oops.Bah("请扫描统一物料的箱码"); }
                    }

                    // Every material number in the carton must match the pallet's own material
                    // number; any others are named in the error.
                    var scanBarcodeNumbers = changeBarcodes.Select(r => r.MaterialNumber).Distinct().ToList().Except(new[] { pdaData.Package.MaterialNumber }).ToList();
                    if (scanBarcodeNumbers.Count > 0) { throw Oops.Bah($"物料[{string.Join(",", scanBarcodeNumbers)}]与托物料不符"); }

                    var scanBarcodesPackageIds = changeBarcodes.ToList();
                    var scanBarcodesQty = scanBarcodesPackageIds.Sum(p => p.Qty);

                    // Capacity is the pallet Qty divided by 1000; for example Qty 24000 gives 24.
                    var palledBarcodesPackageId = pdaData.Package.Qty / 1000;

                    var packageIds = pdaData.Packages.Select(p => p.Id).ToList();
                    // Sums only Init-status barcodes under the cartons already listed; the scanned
                    // carton is not in the list yet, so it is counted separately.
                    var packageBarcodes = await BarcodeRep.AsQueryable().Where(u => !u.IsDelete && u.Status == BarcodeStatus.Init).In(u => u.ParentPackageId, packageIds).Select(u => new { u.Id, u.Qty }).ToListAsync();
                    var packageBarcodesCount = packageBarcodes.Sum(p => p.Qty);

                    var sumSingnalQty = scanBarcodesQty + packageBarcodesCount;
                    // Example: capacity 24, listed cartons hold 18, the scanned carton holds 8.
                    // The carton alone passes, but 26 exceeds 24, so the second check rejects it.
                    if (scanBarcodesQty > palledBarcodesPackageId) { throw Oops.Bah("当前扫描箱码内数量已超托内数"); }
                    if (sumSingnalQty > palledBarcodesPackageId) { throw Oops.Bah("当前扫描箱码及已存在托内的箱数已超托内数"); }
                    pdaData.Packages.Add(packageFirst);
                    // On each In scan the counters are recomputed from database totals rather than
                    // added to, so they match the cartons now listed.
                    pdaData.BarcodeCountQty = scanBarcodesQty + packageBarcodesCount;
                    pdaData.BarcodeCount = scanBarcodesPackageIds.Count + packageBarcodes.Count;
                }
                else if (pdaData.Status == PdaPackageExStatus.Out)
                {
                    if (pdaData.Packages.Count > 0 && pdaData.Packages.FirstOrDefault(r => r.PackageBarcode == barcode) != null)
                    {
                        throw Oops.Bah("扫描的箱码已存在: " + barcode);
                    }
                    // In Out mode the carton must be a direct, unsubmitted, undeleted child of the
                    // held pallet.
                    var package = PackageRep.GetFirst(r => r.PackageBarcode == barcode && r.Status != PackageStatus.Submit && !r.IsDelete && r.ParentPackageId == pdaData.Package.Id);
                    if (package == null) { throw Oops.Bah("扫描的箱码不存在托内: " + barcode); }

                    // This sums the barcodes directly under the scanned carton and adds the
                    // totals to the running counters.
                    var packageIds = await BarcodeRep.AsQueryable().Where(u => !u.IsDelete && u.Status == BarcodeStatus.Init && package.Id == u.ParentPackageId).Select(u => new { u.Id, u.Qty }).ToListAsync();

                    // Unlike In mode, the counters are added to here, starting from the zeros set
                    // when Out mode was chosen.
                    pdaData.BarcodeCountQty += packageIds.Sum(p => p.Qty);
                    pdaData.BarcodeCount += packageIds.Count;
                    pdaData.Packages.Add(package);
                }
            }

            // Every scan path that does not throw ends with the show rebuilt.
            RefreshShow(tranId);
        }

        /// <summary>
        /// This throws if the package's parent is still active, meaning it is already bound to
        /// another container.
        /// </summary>
        private async Task QueryExistPackage(BarPackage package)
        {
            // Nothing is thrown when the parent is missing, submitted or deleted.
            var existPackage = await PackageRep.GetFirstAsync(r => r.Id == package.ParentPackageId && r.Status != PackageStatus.Submit && !r.IsDelete);
            if (existPackage != null) { throw Oops.Bah("箱码已经被装拖到: " + existPackage.PackageBarcode); }
        }

        public override Task<List<PdaLookupOutput>> LookupQuery(long tranId, string lookupKey, string lookupValue) { throw new NotImplementedException(); }
        public override Task SelectLookupData(long tranId, string lookupKey, string valueKey) { throw new NotImplementedException(); }
        public override async Task SelectFieldData(long tranId, string fieldKey, string fieldValue)
        {
            // Dispatches a field change by key; unknown keys change nothing but still reach the
            // refresh below.
            switch (fieldKey)
            {
                case "Status":
                    await SelectFieldDataStatus(tranId, fieldValue);
                    break;
                case "IsNew":
                    await SelectFieldDataIsNew(tranId, fieldValue);
                    break;
                case "DelBarcode":
                    await SelectFieldDataDelBarcode(tranId, fieldValue);
                    break;
                case "codeRule":
                case "template":
                    // codeRule and template are only stored here; the pallet build and printing
                    // read them later.
                    GetPdaData(tranId).BillCells[fieldKey] = fieldValue;
                    break;
            }

            RefreshShow(tranId);
        }

        public override Task DeleteData(long tranId, string dataKey, string valueKey) { throw new NotImplementedException(); }

        #endregion

        #region 单据提交逻辑

        public override async Task Submit(long tranId,string submitKey, object submitData, bool isRepeat)
        {
            // Scaling between the pallet's Qty and its capacity, matching the 1000 used in
            // ScanBarcode and RefreshShow.
            const int att = 1000;
            var pdaData = GetPdaData(tranId);
            if (!pdaData.IsNew && pdaData.Package == null) { throw Oops.Bah("请先扫描箱码, 或选择生成新箱"); }

            using var uow = Rep.RootContext.CreateContext(Rep.Context.Ado.IsNoTran());

            try
            {
                #region 提交逻辑

                // Checked again inside try, so the catch and finally also run for this case.
                if (pdaData.Package == null) { throw Oops.Bah("请先扫描箱码，或选择生成新箱"); }

                if (pdaData.Packages == null || pdaData.Packages.Count == 0) { throw Oops.Bah("暂无箱码信息"); }

                var packageIds = pdaData.Packages.Select(p => p.Id).ToList();
                // Out mode matches barcodes by their Ex1 text field, so the carton Ids are also
                // needed as strings.
                var packageIdStrs = pdaData.Packages.Select(p => p.Id.ToString() ?? "").ToList();
                // Loads Init-status barcodes. In Out mode these are the ones whose Ex1 equals a
                // listed carton Id; in In mode, the ones whose parent is a listed carton. A
                // barcode with no parent is compared as parent 0.
                var allBarcodes = await BarcodeRep.AsQueryable()
                    .Where(u => !u.IsDelete && u.Status == BarcodeStatus.Init)
                    .WhereIF(pdaData.Status == PdaPackageExStatus.Out, u => packageIdStrs.Contains(u.Ex1))
                    .WhereIF(pdaData.Status == PdaPackageExStatus.In, u => packageIds.Contains(u.ParentPackageId??0))
                    .ToListAsync();


                // Out mode passes every found barcode. In mode passes only the first barcode of
                // each parent carton and drops non-positive ids; for example three cartons of 8
                // barcodes give 24 ids in Out mode but 3 in In mode.
                var barcodeIds = pdaData.Status == PdaPackageExStatus.Out ? allBarcodes.Select(p => p.Id).ToList() : allBarcodes.GroupBy(b => b.ParentPackageId).Select(g => g.First().Id).Where(id => id > 0).ToList();

                if (pdaData.Status == PdaPackageExStatus.In)
                {
                    // Adds the quantity of barcodes already directly under the pallet, so the
                    // total covers both the listed cartons and what the pallet already holds.
                    var savedBarcodeQty = await BarcodeRep.AsQueryable().Where(r => r.ParentPackageId == pdaData.Package.Id && r.Status != BarcodeStatus.Submit && !r.IsDelete).SumAsync(r => r.Qty);
                    var palletMaxCount = pdaData.Package.Qty / att;
                    var sumPackageQty = allBarcodes.Sum(p => p.Qty) + savedBarcodeQty;
                    // In mode requires an exact fill. With capacity 24 and 4 already on the
                    // pallet, the listed cartons must hold exactly 20; fewer or more rejects the
                    // submit.
                    if (sumPackageQty != palletMaxCount) { throw Oops.Bah("提交的箱码数不等于托内固定数，提交失败"); }
                }

                // The bind runs inside the unit of work, so it is kept only if Commit below is
                // reached.
                await PackageService.BindPalletAsync(new BarPackageBindBarcodeInput()
                {
                    MethodType = pdaData.Status == PdaPackageExStatus.Out ? BarcodeBindMethodType.Out : BarcodeBindMethodType.In,
                    BarcodeIds = barcodeIds,
                    PackageId = pdaData.Package.Id
                });

                pdaData.IsSubmit = true;

                uow.Commit();

                #endregion
            }
            catch (Exception)
            {
                // On any failure, a pallet built through IsNew is dropped from the session, so the
                // next attempt starts without it; a scanned pallet stays held.
                if (pdaData.IsNew) pdaData.Package = null;
                throw;
            }
            finally
            {
                // The screen is refreshed whether submit succeeded or failed.
                RefreshShow(tranId);
            }

            // Only a successful submit reaches this save of the session data to the user config.
            await SetUserConfig(new PdaPackageExModelUserConfig() { Data = pdaData });
        }

        private string GetDictionaryValue(string key, Dictionary<string, string> dictionary)
        {
            // A missing key and a null value both give an empty string, which callers treat as not
            // chosen.
            return dictionary.TryGetValue(key, out string? value) ? value ?? "" : "";
        }

        public override async Task<object> SubmitReturnData(long tranId, string submitKey, object submitData, bool isRepeat)
        {
            switch (submitKey)
            {
                case "print":
                {
                    var pdaData = GetPdaData(tranId);
                    var sysReportTemplateService = App.GetService<SysReportTemplateService>(ServiceProvider);

                    // The template Id that SelectFieldData stored selects the report; without it
                    // printing is refused.
                    var templateId = GetDictionaryValue("template", pdaData.BillCells);
                    if (string.IsNullOrEmpty(templateId))
                    {
                        throw Oops.Bah(L.Text["请先选择模板"]);
                    }

                    // submitData is read as JSON text for PdaPrintInfo, which supplies the print
                    // type, DPI and printer name.
                    var printInfo = JsonConvert.DeserializeObject<PdaPrintInfo>(submitData?.ToString() ?? "");
                    // The report is filled for the held pallet's Id, so a pallet must be held
                    // before printing.
                    var report = await sysReportTemplateService.GetReport(Convert.ToInt64(templateId),
                        typeof(BarPackageService).AssemblyQualifiedName,
                        new List<string>() { $"{pdaData.Package.Id}"});

                    switch (printInfo.PrintType)
                    {
                        case PdaPrintType.Ble:
                            return await PrintBle(tranId, report,printInfo);
                        case PdaPrintType.Server:
                            await PrintService(tranId, report,printInfo);
                            return L.Text["打印成功"];
                        // This type only returns the success text; this method does no printing
                        // for it.
                        case PdaPrintType.PrintService:
                            return L.Text["打印成功"];
                        default:
                            throw new NotImplementedException();
                    }
                }

                default:
                    // Any other submit key returns an empty list.
                    return new List<string>();
            }
        }

        private async Task<object> PrintBle(long tranId, StiReport report,PdaPrintInfo printInfo)
        {
            // Rendering comes first so RenderedPages is filled for the page loop.
            await report.RenderAsync();
            var images = new List<string>();
            var imageService = new StiPngExportService();

            // Each page is exported on its own through a one-based page range, so pages map one to
            // one onto images.
            for (var i = 0; i < report.RenderedPages.Count; i++)
            {
                var stream = new MemoryStream();
                // A missing Dpi is passed as 0.
                var settings = new StiPngExportSettings
                {
                    PageRange = new StiPagesRange(i + 1),
                    ImageResolution = printInfo.Dpi ?? 0
                };
                imageService.ExportImage(report, stream, settings);
                stream.Seek(0, SeekOrigin.Begin);
                // The PNG bytes go through PdaHelper.GetBitmapData before being base64-encoded.
                var image =  Convert.ToBase64String(PdaHelper.GetBitmapData(stream.ToArray()));
                images.Add(image);
            }

            // Returns one base64 string per rendered page.
            return await Task.FromResult(images);
        }

        private async Task PrintService(long tranId, StiReport report,PdaPrintInfo printInfo)
        {
            var printService = App.GetService<PdaServerPrintService>(ServiceProvider);
            // Sends one copy of the report to the printer named in the print info.
            printService.Prints(new List<PdaReportPrintInfo>() { new PdaReportPrintInfo() { Report = report,PrintName = printInfo.PrintName , Count = 1} });
            await Task.CompletedTask;
        }
        #endregion

        #region 公共类
        /// <summary>
        /// Two hidden select cells whose options start empty and are filled by Initialization;
        /// their Fieldname values are the keys that SelectFieldData and GetDictionaryValue use.
        /// </summary>
        public class PdaPackageExSchema : IPdaSchema
        {
            public List<PdaColumn> BillCells { get; } = new List<PdaColumn>()
            {
                new()
                {
                    Fieldname = "codeRule", // 托码生成规则
                    Caption = L.Text["托码生成规则"], 
                    Type = "select", 
                    Readonly = false, 
                    IsShow = false,
                    Lookup = null,
                    Options = new Dictionary<string, string>() {},
                    FieldDataKey = "codeRule"
                },
                new()
                {
                    Fieldname = "template", // 打印模板
                    Caption = L.Text["选择打印模板"],
                    Type = "select",
                    Readonly = false,
                    IsShow = false,
                    Lookup = null,
                    Options = new Dictionary<string, string>() {},
                    FieldDataKey = "template"
                }
            };
        }

        /// <summary>
        /// Wraps the session data so Submit can save it through SetUserConfig.
        /// </summary>
        public class PdaPackageExModelUserConfig : IModelUserConfig
        {
            public PdaPalleteExData Data = new PdaPalleteExData();
        }

        #endregion
    }
}
