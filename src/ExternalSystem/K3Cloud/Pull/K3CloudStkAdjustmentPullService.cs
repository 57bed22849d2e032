/*
 * Abstract base that pulls K3Cloud bills into local stock adjustments. New bills start as Created,
 * and an existing local bill is overwritten only while it is still Created. Subclasses supply the
 * bill type. Entries that have an area but no location get the area's default location. Saved
 * bills are audited unless IsAutoAudit is off.
 */
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;
using SqlSugar;

namespace Lanvirex.Application.ExternalSystem.K3Cloud.Pull;

/// <summary>
/// 拉取金蝶云单据为库存调整单，子类实现单据类型 GetBillTypeNumber 与字段映射
/// </summary>
public abstract class K3CloudStkAdjustmentPullService : K3CloudBasePullService<StkAdjustment, StkAdjustmentEntry>
{
    protected K3CloudStkAdjustmentPullService(IServiceScopeFactory scopeFactory, IServiceProvider serviceProvider) : base(scopeFactory, serviceProvider)
    {
    }

    /// <summary>
    /// 获取单据类型编号
    /// </summary>
    protected abstract string GetBillTypeNumber(Dictionary<string, object> esBillRow);

    /// <summary>
    /// 是否自动审核
    /// </summary>
    protected virtual bool IsAutoAudit { get; set; } = true;

    protected override ILanvirexService<StkAdjustment> GetEntityService()
    {
        return ServiceProvider.GetService<StkAdjustmentService>();
    }

    /// <summary>
    /// An existing bill past Created, for example one already audited, throws with its bill number.
    /// A missing bill (null) passes through.
    /// </summary>
    protected override async Task AfterLocalObjectQuery(ISugarQueryable<StkAdjustment> query, StkAdjustment localObject)
    {
        await base.AfterLocalObjectQuery(query, localObject);
        // 本地单据只在创建状态时被覆盖
        if (localObject != null && localObject.DocumentStatus != DocumentStatus.Created)
            throw Oops.Bah($"单号：{localObject.BillNo} 非创建状态，跳过处理");
    }

    protected override async Task OnLocalObjectDefaultValue(StkAdjustment localObject, Dictionary<string, object> esBillFirstRow)
    {
        await base.OnLocalObjectDefaultValue(localObject, esBillFirstRow);
        // This is set after the base defaults, so it overrides whatever they assigned.
        localObject.DocumentStatus = DocumentStatus.Created;
    }

    protected override async Task OnLocalObjectMapped(StkAdjustment localObject, List<Dictionary<string, object>> esBillRows, bool isAdd)
    {
        await base.OnLocalObjectMapped(localObject, esBillRows, isAdd);
        // The bill type is taken from the first row only.
        localObject.BillType = GetBillTypeNumber(esBillRows[0]);
    }

    /// <summary>
    /// 明细只有库区时取库区的默认库位（盘盈、盘亏单不带仓位）
    /// </summary>
    protected override async Task OnLocalDetailObjectMapped(StkAdjustmentEntry localDetailObject, Dictionary<string, object> esBillRow)
    {
        await base.OnLocalDetailObjectMapped(localDetailObject, esBillRow);
        // WhLocId 0 means no location was mapped. Empty text makes GetOrCreateWhLoc return or
        // create the area's default location.
        if (localDetailObject.WhLocId == 0 && localDetailObject.WhAreaId != 0)
            localDetailObject.WhLocId = GetOrCreateWhLoc("", await Rep.Context.Queryable<BdWhArea>().FirstAsync(u => u.Id == localDetailObject.WhAreaId)).Id;
    }

    protected override async Task OnLocalObjectSaved(StkAdjustment localObject, List<Dictionary<string, object>> esBillRows)
    {
        await base.OnLocalObjectSaved(localObject, esBillRows);
        if (IsAutoAudit)
        {
            // The entity service must implement IBillService, or the cast throws. Only one id is
            // sent, so only the first result is checked, and a failure throws with its message.
            var result = await ((IBillService<StkAdjustment>)GetEntityService()).AuditAsync(new IdsInput { Ids = [localObject.Id] });
            if (!result.First().IsSuccess) throw Oops.Bah(result.First().Message);
        }
    }
}
