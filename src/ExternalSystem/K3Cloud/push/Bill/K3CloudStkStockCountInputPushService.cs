/*
 * Builds the payload that writes counted quantities into an existing STK_StockCountInput bill in
 * K3Cloud, rather than pushing local records as they are. Before saving, it reads every entry of
 * the K3 bill whose FID equals the local bill's EsId. It then keys both the K3 entries and the
 * local rows by material, lot, stock, location, production date, expiry date and owner. Each key
 * yields one row: an update of the matching K3 entry, or a new entry with FEntryID 0. K3 entries
 * flagged FIsSystem that no row references are sent again with only their identity fields. The
 * nested handler selects only local bills of type JTPD.
 */
using Admin.NET.Core;
using Furion;
using Furion.DependencyInjection;
using Furion.FriendlyException;
using Furion.Localization;
using Microsoft.Extensions.DependencyInjection;
using Lanvirex.Application.Adapter.K3Cloud;
using Lanvirex.Application.ExternalSystem.Dto;
using Lanvirex.Core.Entity;
using System.Linq.Expressions;

namespace Lanvirex.Application.ExternalSystem.K3Cloud.Push.Bill {
    [Injection(Named = "K3Cloud:StkStockCountInput")]
    public class K3CloudStkStockCountInputPushService : K3CloudBasePushService<StkStockCountPushData> {
        public K3CloudStkStockCountInputPushService(IServiceScopeFactory scopeFactory, IServiceProvider serviceProvider)
            : base(scopeFactory, serviceProvider) { }

        protected override BasePushHandle<StkStockCountPushData> GetPushQuery() {
            return new InnerPushQuery(ServiceProvider, Rep.Context);
        }

        protected override string RuleId => "";

        protected override string SourceFormId => "";

        protected override bool IsAutoAuditToSubmit => true;

        protected override bool IsAutoAudit => false;

        private class InnerPushQuery : StkStockCountPushHandle {
            protected K3CloudInterface K3CloudInterface { get; }

            public InnerPushQuery(IServiceProvider serviceProvider, ISqlSugarClient context)
                : base(serviceProvider, context) {
                K3CloudInterface = serviceProvider.GetService<K3CloudInterface>();
            }

            /// <summary>
            /// Only local bills whose type is JTPD are selected for this push.
            /// </summary>
            protected override List<string> QueryBillTypes => new List<string>() { "JTPD" };
        }

