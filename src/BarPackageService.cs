/*
 * Manages packages (boxes and pallets) as a tree. Barcodes point to their box through
 * ParentPackageId, packages point to a parent package the same way, and ParentPackageIds holds
 * each package's ancestor path. Creation goes through NewPackage and CreatePackageAsync, which
 * insert the package together with a Create log. Binding, pallet binding and unpacking change the
 * parent links, then RefreshPackageAsync recomputes quantity and material, and the log helpers
 * record each moved barcode or package under one operation id. Two barcode tables, BarBarcode and
 * BdBarcode, are handled together, and rows that share an Id are counted and logged once.
 */
using Lanvirex.Application.ErrorCodes;
using Yitter.IdGenerator;

namespace Lanvirex.Application;

/// <summary>
/// 包装（箱、托盘）服务：按编码规则建空箱、条码装箱与拆箱、包装装入托盘、按箱码查条码；每次变动记包装日志。
/// 条码以 BarBarcode.ParentPackageId 装入包装，包装以 BarPackage.ParentPackageId 装入上级包装，
/// ParentPackageIds 为从顶层起的上级路径（如 "[0],[12],"）
/// </summary>
[ApiDescriptionSettings("默认业务分组", Name = "BarPackage", Order = 100)]
public class BarPackageService : LanvirexBaseService<BarPackage, BarPackageInput, BarPackage>, IDynamicApiController, ITransient
{
    public BarPackageService(IServiceProvider serviceProvider, SqlSugarRepository<BarPackage> rep) : base(serviceProvider, rep)
    {
    }

    /// <summary>
    /// These are repositories for the two barcode tables, obtained from Rep with Change.
    /// </summary>
    private SimpleClient<BarBarcode> BarcodeRep => Rep.Change<BarBarcode>();

    private SimpleClient<BdBarcode> BdBarcodeRep => Rep.Change<BdBarcode>();

    /// <summary>
    /// 包装分页查询
    /// </summary>
    public override async Task<SqlSugarPagedList<BarPackage>> PageAsync(BarPackageInput input)
    {
        // The barcode and user filters match substrings, and both time bounds are inclusive.
        return await Rep.AsQueryable()
            .WhereIF(!string.IsNullOrEmpty(input.PackageBarcode), u => u.PackageBarcode.Contains(input.PackageBarcode))
            .WhereIF(!string.IsNullOrEmpty(input.CreateUserName), u => u.CreateUserName.Contains(input.CreateUserName))
            .WhereIF(input.CreateTimeBegin.HasValue, u => u.CreateTime >= input.CreateTimeBegin)
            .WhereIF(input.CreateTimeEnd.HasValue, u => u.CreateTime <= input.CreateTimeEnd)
            .OrderBuilder(input)
            .ToPagedListAsync(input.Page, input.PageSize);
    }

    /// <summary>
    /// 按编码规则建空箱（或空托盘），返回生成交易号
    /// </summary>
    [HttpPost("buildEmpty")]
    [UnitOfWork]
    public async Task<long> BuildEmptyAsync(BuildEmptyInput input)
    {
        // Zero or negative counts are rejected before any id is taken.
        if (input.PackageCount <= 0)
            throw Oops.Bah(BarErrorCode.BarBarcode1000, nameof(input.PackageCount));
        // Every package built in this call shares this transaction id, which is returned.
        var buildTranId = YitIdHelper.NextId();
        var codeRuleService = App.GetService<SysCodeRuleService>(ServiceProvider);
        for (var i = 0; i < input.PackageCount; i++)
        {
            // The package gets its Id and top-level defaults before it is passed to
            // GenerateNoAsync.
            var package = NewPackage(buildTranId);
            package.Memo = input.IsPallet == true ? L.Text["托盘"] : null;
            package.PackageBarcode = await codeRuleService.GenerateNoAsync(input.CodeRuleId, package);
            // Each package is inserted with its own Create log inside the unit of work.
            await CreatePackageAsync(package);
        }
        return buildTranId;
    }

