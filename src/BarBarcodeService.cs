/*
 * Manages barcodes made for bills of an external system as API endpoints: paged search with
 * package lookup, building new barcodes, disusing them and counting prints. Building fills ids,
 * batch numbers and shelf-life dates, generates numbers from code rules, inserts the whole request
 * under one build transaction id, checks that the made quantity stays within each source line's
 * quantity, then copies the barcodes through SyncBarcodeSubscriber. When the system setting is on,
 * search results are limited to the organizations linked to the current user. Code rules are
 * cached by id for the life of each service instance.
 */
using System.Collections.Concurrent;
using Admin.NET.Core.Service;
using Lanvirex.Application.ErrorCodes;
using Lanvirex.Core.Extension;
using Yitter.IdGenerator;

namespace Lanvirex.Application;

/// <summary>
/// 条码服务（外部系统单据的条码）：查询、生成、作废、打印次数，条码号按编码规则生成，按用户组织过滤
/// </summary>
[ApiDescriptionSettings("默认业务分组", Name = "BarBarcode", Order = 100)]
public class BarBarcodeService : LanvirexBaseService<BarBarcode, BarBarcodeInput, BarBarcodeOutput>, IDynamicApiController, ITransient
{
    /// <summary>
    /// 是否按用户组织过滤条码的系统参数
    /// </summary>
    public const string CloudOrgFilterConfigCode = "lanvirex_cloud_org_filter";

    /// <summary>
    /// A build of many barcodes loads each code rule once per service instance.
    /// </summary>
    private readonly ConcurrentDictionary<long, SysCodeRule> _codeRules = new();

    public BarBarcodeService(IServiceProvider serviceProvider, SqlSugarRepository<BarBarcode> rep) : base(serviceProvider, rep)
    {
    }

    /// <summary>
    /// 条码分页查询（含所在包装的条码）
    /// </summary>
    public override async Task<SqlSugarPagedList<BarBarcodeOutput>> PageAsync(BarBarcodeInput input)
    {
        // orgNumbers stays null when filtering is off, so no organization condition is applied.
        var orgNumbers = IsEnableCloudOrgFilter() ? GetUserCloudOrgNumberByUserId() : null;
        // A user with no organizations gets a one-item list, so the Contains condition is never
        // built from an empty list.
        if (orgNumbers is { Count: 0 }) orgNumbers.Add("-1");
        // A package barcode filter becomes the ids of matching packages; barcodes whose
        // ParentPackageId is among them match, and no match gives an empty list.
        var packageIds = string.IsNullOrEmpty(input.PackageBarcode) ? null
            : Rep.Change<BarPackage>().AsQueryable().Where(p => p.PackageBarcode.Contains(input.PackageBarcode)).Select(p => (long?)p.Id).ToList();
        // Every other filter applies only when its input is given; text fields match by substring
        // and creation time by an inclusive range.
        var page = await Rep.AsQueryable()
            .WhereIF(!string.IsNullOrEmpty(input.FuncKey), u => u.FuncKey == input.FuncKey)
            .WhereIF(input.BuildTranId > 0, u => u.BuildTranId == input.BuildTranId)
            .WhereIF(!string.IsNullOrEmpty(input.Barcode), u => u.Barcode.Contains(input.Barcode))
            .WhereIF(packageIds != null, u => packageIds.Contains(u.ParentPackageId))
            .WhereIF(!string.IsNullOrEmpty(input.MaterialNumber), u => u.MaterialNumber.Contains(input.MaterialNumber))
            .WhereIF(!string.IsNullOrEmpty(input.MaterialName), u => u.MaterialName.Contains(input.MaterialName))
            .WhereIF(!string.IsNullOrEmpty(input.BatchNo), u => u.BatchNo.Contains(input.BatchNo))
            .WhereIF(!string.IsNullOrEmpty(input.SourceBillNo), u => u.SourceBillNo.Contains(input.SourceBillNo))
            .WhereIF(!string.IsNullOrEmpty(input.SupplierNumber), u => u.SupplierNumber.Contains(input.SupplierNumber))
            .WhereIF(!string.IsNullOrEmpty(input.SupplierName), u => u.SupplierName.Contains(input.SupplierName))
            .WhereIF(!string.IsNullOrEmpty(input.WorkShopNumber), u => u.WorkShopNumber.Contains(input.WorkShopNumber))
            .WhereIF(!string.IsNullOrEmpty(input.WorkShopName), u => u.WorkShopName.Contains(input.WorkShopName))
            .WhereIF(!string.IsNullOrEmpty(input.CustomerNumber), u => u.CustomerNumber.Contains(input.CustomerNumber))
            .WhereIF(!string.IsNullOrEmpty(input.CustomerName), u => u.CustomerName.Contains(input.CustomerName))
            .WhereIF(!string.IsNullOrEmpty(input.StockNumber), u => u.StockNumber.Contains(input.StockNumber))
            .WhereIF(!string.IsNullOrEmpty(input.StockName), u => u.StockName.Contains(input.StockName))
            .WhereIF(!string.IsNullOrEmpty(input.StockLocNumber), u => u.StockLocNumber.Contains(input.StockLocNumber))
            .WhereIF(!string.IsNullOrEmpty(input.StockLocName), u => u.StockLocName.Contains(input.StockLocName))
            .WhereIF(!string.IsNullOrEmpty(input.CreateUserName), u => u.CreateUserName.Contains(input.CreateUserName))
            .WhereIF(input.CreateTimeBegin.HasValue, u => u.CreateTime >= input.CreateTimeBegin)
            .WhereIF(input.CreateTimeEnd.HasValue, u => u.CreateTime <= input.CreateTimeEnd)
            .WhereIF(input.Status.HasValue, u => u.Status == input.Status)
            .WhereIF(orgNumbers != null, u => orgNumbers.Contains(u.OrgNumber))
            .OrderBuilder(input)
            .Select<BarBarcodeOutput>()
            .ToPagedListAsync(input.Page, input.PageSize);
        // Package barcodes for the page are loaded in one query, using the distinct parent ids on
        // the page.
        var parentIds = page.Items.Where(u => u.ParentPackageId > 0).Select(u => u.ParentPackageId!.Value).Distinct().ToList();
        var packages = Rep.Change<BarPackage>().GetList(p => parentIds.Contains(p.Id));
        // Items with no package, or a package not found, get a null PackageBarcode.
        foreach (var item in page.Items)
            item.PackageBarcode = packages.FirstOrDefault(p => p.Id == item.ParentPackageId)?.PackageBarcode;
        return page;
    }

