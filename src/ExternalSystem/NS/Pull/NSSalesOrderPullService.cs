/*
 * Pull service registered as "NS:SalesOrder". It maps NS sales orders onto outbound notice entries
 * of bill type "XSDD", relying on NSStkOutNoticePullService for the flow. It only names the key
 * fields: "tranid" for the bill and "items.line" for each entry.
 */
using Furion.DependencyInjection;
using Microsoft.Extensions.DependencyInjection;
using Lanvirex.Application.ExternalSystem.Dto;
using Lanvirex.Application.ExternalSystem.NS.Pull;
using Lanvirex.Core.Entity;
using SqlSugar;

namespace Lanvirex.Application.ExternalSystem.NS.Pull
{
    [Injection(Named = "NS:SalesOrder")]
    public class NSSalesOrderPullService : NSStkOutNoticePullService
    {
        public NSSalesOrderPullService(IServiceScopeFactory scopeFactory, IServiceProvider serviceProvider)
            : base(scopeFactory, serviceProvider)
        {
        }

        protected override Task<StkOutNoticeEntry?> GetExistLocalDetailObject(IList<StkOutNoticeEntry> localDetailObjects, Dictionary<string, object?> esBillRow)
        {
            // A local entry is reused when its EsEntryId equals the row's "items.line" text. If
            // none matches, null is returned.
            return Task.FromResult(localDetailObjects
                .FirstOrDefault(u => u.EsEntryId == (esBillRow["items.line"]?.ToString() ?? "")));
        }

        protected override string GetEsObjectBillNoField()
        {
            return "tranid";
        }

        protected override string GetLocalObjectBillNoField()
        {
            // The NS bill number is stored in NsBillNo on the local entry.
            return nameof(StkOutNoticeEntry.NsBillNo);
        }

        protected override string GetBillTypeNumber(Dictionary<string, object?> esBillRow)
        {
            return "XSDD";
        }
    }
}
