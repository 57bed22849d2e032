/*
 * Pull service registered as "NS:DeliveryPull". It maps NS delivery rows onto outbound notice
 * entries of type "FHTZD(NS)", with bill numbers keyed by "batch_number" and lines keyed by
 * "items.line". After the base mapping, each entry gets an owner and sales and purchase order
 * references. These references come from "items.so" and "items.po", which must hold JSON object
 * text.
 */
using Furion.DependencyInjection;
using Microsoft.Extensions.DependencyInjection;
using Lanvirex.Application.ExternalSystem.Dto;
using Lanvirex.Application.ExternalSystem.NS.Pull;
using Lanvirex.Core.Entity;
using Newtonsoft.Json.Linq;
using SqlSugar;

namespace Lanvirex.Application.ExternalSystem.NS.Pull
{
    [Injection(Named = "NS:DeliveryPull")]
    public class NSDeliveryPullService : NSStkOutNoticePullService
    {
        public NSDeliveryPullService(IServiceScopeFactory scopeFactory, IServiceProvider serviceProvider)
            : base(scopeFactory, serviceProvider)
        {
        }

        protected override Task<StkOutNoticeEntry?> GetExistLocalDetailObject(IList<StkOutNoticeEntry> localDetailObjects, Dictionary<string, object?> esBillRow)
        {
            return Task.FromResult(localDetailObjects
                .FirstOrDefault(u => u.EsEntryId == (esBillRow["items.line"]?.ToString() ?? "")));
        }

        protected override string GetEsObjectBillNoField()
        {
            return "batch_number";
        }

        protected override string GetLocalObjectBillNoField()
        {
            return nameof(StkOutNoticeEntry.NsBillNo);
        }

        protected override string GetBillTypeNumber(Dictionary<string, object?> esBillRow)
        {
            return "FHTZD(NS)";
        }

        protected override async Task OnLocalDetailObjectMapped(StkOutNoticeEntry localDetailObject, Dictionary<string, object?> esBillRow)
        {
            // The base mapping runs first, so the values set below override whatever it assigned.
            await base.OnLocalDetailObjectMapped(localDetailObject, esBillRow);

            // The same owner lookup runs once for every entry mapped.
            var bdOwner = await GetBdOwner("", "108", "");
            localDetailObject.OwnerId = bdOwner.Id;

            var soJsonString = esBillRow["items.so"]?.ToString() ?? "";
            var poJsonString = esBillRow["items.po"]?.ToString() ?? "";
            // An empty or missing-value field is skipped, but non-empty text must be a JSON object
            // or JObject.Parse throws. For example, {"id":"55","tranid":"SO1"} gives SoId "55" and
            // SoTranId "SO1".
            if (!string.IsNullOrEmpty(soJsonString))
            {
                var soJObj = JObject.Parse(soJsonString);
                localDetailObject.SoId = soJObj["id"]?.ToString();
                localDetailObject.SoTranId = soJObj["tranid"]?.ToString();
            }
            // Handled the same way as the sales order block, filling PoId and PoTranId.
            if (!string.IsNullOrEmpty(poJsonString))
            {
                var soJObj = JObject.Parse(poJsonString);
                localDetailObject.PoId = soJObj["id"]?.ToString();
                localDetailObject.PoTranId = soJObj["tranid"]?.ToString();
            }
        }
    }
}