    /// <summary>
    /// 以给定的包装建箱（箱码已由调用方生成），返回生成交易号
    /// </summary>
    [NonAction]
    public async Task<long> AlnedorBuildPackageEmpty(BuildPackageEmptyInput input)
    {
        var buildTranId = YitIdHelper.NextId();
        // A supplied package keeps its fields; a missing barcode, a zero Id or a missing path is
        // filled in, while the build id and creation fields are always overwritten.
        var package = input.Package ?? NewPackage(buildTranId);
        if (string.IsNullOrEmpty(package.PackageBarcode))
            package.PackageBarcode = await App.GetService<SysCodeRuleService>(ServiceProvider).GenerateNoAsync(input.CodeRuleId, package);
        package.Id = package.Id == 0 ? YitIdHelper.NextId() : package.Id;
        package.BuildTranId = buildTranId;
        package.ParentPackageIds ??= await CreateNewParentPackageIds(0);
        package.CreateTime = DateTime.Now;
        package.CreateUserId = CurUserId;
        package.CreateUserName = CurUserName;
        // The BuildTranId set above is also used as the Create log's operation id.
        await CreatePackageAsync(package);
        return buildTranId;
    }

    /// <summary>
    /// 按编码规则建一个箱并装入给定的条码，返回箱码
    /// </summary>
    [NonAction]
    public async Task<string> ZfBuildAsync(ZfBarPackageBuildInput input)
    {
        var buildTranId = YitIdHelper.NextId();
        // The barcode is always generated from the code rule, overwriting any value on a supplied
        // package; ParentPackageIds is filled only when it is missing.
        var package = input.Package ?? NewPackage(buildTranId);
        package.BuildTranId = buildTranId;
        package.ParentPackageIds ??= await CreateNewParentPackageIds(0);
        package.PackageBarcode = await App.GetService<SysCodeRuleService>(ServiceProvider).GenerateNoAsync(input.CodeRuleId, package);
        await CreatePackageAsync(package);
        // Under BindBarcodeAsync's replace rule, the given barcodes become the box's whole
        // content; input.Barcodes must not be null.
        await BindBarcodeAsync(new BarPackageBindBarcodeInput { PackageId = package.Id, BarcodeIds = input.Barcodes.Select(u => u.Id).ToList() });
        return package.PackageBarcode;
    }

    /// <summary>
    /// 按 Id 取包装
    /// </summary>
    public override async Task<BarPackage> GetAsync([FromQuery] IdInput input)
    {
        return await Rep.GetFirstAsync(u => u.Id == input.Id);
    }

    /// <summary>
    /// 按箱码取包装，没有时为空
    /// </summary>
    [HttpPost("getPackageByPackageBarcode")]
    public async Task<BarPackage> GetPackageByPackageBarcode(GetPackageByPackageBarcodeInput input)
    {
        // Disused packages are ignored; when several packages match, the first one is returned.
        return await Rep.GetFirstAsync(u => u.PackageBarcode == input.PackageBarcode && u.Status != (int)BarPackageStatus.已作废);
    }

    /// <summary>
    /// 条码所在的包装
    /// </summary>
    [HttpPost("getPackageByBarcode")]
    public async Task<List<BarPackage>> GetPackageByBarcode(GetPackageByBarcodeInput input)
    {
        // Only BarBarcode rows are checked, and barcodes that are in no box are dropped.
        var packageIds = await BarcodeRep.AsQueryable().Where(u => input.BarcodeIds.Contains(u.Id) && u.ParentPackageId != null).Select(u => u.ParentPackageId).ToListAsync();
        return await Rep.GetListAsync(u => packageIds.Contains(u.Id));
    }

    /// <summary>
    /// 箱（含下级包装）里的条码；箱码不存在时报错
    /// </summary>
    [HttpGet("queryPackageBarcode")]
    public async Task<List<BarBarcode>> QueryPackageBarcode(string packageBarcode)
    {
        // An unknown or disused code fails with BarPackage1005.
        var package = await GetPackageByPackageBarcode(new GetPackageByPackageBarcodeInput { PackageBarcode = packageBarcode })
            ?? throw Oops.Bah(BarErrorCode.BarPackage1005, packageBarcode);
        return GetPackageBarcodes(package);
    }

