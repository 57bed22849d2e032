/*
 * Runs a PDA packing and unpacking workflow for each transaction id. Initialization fills the
 * code-rule and print-template dropdowns from the database, and BillDataInitialization restores
 * the user's saved mode and cells. After that, scans and field selections change the
 * per-transaction data, and each one ends with RefreshShow copying that data into the display
 * object. In packing mode a scan validates and adds a barcode, and in unpacking mode it removes a
 * listed one; for an existing box, the first scan loads the box and its barcodes. Submit creates a
 * package if needed, binds the remaining barcodes and saves the data as user config;
 * SubmitReturnData prints that package's report.
 */
using Admin.NET.Core;
using Admin.NET.Core.Service;
using Furion;
using Furion.FriendlyException;
using Furion.Localization;
using Lanvirex.Application.ErrorCodes;
using Lanvirex.Application.Pda.Base;
using Lanvirex.Application.Pda.Bill.Interface.Bill;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Application.Pda.PackageEx.Dto;
using Lanvirex.Application.Service.Pda.SplitBarcode.Dto;
using Lanvirex.Application.Service.Contract;
using Lanvirex.Application.Service.Pda.Bill.Interface.Bill;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Entity.Prd;
using Newtonsoft.Json;
using SqlSugar;
using Stimulsoft.Report;
using Stimulsoft.Report.Export;

namespace Lanvirex.Application.Pda.PackageEx;

public class PdaPackageExModel(IServiceProvider serviceProvider) : PdaModelBillBase<PdaPackageExShow, PdaPackageExData>(serviceProvider)
{
    /// <summary>
    /// These three properties resolve their service from ServiceProvider on every access; nothing
    /// is cached.
    /// </summary>
    private BarPackageService PackageService => App.GetService<BarPackageService>(ServiceProvider);
    private BdBarcodeService BarcodeService => App.GetService<BdBarcodeService>(ServiceProvider);
    private SqlSugarRepository<BarBarcode> BarcodeRep => App.GetService<SqlSugarRepository<BarBarcode>>(ServiceProvider);

    public override string Key { get; } = "PackageEx";
    /// <summary>
    /// Initialization rebuilds the select options of this schema instance.
    /// </summary>
    public override IPdaSchema BillSchema { get; } = new PdaPackageExSchema();
    
    public override void Initialization()
    {
        // The cast and the ! both assume BillSchema is still the PdaPackageExSchema assigned
        // above.
        var schema = (BillSchema as PdaPackageExSchema)!;
        
        // 初始化箱码规则
        var codeRules = BarcodeRep.Change<SysCodeRule>().GetList(u => u.EntityName == "BarPackage" && u.IsForbid == false);
        var codeRuleCell = schema.BillCells.Find(r => r.Fieldname == "codeRule")!;
        // Options are cleared first, so calling Initialization again does not duplicate entries;
        // the ! on Find assumes the schema defines this cell.
        codeRuleCell.Options.Clear();
        // Each option value is the rule Id as text, and Submit later parses the selected value
        // back with long.Parse.
        codeRules.ForEach(r => codeRuleCell.Options.Add(new PdaColumnOption(r.Id.ToString(), r.Name!)));
        
        // 初始化模板
        var codeRuleTemplates = BarcodeRep.Change<SysReportTemplate>().GetList(u => u.FuncKey == "bdBarcode");
        var templateCell = schema.BillCells.Find(r => r.Fieldname == "template")!;
        templateCell.Options.Clear();
        // Template option values are report template Ids, which SubmitReturnData converts with
        // Convert.ToInt64.
        codeRuleTemplates.ForEach(r => templateCell.Options.Add(new PdaColumnOption(r.Id.ToString(), r.Name!)));
    }


