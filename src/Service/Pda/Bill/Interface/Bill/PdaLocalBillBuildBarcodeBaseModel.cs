/*
 * Drives a barcode building screen over one source bill type T. Initialization turns schema build
 * fields into code rule selects and the template field into a template select. Each transaction's
 * data loads code rules, templates and the first source page, then picks a template. Field edits
 * fill build fields or change source conditions. Build saves BuildCount copies through
 * BdBarcodeService and lists the new barcodes. Printing renders the chosen template as one base64
 * image per page. Handlers that change data end with RefreshShow.
 */
using System.IO;
using System.Reflection;
using Lanvirex.Application.Pda.Barcode;
using Lanvirex.Application.Pda.Barcode.Dto;
using Lanvirex.Application.Pda.Barcode.LocalBill;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Application.Pda.Helper;
using Lanvirex.Application.Pda.Proxy.Dto;
using Stimulsoft.Report;
using Stimulsoft.Report.Export;

namespace Lanvirex.Application.Service.Pda.Bill.Interface.Bill;

/// <summary>
/// 本地条码(BdBarcode)生成模型基类: 源单(物料, 通知单, 即时库存...)分页查询, 选中源单带出条码(BdBarcodeService.NewBarcode,
/// 按功能点 FuncKey), 修改生成字段, 按份数生成(BdBarcodeService.BuildAsync), 已生成条码分页查询, 打印(模板 "bar_{FuncKey}~barcode")
/// </summary>
public abstract class PdaLocalBillBuildBarcodeBaseModel<T> : PdaModelBillBase<PdaLocalBillBuildBarcodeShow, PdaLocalBillBuildBarcodeData> where T : EntityBase, new()
{
    protected PdaLocalBillBuildBarcodeBaseModel(IServiceProvider serviceProvider) : base(serviceProvider)
    {
    }

    /// <summary>默认结构: 单据分录级的源单列(entries_...)</summary>
    public override IPdaSchema BillSchema { get; } = new PdaSchema();

    /// <summary>源单服务</summary>
    protected abstract LanvirexBaseService<T> StkBaseBillService { get; }

    /// <summary>条码功能点(条码生成服务的注册名 BdBarcodeFuncKey:{FuncKey}), 默认为源单实体名(首字母小写)</summary>
    protected virtual string FuncKey => char.ToLowerInvariant(typeof(T).Name[0]) + typeof(T).Name[1..];

    /// <summary>
    /// Example: with T named BdMaterial, FuncKey is bdMaterial and this key is
    /// bar_bdMaterial~barcode.
    /// </summary>
    private string TemplateFuncKey => "bar_" + FuncKey + "~barcode";

    /// <summary>
    /// Resolved from this model's service provider each time it is read.
    /// </summary>
    private BdBarcodeService BarcodeService => App.GetService<BdBarcodeService>(ServiceProvider);

    /// <summary>源单查询字段: 源单列的 "sources." 之后的部分; 分录级的源单另取分录Id</summary>
    protected virtual List<string> AddFieldNames(long tranId, PdaBuildBarcodeSchema billSchema)
    {
        // Example: sources.BillNo and sources.Entries_BatchNo give BillNo and Entries_BatchNo,
        // then Entries_EntryId is added, because any entries_ field makes the query entry-level.
        var result = billSchema.SourceCells.Select(u => u.FieldDataKey.Replace("sources.", "")).ToList();
        if (result.Any(u => u.StartsWith("entries_", StringComparison.OrdinalIgnoreCase)))
            result.Add("Entries_EntryId");
        return result;
    }

