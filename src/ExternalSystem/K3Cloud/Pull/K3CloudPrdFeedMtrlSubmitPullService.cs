/*
 * Feeds K3Cloud:PrdFeedMtrlSubmit bills through the inherited outbound-notice pull pipeline,
 * storing them as StkOutNotice entries tagged with the fixed bill type SCBLTZD. Query and remote
 * bill numbers both come from FBillNo and land in EsBillNo, and FApproveDate is the only query
 * time field.
 */
using Microsoft.Extensions.DependencyInjection;
using Lanvirex.Core.Entity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Lanvirex.Application.ExternalSystem.K3Cloud.Pull;

/// <summary>
/// K3Cloud【生产领料补料申请单】拉取服务
/// </summary>
[Injection(Named = "K3Cloud:PrdFeedMtrlSubmit")]
public class K3CloudPrdFeedMtrlSubmitPullService : K3CloudStkOutNoticePullService
{
    public K3CloudPrdFeedMtrlSubmitPullService(IServiceScopeFactory scopeFactory, IServiceProvider serviceProvider) : base(scopeFactory, serviceProvider)
    {
    }

    /// <inheritdoc/>
    protected override Task<StkOutNoticeEntry> GetExistLocalDetailObject(IList<StkOutNoticeEntry> localDetailObjects, Dictionary<string, dynamic> esBillRow)
    {
        // An existing entry is one whose EsEntryId equals the row's FEntryID as text, with null
        // mapped to an empty string. If several entries match, the first is reused. If none match,
        // the result is null.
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
    protected override string GetBillTypeNumber(Dictionary<string, dynamic> esBillRow)
    {
        return "SCBLTZD";
    }
}
