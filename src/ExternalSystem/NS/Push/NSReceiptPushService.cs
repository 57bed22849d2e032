/*
 * Push service registered as "NS:Receipt". It sends inbound stock bills of types "NSCGRKD" and
 * "NSTHRKD" to NS. AfterSetPushObject sets "created_from_type" from the bill type and reformats
 * "trandate" to month/day/year. After a successful push, UpdateFlag copies the NS ids onto the
 * source StkInStock bill.
 */
using Furion.DependencyInjection;
using Microsoft.Extensions.DependencyInjection;
using Lanvirex.Application.Adapter.NS;
using Lanvirex.Application.ExternalSystem.Dto;
using Lanvirex.Core.Entity;
using SqlSugar;
using System.Text.Json;

namespace Lanvirex.Application.ExternalSystem.NS.Push
{
    [Injection(Named = "NS:Receipt")]
    public class NSReceiptPushService : NSBasePushService<StkInStockPushData>
    {
        public NSReceiptPushService(IServiceScopeFactory scopeFactory, IServiceProvider serviceProvider)
            : base(scopeFactory, serviceProvider)
        {
        }

        protected override BasePushHandle<StkInStockPushData> GetPushQuery()
        {
            // The handle gets this service's provider and Rep.Context, so the query and write-back
            // share one context.
            return new InnerPushQuery(ServiceProvider, Rep.Context);
        }

        protected override async Task AfterSetPushObject(EsSyncPushSetting pushSetting, StkInStockPushData localObject, Dictionary<string, object?> pushObject)
        {
            await base.AfterSetPushObject(pushSetting, localObject, pushObject);
            // "NSCGRKD" maps to "purchaseorder", and any other bill, which here can only be
            // "NSTHRKD", maps to "returnauthorization".
            if (localObject.Bill.BillType == "NSCGRKD")
            {
                pushObject["created_from_type"] = "purchaseorder";
            }
            else
            {
                pushObject["created_from_type"] = "returnauthorization";
            }
            // For example, 2024-03-05 becomes "03/05/2024", with "/" taken from the current
            // culture's date separator. A missing key throws.
            pushObject["trandate"] = Convert.ToDateTime(pushObject["trandate"]).ToString("MM/dd/yyyy");
        }

        private class InnerPushQuery : StkInStockNSPushHandle
        {
            public InnerPushQuery(IServiceProvider serviceProvider, ISqlSugarClient context) : base(serviceProvider, context)
            {
            }

            /// <summary>
            /// These two types bound both the query and the else branch above.
            /// </summary>
            protected override List<string> QueryBillTypes => new List<string>
            {
                "NSCGRKD",
                "NSTHRKD",
            };

            public override async Task UpdateFlag(List<StkInStockPushData> localObjects, EsSyncPushResult esSyncPushResult, bool isByLastPushTime)
            {
                await base.UpdateFlag(localObjects, esSyncPushResult, isByLastPushTime);
                // On failure only the base flag update runs, and the source bill keeps its
                // previous EsId and EsBillNo.
                if (esSyncPushResult.IsSuccess == false)
                {
                    return;
                }
                // The write-back uses the bill of the first object only, and First throws on an
                // empty list.
                var firstLocalObject = localObjects.First();
                //回写源单的同步状态
                var localBill = await Context.Queryable<StkInStock>()
                    .Includes(u => u.Entries)
                    .FirstAsync(u => u.Id == firstLocalObject.Bill.Id);
                // EsId receives the comma-joined NS ids, and EsBillNo receives the empty
                // TargetBillNo from the base class.
                localBill.EsId = esSyncPushResult.TargetId;
                localBill.EsBillNo = esSyncPushResult.TargetBillNo;
                await Context.Updateable(localBill).ExecuteCommandAsync();
            }
        }
    }
}