        protected override async Task BeforeSaveEsObject(EsSyncPushSetting pushSetting, List<StkStockCountPushData> localObjects,
            List<Dictionary<string, object>> pushObjects) {
            // Whatever the base built is discarded, and the list is refilled entirely from the K3
            // lookup below.
            pushObjects.Clear();

            var k3Client = K3CloudInterface.GetK3CloudClient();
            // Every local object is treated as part of one bill, so the first one's EsId
            // identifies the K3 bill. First throws if the list is empty.
            var firstLocalObjects = localObjects.First();


            var k3StockCountId = firstLocalObjects.Bill.EsId;

            // Entry fields are aliased so that GetRecordGroupKey can read FMaterialIdNumber,
            // FLot_TEXT, FStockIdNumber, FStockLocIdNumber and FOwnerIdNumber by name. FIsSystem
            // is read in the last pass.
            var queryParam = new QueryBillParam() {
                FormId = "STK_StockCountInput",
                FieldKeys = new List<string>() {
                    "FID", "FBillNo", "FDate",
                    "FBillEntry_FEntryID AS FEntryID", "FMaterialId", "FMaterialId.FNumber AS FMaterialIdNumber", "FLot.FNumber AS FLot_TEXT",
                    "FStockId", "FStockId.FNumber AS FStockIdNumber", "FStockLocId.FNumber AS FStockLocIdNumber",
                    "FProduceDate", "FExpiryDate", "FAuxpropId", "FCountQty", "FAcctQty",
                    "FUnitID", "FUnitID.FNumber AS FUnitIDNumber",
                    "FOwnerTypeId", "FOwnerId", "FOwnerId.FNumber AS FOwnerIdNumber", "FOwnerId.FName AS FOwnerIdName",
                    "FIsSystem",
                },
                Filters = new List<QueryFilter>() {
                    new QueryFilter("FID", QueryType.Equals, k3StockCountId),
                },
            };

            var k3BillData = await k3Client.QueryBillData(queryParam);
            // An empty result means no K3 bill has this id, and the push stops with a localized
            // error naming the local bill number and the id.
            if (k3BillData.Count == 0) {
                throw Oops.Bah(L.Text["单据：{0} EsId：{1} 不存在", firstLocalObjects.BillNo, k3StockCountId]);
            }

            // Every row shares one FID because of the filter. That header id is reused for new
            // entries and for system-only entries.
            var headId = k3BillData.First()["FID"]?.ToString() ?? "";

            var resultDictionary = new Dictionary<string, Dictionary<string, object>>();
            // If two K3 entries produce the same key, the later one overwrites the earlier, so
            // only that entry can be matched.
            var k3GroupData = new Dictionary<string, Dictionary<string, object>>();
            foreach (var dictionary in k3BillData) {
                k3GroupData[GetRecordGroupKey(dictionary)] = dictionary;
            }

            // Example: two local rows keyed M1_L1_S1_0_d1_d2_O1 with quantities 3 and 2, and a K3
            // entry with the same key and FEntryID 101, yield one row that updates entry 101 to
            // FCountQty 5.
            foreach (var localObject in localObjects) {
                var groupKey = GetPushDataGroupKey(localObject);

                var localCountQty = localObject.Entry.CountQty;
                // A later local row with an already seen key only adds its quantity. Every other
                // field stays as the first row set it.
                if (resultDictionary.TryGetValue(groupKey, out var exists)) {
                    exists["[FBillEntry].FCountQty"] = Convert.ToDecimal(resultDictionary[groupKey]["[FBillEntry].FCountQty"]) + localCountQty;
                }
                else {
                    // A matched entry is updated by its FEntryID and marked _FIsSystem_ true. An
                    // unmatched key becomes a new entry with FEntryID 0 and the full set of
                    // dimensions, marked false.
                    if (k3GroupData.TryGetValue(groupKey, out var resultGroupKey)) {
                        var recordDic = new Dictionary<string, object>() {
                            { "FID", resultGroupKey["FID"] },
                            { "[FBillEntry].FMaterialId.FNumber", localObject.Entry_Material.EsNumber },
                            { "[FBillEntry].FEntryID",  resultGroupKey["FEntryID"] },
                            { "[FBillEntry].FCountQty", localCountQty },
                            { "[FBillEntry]._FIsSystem_", true },
                        };
                        resultDictionary[groupKey] = recordDic;
                    }
                    else {
                        var recordDic = new Dictionary<string, object>() {
                            { "FID", headId },
                            { "[FBillEntry].FEntryID",  0 },
                            { "[FBillEntry].FMaterialId.FNumber", localObject.Entry_Material.EsNumber },
                            { "[FBillEntry].FStockId.FNumber", localObject.Entry_WhArea.EsNumber },
                            { "[FBillEntry].FStockLocId.{stockLoc}.FNumber", localObject.Entry_WhLoc.EsId },
                            { "[FBillEntry].FLot.FNumber", localObject.Entry.BatchNo },
                            { "[FBillEntry].FProduceDate", localObject.Entry.ProduceDate },
                            { "[FBillEntry].FExpiryDate", localObject.Entry.ExpiryDate },
                            { "[FBillEntry].FOwnerId.FNumber", localObject.Entry_Owner.EsNumber },
                            { "[FBillEntry].FCountQty", localCountQty },
                            { "[FBillEntry]._FIsSystem_", false },
                        };
                        resultDictionary[groupKey] = recordDic;
                    }
                }
            }

            // Entries flagged FIsSystem in K3 that no row above references by FEntryID are still
            // sent, with no FCountQty. They are stored under their entry id instead of a group
            // key.
            foreach (var resultGroupKey in k3GroupData) {
                if (Convert.ToBoolean(resultGroupKey.Value["FIsSystem"])
                        && !resultDictionary.Values.Any(u => Convert.ToInt64(u["[FBillEntry].FEntryID"]) == Convert.ToInt64(resultGroupKey.Value["FEntryID"]))) {
                    resultDictionary[resultGroupKey.Value["FEntryID"]?.ToString() ?? ""] = new Dictionary<string, object>() {
                        { "FID", headId },
                        { "[FBillEntry].FEntryID",  resultGroupKey.Value["FEntryID"] },
                        { "[FBillEntry].FMaterialId.FNumber", resultGroupKey.Value["FMaterialIdNumber"] },
                    };
                }
            }

            // The result holds one push row per group key, plus one per untouched system entry.
            pushObjects.AddRange(resultDictionary.Values);
        }

        /// <summary>
        /// Builds the key of a K3 entry. A location number of '*' becomes '0', so it equals the key
        /// of a local row that has no location. Values are compared as interpolated text, so dates
        /// match only when both sides render them identically.
        /// </summary>
        private string GetRecordGroupKey(Dictionary<string, object> record) {
            var stockLocIdNumber = record["FStockLocIdNumber"]?.ToString() ?? "";
            if (stockLocIdNumber == "*") {
                stockLocIdNumber = "0";
            }
            return $"{record["FMaterialIdNumber"]}_{record["FLot_TEXT"]}_{record["FStockIdNumber"]}_{stockLocIdNumber}_{record["FProduceDate"]}_{record["FExpiryDate"]}_{record["FOwnerIdNumber"]}";
        }

        /// <summary>
        /// Builds the key of a local row in the same field order as GetRecordGroupKey. A null or
        /// empty location number becomes '0', which matches a K3 entry whose location is '*'.
        /// </summary>
        private string GetPushDataGroupKey(StkStockCountPushData pushData) {
            var locEsId = pushData.Entry_WhLoc.EsNumber;
            if (string.IsNullOrEmpty(pushData.Entry_WhLoc.EsNumber)) {
                locEsId = "0";
            }
            return $"{pushData.Entry_Material.EsNumber}_{pushData.Entry.BatchNo}_{pushData.Entry_WhArea.EsNumber}_{locEsId}_{pushData.Entry.ProduceDate}_{pushData.Entry.ExpiryDate}_{pushData.Entry_Owner.EsNumber}";
        }
    }
}
