/*
 * Base for pulling K3 Cloud receive bills into local StkReceive and StkReceiveEntry records, with
 * subclasses supplying only the bill type code. Header mapping forces a draft status and stamps
 * the bill type from the first source row. Each entry starts with nothing received or stored and
 * takes weight, volume, package count and price from its material. Once a bill is saved it is
 * audited at once unless IsAutoAudit is turned off, and a failed audit aborts with the audit's
 * message.
 */
using Lanvirex.Application.Adapter.K3Cloud;
using Lanvirex.Core;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;
using SqlSugar;

namespace Lanvirex.Application.ExternalSystem.K3Cloud.Pull;

public abstract class K3CloudStkReceivePullService : K3CloudBasePullService<StkReceive, StkReceiveEntry>
{
    public K3CloudStkReceivePullService(IServiceScopeFactory scopeFactory, IServiceProvider serviceProvider) : base(
        scopeFactory, serviceProvider)
    {
    }

    protected override ILanvirexService<StkReceive> GetEntityService()
    {
        return ServiceProvider.GetService<StkReceiveService>();
    }

    protected override async Task AfterLocalObjectQuery(ISugarQueryable<StkReceive> query, StkReceive localObject)
    {
        await base.AfterLocalObjectQuery(query, localObject);
    }

    protected override async Task OnLocalObjectDefaultValue(StkReceive localObject,
        Dictionary<string, object> esBillFirstRow)
    {
        await base.OnLocalObjectDefaultValue(localObject, esBillFirstRow);
        // Assigned after the base defaults, so it overrides any status they set.
        localObject.DocumentStatus = DocumentStatus.Draft;
    }

    protected override async Task OnLocalObjectMapped(StkReceive localObject,
        List<Dictionary<string, object>> esBillRows, bool isAdd)
    {
        await base.OnLocalObjectMapped(localObject, esBillRows, isAdd);
        var esBillRow = esBillRows[0];
        // Header values come from the first source row only; an empty row list throws here.
        localObject.BillType = GetBillTypeNumber(esBillRow);
    }

    /// <summary>
    /// 获取单据类型
    /// </summary>
    /// <param name="esBillRow"></param>
    /// <returns></returns>
    protected abstract string GetBillTypeNumber(Dictionary<string, object> esBillRow);

    protected override async Task OnLocalDetailObjectDefaultValue(StkReceiveEntry localDetailObject,
        StkReceive localObject)
    {
        await base.OnLocalDetailObjectDefaultValue(localDetailObject, localObject);
    }

    protected override async Task OnLocalDetailObjectMapped(StkReceiveEntry localDetailObject,
        Dictionary<string, object> esBillRow)
    {
        await base.OnLocalDetailObjectMapped(localDetailObject, esBillRow);
        localDetailObject.ReceiveQty = 0.0000000000M;
        localDetailObject.InQty = 0.0000000000M;
        // Nothing has been received or put away yet, so the whole quantity remains to be stored.
        localDetailObject.RemainInQty = localDetailObject.Qty;
        // Material is read through SqlSugar's cache for 10 seconds; if it is not found, weight,
        // volume, package count and prices keep whatever the base mapping left.
        var material = await Rep.Context.Queryable<BdMaterial>().WithCache(10).FirstAsync(u =>
            u.Id == localDetailObject.MaterialId);
        if (material != null)
        {
            localDetailObject.GrossWeight = localDetailObject.Qty * material.GrossWeight;
            localDetailObject.PackingVolume = localDetailObject.Qty * material.PackingVolume;
            // Rounded up to whole packages: Qty 12 with StdPackingQty 0.3 gives 3.6, stored as 4.
            localDetailObject.PackingQty = Math.Ceiling(localDetailObject.Qty * material.StdPackingQty);
            localDetailObject.Price = material.Price;
            localDetailObject.TotalPrice = localDetailObject.Qty * material.Price;
        }
    }

    protected virtual bool IsAutoAudit { get; set; } = true;

    protected override async Task OnLocalObjectSaved(StkReceive localObject,
        List<Dictionary<string, object>> esBillRows)
    {
        await base.OnLocalObjectSaved(localObject, esBillRows);

        if (IsAutoAudit)
        {
            var result = await ((IBillService<StkReceive>)GetEntityService()).AuditAsync(new IdsInput(){Ids = new List<long>(){localObject.Id}});
            // Only the first audit result is checked, which matches the single Id sent.
            if (!result.First().IsSuccess) throw Oops.Bah(result.First().Message);
        }
    }
}