    /// <summary>
    /// 按条码值取条码
    /// </summary>
    [HttpGet("getBarcode")]
    public async Task<BarBarcode> GetBarcodeAsync(string barcode)
    {
        // Exact match on the barcode value.
        return await Rep.GetFirstAsync(u => u.Barcode == barcode);
    }

    /// <summary>
    /// 生成（保存）条码，返回生成交易号
    /// </summary>
    [HttpPost("build")]
    [UnitOfWork]
    public async Task<long> BuildAsync(BarBarcodeBuildInput input)
    {
        // An empty request fails before any id is drawn.
        if (input.Barcodes == null || input.Barcodes.Count == 0)
            throw Oops.Bah(BarErrorCode.BarBarcode1000, nameof(input.Barcodes));
        // One build transaction id groups the whole request; it is what SyncBuildBarcodeAsync
        // copies and what the caller gets back.
        var buildTranId = YitIdHelper.NextId();
        foreach (var item in input.Barcodes)
        {
            // Ids the caller supplies are kept; only 0 gets a new one.
            item.Id = item.Id == 0 ? YitIdHelper.NextId() : item.Id;
            // Batch numbers are cleared for materials without batch management and required for
            // the others.
            if (!item.IsBatchManage)
                item.BatchNo = "";
            else if (string.IsNullOrEmpty(item.BatchNo))
                throw Oops.Bah(BarErrorCode.BarBarcode1001, item.MaterialNumber);
            if (item.IsKfPeriod)
            {
                // With shelf life on, at least one date is needed; the missing one is derived from
                // the other, e.g. a production day with a 12-month period gives an expiry 12
                // months later, and an expiry with a 30-day period gives production 30 days
                // earlier.
                if (item.ProduceDate == null && item.ExpiryDate == null)
                    throw Oops.Bah(BarErrorCode.BarBarcode1002, item.MaterialNumber);
                // When both dates are given, neither is recalculated; both are then cut to the
                // date part.
                item.ProduceDate ??= AddPeriod(item.ExpiryDate!.Value, item.ExpUnit, -item.ExpPeriod);
                item.ExpiryDate ??= AddPeriod(item.ProduceDate.Value, item.ExpUnit, item.ExpPeriod);
                item.ProduceDate = item.ProduceDate.Value.Date;
                item.ExpiryDate = item.ExpiryDate.Value.Date;
            }
            // Audit fields come from the current user at build time.
            item.CreateTime = DateTime.Now;
            item.CreateUserId = CurUserId;
            item.CreateUserName = CurUserName;
            item.BuildTranId = buildTranId;
            // Code-rule placeholders are replaced before the empty-barcode check, so a barcode
            // value may come entirely from a rule.
            await GenericNoAsync(item);
            if (string.IsNullOrEmpty(item.Barcode))
                throw Oops.Bah(BarErrorCode.BarBarcode1000, nameof(BarBarcode.Barcode));
        }
        // All barcodes are inserted before the quantity check, so the check's sums include this
        // request.
        await Rep.InsertRangeAsync(input.Barcodes);
        await CreateOrUpdateMadeQtyAsync(input.Barcodes, true);
        // Sync failures are only logged, so they never fail the build.
        await SyncBuildBarcodeAsync(buildTranId);
        return buildTranId;
    }

