/*
 * Pull service registered as "NS:POOrder". It maps NS purchase orders onto inbound notice entries
 * of bill type "CGDD", with the bill number taken from "tranid" and lines matched by "items.line".
 */
using Furion.DependencyInjection;
using Microsoft.Extensions.DependencyInjection;
using Lanvirex.Core.Entity;

namespace Lanvirex.Application.ExternalSystem.NS.Pull
{
    [Injection(Named = "NS:POOrder")]
    public class NSPOOrderPullService : NSStkInNoticePullService
    {
        public NSPOOrderPullService(IServiceScopeFactory scopeFactory, IServiceProvider serviceProvider)
            : base(scopeFactory, serviceProvider)
        {
        }

        protected override Task<StkInNoticeEntry?> GetExistLocalDetailObject(IList<StkInNoticeEntry> localDetailObjects, Dictionary<string, object?> esBillRow)
        {
            // A row without an "items.line" key makes the dictionary indexer throw. A null value
            // compares as an empty string.
            return Task.FromResult(localDetailObjects
                .FirstOrDefault(u => u.EsEntryId == (esBillRow["items.line"]?.ToString() ?? "")));
        }

        protected override string GetEsObjectBillNoField()
        {
            return "tranid";
        }

        protected override string GetLocalObjectBillNoField()
        {
            return nameof(StkInNoticeEntry.NsBillNo);
        }

        /// <summary>
        /// The type is fixed and does not depend on the row.
        /// </summary>
        protected override string GetBillTypeNumber(Dictionary<string, object?> esBillRow)
        {
            return "CGDD";
        }
    }
}
