/*
 * Pull service registered as "NS:SupplierReturns". It maps NS supplier returns onto outbound
 * notices of bill type "GYSTHD", matching bills by "tranid" and lines by "items.line". After the
 * whole bill is mapped, it turns any negative line quantity positive.
 */
using Furion.DependencyInjection;
using Microsoft.Extensions.DependencyInjection;
using Lanvirex.Application.ExternalSystem.Dto;
using Lanvirex.Application.ExternalSystem.NS.Pull;
using Lanvirex.Core.Entity;
using SqlSugar;

namespace Lanvirex.Application.ExternalSystem.NS.Pull
{
    [Injection(Named = "NS:SupplierReturns")]
    public class NSSupplierReturnsPullService : NSStkOutNoticePullService
    {
        public NSSupplierReturnsPullService(IServiceScopeFactory scopeFactory, IServiceProvider serviceProvider)
            : base(scopeFactory, serviceProvider)
        {
        }

        protected override Task<StkOutNoticeEntry?> GetExistLocalDetailObject(IList<StkOutNoticeEntry> localDetailObjects, Dictionary<string, object?> esBillRow)
        {
            // A missing "items.line" key throws, and a null value matches only entries whose
            // EsEntryId is "".
            return Task.FromResult(localDetailObjects
                .FirstOrDefault(u => u.EsEntryId == (esBillRow["items.line"]?.ToString() ?? "")));
        }

        protected override string GetEsObjectBillNoField()
        {
            return "tranid";
        }

        protected override string GetLocalObjectBillNoField()
        {
            return nameof(StkOutNoticeEntry.NsBillNo);
        }

        protected override string GetBillTypeNumber(Dictionary<string, object?> esBillRow)
        {
            return "GYSTHD";
        }

        protected override async Task OnLocalObjectMapped(StkOutNotice localObject, List<Dictionary<string, object?>> esBillRows, bool isAdd)
        {
            // The base call fills localObject.Entries first, and only then are quantities
            // adjusted.
            await base.OnLocalObjectMapped(localObject, esBillRows, isAdd);
            // Only negative quantities are flipped: -5 becomes 5, while 3 and 0 stay unchanged.
            foreach (var entry in localObject.Entries.Where(entry => entry.Qty < 0))
            {
                entry.Qty = -entry.Qty;
            }
        }
    }
}
