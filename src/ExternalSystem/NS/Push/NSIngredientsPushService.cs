/*
 * Push service registered as "NS:Ingredients". It sends assembly bills of type "CL" to NS and
 * reformats "startdate" to month/day/year before the post. After a successful push, UpdateFlag
 * runs the base flag update and then writes the returned NS ids onto the StkAssembledApp bill
 * behind the first pushed object.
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
    [Injection(Named = "NS:Ingredients")]
    public class NSIngredientsPushService : NSBasePushService<StkAssembledAppNsPushData>
    {
        public NSIngredientsPushService(IServiceScopeFactory scopeFactory, IServiceProvider serviceProvider)
            : base(scopeFactory, serviceProvider)
        {
        }

        protected override BasePushHandle<StkAssembledAppNsPushData> GetPushQuery()
        {
            // The query handle reuses this service's Rep.Context for reading and writing back.
            return new InnerPushQuery(ServiceProvider, Rep.Context);
        }

        protected override async Task AfterSetPushObject(EsSyncPushSetting pushSetting, StkAssembledAppNsPushData localObject, Dictionary<string, object?> pushObject)
        {
            await base.AfterSetPushObject(pushSetting, localObject, pushObject);
            // For example, 2024-03-05 becomes "03/05/2024", with "/" taken from the current
            // culture's date separator. A missing "startdate" key makes the indexer throw.
            pushObject["startdate"] = Convert.ToDateTime(pushObject["startdate"]).ToString("MM/dd/yyyy");
        }

        private class InnerPushQuery : StkAssembledAppNSPushHandle
        {
            public InnerPushQuery(IServiceProvider serviceProvider, ISqlSugarClient context) : base(serviceProvider, context)
            {
            }

            /// <summary>
            /// Only bills of this one type are selected.
            /// </summary>
            protected override List<string> QueryBillTypes => new List<string>
            {
                "CL",
            };

            public override async Task UpdateFlag(List<StkAssembledAppNsPushData> localObjects, EsSyncPushResult esSyncPushResult, bool isByLastPushTime)
            {
                // The base flag update always runs, and the write-back below happens only when
                // IsSuccess is true.
                await base.UpdateFlag(localObjects, esSyncPushResult, isByLastPushTime);
                if (esSyncPushResult.IsSuccess == false)
                {
                    return;
                }
                // Only the first object's bill is loaded and written back. First throws if the
                // list is empty, and FirstAsync is given the bill's Id.
                var firstLocalObject = localObjects.First();
                //回写源单的同步状态
                var localBill = await Context.Queryable<StkAssembledApp>()
                    .Includes(u => u.Entries)
                    .FirstAsync(u => u.Id == firstLocalObject.Bill.Id);
                // TargetId holds comma-joined NS ids, such as "101,102", and TargetBillNo is
                // empty.
                localBill.EsId = esSyncPushResult.TargetId;
                localBill.EsBillNo = esSyncPushResult.TargetBillNo;
                await Context.Updateable(localBill).ExecuteCommandAsync();
            }
        }
    }
}
