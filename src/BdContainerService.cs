/*
 * Manages containers that hold barcodes. It pages and looks up containers, builds empty ones from
 * a given number or a code rule, and links barcodes to a container through BdBarcode.ContainerId.
 * Binding sets the container to InUse. Unbinding sets it back to Empty once no barcode references
 * it. Both write one BdContainerLog row per barcode through AddLogAsync. Log rows of one bind or
 * unbind share an OpTranId, and containers built in one call share a BuildTranId.
 * ManualUpdateStatus writes no log.
 */
using Lanvirex.Core.Extension;
using Lanvirex.Application.ErrorCodes;
using Yitter.IdGenerator;

namespace Lanvirex.Application;

/// <summary>
/// 容器服务：建空容器、条码绑定与解绑（BdBarcode.ContainerId）、手工改状态，每次绑定或解绑记容器日志
/// </summary>
[ApiDescriptionSettings("默认业务分组", Name = "BdContainer", Order = 100)]
public class BdContainerService : LanvirexBaseService<BdContainer, BdContainerInput, BdContainer>, IDynamicApiController, ITransient
{
    public BdContainerService(IServiceProvider serviceProvider, SqlSugarRepository<BdContainer> rep) : base(serviceProvider, rep)
    {
    }

    /// <summary>
    /// Barcode table access, taken from the container repository each time the property is read.
    /// </summary>
    private SimpleClient<BdBarcode> BarcodeRep => Rep.Change<BdBarcode>();

    /// <summary>
    /// 容器分页查询
    /// </summary>
    public override async Task<SqlSugarPagedList<BdContainer>> PageAsync(BdContainerInput input)
    {
        // Each filter applies only when its input is given. Number and user name match by
        // substring, and the creation time range includes both ends.
        return await Rep.AsQueryable()
            .WhereIF(!string.IsNullOrEmpty(input.Number), u => u.Number.Contains(input.Number))
            .WhereIF(!string.IsNullOrEmpty(input.CreateUserName), u => u.CreateUserName.Contains(input.CreateUserName))
            .WhereIF(input.CreateTimeBegin.HasValue, u => u.CreateTime >= input.CreateTimeBegin)
            .WhereIF(input.CreateTimeEnd.HasValue, u => u.CreateTime <= input.CreateTimeEnd)
            .OrderBuilder(input)
            .ToPagedListAsync(input.Page, input.PageSize);
    }

    /// <summary>
    /// 容器下拉查询
    /// </summary>
    [HttpPost("lookupQuery")]
    public async Task<SqlSugarPagedList<BdContainerLookupOutput>> LookupQueryAsync(LookupInput input)
    {
        // Keyword and Number both match against the container number, so giving both requires both
        // substrings.
        return await Rep.AsQueryable()
            .WhereIF(!string.IsNullOrEmpty(input.Keyword), u => u.Number.Contains(input.Keyword))
            .WhereIF(!string.IsNullOrEmpty(input.Number), u => u.Number.Contains(input.Number))
            .OrderBuilder(input)
            .Select(u => new BdContainerLookupOutput { Id = u.Id, Number = u.Number })
            .ToPagedListAsync(input.Page, input.PageSize);
    }

    /// <summary>
    /// 按容器编码取容器与其中的条码
    /// </summary>
    [HttpGet("getForBarcode")]
    public async Task<BdContainerForBarcodeOutput> GetForBarcodeAsync(string number)
    {
        // An unknown number raises Base1000 with the number.
        var container = await Rep.GetFirstAsync(u => u.Number == number) ?? throw Oops.Bah(BaseErrorCode.Base1000, number);
        return new BdContainerForBarcodeOutput
        {
            Container = container,
            Barcodes = await BarcodeRep.AsQueryable().IncludeNavCol(false).Where(u => u.ContainerId == container.Id).ToListAsync(),
        };
    }

    /// <summary>
    /// 建空容器：给了编码时按编码建一个，否则按编码规则建 ContainerCount 个；返回生成交易号
    /// </summary>
    [HttpPost("buildEmpty")]
    [UnitOfWork]
    public async Task<long> BuildEmptyAsync(BdContainerBuildEmptyInput input)
    {
        var buildTranId = YitIdHelper.NextId();
        // A given ContainerNumber builds exactly one container whatever ContainerCount is. A count
        // of 0 or less builds none and still returns the new transaction id.
        var count = string.IsNullOrEmpty(input.ContainerNumber) ? input.ContainerCount : 1;
        var codeRuleService = App.GetService<SysCodeRuleService>(ServiceProvider);
        for (var i = 0; i < count; i++)
        {
            var container = new BdContainer
            {
                Id = YitIdHelper.NextId(),
                BuildTranId = buildTranId,
                Status = BdContainerStatus.Empty,
                CreateTime = DateTime.Now,
                CreateUserId = CurUserId,
                CreateUserName = CurUserName,
            };
            // The container, with its other fields already set, is passed to GenerateNoAsync
            // before it receives its number.
            container.Number = string.IsNullOrEmpty(input.ContainerNumber)
                ? await codeRuleService.GenerateNoAsync(input.CodeRuleId, container)
                : input.ContainerNumber;
            // Each number is checked against stored containers before insert, so a duplicate,
            // whether generated or given, stops the build with BaseBd1002.
            if (await Rep.IsAnyAsync(u => u.Number == container.Number))
                throw Oops.Bah(BaseErrorCode.BaseBd1002, container.Number);
            await Rep.InsertAsync(container);
        }
        return buildTranId;
    }