    public override void RefreshShow(long tranId)
    {
        var pdaData = GetPdaData(tranId);
        var show = GetPdaShow(tranId);
        
        show.IsNew     = pdaData.IsNew;
        show.Qty       = pdaData.Qty;
        // In maps to "1" and Out maps to "2", the same values SelectFieldDataStatus accepts; any
        // other status shows as "0".
        show.Status    = pdaData.Status == PdaPackageExStatus.In ? "1" : pdaData.Status == PdaPackageExStatus.Out ? "2" : "0";
        show.PackageNo = pdaData.Package?.PackageBarcode;
        
        // The list is cleared and refilled, so removed barcodes also disappear from the display.
        show.Barcodes.Clear();
        // Only Id, barcode text and Qty are copied; Label and Value stay null.
        pdaData.Barcodes.ForEach(r => show.Barcodes.Add(new()
        {
            BarcodeId = r.Id,
            Title     = r.Barcode,
            Qty       = r.Qty
        }));
        
        show.BillCells.Clear();
        // show.BillCells is get-only, so its entries are replaced one by one instead of assigning
        // a new dictionary.
        foreach (var kvp in pdaData.BillCells)
        {
            show.BillCells.Add(kvp.Key, kvp.Value);
        }
    }

    public override void BillDataInitialization(IPdaData pdaData)
    {
        var data = GetPdaData(pdaData.TranId);
        
        // 加载用户配置
        var userConfig = GetUserConfig<PdaPackageExModelUserConfig>().Result;
        // Without a saved config, the data keeps its current defaults.
        if (userConfig != null)
        {
            // Only IsNew, Status and BillCells are restored; Package and Barcodes are not taken
            // from the config.
            data.IsNew  = userConfig.Data.IsNew;
            data.Status = userConfig.Data.Status;
            
            data.BillCells.Clear();
            foreach (var kvp in userConfig.Data.BillCells)
            {
                data.BillCells.Add(kvp.Key, kvp.Value);
            }
        }
        
        RefreshShow(pdaData.TranId);
    }

    private Task SelectFieldDataStatus(long tranId, string? fieldValue)
    {
        var pdaData = GetPdaData(tranId);
        switch (fieldValue)
        {
            // Packing forces IsNew to true, while unpacking forces it to false, so the next scan
            // loads an existing box.
            case "1":
                pdaData.Status = PdaPackageExStatus.In;
                pdaData.IsNew  = true;
                break;
            case "2":
                pdaData.Status = PdaPackageExStatus.Out;
                pdaData.IsNew  = false;
                break;
            default:
                // Null or any other value throws.
                throw new ArgumentOutOfRangeException(nameof(fieldValue));
        }
        
        return Task.CompletedTask;
    }

    private Task SelectFieldDataIsNew(long tranId, string? fieldValue)
    {
        var pdaData = GetPdaData(tranId);
        
        // The mode can change only while no barcodes and no package are held.
        if (pdaData.Barcodes.Count > 0)
            throw Oops.Bah(PdaErrorCode.Pda1039);
        
        if (pdaData.Package != null)
            throw Oops.Bah(PdaErrorCode.Pda1042);
        
        // bool.TryParse accepts "true" or "false" in any letter case; anything else throws
        // Pda1038.
        if (!bool.TryParse(fieldValue, out var isNew))
            throw Oops.Bah(PdaErrorCode.Pda1038);

        pdaData.IsNew = isNew;
        
        return Task.CompletedTask;
    }

    private Task SelectFieldDataDelBarcode(long tranId, string? fieldValue)
    {
        var pdaData = GetPdaData(tranId);
        // long.Parse throws on null or non-numeric text before the lookup runs.
        var barcodeId = long.Parse(fieldValue!);
        var barcode = pdaData.Barcodes.FirstOrDefault(r => r.Id == barcodeId);
        
        if (barcode == null) 
            throw Oops.Bah(BarErrorCode.BarBarcode1008);
        
        // Only the in-memory list changes; nothing is stored until Submit binds the remaining
        // barcodes.
        pdaData.Barcodes.Remove(barcode);
        
        return Task.CompletedTask;
    }