    /// <summary>源单行的显示: Id 为 "单据Id__分录Id"(分录级)或单据Id</summary>
    protected virtual PdaApiVanCell GetSourceRefreshShow(Dictionary<string, object> source)
    {
        // SelectFieldData build splits the double-underscore Id back into bill and entry Ids. Id
        // must be present, or the indexer throws.
        return new PdaApiVanCell()
        {
            Id = source.ContainsKey("Entries_EntryId") ? $"{source["Id"]}__{source["Entries_EntryId"]}" : $"{source["Id"]}",
            Title = $"{source.GetValueOrDefault("BillNo")}",
            Label = $"[{source.GetValueOrDefault("Entries_MaterialNumber")}]{source.GetValueOrDefault("Entries_MaterialName")}",
            SubLabel = $"{source.GetValueOrDefault("Entries_MaterialSpecification")}",
            SubValue = $"{source.GetValueOrDefault("Entries_BatchNo")}"
        };
    }

    /// <summary>编码规则做为生成列的下拉(codeRuleId_{Id}), 条码模板做为模板列的下拉</summary>
    public override void Initialization()
    {
        // BillSchema must be a PdaBuildBarcodeSchema, or the cast throws. Rules are grouped by
        // target property. Only a build cell whose Fieldname matches becomes a select, with one
        // option per distinct rule, keyed like codeRuleId_7 and labelled with that rule's name.
        var schema = (PdaBuildBarcodeSchema)BillSchema;
        foreach (var group in GetCodeRules().GroupBy(r => r.PropertyName))
        {
            var buildCell = schema.BuildCells.Find(r => r.Fieldname.Equals(group.Key, StringComparison.OrdinalIgnoreCase));
            if (buildCell == null) continue;
            buildCell.Type = "select";
            buildCell.Options = group.GroupBy(r => r.CodeRuleId).ToDictionary(r => $"codeRuleId_{r.Key}", r => r.First().CodeRule?.Name);
        }
        // Template options are keyed by the template Id as text.
        schema.TemplateCell.Options = GetTemplates().ToDictionary(r => $"{r.Id}", r => r.Name);
    }

    public override void BillDataInitialization(IPdaData pdaData, bool isNotReset)
    {
        var data = (PdaLocalBillBuildBarcodeData)pdaData;
        // Rules load first, so the per-property option sets can be grouped from them.
        data.BarcodeRules = GetCodeRules();
        foreach (var group in data.BarcodeRules.GroupBy(r => r.PropertyName))
            data.CodeRuleLookups[group.Key] = group.GroupBy(r => r.CodeRuleId).ToDictionary(r => $"codeRuleId_{r.Key}", r => r.First().CodeRule?.Name);
        data.Templates = GetTemplates();
        data.AuxPropTypes = Rep.Context.Queryable<BdAuxPropType>().ToList();
        // The user's last template stays chosen if it still exists, else the first one.
        data.UserConfig = GetUserConfig<PdaBuildBarcodeUserConfig>().Result ?? new PdaBuildBarcodeUserConfig();
        // With no templates at all, TemplateId is 0.
        data.TemplateId = data.Templates.FirstOrDefault(r => $"{r.Id}" == data.UserConfig.TemplateId)?.Id ?? data.Templates.FirstOrDefault()?.Id ?? 0;
        data.DataShow.TranId = data.TranId;
        data.DataShow.UserId = data.UserId;
        // The first source page is loaded with whatever page and conditions the data already
        // holds.
        LoadSources(data);
        RefreshShow(data.TranId);
    }

    public override void RefreshShow(long tranId)
    {
        var data = GetPdaData(tranId);
        var show = GetPdaShow(tranId);
        show.TemplateId = $"{data.TemplateId}";
        show.PcPrintName = data.UserConfig?.PcPrintName;
        show.BuildCount = data.BuildCount;
        show.SourceCells = data.SourceCells;
        show.Sources = data.Sources.Select(GetSourceRefreshShow).ToList();
        show.SourcePage = data.SourcePage;
        show.BuildCells = data.BuildCells;
        // Barcodes are the lower-camel dictionaries built in LoadBarcodes. The keys id, barcode,
        // materialNumber, materialName and qty must exist, or the indexer throws.
        show.Barcodes = data.Barcodes.Select(r => new PdaApiVanCell
        {
            Id = $"{r["id"]}",
            Title = $"{r["barcode"]}",
            Label = $"[{r["materialNumber"]}]{r["materialName"]}",
            Value = $"{r["qty"]}"
        }).ToList();
        show.BarcodePage = data.BarcodePage;
        show.ShowBarcode = data.ShowBarcode;
        show.AuxPropTypes = data.AuxPropTypes;
    }