    /// <summary>
    /// 作废条码：已入库或已装箱的条码不能作废
    /// </summary>
    [HttpPost("disuse")]
    [UnitOfWork]
    public async Task DisuseAsync(BarBarcodeDisuseInput input)
    {
        // Ids not found are ignored; the call fails only when none is found.
        var barcodes = await Rep.GetListAsync(u => input.BarcodeIds.Contains(u.Id));
        if (barcodes.Count == 0)
            throw Oops.Bah(BarErrorCode.BarBarcode1000, nameof(input.BarcodeIds));
        // Any barcode in stock or packed stops the call before the update, so none of the barcodes
        // is disused.
        foreach (var barcode in barcodes)
        {
            if (barcode.IsInStock)
                throw Oops.Bah(L.Text["条码: {0} 已入库，不能作废", barcode.Barcode]);
            if (barcode.ParentPackageId is > 0)
                throw Oops.Bah(L.Text["条码: {0} 已装箱，不能作废", barcode.Barcode]);
            barcode.Status = BarcodeStatus.Disused;
            barcode.DisuseTime = DateTime.Now;
            barcode.DisuseUserId = CurUserId;
            barcode.DisuseUserName = CurUserName;
        }
        await Rep.UpdateRangeAsync(barcodes);
        // With isAdd false this call returns at once; made quantity is summed from non-disused
        // barcodes when it is asked for.
        await CreateOrUpdateMadeQtyAsync(barcodes);
    }

    /// <summary>
    /// 回写打印次数
    /// </summary>
    [HttpPost("updatePrintedQty")]
    public async Task UpdatePrintedQtyAsync(UpdatePrintedQtyInput input)
    {
        // Ids not found are skipped; each found barcode's count rises by one per call.
        var barcodes = await Rep.GetListAsync(u => input.BarcodeIds.Contains(u.Id));
        foreach (var barcode in barcodes)
        {
            barcode.PrintedQty += 1;
            barcode.LastPrintTime = DateTime.Now;
            barcode.LastPrintUserId = CurUserId;
            barcode.LastPrintUserName = CurUserName;
        }
        await Rep.UpdateRangeAsync(barcodes);
    }

    /// <summary>
    /// 是否启用按用户组织过滤（系统参数 lanvirex_cloud_org_filter）
    /// </summary>
    [NonAction]
    public bool IsEnableCloudOrgFilter()
    {
        // Reads the setting synchronously by blocking on the async call.
        return App.GetService<SysConfigService>(ServiceProvider).GetConfigValue<bool>(CloudOrgFilterConfigCode).GetAwaiter().GetResult();
    }

    /// <summary>
    /// 用户可访问的组织（外部系统主键、编码、名称）；userId 为 0 时取当前用户
    /// </summary>
    [NonAction]
    public List<CloudOrg> GetUserCloudOrgByUserId(long userId)
    {
        // 0 means the current user.
        if (userId == 0) userId = CurUserId;
        // Organizations come from the user's links, preferring the external number over the local
        // one when it is present.
        return Rep.Context.Queryable<ProjUserOrg>()
            .InnerJoin<BdOrganization>((u, o) => u.OrgId == o.Id)
            .Where((u, o) => u.UserId == userId)
            .Select((u, o) => new CloudOrg { OrgId = o.EsId, OrgNumber = o.EsNumber ?? o.Number, OrgName = o.Name })
            .ToList();
    }

    /// <summary>
    /// 用户可访问的组织编码；userId 为 0 时取当前用户
    /// </summary>
    [NonAction]
    public List<string> GetUserCloudOrgNumberByUserId(long userId = 0)
    {
        // Duplicate numbers are removed.
        return GetUserCloudOrgByUserId(userId).Select(u => u.OrgNumber).Distinct().ToList();
    }

    /// <summary>
    /// 字段值为 "codeRuleId_{编码规则Id}" 时，按该编码规则生成编号
    /// </summary>
    [NonAction]
    public async Task GenericNoAsync(BarBarcode barcode)
    {
        // Every writable string property is scanned; a value such as codeRuleId_123, with the
        // prefix in any case, is replaced by a number generated from rule 123.
        const string prefix = "codeRuleId_";
        var codeRuleService = App.GetService<SysCodeRuleService>(ServiceProvider);
        foreach (var property in typeof(BarBarcode).GetProperties().Where(u => u.PropertyType == typeof(string) && u.CanWrite))
        {
            var value = property.GetValue(barcode)?.ToString() ?? "";
            if (!value.StartsWith(prefix, StringComparison.OrdinalIgnoreCase)) continue;
            // A suffix that is not a number makes long.Parse throw.
            var codeRuleId = long.Parse(value[prefix.Length..]);
            // A missing rule throws inside the factory, so nothing is cached for that id and a
            // later call queries it again.
            var rule = _codeRules.GetOrAdd(codeRuleId, id => Rep.Context.Queryable<SysCodeRule>().IncludeNavCol().First(u => u.Id == id)
                ?? throw Oops.Bah(BaseErrorCode.Base1000, id));
            property.SetValue(barcode, await codeRuleService.GenerateNoAsync(rule, barcode));
        }
    }