    /// <summary>
    /// 箱（含下级包装）里的条码；箱码不存在时为空列表
    /// </summary>
    [NonAction]
    public async Task<List<BarBarcode>> QueryPackageBarcodeNotError(string barcode)
    {
        var package = await GetPackageByPackageBarcode(new GetPackageByPackageBarcodeInput { PackageBarcode = barcode });
        return package == null ? [] : GetPackageBarcodes(package);
    }

    /// <summary>
    /// 新包装的上级路径：顶层为 "[0],"，否则为上级的路径加上级 Id
    /// </summary>
    [NonAction]
    public async Task<string> CreateNewParentPackageIds(long parentPackageId)
    {
        // An id of 0 means there is no parent, so the root path is returned.
        if (parentPackageId == 0) return "[0],";
        // An unknown parent fails with Base1000, and a parent with no path is treated as
        // top-level; for example, parent 12 with path "[0]," gives "[0],[12],".
        var parent = await Rep.GetFirstAsync(u => u.Id == parentPackageId) ?? throw Oops.Bah(BaseErrorCode.Base1000, parentPackageId);
        return (parent.ParentPackageIds ?? "[0],") + $"[{parent.Id}],";
    }

    /// <summary>
    /// 条码装入（MethodType 为 Out 时取出）包装；条码可为外部系统条码（BarBarcode）或本地条码（BdBarcode）；
    /// 已在别的箱里的条码不能装入；装入时所给条码即箱的全部内容，箱里不在其中的条码被取出
    /// </summary>
    [HttpPost("bindBarcode")]
    [UnitOfWork]
    public async Task BindBarcodeAsync(BarPackageBindBarcodeInput input)
    {
        // An unknown package id fails before any barcode is read.
        var package = await GetPackageAsync(input.PackageId);
        var barcodes = await BarcodeRep.GetListAsync(u => input.BarcodeIds.Contains(u.Id));
        // The same ids are looked up in both tables; Material is included because the log reads
        // its number and name.
        var bdBarcodes = await BdBarcodeRep.AsQueryable().Includes(u => u.Material).Where(u => input.BarcodeIds.Contains(u.Id)).ToListAsync();
        // The call is rejected only when none of the ids match; an empty id list passes, and in
        // bind mode it empties the box.
        if (input.BarcodeIds.Count > 0 && barcodes.Count + bdBarcodes.Count == 0)
            throw Oops.Bah(BarErrorCode.BarBarcode1000, nameof(input.BarcodeIds));
        // One operation id covers every unbind and bind log written by this call.
        var opTranId = YitIdHelper.NextId();
        // In Out mode, UnbindAsync only acts on the given barcodes that are actually in this
        // package.
        if (input.MethodType == BarcodeBindMethodType.Out)
        {
            await UnbindAsync(package, barcodes, bdBarcodes, opTranId);
            return;
        }
        // The first barcode already in another package (ParentPackageId above zero) stops the
        // bind, and the error reports that package's code.
        var otherPackageId = barcodes.Select(u => u.ParentPackageId).Concat(bdBarcodes.Select(u => u.ParentPackageId))
            .FirstOrDefault(u => u is > 0 && u != package.Id);
        if (otherPackageId != null)
            throw Oops.Bah(BarErrorCode.BarBarcode1007, (await Rep.GetFirstAsync(u => u.Id == otherPackageId))?.PackageBarcode ?? "");
        // For example, if the box holds A and B and the input is B and C, A is unbound first, then
        // B and C are bound and logged.
        var outBarcodes = await BarcodeRep.GetListAsync(u => u.ParentPackageId == package.Id && !input.BarcodeIds.Contains(u.Id));
        var outBdBarcodes = await BdBarcodeRep.AsQueryable().Includes(u => u.Material).Where(u => u.ParentPackageId == package.Id && !input.BarcodeIds.Contains(u.Id)).ToListAsync();
        if (outBarcodes.Count + outBdBarcodes.Count > 0)
            await UnbindAsync(package, outBarcodes, outBdBarcodes, opTranId);
        // Content is measured after the removals and before the new binds, so RefreshPackageAsync
        // can tell whether Qty has been tracking the content.
        var contentQty = await ContentQtyAsync(package);
        // BarBarcode rows get the box id, the box code and a path ending in the box id, while
        // BdBarcode rows only get the box id.
        foreach (var barcode in barcodes)
        {
            barcode.ParentPackageId = package.Id;
            barcode.ParentPackage = package.PackageBarcode;
            barcode.ParentPackageIds = package.ParentPackageIds + $"[{package.Id}],";
        }
        foreach (var barcode in bdBarcodes)
            barcode.ParentPackageId = package.Id;
        await BarcodeRep.UpdateRangeAsync(barcodes);
        await BdBarcodeRep.UpdateRangeAsync(bdBarcodes);
        await RefreshPackageAsync(package, contentQty);
        // Logs are written only for the barcodes that were bound.
        await AddLogAsync(package, opTranId, PackageLogType.Barcode, barcodes, bdBarcodes);
    }