    public override async Task ScanBarcode(long tranId, string barcode, bool isRepeat, ExtensionObject ext)
    {
        var pdaData = GetPdaData(tranId);
        // A qty cell is required before any scan, including loading a box or unpacking.
        if(!pdaData.BillCells.ContainsKey("qty") || string.IsNullOrEmpty(pdaData.BillCells["qty"])){
            throw Oops.Bah("请输入装箱数量");
        }

        // Convert.ToDecimal throws if the qty cell holds non-numeric text.
        decimal qty = Convert.ToDecimal(pdaData.BillCells["qty"]);

        // 非新建箱 并且没有选中箱码
        if (!pdaData.IsNew && pdaData.Package == null)
        {
            // In existing-box mode the first scan is read as a package barcode; once Package is
            // set, later scans go to the In or Out branch.
            var package = await PackageService.GetPackageByPackageBarcode(new GetPackageByPackageBarcodeInput(){
                PackageBarcode = barcode
            });
            if (package == null)
                throw Oops.Bah(BarErrorCode.BarPackage1005, barcode);

            pdaData.Package = package;
            // All non-deleted barcodes whose ParentPackageId is this package are loaded into the
            // list.
            foreach (var r in await Rep.Change<BdBarcode>().GetListAsync(r => r.ParentPackageId == package.Id && !r.IsDelete))
                pdaData.Barcodes.Add(r);
        }
        else if (pdaData.Status == PdaPackageExStatus.In)
        {
            var barBarcode = await BarcodeService.GetBarcodeAsync(barcode);
            if (barBarcode == null) throw Oops.Bah(BarErrorCode.BarBarcode1005, barcode);
            if(barBarcode.OkNg == "NG") throw Oops.Bah("NG条码 不允许扫入");
            // A barcode needs a parts verification record before it can be packed.
            if (!Rep.Change<PrdPartsVerificationBarcodeRecord>().IsAny(a => a.BarcodeId == barBarcode.Id))
                throw Oops.Bah("条码不存在配件核对记录");

            // Only the first listed barcode's MaterialId is compared, since every added barcode
            // has passed this same check.
            if (pdaData.Barcodes != null && pdaData.Barcodes.Count > 0 && pdaData.Barcodes.FirstOrDefault()!.MaterialId != barBarcode.MaterialId) {
                throw Oops.Bah("不同产品不允许混装");
            }

            // Example: with qty 10 and listed quantities 4 and 3, scanning a barcode of 5 gives 12
            // > 10, which throws; scanning one of 3 gives exactly 10, which passes.
            decimal totalQty = (pdaData.Barcodes?.Sum(x => x.Qty) + barBarcode.Qty) ?? 0;

            if (totalQty > qty) {
                throw Oops.Bah("不允许超出装箱数量");
            }

            // The duplicate check comes after the quantity check, so a repeated scan that would
            // overflow reports the quantity error instead.
            if (pdaData.Barcodes.Exists(r => r.Id == barBarcode.Id)) throw Oops.Bah(BarErrorCode.BarBarcode1006);

            // A barcode already bound to another package (a parent id that is neither null nor 0)
            // is rejected, and the message names that package's barcode.
            if (barBarcode.ParentPackageId != null && barBarcode.ParentPackageId != 0) {
                var package = await PackageService.GetAsync(new IdInput{ Id = barBarcode.ParentPackageId! });
                throw Oops.Bah(BarErrorCode.BarBarcode1007, package.PackageBarcode!);
            }
            
            pdaData.Barcodes.Add(barBarcode);
        }
        else if (pdaData.Status == PdaPackageExStatus.Out)
        {
            // In unpacking mode the barcode text is matched only against the loaded list, not the
            // database.
            var barBarcode = pdaData.Barcodes.FirstOrDefault(r => r.Barcode == barcode);
            if (barBarcode == null) throw Oops.Bah(BarErrorCode.BarBarcode1005, barcode);

            await SelectFieldDataDelBarcode(tranId, barBarcode.Id.ToString());
        }
        
        // If Status is neither In nor Out and the first branch does not apply, the scan changes
        // nothing, but the display is still refreshed.
        RefreshShow(tranId);
    }

