/*
 * Reuses the inherited out-notice pull logic for another bill kind, overriding only field names,
 * entry matching and a fixed bill type code.
 */
using Furion.DependencyInjection;
using Lanvirex.Core.Entity;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Lanvirex.Application.ExternalSystem.K3Cloud.Pull
{
    /// <summary>
    /// Resolving by this name yields this subclass rather than its base.
    /// </summary>
    [Injection(Named = "K3Cloud:StkMisDelivery")]
    public class K3CloudStkMisDeliveryPullService : K3CloudStkOutNoticePullService
    {
        public K3CloudStkMisDeliveryPullService(IServiceScopeFactory scopeFactory, IServiceProvider serviceProvider)
            : base(scopeFactory, serviceProvider)
        {
        }

        protected override Task<StkOutNoticeEntry> GetExistLocalDetailObject(IList<StkOutNoticeEntry> localDetailObjects, Dictionary<string, object> esBillRow)
        {
            // A null FEntryID becomes an empty string, matching only entries with an empty
            // EsEntryId; no match yields null.
            return Task.FromResult(localDetailObjects.FirstOrDefault(u => u.EsEntryId == (esBillRow["FEntryID"]?.ToString() ?? "")));
        }

        protected override string GetEsObjectBillNoField()
        {
            return "FBillNo";
        }

        protected override string GetLocalObjectBillNoField()
        {
            return "EsBillNo";
        }

        protected override string GetQueryBillNoField(EsSyncPullSetting pullSetting)
        {
            return "FBillNo";
        }

        protected override List<string> GetQueryTimeFields(EsSyncPullSetting pullSetting)
        {
            // The query time fields are both the modification date and the approval date.
            return new() {"FModifyDate", "FApproveDate"};
        }

        protected override string GetBillTypeNumber(Dictionary<string, object> esBillRow)
        {
            // The row is ignored; every bill gets this fixed code.
            return "QTCKD";
        }
    }
}