    /// <summary>
    /// 包装装入托盘（MethodType 为 Out 时取出）；Id 为条码时装入的是它所在的包装；
    /// 装入时包装里的条码以 Ex1 记下所在包装的 Id（托盘取出时按它找包装）
    /// </summary>
    [HttpPost("bindPallet")]
    [UnitOfWork]
    public async Task BindPalletAsync(BarPackageBindBarcodeInput input)
    {
        // When an id belongs to a barcode rather than a package, the box that barcode sits in is
        // moved.
        var pallet = await GetPackageAsync(input.PackageId);
        // Only BarBarcode rows are used to find boxes; BdBarcode ids are not resolved here.
        var boxIds = await BarcodeRep.AsQueryable().Where(u => input.BarcodeIds.Contains(u.Id) && u.ParentPackageId > 0).Select(u => u.ParentPackageId).ToListAsync();
        var packages = await Rep.GetListAsync(u => input.BarcodeIds.Contains(u.Id) || boxIds.Contains(u.Id));
        var isOut = input.MethodType == BarcodeBindMethodType.Out;
        // Content is captured before any package moves, for the Qty comparison in
        // RefreshPackageAsync.
        var contentQty = await ContentQtyAsync(pallet);
        foreach (var package in packages)
        {
            // This check prevents cycles: a package cannot be the pallet itself or appear in the
            // pallet's ancestor path. For example, a pallet with path "[0],[5]," rejects package
            // 5.
            if (package.Id == pallet.Id || (pallet.ParentPackageIds ?? "").Contains($"[{package.Id}],"))
                throw Oops.Bah(L.Text["包装: {0} 不能装入自己或自己的下级", package.PackageBarcode]);
            package.ParentPackageId = isOut ? 0 : pallet.Id;
            package.ParentPackageIds = isOut ? "[0]," : pallet.ParentPackageIds + $"[{pallet.Id}],";
        }
        // In Out mode, each found package returns to parent 0 and the root path "[0],".
        await Rep.UpdateRangeAsync(packages);
        // In bind mode, the barcodes directly inside the moved packages record their box id in
        // Ex1; Out mode leaves Ex1 unchanged.
        if (!isOut)
        {
            var packageIds = packages.Select(u => (long?)u.Id).ToList();
            var boxBarcodes = await BarcodeRep.GetListAsync(u => packageIds.Contains(u.ParentPackageId));
            boxBarcodes.ForEach(u => u.Ex1 = $"{u.ParentPackageId}");
            await BarcodeRep.UpdateRangeAsync(boxBarcodes);
        }
        await RefreshPackageAsync(pallet, contentQty);
        // Each moved package gets one log, with its package code as the barcode text, under a new
        // operation id.
        var opTranId = YitIdHelper.NextId();
        await Rep.Change<BarPackageLog>().InsertRangeAsync(packages.Select(u => NewLog(pallet, opTranId, isOut ? PackageLogType.UnBarcode : PackageLogType.Barcode, u.PackageBarcode)).ToList());
    }

