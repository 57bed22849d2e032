/*
 * Turns K3Cloud:StkMisDelivery2 bills into local stock adjustments through the inherited
 * stock-adjustment pull pipeline, changing three things. Each mapped header is flagged
 * PushFlag.PUSH, each entry's quantity is the negated FQty, and the bill type is read from the row
 * when present. Entries are matched on FEntryID, and bill numbers go from FBillNo to EsBillNo.
 */
using Microsoft.Extensions.DependencyInjection;
using Lanvirex.Application.Adapter.K3Cloud;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Lanvirex.Application.ExternalSystem.K3Cloud.Pull;

/// <summary>
/// K3Cloud【其他出库】拉取服务
/// </summary>
[Injection(Named = "K3Cloud:StkMisDelivery2")]
public class K3CloudStkMisDelivery2PullService : K3CloudStkAdjustmentPullService
{

    public K3CloudStkMisDelivery2PullService(IServiceScopeFactory scopeFactory, IServiceProvider serviceProvider) : base(scopeFactory, serviceProvider)
    {
    }

    /// <inheritdoc/>
    protected override Task<StkAdjustmentEntry> GetExistLocalDetailObject(IList<StkAdjustmentEntry> localDetailObjects, Dictionary<string, dynamic> esBillRow)
    {
        return Task.FromResult(localDetailObjects.FirstOrDefault(u => u.EsEntryId == (esBillRow[nameof(QuerySubmitEntityParam.FEntryID)]?.ToString() ?? "")));
    }

    /// <inheritdoc/>
    protected override string GetEsObjectBillNoField()
    {
        return "FBillNo";
    }

    /// <inheritdoc/>
    protected override string GetLocalObjectBillNoField()
    {
        return "EsBillNo";
    }

    /// <inheritdoc/>
    protected override string GetQueryBillNoField(EsSyncPullSetting pullSetting)
    {
        return "FBillNo";
    }

    /// <inheritdoc/>
    protected override List<string> GetQueryTimeFields(EsSyncPullSetting pullSetting)
    {
        return new List<string> { "FApproveDate" };
    }

    /// <inheritdoc/>
    protected override async Task OnLocalObjectMapped(StkAdjustment localObject, List<Dictionary<string, dynamic>> esBillRows, bool isAdd)
    {
        // The base mapping runs first, so the push flag set afterwards replaces whatever value it
        // assigned.
        await base.OnLocalObjectMapped(localObject, esBillRows, isAdd);

        localObject.PushFlag = PushFlag.PUSH;
    }

    /// <inheritdoc/>
    protected override async Task OnLocalDetailObjectMapped(StkAdjustmentEntry localDetailObject, Dictionary<string, dynamic> esBillRow)
    {
        await base.OnLocalDetailObjectMapped(localDetailObject, esBillRow);

        // Runs after the base mapping and stores the quantity negated, so the sign is the opposite
        // of the remote one. For example, FQty 5 becomes -5.
        localDetailObject.Qty = -Convert.ToDecimal(esBillRow["FQty"]);
    }

    /// <inheritdoc/>
    protected override string GetBillTypeNumber(Dictionary<string, dynamic> esBillRow)
    {
        // Uses FBillTypeIDNumber only when the key exists and holds a string; a missing key, a
        // null or a non-string value falls back to QTCKD01_SYS.
        return esBillRow.TryGetValue("FBillTypeIDNumber", out var v) && v is string s ? s : "QTCKD01_SYS";
    }
}
