/*
 * Pushes local bills of type ZJDBD to the K3Cloud STK_TransferDirect form. After a successful
 * push, it writes the K3 identities back onto the local StkTransfer bill. The nested handler's
 * UpdateFlag runs the base update first. It then queries the new K3 bill by number, stores its id
 * and number on the local header, and copies each K3 entry id onto the local entry with the same
 * sequence number.
 */
using Furion.DependencyInjection;
using Microsoft.Extensions.DependencyInjection;
using Lanvirex.Application.Adapter.K3Cloud;
using Lanvirex.Application.ExternalSystem.Dto;
using Lanvirex.Core.Entity;

namespace Lanvirex.Application.ExternalSystem.K3Cloud.Push.Bill {
    [Injection(Named = "K3Cloud:StkTransferDirect")]
    public class K3CloudStkTransferDirectPushService : K3CloudBasePushService<StkTransferPushData> {
        public K3CloudStkTransferDirectPushService(IServiceScopeFactory scopeFactory, IServiceProvider serviceProvider)
            : base(scopeFactory, serviceProvider) { }

        protected override BasePushHandle<StkTransferPushData> GetPushQuery() {
            return new InnerPushQuery(ServiceProvider, Rep.Context);
        }

        protected override string RuleId => "";

        protected override string SourceFormId => "";

        protected override bool IsSumQtyToBeforePush => false;

        private class InnerPushQuery : StkTransferPushHandle {
            protected K3CloudInterface K3CloudInterface { get; }

            public InnerPushQuery(IServiceProvider serviceProvider, ISqlSugarClient context)
                : base(serviceProvider, context) {
                K3CloudInterface = serviceProvider.GetService<K3CloudInterface>();
            }

            protected override List<string> QueryBillTypes => new List<string>() { "ZJDBD" };

            /// <summary>
            /// The base update runs even when the push failed. The write-back below happens only on
            /// success.
            /// </summary>
            public override async Task UpdateFlag(List<StkTransferPushData> localObjects, EsSyncPushResult esSyncPushResult, bool isByLastPushTime) {
                await base.UpdateFlag(localObjects, esSyncPushResult, isByLastPushTime);


                if (!esSyncPushResult.IsSuccess) {
                    return;
                }

                // The local header is found from the first object alone, so all objects are
                // expected to come from one bill. First throws on an empty list.
                var firstLocalObject = localObjects.First();

                //更新K3Cloud 的FEntryID
                var billList = await K3CloudInterface.GetK3CloudClient().QueryBillData(new QueryBillParam() {
                    FormId = "STK_TransferDirect",
                    FieldKeys = new List<string>() { "FID", "FBillNo", "FBillEntry_FEntryID AS FEntryID", "FBillEntry_FSeq AS FEntrySeq" },
                    Filters = new List<QueryFilter>() {
                        new QueryFilter("FBillNo", QueryType.Equals, esSyncPushResult.TargetBillNo)
                    }
                });

                //更新单据Id和单据编码
                var stkReceive = await Context.Queryable<StkTransfer>().Includes(u => u.Entries).FirstAsync(u => u.Id == firstLocalObject.Bill.Id);
                stkReceive.EsId = esSyncPushResult.TargetId;
                stkReceive.EsBillNo = esSyncPushResult.TargetBillNo;
                await Context.Updateable(stkReceive).ExecuteCommandAsync();

                //更新明细
                foreach (var entry in stkReceive.Entries) {
                    // Entries are paired by sequence: local Seq 2 takes the FEntryID of the K3 row
                    // whose FEntrySeq is 2. A local entry with no match keeps its previous
                    // EsEntryId.
                    var k3Record = billList.FirstOrDefault(u => Convert.ToInt32(u["FEntrySeq"]) == entry.Seq);
                    if (k3Record != null) {
                        entry.EsEntryId = k3Record["FEntryID"]?.ToString() ?? "";
                    }
                }
                // All entries are saved, including unmatched ones whose values are unchanged.
                await Context.Updateable(stkReceive.Entries).ExecuteCommandAsync();
            }
        }
    }
}