    /// <summary>扫描(或输入)条码: 按条码查询本功能点的条码</summary>
    public override Task ScanBarcode(long tranId, string barcode)
    {
        var data = GetPdaData(tranId);
        // The scanned text becomes the barcode filter for this load and for later page changes.
        // The list restarts at page 1, with no build transaction limiting it.
        data.SearchBarcodeValue = barcode;
        data.BarcodePage.Page = 1;
        LoadBarcodes(data, null);
        RefreshShow(tranId);
        return Task.CompletedTask;
    }

    /// <summary>sourcePageSearch/barcodePageSearch: 翻页(值为页码); showBarcode: 显示条码(值为条码Id)</summary>
    public override Task SelectLookupData(long tranId, string lookupKey, string valueKey)
    {
        var data = GetPdaData(tranId);
        // Keys not listed change nothing but still refresh the display.
        switch (lookupKey)
        {
            case "sourcePageSearch":
                // Paging keeps the current conditions, and valueKey must be a page number.
                data.SourcePage.Page = Convert.ToInt32(valueKey);
                LoadSources(data);
                break;
            case "barcodePageSearch":
                data.BarcodePage.Page = Convert.ToInt32(valueKey);
                // No build transaction is passed, so paging filters only by the stored barcode
                // text and FuncKey.
                LoadBarcodes(data, null);
                break;
            case "showBarcode":
                // An Id that is not on the current page shows an empty barcode instead of failing.
                data.ShowBarcode = data.Barcodes.FirstOrDefault(r => $"{r["id"]}" == valueKey) ?? new();
                break;
        }
        RefreshShow(tranId);
        return Task.CompletedTask;
    }