    /// <summary>
    /// 把条码或包装装入包装：Id 为包装时作为下级包装，否则作为条码
    /// </summary>
    [NonAction]
    public async Task BindPackageAndBarcodeAsync(BarPackageBindBarcodeInput input)
    {
        // Ids that match a package are treated as packages and the rest as barcodes, so an id
        // found in both is handled only as a package.
        var packageIds = await Rep.AsQueryable().Where(u => input.BarcodeIds.Contains(u.Id)).Select(u => u.Id).ToListAsync();
        if (packageIds.Count > 0)
            await BindPalletAsync(new BarPackageBindBarcodeInput { PackageId = input.PackageId, BarcodeIds = packageIds, MethodType = input.MethodType });
        var barcodeIds = input.BarcodeIds.Except(packageIds).ToList();
        // In bind mode, BindBarcodeAsync replaces the box content, so barcodes already in the box
        // but not listed here are taken out.
        if (barcodeIds.Count > 0)
            await BindBarcodeAsync(new BarPackageBindBarcodeInput { PackageId = input.PackageId, BarcodeIds = barcodeIds, MethodType = input.MethodType });
    }

    /// <summary>
    /// 拆箱：条码从所在包装取出
    /// </summary>
    [HttpPost("unPackage")]
    [UnitOfWork]
    public async Task UnPackageAsync(UnPackageInput input)
    {
        // Only barcodes currently in a package are loaded; the call fails only when none of the
        // given ids are packed.
        var barcodes = await BarcodeRep.GetListAsync(u => input.BarcodeIds.Contains(u.Id) && u.ParentPackageId > 0);
        var bdBarcodes = await BdBarcodeRep.AsQueryable().Includes(u => u.Material).Where(u => input.BarcodeIds.Contains(u.Id) && u.ParentPackageId > 0).ToListAsync();
        if (barcodes.Count + bdBarcodes.Count == 0)
            throw Oops.Bah(BarErrorCode.BarBarcode1000, nameof(input.BarcodeIds));
        // A positive OpTranId from the caller is reused for these logs; otherwise a new one is
        // drawn.
        var opTranId = input.OpTranId > 0 ? input.OpTranId : YitIdHelper.NextId();
        // Barcodes are grouped by package, and each package is unbound and refreshed once; the
        // non-null assertion depends on the > 0 filter above.
        foreach (var packageId in barcodes.Select(u => u.ParentPackageId!.Value).Concat(bdBarcodes.Select(u => u.ParentPackageId!.Value)).Distinct().ToList())
            await UnbindAsync(await GetPackageAsync(packageId), barcodes.Where(u => u.ParentPackageId == packageId).ToList(),
                bdBarcodes.Where(u => u.ParentPackageId == packageId).ToList(), opTranId);
    }

    /// <summary>
    /// 作废空包装
    /// </summary>
    [HttpPost("disuse")]
    [UnitOfWork]
    public async Task DisuseAsync(BarPackageDisuseInput input)
    {
        // Unknown ids are ignored.
        var packages = await Rep.GetListAsync(u => input.PackageIds.Contains(u.Id));
        foreach (var package in packages)
        {
            // A package counts as empty only when no BarBarcode, BdBarcode or child package points
            // to it; the first non-empty one throws before any status is saved.
            if (await BarcodeRep.IsAnyAsync(u => u.ParentPackageId == package.Id) || await BdBarcodeRep.IsAnyAsync(u => u.ParentPackageId == package.Id) || await Rep.IsAnyAsync(u => u.ParentPackageId == package.Id))
                throw Oops.Bah(L.Text["包装: {0} 不是空箱，不能作废", package.PackageBarcode]);
            package.Status = (int)BarPackageStatus.已作废;
        }
        await Rep.UpdateRangeAsync(packages);
    }