    public override async Task SelectFieldData(long tranId, string fieldKey, string fieldValue)
    {
        // Unknown field keys are ignored, but they still trigger a refresh.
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
            case "qty":
                var pdaData = GetPdaData(tranId);
                // These cells are stored as raw text; ScanBarcode reads qty, Submit reads
                // codeRule, and printing reads template.
                pdaData.BillCells[fieldKey] = fieldValue!;
                break;
        }
        
        RefreshShow(tranId);
    }

    /// <summary>
    /// 提交装箱
    /// </summary>
    public override async Task Submit(long tranId, string submitKey, object submitData, bool isRepeat)
    {
        var pdaData = GetPdaData(tranId);
        var packageService = App.GetService<BarPackageService>(ServiceProvider);

        // Existing-box mode cannot submit until a box has been scanned.
        if (!pdaData.IsNew && pdaData.Package == null)
            throw Oops.Bah(PdaErrorCode.Pda1040);

        // The unit of work is committed only after binding succeeds, and the outer finally always
        // disposes of it.
        var uow = Rep.RootContext.CreateContext(Rep.Context.Ado.IsNoTran());
        
        try
        {
            // 新建情况下生成箱码
            if (pdaData.Package == null && pdaData.IsNew)
            {
                var ruleId = GetDictionaryValue("codeRule", pdaData.BillCells);
                // An unselected or missing rule reads as "" through GetDictionaryValue and throws
                // Pda1041.
                if(ruleId == "") throw Oops.Bah(PdaErrorCode.Pda1041);
                // Builds one empty package under the chosen rule, then fetches it by the returned
                // build id.
                var buildTranId = await PackageService.BuildEmptyAsync(new BuildEmptyInput(){
                    CodeRuleId = long.Parse(ruleId), 
                    PackageCount = 1
                });
                var pack = await Rep.Change<BarPackage>().GetFirstAsync(r => r.BuildTranId == buildTranId);
                pdaData.Package = pack;
            }
            try
            {
                // Guards against no package being found for the build id.
                if(pdaData.Package == null) throw Oops.Bah(PdaErrorCode.Pda1040);
                await packageService.BindBarcodeAsync(new()
                {
                    BarcodeIds = pdaData.Barcodes.Select(r => r.Id).ToList()!,
                    PackageId  = pdaData.Package.Id
                });
                pdaData.IsSubmit = true;

                uow.Commit();
            }catch (Exception){
                // On failure in new mode, the generated package is dropped so a retry builds
                // another; an existing box stays selected.
                if (pdaData.IsNew) pdaData.Package = null;
                throw;
            }
            finally
            {
                // The display is refreshed on both success and failure.
                RefreshShow(tranId);
            }
            
            // Reached only after a successful commit; the whole data object is saved, but
            // BillDataInitialization later restores only IsNew, Status and BillCells.
            await SetUserConfig(new PdaPackageExModelUserConfig
            {
                Data = pdaData
            });
            
        }finally{
            uow?.Dispose();
        }
    }

    private string GetDictionaryValue(string key, Dictionary<string, string> dictionary)
    {
        // A missing key or a null value both yield "".
        return dictionary.TryGetValue(key, out string? value) ? value ?? "" : "";
    }

    public override async Task<object> SubmitReturnData(long tranId, string submitKey, object submitData, bool isRepeat)
    {
        // Any submit key other than "print" returns an empty list.
        if (submitKey != "print")
            return new List<string>();
        
        var pdaData = GetPdaData(tranId);
        var sysReportTemplateService = App.GetService<SysReportTemplateService>(ServiceProvider);
        var templateId = GetDictionaryValue("template", pdaData.BillCells);
        if (string.IsNullOrEmpty(templateId))
            throw Oops.Bah((string)L.Text["请先选择模板"]);
        
        // submitData is parsed as JSON from its string form.
        var printInfo = JsonConvert.DeserializeObject<PdaPrintInfo>(submitData?.ToString() ?? "");
        // The report is built for the current package's Id, so Package must already be set, for
        // example by a prior Submit.
        var report = await sysReportTemplateService.GetReport(Convert.ToInt64(templateId), typeof(BarPackageService).AssemblyQualifiedName!, [pdaData.Package!.Id.ToString()!]);

        switch (printInfo!.PrintType)
        {
            // 蓝牙
            case Enum.PdaPrintType.Ble:
                return await PrintBle(tranId, report, printInfo);
            // 服务器打印
            case Enum.PdaPrintType.Server:
                await PrintService(tranId, report, printInfo);
                // After queuing the server print, control falls through to the PrintService case
                // to return the success text; a PrintService request itself only returns that
                // text.
                goto case Enum.PdaPrintType.PrintService;
            case Enum.PdaPrintType.PrintService:
                return L.Text["打印成功"];
        }

        // Any other print type throws.
        throw new ArgumentOutOfRangeException(nameof(submitData));
    }
    
    #region 输出报告打印

    private async Task<object> PrintBle(long tranId,StiReport report,PdaPrintInfo printInfo)
    {
        // Rendering must happen first so that RenderedPages is populated for the loop.
        await report.RenderAsync();
        //  转图片打印 | 每一个页面都输出一副图片
        var images = new List<string>();

        var pngService = new StiPngExportService();
        // Exports one image per rendered page; StiPagesRange is 1-based, hence i + 1.
        for (var i = 0; i < report.RenderedPages.Count; i++)
        {
            var ms = new MemoryStream();
            var setting = new StiPngExportSettings()
            {
                PageRange     = new StiPagesRange(i + 1),
                ImageResolution = printInfo.Dpi.GetValueOrDefault()
            };

            pngService.ExportImage(report, ms, setting);

            ms.Seek(0, SeekOrigin.Begin);

            // The PNG bytes pass through PdaHelper.GetBitmapData and are returned to the client as
            // Base64 text.
            var sendData = Convert.ToBase64String(Helper.PdaHelper.GetBitmapData(ms.ToArray()));
                    
            images.Add(sendData);
        }

        return images;
    }
    
    private Task PrintService(long tranId, StiReport report, PdaPrintInfo printInfo)
    {
        var printService = App.GetService<Barcode.PdaServerPrintService>(ServiceProvider);
        
        // Sends a single job with count 1 to the printer named in printInfo, then returns an
        // already completed task.
        printService.Prints(new()
        {
            new()
            {
                Report    = report,
                PrintName = printInfo.PrintName!,
                Count     = 1,
            }
        });
        
        return Task.CompletedTask;
    }
    
    #endregion

    #region Model模型给用户端返回的数据结构

    public class PdaPackageExSchema : IPdaSchema
    {
        /// <summary>
        /// The codeRule and template cells start with empty option lists, which Initialization
        /// fills; qty is a free numeric entry.
        /// </summary>
        public List<PdaColumn> BillCells { get; } = new()
        {
            new PdaColumn
            {
                Fieldname   = "codeRule",
                Caption     = L.Text["箱码生成规则"],
                Type        = "select",
                Readonly    = false,
                IsShow      = true,
                Lookup      = null,
                Options     = [],
                FieldDataKey = "codeRule"
            },
            new PdaColumn
            {
                Fieldname   = "template",
                Caption     = L.Text["选择打印模板"],
                Type        = "select",
                Readonly    = false,
                IsShow      = true,
                Lookup      = null,
                Options     = [],
                FieldDataKey = "template"
            },
            new PdaColumn
            {
                Fieldname   = "qty",
                Caption     = L.Text["装箱数量"],
                Type        = "number",
                Readonly    = false,
                IsShow      = true,
                FieldDataKey = "qty"
            }
        };
    }
 
    #endregion
    
    #region 数据存储结构

    public class PdaPackageExModelUserConfig : IModelUserConfig
    {
        /// <summary>
        /// A public field holding the whole data object that SetUserConfig stores.
        /// </summary>
        public PdaPackageExData Data = new();
    }
    
    #endregion
}
