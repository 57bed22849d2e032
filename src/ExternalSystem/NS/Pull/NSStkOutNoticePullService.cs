/*
 * Base for pulling outbound notices into local StkOutNotice bills with StkOutNoticeEntry lines. An
 * audited bill that is still 待出库 is un-audited before the lookup only if its allocation is 无需分配 or
 * 未分配. AfterLocalObjectQuery then rejects every existing bill not in 创建. New bills start as 创建,
 * 待出库 and 未分配, lines get quantities and material-derived values, and the saved bill is audited
 * when IsAutoAudit is true. Subclasses provide GetBillTypeNumber.
 */
namespace Lanvirex.Application.ExternalSystem.NS.Pull;

/// <summary>
/// 拉取纳事云出库单任务，需各客户化实现方法:GetBillTypeNumber 抽象方法！
/// </summary>
public abstract class NSStkOutNoticePullService
    : NSBasePullService<StkOutNotice, StkOutNoticeEntry>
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

    protected NSStkOutNoticePullService(
        IServiceScopeFactory scopeFactory,
        IServiceProvider serviceProvider)
        : base(scopeFactory, serviceProvider)
    {
    }

    protected override ILanvirexService<StkOutNotice> GetEntityService()
    {
        return ServiceProvider.GetService<StkOutNoticeService>();
    }

    protected override async Task<ISugarQueryable<StkOutNotice>> BeforeLocalObjectQuery(ISugarQueryable<StkOutNotice> query,
        string localBillNoPropName, string esBillNo)
    {
        // 校验本地单据状态及反审核
        var bizQueryable = Rep.Context.Queryable<StkOutNotice>()
            .Where(localBillNoPropName + " = @esBillNo", new { esBillNo = esBillNo });
        // The lookup uses the bill-number property passed in, with the number bound as a
        // parameter. A null result skips all un-audit handling.
        var bizData = await bizQueryable.FirstAsync();

        // 如果单据已审核，则反审核
        if (bizData != null && (bizData.DocumentStatus == DocumentStatus.已审核 &&
                                bizData.Status == StkOutNoticeStatus.待出库))
        {
            // An allocated bill is left audited, so the 创建 check after the lookup rejects it
            // instead of letting the pull overwrite it.
            if (bizData.AllocateStatus == StkOutNoticeAllocateStatus.无需分配 ||
                bizData.AllocateStatus == StkOutNoticeAllocateStatus.未分配)
            {
                var unAuditResult = await
                    ((IBillService<StkOutNotice>)GetEntityService()).UnAuditAsync(new IdsInput { Ids = [bizData.Id] });

                // If the un-audit fails, the pull of this bill stops with the service's first
                // message.
                if (!unAuditResult.First().IsSuccess)
                {
                    throw Oops.Bah(unAuditResult.First().Message);
                }
            }
        }

        return await base.BeforeLocalObjectQuery(query, localBillNoPropName, esBillNo);
    }

    protected override async Task AfterLocalObjectQuery(ISugarQueryable<StkOutNotice> query, StkOutNotice localObject)
    {
        await base.AfterLocalObjectQuery(query, localObject);

        // 非创建状态禁止下推
        if (localObject != null && localObject.DocumentStatus != DocumentStatus.创建)
        {
            throw Oops.Bah(
                L.Text["单号：{0} 非创建状态，跳过处理", localObject.BillNo].Value);
        }
    }

    protected override async Task OnLocalObjectDefaultValue(StkOutNotice localObject,
        Dictionary<string, object> esBillFirstRow)
    {
        await base.OnLocalObjectDefaultValue(localObject, esBillFirstRow);
        // These defaults are the state the un-audit path and the 创建 check expect on later pulls.
        localObject.DocumentStatus = DocumentStatus.创建;
        localObject.Status = StkOutNoticeStatus.待出库;
        localObject.AllocateStatus = StkOutNoticeAllocateStatus.未分配;
    }

    protected override async Task OnLocalObjectMapped(StkOutNotice localObject,
        List<Dictionary<string, object>> esBillRows,
        bool isAdd)
    {
        await base.OnLocalObjectMapped(localObject, esBillRows, isAdd);

        var esBillRow = esBillRows[0];
        localObject.BillType = GetBillTypeNumber(esBillRow);

        // The warehouse numbered "100" is reloaded on each mapping and applied only when it
        // exists.
        var warehouse = await (Rep.Change<BdWarehouse>()).AsQueryable().Where(t => t.Number == "100").FirstAsync();
        if (warehouse != null)
        {
            localObject.WarehouseId = warehouse.Id;
        }
    }

    protected override async Task OnLocalDetailObjectDefaultValue(StkOutNoticeEntry localDetailObject,
        StkOutNotice localObject)
    {
        await base.OnLocalDetailObjectDefaultValue(localDetailObject, localObject);

        localDetailObject.EntryStatus = StkOutNoticeEntryStatus.待出库;
    }

    protected override async Task OnLocalDetailObjectMapped(StkOutNoticeEntry localDetailObject,
        Dictionary<string, object> esBillRow)
    {
        await base.OnLocalDetailObjectMapped(localDetailObject, esBillRow);

        // Quantities are reset on every mapping. For example, Qty 8 gives OutQty 0, AllocateQty 0
        // and RemainOutQty 8.
        localDetailObject.OutQty = 0;
        localDetailObject.RemainOutQty = localDetailObject.Qty;
        localDetailObject.AllocateQty = 0;
        // The material row is cached for 10 seconds. Without a material, the derived fields stay
        // as mapped.
        var material = await Rep.Context.Queryable<BdMaterial>().WithCache(10)
            .FirstAsync(u => u.Id == localDetailObject.MaterialId);
        if (material != null)
        {
            localDetailObject.GrossWeight = localDetailObject.Qty * material.GrossWeight;
            localDetailObject.PackingVolume = localDetailObject.Qty * material.PackingVolume;
            // The package count is Qty times StdPackingQty, rounded up. For example, 8 × 0.25 = 2
            // and 8 × 0.3 = 2.4 → 3.
            localDetailObject.PackingQty = (int) (Math.Ceiling(localDetailObject.Qty * material.StdPackingQty));
            localDetailObject.Price = material.Price;
            localDetailObject.TotalPrice = localDetailObject.Qty * material.Price;
            localDetailObject.UnitId = material.UnitId;
        }
    }

    protected override async Task OnLocalObjectSaved(StkOutNotice localObject, List<Dictionary<string, object>> esBillRows)
    {
        await base.OnLocalObjectSaved(localObject, esBillRows);

        // 自动审核
        if (IsAutoAudit)
        {
            var stkInNoticeService = (IBillService<StkOutNotice>)GetEntityService();
            // The audit follows the base save step, so the Id exists. If it fails, the first
            // message is thrown even though the save step has already run.
            var result = await stkInNoticeService.AuditAsync(new IdsInput() { Ids = new List<long>() { localObject.Id } });
            if (!result.First().IsSuccess)
            {
                throw Oops.Bah(result.First().Message);
            }
        }
    }
}
