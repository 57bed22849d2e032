/*
 * Registers a pull service under K3Cloud:SubPpbom. It reuses the inherited outbound-notice
 * pipeline, so its rows become StkOutNotice entries, and it only overrides the hooks below. Bill
 * numbers are read from FBillNo for both the query and the remote object and written to EsBillNo.
 * FApproveDate is the only query time field, and every bill is tagged WWYLQD.
 */
using Microsoft.Extensions.DependencyInjection;
using Lanvirex.Core.Entity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Lanvirex.Application.ExternalSystem.K3Cloud.Pull.Bill;

/// <summary>
/// K3Cloud【委外用料清单】拉取服务
/// </summary>
[Injection(Named = "K3Cloud:SubPpbom")]
public class K3CloudSubPpbomPullService : K3CloudStkOutNoticePullService
{
    public K3CloudSubPpbomPullService(IServiceScopeFactory scopeFactory, IServiceProvider serviceProvider) : base(scopeFactory, serviceProvider)
    {
    }

    /// <inheritdoc/>
    protected override Task<StkOutNoticeEntry> GetExistLocalDetailObject(IList<StkOutNoticeEntry> localDetailObjects, Dictionary<string, dynamic> esBillRow)
    {
        // Entries are matched on FEntryID, turned into a string with null becoming an empty
        // string. The first equal EsEntryId wins, and a row without an FEntryID key throws.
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
        return "WWYLQD";
    }
}
