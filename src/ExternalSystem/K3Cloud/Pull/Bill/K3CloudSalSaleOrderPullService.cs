/*
 * Plugs the inherited outbound-notice pull pipeline into sales orders by supplying the field
 * names, bill type code and entry-matching rule that the pipeline asks for. Remote bill numbers
 * come from FBillNo and are stored in EsBillNo, and FApproveDate is the only query time field.
 */
using Microsoft.Extensions.DependencyInjection;
using Lanvirex.Core.Entity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Lanvirex.Application.ExternalSystem.K3Cloud.Pull.Bill;

/// <summary>
/// K3Cloud【销售订单】拉取服务
/// </summary>
[Injection(Named = "K3Cloud:SalSaleOrder")]
public class K3CloudSalSaleOrderPullService : K3CloudStkOutNoticePullService
{
    public K3CloudSalSaleOrderPullService(IServiceScopeFactory scopeFactory, IServiceProvider serviceProvider) : base(scopeFactory, serviceProvider)
    {
    }

    /// <inheritdoc/>
    protected override Task<StkOutNoticeEntry> GetExistLocalDetailObject(IList<StkOutNoticeEntry> localDetailObjects, Dictionary<string, dynamic> esBillRow)
    {
        // Finds the first local entry whose EsEntryId equals the row's FEntryID as text. A null
        // FEntryID compares as an empty string, and when nothing matches the result is null.
        return Task.FromResult(localDetailObjects.FirstOrDefault(u => u.EsEntryId == (esBillRow[nameof(QuerySubmitEntityParam.FEntryID)]?.ToString()?? "")));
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
    protected override string GetBillTypeNumber(Dictionary<string, dynamic> esBillRow)
    {
        return "XSDD";
    }
}
