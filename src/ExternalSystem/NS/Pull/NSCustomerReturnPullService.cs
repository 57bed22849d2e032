/*
 * Pull service registered as "NS:CustomerReturn". It maps NS customer-return documents onto
 * inbound notice entries of bill type "KHTHD" and reuses the NSStkInNoticePullService flow,
 * supplying only the key fields.
 */
using Furion.DependencyInjection;
using Microsoft.Extensions.DependencyInjection;
using Lanvirex.Core.Entity;

namespace Lanvirex.Application.ExternalSystem.NS.Pull
{
    [Injection(Named = "NS:CustomerReturn")]
    public class NSCustomerReturnPullService : NSStkInNoticePullService
    {
        public NSCustomerReturnPullService(IServiceScopeFactory scopeFactory, IServiceProvider serviceProvider)
            : base(scopeFactory, serviceProvider)
        {
        }

        protected override Task<StkInNoticeEntry?> GetExistLocalDetailObject(IList<StkInNoticeEntry> localDetailObjects, Dictionary<string, object?> esBillRow)
        {
            // Entries match on EsEntryId against "items.line". The dictionary indexer throws if a
            // row lacks that key.
            return Task.FromResult(localDetailObjects
                .FirstOrDefault(u => u.EsEntryId == (esBillRow["items.line"]?.ToString() ?? "")));
        }

        protected override string GetEsObjectBillNoField()
        {
            // The NS bill number is read from "tranid" and stored locally in NsBillNo.
            return "tranid";
        }

        protected override string GetLocalObjectBillNoField()
        {
            return nameof(StkInNoticeEntry.NsBillNo);
        }



        protected override string GetBillTypeNumber(Dictionary<string, object?> esBillRow)
        {
            return "KHTHD";
        }
    }
}