    /// <summary>
    /// 条码绑定到容器
    /// </summary>
    [HttpPost("bindBarcode")]
    [UnitOfWork]
    public async Task BindBarcodeAsync(BdContainerBindBarcodeInput input)
    {
        var container = await Rep.GetFirstAsync(u => u.Id == input.ContainerId) ?? throw Oops.Bah(BaseErrorCode.Base1000, input.ContainerId);
        // Ids with no stored barcode are skipped. The call fails only when none of them exists.
        var barcodes = await BarcodeRep.GetListAsync(u => input.BarcodeIds.Contains(u.Id));
        if (barcodes.Count == 0)
            throw Oops.Bah(BarErrorCode.BarBarcode1000, nameof(input.BarcodeIds));
        // Barcodes already in this container are accepted and rebound. One bound to a different
        // container rejects the whole call before anything is written.
        var other = barcodes.FirstOrDefault(u => u.ContainerId != null && u.ContainerId != container.Id);
        if (other != null)
            throw Oops.Bah(L.Text["条码: {0} 已绑定其他容器", other.Barcode]);
        foreach (var barcode in barcodes)
            barcode.ContainerId = container.Id;
        await BarcodeRep.UpdateRangeAsync(barcodes);
        container.Status = BdContainerStatus.InUse;
        await Rep.UpdateAsync(container);
        // AddLogAsync reloads the barcodes by the input ids, so the log holds one row per existing
        // barcode.
        await AddLogAsync(new BdContainerAddLogInput { ContainerId = container.Id, LogType = BdContainerLogType.Bind, OpTranId = YitIdHelper.NextId(), BarcodeIds = input.BarcodeIds });
    }

    /// <summary>
    /// 条码从容器解绑；容器空了则改为空闲
    /// </summary>
    [HttpPost("unbindBarcode")]
    [UnitOfWork]
    public async Task UnbindBarcodeAsync(BdContainerUnbindBarcodeInput input)
    {
        // Only barcodes that are currently bound are loaded, so unbound ids are ignored. If none
        // is bound, the call raises BarBarcode1000.
        var barcodes = await BarcodeRep.GetListAsync(u => input.BarcodeIds.Contains(u.Id) && u.ContainerId != null);
        if (barcodes.Count == 0)
            throw Oops.Bah(BarErrorCode.BarBarcode1000, nameof(input.BarcodeIds));
        // A positive OpTranId from the caller is reused. Otherwise one new id is shared by the log
        // rows of every container.
        var opTranId = input.OpTranId > 0 ? input.OpTranId : YitIdHelper.NextId();
        foreach (var group in barcodes.GroupBy(u => u.ContainerId!.Value))
        {
            await AddLogAsync(new BdContainerAddLogInput { ContainerId = group.Key, LogType = BdContainerLogType.Unbind, OpTranId = opTranId, BarcodeIds = group.Select(u => u.Id).ToList() });
            foreach (var barcode in group)
                barcode.ContainerId = null;
            await BarcodeRep.UpdateRangeAsync(group.ToList());
            // After the group is cleared, the container becomes Empty only if no other barcode
            // still points at it. For example, unbinding 2 of its 5 barcodes leaves its status
            // unchanged.
            if (!await BarcodeRep.IsAnyAsync(u => u.ContainerId == group.Key))
                await Rep.AsUpdateable().SetColumns(u => u.Status == BdContainerStatus.Empty).Where(u => u.Id == group.Key).ExecuteCommandAsync();
        }
    }

    /// <summary>
    /// 手工修改容器状态
    /// </summary>
    [HttpPost("manualUpdateStatus")]
    public async Task ManualUpdateStatusAsync(BdContainerManualUpdateStatusInput input)
    {
        // Ids with no container are ignored. The target status is set without looking at the
        // current one.
        var containers = await Rep.GetListAsync(u => input.Ids.Contains(u.Id));
        foreach (var container in containers)
            container.Status = input.TargetStatus;
        await Rep.UpdateRangeAsync(containers);
    }

    /// <summary>
    /// 记容器日志：每个条码一行，抄下条码的物料、批号与数量
    /// </summary>
    [NonAction]
    public async Task AddLogAsync(BdContainerAddLogInput input)
    {
        var container = await Rep.GetFirstAsync(u => u.Id == input.ContainerId) ?? throw Oops.Bah(BaseErrorCode.Base1000, input.ContainerId);
        var barcodes = await BarcodeRep.GetListAsync(u => input.BarcodeIds.Contains(u.Id));
        // Each row copies the barcode's material, batch and quantity at call time, so later
        // changes to the barcode do not alter the log.
        await Rep.Change<BdContainerLog>().InsertRangeAsync(barcodes.Select(u => new BdContainerLog
        {
            Id = YitIdHelper.NextId(),
            OpTranId = input.OpTranId,
            LogType = input.LogType,
            ContainerId = container.Id,
            ContainerNumber = container.Number,
            BarcodeId = u.Id,
            Barcode = u.Barcode,
            MaterialId = u.MaterialId,
            BatchNo = u.BatchNo,
            Qty = u.Qty,
            CreateTime = DateTime.Now,
            CreateUserId = CurUserId,
            CreateUserName = CurUserName,
        }).ToList());
    }

    protected override IImportModel GetImportModel() => new BdContainerImportModel();
}