    /// <summary>
    /// 来源单据行的已制作数量，按(单据内码, 分录内码)：生成条码的单据为未作废条码的数量合计，
    /// 装箱的单据(isPackage)为未作废包装的数量合计
    /// </summary>
    [NonAction]
    public async Task<Dictionary<(string, string), decimal>> GetMadeQtyAsync(string sourceBillKey, List<string> sourceBillIds, bool isPackage = false)
    {
        // Package mode sums the non-disused packages of the bills without looking at the bill key;
        // barcode mode filters by bill key and skips disused barcodes.
        var made = isPackage
            ? (await Rep.Change<BarPackage>().AsQueryable()
                .Where(u => sourceBillIds.Contains(u.SourceBillId) && u.Status != (int)BarPackageStatus.已作废)
                .ToListAsync()).Select(u => (u.SourceBillId, u.SourceBillEntryId, u.Qty))
            : (await Rep.AsQueryable()
                .Where(u => u.SourceBillKey == sourceBillKey && sourceBillIds.Contains(u.SourceBillId) && u.Status != BarcodeStatus.Disused)
                .ToListAsync()).Select(u => (u.SourceBillId, u.SourceBillEntryId, u.Qty));
        // Lines are keyed by (bill id, entry id), with a null entry id read as empty text, e.g.
        // barcodes of 10 and 5 on one line give 15.
        return made.GroupBy(u => (u.SourceBillId, u.SourceBillEntryId ?? "")).ToDictionary(u => u.Key, u => u.Sum(v => v.Qty));
    }

    /// <summary>
    /// 条码生成或作废后的已制作数量：已制作数量不另存，由 GetMadeQtyAsync 按来源单据行合计（条码或包装），
    /// 新生成条码(isAdd)时检查未超过来源数量（装箱由 CheckPackageOverQty 检查）
    /// </summary>
    [NonAction]
    public async Task CreateOrUpdateMadeQtyAsync(List<BarBarcode> barcodes, bool isAdd = false)
    {
        // Only additions are checked; disusing only lowers the totals.
        if (!isAdd) return;
        // Barcodes without a source quantity or a bill id are not checked; the rest are grouped by
        // source line.
        foreach (var group in barcodes.Where(u => u.SourceQty > 0 && !string.IsNullOrEmpty(u.SourceBillId))
                     .GroupBy(u => new { u.SourceBillKey, u.SourceBillId, u.SourceBillEntryId }))
        {
            var madeQty = await Rep.AsQueryable()
                .Where(u => u.SourceBillKey == group.Key.SourceBillKey && u.SourceBillId == group.Key.SourceBillId
                    && u.SourceBillEntryId == group.Key.SourceBillEntryId && u.Status != BarcodeStatus.Disused)
                .SumAsync(u => u.Qty);
            // The sum, which already includes this request, is compared with the first barcode's
            // source quantity: 60 made before plus 50 new against 100 fails.
            if (madeQty > group.First().SourceQty)
                throw Oops.Bah(L.Text["来源单据: {0} 已制作数量 {1} 超过源单数量 {2}", group.First().SourceBillNo, madeQty, group.First().SourceQty]);
        }
    }

    /// <summary>
    /// 生成的条码交给 SyncBarcodeSubscriber 复制为本地条码（BdBarcode）；如同事件订阅，复制失败只记录日志，不影响生成
    /// </summary>
    [NonAction]
    public async Task SyncBuildBarcodeAsync(long buildTranId)
    {
        try
        {
            await App.GetService<Proj.SyncBarcodeSubscriber>(ServiceProvider).SyncBuildBarcode(buildTranId);
        }
        catch (Exception ex)
        {
            App.GetService<ILogger<BarBarcodeService>>(ServiceProvider).LogWarning(ex, "同步生成条码 {BuildTranId} 失败", buildTranId);
        }
    }

    /// <summary>
    /// Months and years use calendar arithmetic, so the 31st plus one month lands on that month's
    /// last day; any other unit counts days, and a negative period goes backward.
    /// </summary>
    private static DateTime AddPeriod(DateTime date, ExpUnit expUnit, int period) => expUnit switch
    {
        ExpUnit.Month => date.AddMonths(period),
        ExpUnit.Year => date.AddYears(period),
        _ => date.AddDays(period),
    };
}