    /// <summary>
    /// 回写打印次数
    /// </summary>
    [HttpPost("updatePrintedQty")]
    public async Task UpdatePrintedQtyAsync(BarPackageUpdatePrintedQtyInput input)
    {
        // Each call adds one print to each listed package; an id listed twice is loaded once, so
        // it is counted once.
        var packages = await Rep.GetListAsync(u => input.PackageIds.Contains(u.Id));
        foreach (var package in packages)
        {
            package.PrintedQty += 1;
            package.LastPrintTime = DateTime.Now;
            package.LastPrintUserName = CurUserName;
        }
        await Rep.UpdateRangeAsync(packages);
    }

    /// <summary>
    /// Every new package starts at top level, with parent 0, the root path and a fresh Id.
    /// </summary>
    private BarPackage NewPackage(long buildTranId) => new()
    {
        Id = YitIdHelper.NextId(),
        BuildTranId = buildTranId,
        ParentPackageId = 0,
        ParentPackageIds = "[0],",
        Status = (int)BarPackageStatus.正常,
        CreateTime = DateTime.Now,
        CreateUserId = CurUserId,
        CreateUserName = CurUserName,
    };

    private async Task CreatePackageAsync(BarPackage package)
    {
        await Rep.InsertAsync(package);
        // The Create log uses the package's BuildTranId as its operation id and carries no barcode
        // text.
        await Rep.Change<BarPackageLog>().InsertAsync(NewLog(package, package.BuildTranId, PackageLogType.Create, null));
    }

    private async Task<BarPackage> GetPackageAsync(long id)
        => await Rep.GetFirstAsync(u => u.Id == id) ?? throw Oops.Bah(BaseErrorCode.Base1000, id);

    /// <summary>
    /// Barcodes that are not in this package are dropped here and left untouched.
    /// </summary>
    private async Task UnbindAsync(BarPackage package, List<BarBarcode> barcodes, List<BdBarcode> bdBarcodes, long opTranId)
    {
        // A BarBarcode is detached with ParentPackageId 0 and a BdBarcode with null; both count as
        // unpacked under the > 0 filters.
        barcodes = barcodes.Where(u => u.ParentPackageId == package.Id).ToList();
        bdBarcodes = bdBarcodes.Where(u => u.ParentPackageId == package.Id).ToList();
        // Content is measured before the detach, for the Qty comparison.
        var contentQty = await ContentQtyAsync(package);
        foreach (var barcode in barcodes)
        {
            barcode.ParentPackageId = 0;
            barcode.ParentPackage = null;
            barcode.ParentPackageIds = null;
        }
        foreach (var barcode in bdBarcodes)
            barcode.ParentPackageId = null;
        await BarcodeRep.UpdateRangeAsync(barcodes);
        await BdBarcodeRep.UpdateRangeAsync(bdBarcodes);
        await RefreshPackageAsync(package, contentQty);
        await AddLogAsync(package, opTranId, PackageLogType.UnBarcode, barcodes, bdBarcodes);
    }

    /// <summary>
    /// 包装所装条码与下级包装的数量合计；建造条码的本地副本（BdBarcode，同 Id）随它装箱，只算一次
    /// </summary>
    private async Task<decimal> ContentQtyAsync(BarPackage package)
    {
        var barcodes = await BarcodeRep.GetListAsync(u => u.ParentPackageId == package.Id);
        var bdBarcodes = await BdBarcodeRep.GetListAsync(u => u.ParentPackageId == package.Id);
        var children = await Rep.GetListAsync(u => u.ParentPackageId == package.Id);
        // Only direct contents count, and a child package contributes its stored Qty. For example,
        // BarBarcode Id 1 with quantity 10, BdBarcode Id 1 with 10 and Id 2 with 5, and a child
        // box with Qty 20 give 35.
        return barcodes.Sum(u => u.Qty) + bdBarcodes.Where(u => barcodes.All(b => b.Id != u.Id)).Sum(u => u.Qty) + children.Sum(u => u.Qty);
    }

