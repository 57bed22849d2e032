/*
 * Base for pulling inbound notices into local StkInNotice bills with StkInNoticeEntry lines.
 * Before the local lookup, a matching bill that is audited and still 待入库 is un-audited, so that
 * AfterLocalObjectQuery can then reject every existing bill not in the 创建 state. New bills start
 * as 创建/待入库, and the header and lines are filled from the source rows and the material master.
 * After the save step the bill is audited when IsAutoAudit is set, and subclasses supply the bill
 * type.
 */
namespace Lanvirex.Application.ExternalSystem.NS.Pull;

/// <summary>
/// 拉取纳事云入库单任务，需各客户化实现方法:GetBillTypeNumber 抽象方法！
/// </summary>
public abstract class NSStkInNoticePullService
    : NSBasePullService<StkInNotice, StkInNoticeEntry>
{
    /// <summary>
    /// 获取单据类型编号（客户化实现）
    /// </summary>
    /// <param name="esBillRow"></param>
    /// <returns></returns>
    protected abstract string GetBillTypeNumber(Dictionary<string, object> esBillRow);

    /// <summary>
    /// 是否自动审核
    /// </summary>
    protected virtual bool IsAutoAudit { get; set; } = true;

    protected NSStkInNoticePullService(
        IServiceScopeFactory scopeFactory,
        IServiceProvider serviceProvider)
        : base(scopeFactory, serviceProvider)
    {
    }

    protected override ILanvirexService<StkInNotice> GetEntityService()
    {
        return ServiceProvider.GetService<StkInNoticeService>();
    }

    protected override async Task<ISugarQueryable<StkInNotice>> BeforeLocalObjectQuery(ISugarQueryable<StkInNotice> query,
        string localBillNoPropName, string esBillNo)
    {
        // 校验本地单据状态及反审核
        var bizQueryable = Rep.Context.Queryable<StkInNotice>()
            .Where(localBillNoPropName + " = @esBillNo", new { esBillNo = esBillNo });
        // The property name is spliced into the where clause, and the bill number is bound as
        // @esBillNo. When no local bill exists, bizData is null and nothing is un-audited.
        var bizData = await bizQueryable.FirstAsync();

        // 如果单据已审核，则反审核
        if (bizData != null && (bizData.DocumentStatus == DocumentStatus.已审核 &&
                                bizData.Status == StkInNoticeStatus.待入库))
        {
            // Only an audited bill that is still waiting for receipt is rolled back. An audited
            // bill in another status stays audited and is rejected after the lookup. A failed
            // un-audit aborts this bill with the service's first message.
            var unAuditResult = await
                ((IBillService<StkInNotice>)GetEntityService()).UnAuditAsync(new IdsInput { Ids = [bizData.Id] });

            if (!unAuditResult.First().IsSuccess)
            {
                throw Oops.Bah(unAuditResult.First().Message);
            }
        }

        return await base.BeforeLocalObjectQuery(query, localBillNoPropName, esBillNo);
    }

    protected override async Task AfterLocalObjectQuery(ISugarQueryable<StkInNotice> query, StkInNotice localObject)
    {
        await base.AfterLocalObjectQuery(query, localObject);

        // 非创建状态禁止下推
        if (localObject != null && localObject.DocumentStatus != DocumentStatus.创建)
        {
            throw Oops.Bah(
                L.Text["单号：{0} 非创建状态，跳过处理", localObject.BillNo].Value);
        }
    }

    protected override async Task OnLocalObjectDefaultValue(StkInNotice localObject,
        Dictionary<string, object> esBillFirstRow)
    {
        await base.OnLocalObjectDefaultValue(localObject, esBillFirstRow);

        // These defaults match the state that AfterLocalObjectQuery accepts when the same bill is
        // pulled again.
        localObject.DocumentStatus = DocumentStatus.创建;
        localObject.Status = StkInNoticeStatus.待入库;
    }

    protected override async Task OnLocalObjectMapped(StkInNotice localObject,
        List<Dictionary<string, object>> esBillRows,
        bool isAdd)
    {
        await base.OnLocalObjectMapped(localObject, esBillRows, isAdd);

        var esBillRow = esBillRows[0];

        // The bill type is decided by the subclass from the first source row.
        localObject.BillType = GetBillTypeNumber(esBillRow);

        // The warehouse with number "100" is looked up on every mapping. If it does not exist,
        // WarehouseId keeps whatever value it already had.
        var warehouse = await (Rep.Change<BdWarehouse>()).AsQueryable().Where(t => t.Number == "100").FirstAsync();
        if (warehouse != null)
        {
            localObject.WarehouseId = warehouse.Id;
        }
    }

    protected override async Task OnLocalDetailObjectDefaultValue(StkInNoticeEntry localDetailObject,
        StkInNotice localObject)
    {
        await base.OnLocalDetailObjectDefaultValue(localDetailObject, localObject);

        localDetailObject.EntryStatus = StkInNoticeEntryStatus.待入库;
    }

    protected override async Task OnLocalDetailObjectMapped(StkInNoticeEntry localDetailObject,
        Dictionary<string, object> esBillRow)
    {
        await base.OnLocalDetailObjectMapped(localDetailObject, esBillRow);
        // InQty is set to 0 on every mapping, including updates of an existing bill.
        localDetailObject.InQty = 0;
        // SqlSugar caches this material query for 10 seconds. If no material is found, weight,
        // volume, price and unit keep their mapped values.
        var material = await Rep.Context.Queryable<BdMaterial>().WithCache(10).FirstAsync(u => u.Id == localDetailObject.MaterialId);
        if (material != null)
        {
            localDetailObject.GrossWeight = localDetailObject.Qty * material.GrossWeight;
            localDetailObject.PackingVolume = localDetailObject.Qty * material.PackingVolume;
            // Packages are rounded up. For example, Qty 5 with StdPackingQty 0.3 gives 1.5, which
            // becomes 2.
            localDetailObject.PackingQty = (int) (Math.Ceiling(localDetailObject.Qty * material.StdPackingQty));
            localDetailObject.Price = material.Price;
            localDetailObject.TotalPrice = localDetailObject.Qty * material.Price;
            localDetailObject.UnitId = material.UnitId;
        }
    }

    protected override async Task OnLocalObjectSaved(StkInNotice localObject, List<Dictionary<string, object>> esBillRows)
    {
        await base.OnLocalObjectSaved(localObject, esBillRows);

        // 自动审核
        if (IsAutoAudit)
        {
            var stkInNoticeService = (IBillService<StkInNotice>)GetEntityService();
            // Audit runs after the base save step, so localObject.Id is populated. A failed audit
            // throws with the first result's message.
            var result = await stkInNoticeService.AuditAsync(new IdsInput() { Ids = new List<long>() { localObject.Id } });
            if (!result.First().IsSuccess)
            {
                throw Oops.Bah(result.First().Message);
            }
        }
    }
}
