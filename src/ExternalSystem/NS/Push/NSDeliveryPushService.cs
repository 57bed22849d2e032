/*
 * Push service registered as "NS:Delivery". It sends outbound stock bills of types "NSCKD" and
 * "GYSTHD" to NS. AfterSetPushObject fills "created_from_type" from the bill type, sets a fixed
 * "batch_number" and reformats "trandate". After a successful push, UpdateFlag writes the NS ids
 * back onto the source StkOutStock bill.
 */
using Furion.DependencyInjection;
using Microsoft.Extensions.DependencyInjection;
using Lanvirex.Application.Adapter.NS;
using Lanvirex.Application.ExternalSystem.Dto;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Entity.Stk;
using SqlSugar;
using System.Net.Http.Headers;
using System.Text.Json;

namespace Lanvirex.Application.ExternalSystem.NS.Push
{
    [Injection(Named = "NS:Delivery")]
    public class NSDeliveryPushService : NSBasePushService<StkOutStockPushData>
    {
        public NSDeliveryPushService(IServiceScopeFactory scopeFactory, IServiceProvider serviceProvider)
            : base(scopeFactory, serviceProvider)
        {
        }

        protected override BasePushHandle<StkOutStockPushData> GetPushQuery()
        {
            // The handle shares this service's database context, so its queries and write-backs
            // use the same connection settings.
            return new InnerPushQuery(ServiceProvider, Rep.Context);
        }

        protected override async Task AfterSetPushObject(EsSyncPushSetting pushSetting, StkOutStockPushData localObject, Dictionary<string, object?> pushObject)
        {
            await base.AfterSetPushObject(pushSetting, localObject, pushObject);
            // "NSCKD" maps to "salesorder", and every other bill, which here can only be "GYSTHD",
            // maps to "vendorreturnauthorization".
            if (localObject.Bill.BillType == "NSCKD")
            {
                pushObject["created_from_type"] = "salesorder";
            }
            else
            {
                pushObject["created_from_type"] = "vendorreturnauthorization";
            }
            pushObject["batch_number"] = "内销";
            // The value is read as a date and written as month/day/year, so 2024-03-05 becomes
            // "03/05/2024". Because "/" is a custom-format separator, the current culture's date
            // separator is used. A missing key throws.
            pushObject["trandate"] = Convert.ToDateTime(pushObject["trandate"]).ToString("MM/dd/yyyy");
        }

        private class InnerPushQuery : StkOutStockNSPushHandle
        {
            public InnerPushQuery(IServiceProvider serviceProvider, ISqlSugarClient context) : base(serviceProvider, context)
            {
            }

            /// <summary>
            /// Only bills of these two types are queried for pushing.
            /// </summary>
            protected override List<string> QueryBillTypes => new List<string>
            {
                "NSCKD",
                "GYSTHD",
            };

            public override async Task UpdateFlag(List<StkOutStockPushData> localObjects, EsSyncPushResult esSyncPushResult, bool isByLastPushTime)
            {
                await base.UpdateFlag(localObjects, esSyncPushResult, isByLastPushTime);
                // A failed push stops after the base flag update, and the source bill is not
                // touched.
                if (esSyncPushResult.IsSuccess == false)
                {
                    return;
                }
                // Only the first object's bill is written back, and First throws on an empty list.
                var firstLocalObject = localObjects.First();
                //回写源单的同步状态
                var localBill = await Context.Queryable<StkOutStock>()
                    .Includes(u => u.Entries)
                    .FirstAsync(u => u.Id == firstLocalObject.Bill.Id);
                // EsId gets the comma-joined NS ids, and EsBillNo gets the empty TargetBillNo from
                // the base class.
                localBill.EsId = esSyncPushResult.TargetId;
                localBill.EsBillNo = esSyncPushResult.TargetBillNo;
                await Context.Updateable(localBill).ExecuteCommandAsync();
            }
        }
    }
}