    /// <summary>
    /// 包装的数量与物料按所装条码重算；数量为变动前的所装合计时随所装重算，
    /// 否则是模型给定的箱数量（如固定的 pcs 数），保持不变
    /// </summary>
    private async Task RefreshPackageAsync(BarPackage package, decimal contentQty)
    {
        var barcodes = await BarcodeRep.GetListAsync(u => u.ParentPackageId == package.Id);
        // For example, a Qty of 30 equal to the earlier content of 30 follows the new content,
        // while a Qty of 100 against content of 30 stays 100.
        if (package.Qty == contentQty)
            package.Qty = await ContentQtyAsync(package);
        var first = barcodes.FirstOrDefault();
        // Material is set only when every BarBarcode in the box shares one MaterialId; mixed or
        // empty boxes keep their earlier material.
        if (first != null && barcodes.All(u => u.MaterialId == first.MaterialId))
        {
            package.MaterialId = first.MaterialId;
            package.MaterialNumber = first.MaterialNumber;
            package.MaterialName = first.MaterialName;
        }
        package.UpdateTime = DateTime.Now;
        package.UpdateUserId = CurUserId;
        package.UpdateUserName = CurUserName;
        await Rep.UpdateAsync(package);
    }

    private List<BarBarcode> GetPackageBarcodes(BarPackage package)
    {
        // Descendants are found by path prefix: box 12 at "[0]," gives the prefix "[0],[12],",
        // which matches packages at any depth below it.
        var path = (package.ParentPackageIds ?? "[0],") + $"[{package.Id}],";
        var packageIds = Rep.AsQueryable().Where(u => u.ParentPackageIds.StartsWith(path)).Select(u => (long?)u.Id).ToList();
        packageIds.Add(package.Id);
        // Only BarBarcode rows in the box or in its descendants are returned.
        return BarcodeRep.GetList(u => packageIds.Contains(u.ParentPackageId));
    }

    private async Task AddLogAsync(BarPackage package, long opTranId, PackageLogType logType, List<BarBarcode> barcodes, List<BdBarcode> bdBarcodes)
    {
        // BdBarcode rows whose Id is already in barcodes are skipped, so a barcode stored in both
        // tables is logged once; their material comes from the included Material.
        var rows = barcodes.Select(u => (u.Id, u.Barcode, u.MaterialNumber, u.MaterialName, u.BatchNo, u.Qty))
            .Concat(bdBarcodes.Where(u => barcodes.All(b => b.Id != u.Id)).Select(u => (u.Id, u.Barcode, u.Material?.Number, u.Material?.Name, u.BatchNo, u.Qty)));
        var logs = rows.Select(u =>
        {
            var log = NewLog(package, opTranId, logType, u.Barcode);
            log.BarcodeId = u.Id;
            // Item3 and Item4 hold the material number and name.
            log.MaterialEntityNumber = u.Item3;
            log.MaterialEntityName = u.Item4;
            log.BarcodeEntityBatchNo = u.BatchNo;
            log.BarcodeEntityQty = u.Qty;
            return log;
        }).ToList();
        await Rep.Change<BarPackageLog>().InsertRangeAsync(logs);
    }

    /// <summary>
    /// ParentPackageId records the package's parent at the moment the log is written.
    /// </summary>
    private BarPackageLog NewLog(BarPackage package, long opTranId, PackageLogType logType, string barcode) => new()
    {
        Id = YitIdHelper.NextId(),
        OpTranId = opTranId,
        LogType = logType,
        PackageId = package.Id,
        PackageBarcode = package.PackageBarcode,
        ParentPackageId = package.ParentPackageId,
        Barcode = barcode,
        CreateTime = DateTime.Now,
        CreateUserId = CurUserId,
        CreateUserName = CurUserName,
    };
}
