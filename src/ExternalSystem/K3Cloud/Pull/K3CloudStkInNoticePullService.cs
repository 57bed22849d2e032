/*
 * Abstract base that pulls K3Cloud bills into local inbound notices. Before lookup, a local notice
 * that is audited and still waiting for inbound is unaudited. After lookup, any notice not in the
 * created state throws. New notices and entries start as created and waiting for inbound. Each
 * entry's weight, volume, pack count and prices are recalculated from its material. Saved notices
 * are audited unless IsAutoAudit is off.
 */
using Lanvirex.Application.Adapter.K3Cloud;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;
using SqlSugar;

namespace Lanvirex.Application.ExternalSystem.K3Cloud.Pull;

/// <summary>
/// 拉取金蝶云单据为入库通知单，子类实现单据类型 GetBillTypeNumber 与字段映射
/// </summary>
public abstract class K3CloudStkInNoticePullService : K3CloudBasePullService<StkInNotice, StkInNoticeEntry>
{
    protected K3CloudStkInNoticePullService(IServiceScopeFactory scopeFactory, IServiceProvider serviceProvider) : base(scopeFactory, serviceProvider)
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

    protected override ILanvirexService<StkInNotice> GetEntityService()
    {
        return ServiceProvider.GetService<StkInNoticeService>();
    }

    /// <summary>
    /// 已审核、待入库的本地单据先反审核，以便重新拉取时更新
    /// </summary>
    protected override async Task<ISugarQueryable<StkInNotice>> BeforeLocalObjectQuery(ISugarQueryable<StkInNotice> query, string localBillNoPropName, string esBillNo)
    {
        // The bill is read by its bill-number column with a parameter, separately from the query
        // passed in.
        var bizData = await Rep.Context.Queryable<StkInNotice>().Where(localBillNoPropName + " = @esBillNo", new { esBillNo }).FirstAsync();
        // Only an audited notice that is still waiting for inbound is unaudited. Other states,
        // such as partly received, are left unchanged here.
        if (bizData != null && bizData.DocumentStatus == DocumentStatus.已审核 && bizData.Status == StkInNoticeStatus.待入库)
        {
            var unAuditResult = await ((IBillService<StkInNotice>)GetEntityService()).UnAuditAsync(new IdsInput { Ids = [bizData.Id] });
            // A failed unaudit throws with the service's message before the base query runs.
            if (!unAuditResult.First().IsSuccess) throw Oops.Bah(unAuditResult.First().Message);
        }
        return await base.BeforeLocalObjectQuery(query, localBillNoPropName, esBillNo);
    }

    protected override async Task AfterLocalObjectQuery(ISugarQueryable<StkInNotice> query, StkInNotice localObject)
    {
        // The same rule as the other pull services applies, but the message is localized through
        // L.Text with the bill number.
        await base.AfterLocalObjectQuery(query, localObject);
        // 非创建状态禁止更新
        if (localObject != null && localObject.DocumentStatus != DocumentStatus.创建)
            throw Oops.Bah(L.Text["单号：{0} 非创建状态，跳过处理", localObject.BillNo].Value);
    }

    protected override async Task OnLocalObjectDefaultValue(StkInNotice localObject, Dictionary<string, object> esBillFirstRow)
    {
        await base.OnLocalObjectDefaultValue(localObject, esBillFirstRow);
        // Both states are set after the base defaults, so they override them.
        localObject.DocumentStatus = DocumentStatus.创建;
        localObject.Status = StkInNoticeStatus.待入库;
    }

    protected override async Task OnLocalObjectMapped(StkInNotice localObject, List<Dictionary<string, object>> esBillRows, bool isAdd)
    {
        await base.OnLocalObjectMapped(localObject, esBillRows, isAdd);
        localObject.BillType = GetBillTypeNumber(esBillRows[0]);
    }

    protected override async Task OnLocalDetailObjectDefaultValue(StkInNoticeEntry localDetailObject, StkInNotice localObject)
    {
        await base.OnLocalDetailObjectDefaultValue(localDetailObject, localObject);
        // Each new entry starts waiting for inbound.
        localDetailObject.EntryStatus = StkInNoticeEntryStatus.待入库;
    }

    protected override async Task OnLocalDetailObjectMapped(StkInNoticeEntry localDetailObject, Dictionary<string, object> esBillRow)
    {
        await base.OnLocalDetailObjectMapped(localDetailObject, esBillRow);
        // 尚未入库
        localDetailObject.InQty = 0;
        // One query runs per entry. When the material is not found, the mapped weights and prices
        // are kept.
        var material = await Rep.Context.Queryable<BdMaterial>().FirstAsync(u => u.Id == localDetailObject.MaterialId);
        if (material != null)
        {
            // Values scale with Qty. Qty 10 with GrossWeight 2.5 gives 25. Price is always
            // replaced by the material's price, and TotalPrice is Qty times that price.
            localDetailObject.GrossWeight = localDetailObject.Qty * material.GrossWeight;
            localDetailObject.PackingVolume = localDetailObject.Qty * material.PackingVolume;
            // The pack count is rounded up. Qty 7 with StdPackingQty 0.3 gives 2.1, which becomes
            // 3.
            localDetailObject.PackingQty = (int)Math.Ceiling(localDetailObject.Qty * material.StdPackingQty);
            localDetailObject.Price = material.Price;
            localDetailObject.TotalPrice = localDetailObject.Qty * material.Price;
        }
    }

    protected override async Task OnLocalObjectSaved(StkInNotice localObject, List<Dictionary<string, object>> esBillRows)
    {
        await base.OnLocalObjectSaved(localObject, esBillRows);
        if (IsAutoAudit)
        {
            // A failed audit throws with the first result's message.
            var result = await ((IBillService<StkInNotice>)GetEntityService()).AuditAsync(new IdsInput { Ids = [localObject.Id] });
            if (!result.First().IsSuccess) throw Oops.Bah(result.First().Message);
        }
    }
}