    /// <summary>
    /// build: 选中源单行(值为源单行Id)带出生成字段; template, buildCount: 模板, 份数;
    /// sources.X: 源单查询条件(回到第一页); build.X: 生成字段(只限结构中的生成列)
    /// </summary>
    public override async Task SelectFieldData(long tranId, string fieldKey, string fieldValue)
    {
        var data = GetPdaData(tranId);
        // Splits at the first dot only, so build.X keeps X whole.
        var text = fieldKey.Split(".", 2);
        if (fieldKey == "build")
        {
            // Example: 12__34 selects bill 12, entry 34, while 12 alone gives bill 12 with EntryId
            // 0. A part that is not numeric throws.
            var keys = (fieldValue ?? "").Split("__");
            var comboId = new ComboId { Id = Convert.ToInt64(keys[0]), EntryId = keys.Length == 2 ? Convert.ToInt64(keys[1]) : 0 };
            var barcodes = await BarcodeService.NewBarcode(FuncKey, new NewBarcodeInput { ComboIds = [comboId] });
            // If no barcode comes back, the previous build fields stay as they were.
            if (barcodes.Count > 0)
                data.BuildCells = barcodes[0];
        }
        else if (fieldKey == "template")
            data.TemplateId = Convert.ToInt64(fieldValue);
        else if (fieldKey == "pcPrintName")
            data.UserConfig.PcPrintName = fieldValue;
        else if (fieldKey == "buildCount")
            data.BuildCount = Convert.ToInt32(fieldValue);
        else if (text.Length == 2 && text[0] == "sources")
        {
            // Any sources. key is accepted as a condition, and changing one reloads from page 1.
            data.SourceCells[text[1]] = fieldValue;
            data.SourcePage.Page = 1;
            LoadSources(data);
        }
        else if (text.Length == 2 && text[0] == "build" && IsBuildField(text[1]))
        {
            // Property names match regardless of case, and only fields declared as build cells
            // reach this point.
            var propertyInfo = typeof(BdBarcode).GetProperty(text[1], BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
            if (propertyInfo != null && propertyInfo.CanWrite)
            {
                // Values parse against the underlying type: enums by member name, such as Disable,
                // and everything else through Convert.ChangeType, which throws on text that does
                // not convert.
                var type = Nullable.GetUnderlyingType(propertyInfo.PropertyType) ?? propertyInfo.PropertyType;
                // An empty value clears a nullable field and leaves any other as it is.
                if (string.IsNullOrEmpty(fieldValue))
                {
                    // Reference-typed properties such as strings count as nullable here and are
                    // set to null.
                    if (!propertyInfo.PropertyType.IsValueType || type != propertyInfo.PropertyType)
                        propertyInfo.SetValue(data.BuildCells, null);
                }
                else
                    propertyInfo.SetValue(data.BuildCells, type.IsEnum ? System.Enum.Parse(type, fieldValue) : Convert.ChangeType(fieldValue, type));
            }
        }
        RefreshShow(tranId);
    }

    /// <summary>build: 生成条码; printSubmit: 打印所选条码(提交数据为条码Id数组), 返回每页的图片(base64)</summary>
    public override async Task<object> SubmitReturnData(long tranId, string submitKey, object submitData, bool isRepeat)
    {
        var data = GetPdaData(tranId);
        object result = null;
        // Unknown submit keys return null after the refresh.
        switch (submitKey)
        {
            case "build":
                await Build(data);
                break;
            case "printSubmit":
                result = await PrintSubmit(data, submitData);
                break;
        }
        RefreshShow(tranId);
        return result;
    }

    /// <summary>
    /// Submit runs the same handling and discards the returned images.
    /// </summary>
    public override Task Submit(long tranId, string submitKey, object submitData, bool isRepeat) => SubmitReturnData(tranId, submitKey, submitData, isRepeat);

    /// <summary>按份数(最多100)复制生成字段并保存为条码, 之后显示这次生成的条码</summary>
    protected virtual async Task Build(PdaLocalBillBuildBarcodeData data)
    {
        // Example: 101 throws. A count of 0 or below still builds one barcode because of the
        // Math.Max below.
        if (data.BuildCount > 100)
            throw Oops.Bah(L.Text["生成份数不能大于100"]);
        var barcodes = Enumerable.Range(0, Math.Max(data.BuildCount, 1)).Select(_ =>
        {
            // Each copy is a fresh mapping of the build fields with Id cleared to 0. An existing
            // FuncKey is kept, and an empty one takes this model's FuncKey.
            var barcode = data.BuildCells.Adapt<BdBarcode>();
            barcode.Id = 0;
            barcode.FuncKey ??= FuncKey;
            return barcode;
        }).ToList();
        // The returned build transaction Id limits the list to this build. The text filter is
        // cleared and the list starts at page 1.
        var buildTranId = await BarcodeService.BuildAsync(new BdBarcodeBuildInput { Barcodes = barcodes });
        data.SearchBarcodeValue = "";
        data.BarcodePage.Page = 1;
        LoadBarcodes(data, buildTranId);
    }

    protected virtual async Task<object> PrintSubmit(PdaLocalBillBuildBarcodeData data, object submitData)
    {
        // Null submit data returns null without printing.
        if (submitData == null)
            return null;
        // Submit data is the JSON text of an id array, and an empty array throws.
        var ids = Newtonsoft.Json.JsonConvert.DeserializeObject<List<string>>(submitData.ToString());
        if (ids.Count <= 0)
            throw Oops.Bah(L.Text["请选择要打印的条码"]);
        // The report is built for the chosen template from the selected ids, then rendered before
        // export.
        var report = await App.GetService<SysReportTemplateService>(ServiceProvider).GetReport(data.TemplateId, typeof(BdBarcodeService).AssemblyQualifiedName, ids);
        await report.RenderAsync();
        var result = new List<string>();
        var exportService = new StiPngExportService();
        // Each rendered page is exported on its own at ImageResolution 203. StiPagesRange counts
        // from 1, hence i + 1. Each image passes through PdaHelper.GetBitmapData and is then
        // base64-encoded.
        for (int i = 0; i < report.RenderedPages.Count; i++)
        {
            var ms = new MemoryStream();
            exportService.ExportImage(report, ms, new StiPngExportSettings { PageRange = new StiPagesRange(i + 1), ImageResolution = 203 });
            ms.Seek(0, SeekOrigin.Begin);
            result.Add(Convert.ToBase64String(PdaHelper.GetBitmapData(ms.ToArray())));
        }
        // The template is saved as the user's choice only after rendering succeeds, together with
        // any PcPrintName set earlier.
        data.UserConfig.TemplateId = $"{data.TemplateId}";
        await SetUserConfig(data.UserConfig);
        return result;
    }

    /// <summary>源单分页: 源单列的条件(包含)</summary>
    protected virtual void LoadSources(PdaLocalBillBuildBarcodeData data)
    {
        var input = new CustomPageInput
        {
            Page = data.SourcePage.Page,
            PageSize = data.SourcePage.PageSize,
            FieldNames = AddFieldNames(data.TranId, (PdaBuildBarcodeSchema)BillSchema),
        };
        // Empty conditions are skipped, and each other one becomes a Like condition on its field
        // name.
        foreach (var cell in data.SourceCells.Where(r => !string.IsNullOrEmpty(r.Value)))
            input.Conditions.Add(new QueryCondition { FieldName = cell.Key, Op = DataQueryOp.Like, Value = cell.Value });
        // Sources and Total are replaced with this page's result.
        var page = StkBaseBillService.CustomQueryPage(input).Result;
        data.Sources = page.Items.ToList();
        data.SourcePage.Total = page.Total;
    }

    /// <summary>本功能点的条码分页: 按扫描的条码或这次生成的事务</summary>
    protected virtual void LoadBarcodes(PdaLocalBillBuildBarcodeData data, long? buildTranId)
    {
        // Filters by the barcode text, this model's FuncKey and, right after a build, that build's
        // transaction.
        var page = BarcodeService.PageAsync(new BdBarcodeInput
        {
            Barcode = data.SearchBarcodeValue,
            FuncKey = FuncKey,
            BuildTranId = buildTranId,
            Page = data.BarcodePage.Page,
            PageSize = data.BarcodePage.PageSize,
        }).Result;
        // Each item's public properties become a dictionary with lower-camel keys, so
        // MaterialNumber becomes materialNumber, which is what RefreshShow reads.
        data.Barcodes = page.Items.Select(r => r.GetType().GetProperties().ToDictionary(p => char.ToLowerInvariant(p.Name[0]) + p.Name[1..], p => p.GetValue(r))).ToList();
        data.BarcodePage.Total = page.Total;
    }

    /// <summary>
    /// Every rule of this FuncKey is fetched as one large page.
    /// </summary>
    private List<BarBarcodeCodeRule> GetCodeRules() => App.GetService<BarBarcodeCodeRuleService>(ServiceProvider)
        .PageAsync(new BarBarcodeCodeRuleInput { FuncKey = FuncKey, PageSize = 100000 }).Result.Items.ToList();

    /// <summary>
    /// Only templates registered under TemplateFuncKey are used, reduced to Id, Name and FuncKey.
    /// </summary>
    private List<PdaReportTemplate> GetTemplates() => App.GetService<SysReportTemplateService>(ServiceProvider)
        .PageByKeywordAsync(new SysReportTemplateInput2 { FuncKey = TemplateFuncKey, Page = 1, PageSize = 10000 }).Result.Items
        .Select(r => new PdaReportTemplate { Id = r.Id, Name = r.Name, FuncKey = r.FuncKey }).ToList();

    /// <summary>
    /// A name counts only when some build cell's FieldDataKey equals build. plus that name,
    /// ignoring case.
    /// </summary>
    private bool IsBuildField(string fieldName) =>
        ((PdaBuildBarcodeSchema)BillSchema).BuildCells.Exists(r => r.FieldDataKey?.Equals("build." + fieldName, StringComparison.OrdinalIgnoreCase) == true);
}
