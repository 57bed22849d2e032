/*
 * Keeps PDA bill transactions in a static dictionary keyed by transaction id, shared by every
 * instance and guarded by one lock, and uses the system cache as a second store. That store holds
 * UTF-8 JSON bytes under "pda_tranId_{id}". Creating or reloading a bill first evicts every
 * earlier transaction of the same model key and user from both stores, then registers the new bill
 * and asks its bill model to refresh the display. Lookups read the dictionary first; on a miss
 * they deserialize from the system cache and put the result back into the dictionary.
 */
using Admin.NET.Core;
using Admin.NET.Core.Service;
using Furion;
using Furion.DependencyInjection;
using Furion.FriendlyException;
using Furion.Localization;
using Microsoft.Extensions.Logging;
using Lanvirex.Application.ErrorCodes;
using Lanvirex.Application.Pda.Bill.Interface.Basic;
using Lanvirex.Application.Pda.Bill.Interface.Bill;
using Lanvirex.Application.Pda.Bill.Model.Bill;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Yitter.IdGenerator;

namespace Lanvirex.Application.Pda.Proxy
{
    /// <summary>
    /// PDA缓存服务
    /// </summary>
    public class PdaCacheService : PdaCacheBaseService
    {
        /// <summary>
        /// 保存缓存给缓存一个永久的索引, 防止找不到
        /// </summary>
        private static Dictionary<long, PdaBillData> PdaBillDatas = new();

        /// <summary>
        /// PdaBillDatas 的访问锁
        /// </summary>
        private static readonly object PdaBillDatasLock = new();

        public PdaCacheService(IServiceProvider serviceProvider, Func<string, ITransient, object> resolveNamed) : base(serviceProvider, resolveNamed)
        {
            // Logger and SysCacheService resolve through this provider each time they are read.
            _serviceProvider = serviceProvider;
        }

        /// <summary>获取日志</summary>
        protected ILogger<PdaCacheService> Logger => App.GetService<ILogger<PdaCacheService>>(_serviceProvider);


        /// <summary>系统缓存 服务</summary>
        protected SysCacheService SysCacheService => App.GetService<SysCacheService>(_serviceProvider);

        /// <summary>刷新单据模型</summary>
        /// <param name="pdaBillData"></param>
        /// <returns></returns>
        public PdaBillData ReLoadBillData(PdaBillData pdaBillData)
        {
            // Eviction and insertion share one lock, so other threads never see the old and new
            // transactions of one pair side by side.
            lock (PdaBillDatasLock)
            {
                // 根据业务模型 和 单据, 用户 可以取出所有的单据
                List<long> oldTranId = new();
                // Ids are collected first and removed afterwards, because removing from a
                // Dictionary while enumerating it throws.
                foreach (KeyValuePair<long, PdaBillData> billData in PdaBillDatas)
                {
                    // A match needs both the same model key and the same user; if the incoming
                    // bill is already stored under that pair, it is removed here and added again
                    // below.
                    if (billData.Value.BillModelKey.Equals(pdaBillData.BillModelKey))
                    {
                        if (billData.Value.UserId.Equals(pdaBillData.UserId))
                        {
                            oldTranId.Add(billData.Key);
                        }
                    }
                }

                oldTranId.ForEach(tranId =>
                {
                    Logger.LogWarning(L.Text["新建事务并删除事务Id:[{0}]", tranId]);

                    if (PdaBillDatas.ContainsKey(tranId))
                    {
                        PdaBillDatas.Remove(tranId);
                    }
                    SysCacheService.Remove($"pda_tranId_{tranId}");
                });

                // Add throws if the TranId is still present, for example when it is stored under a
                // different user.
                PdaBillDatas.Add(pdaBillData.TranId, pdaBillData);
            }
            // Runs after the lock is released; an unknown model key throws here even though the
            // bill is already stored.
            GetPdaBillModel(pdaBillData.BillModelKey).RefreshShow(pdaBillData.TranId);

            return pdaBillData;
        }

        /// <summary>创建新的单据</summary>
        /// <param name="modelKey"></param>
        /// <param name="userId"></param>
        /// <returns></returns>
        public PdaBillData CreateBillData(string modelKey, long userId)
        {
            // 根据业务模型 和 单据, 用户 可以取出所有的单据
            List<long> oldTranId = new();
            lock (PdaBillDatasLock)
            {
                foreach (KeyValuePair<long, PdaBillData> billData in PdaBillDatas)
                {

                    // A stored null key counts as "", so it never matches a non-empty modelKey.
                    if ((billData.Value.BillModelKey ?? "").Equals(modelKey))
                    {
                        if (billData.Value.UserId.Equals(userId))
                        {
                            oldTranId.Add(billData.Key);
                        }
                    }
                }

                oldTranId.ForEach(tranId =>
                {
                    Logger.LogWarning(L.Text["新建事务并删除事务Id:[{0}]", tranId]);

                    if (PdaBillDatas.ContainsKey(tranId))
                    {
                        PdaBillDatas.Remove(tranId);
                    }
                    SysCacheService.Remove($"pda_tranId_{tranId}");
                });
            }

            // Resolved after eviction, so an unknown key throws with the old transactions already
            // gone and no new one added.
            var billModel = GetPdaBillModel(modelKey);

            PdaBillData pdaBillData = new();
            pdaBillData.BillModelKey = modelKey;
            // A fresh id from the Yitter generator, so the Add below does not collide with an
            // existing entry.
            pdaBillData.TranId = YitIdHelper.NextId();
            pdaBillData.UserId = userId;

            // The lock is taken again here, so another thread may add a bill for the same pair
            // between eviction and this insert.
            lock (PdaBillDatasLock)
            {
                PdaBillDatas.Add(pdaBillData.TranId, pdaBillData);
            }

            // 刷新一下单据
            billModel.RefreshShow(pdaBillData.TranId);

            return pdaBillData;
        }
        /// <summary>删除单据数据</summary>
        /// <param name="tranId"></param>
        public void DelBillData(long tranId)
        {
            lock (PdaBillDatasLock)
            {
                // The system cache entry is removed only when the id is also in memory; an id held
                // only in the cache stays there.
                if (PdaBillDatas.ContainsKey(tranId))
                {
                    Logger.LogWarning(L.Text["删除事务Id:[{0}]", tranId]);
                    PdaBillDatas.Remove(tranId);
                    SysCacheService.Remove($"pda_tranId_{tranId}");
                }
            }
        }

        /// <summary>根据 TranId 获取单据数据</summary>
        /// <param name="tranId"></param>
        /// <returns></returns>
        /// <exception cref="AppFriendlyException"></exception>
        public PdaBillData GetBillData(long tranId)
        {
            lock (PdaBillDatasLock)
            {
                if (!PdaBillDatas.ContainsKey(tranId))
                {
                    Logger.LogWarning(L.Text["没找到[{0}],找Redis还原", tranId]);
                    // Restores a transaction that is missing from memory, for example after the
                    // process restarts.
                    var byteArr = SysCacheService.Get<byte[]>($"pda_tranId_{tranId}");
                    if (byteArr == null)
                    {
                        throw Oops.Bah(PdaErrorCode.Pda1004, tranId);
                    }

                    PdaBillData pdaBillData = JsonConvert.DeserializeObject<PdaBillData>(Encoding.UTF8.GetString(byteArr));
                    // The restored bill is kept in memory, so later calls skip the cache.
                    PdaBillDatas[tranId] = pdaBillData;
                }

                return PdaBillDatas[tranId];
            }
        }

        /// <summary>根据单据类型获取</summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public PdaBillData GetBillDataForKey(string key, long userId)
        {
            PdaBillData billdata;
            lock (PdaBillDatasLock)
            {
                // Takes the first entry in dictionary order that matches the key (null read as "")
                // and the user.
                billdata = PdaBillDatas.Values.FirstOrDefault(f => (f.BillModelKey ?? "").Equals(key) && f.UserId.Equals(userId));
            }

            //从redis里拿
            if (billdata == null)
            {
                // Two-step lookup: this key maps the model key and user to a transaction id
                // string, which then leads to the stored bytes.
                var tranId = SysCacheService.Get<string>($"pda_billdata_{key}_{userId}");
                if (string.IsNullOrEmpty(tranId))
                {
                    return null;
                }

                var byteArr = SysCacheService.Get<byte[]>($"pda_tranId_{tranId}");
                if (byteArr == null)
                {
                    return null;
                }

                var pdaBillData = JsonConvert.DeserializeObject<PdaBillData>(Encoding.UTF8.GetString(byteArr));
                // A bill with no scan details is treated as absent, so the caller starts fresh
                // instead of resuming an empty bill.
                if (pdaBillData == null || pdaBillData.ScanDetails.Count == 0)
                {
                    return null;
                }
                // Convert.ToInt64 throws FormatException if the stored id is not numeric.
                long restoredTranId = Convert.ToInt64(tranId);
                lock (PdaBillDatasLock)
                {
                    PdaBillDatas[restoredTranId] = pdaBillData;
                }
                return pdaBillData;
            }

            // The same rule applies to a bill found in memory, which stays in the dictionary even
            // when null is returned.
            if (billdata.ScanDetails.Count == 0)
            {
                return null;
            }

            return billdata;
        }

        /// <summary>获取单据模型</summary>
        /// <param name="key"></param>
        /// <returns></returns>
        /// <exception cref="AppFriendlyException"></exception>
        public IPdaBillModel GetPdaBillModel(string key)
        {
            // The registered BillModels entry only supplies its type name; the instance returned
            // is resolved anew.
            if (!PdaProxy.BillModels.ContainsKey(key))
            {
                throw Oops.Bah(L.Text["没有找到BillModel的Key[{0}]", key]);
            }

            // Resolution is by the type's simple name with a null ITransient, and Initialization
            // runs on every call, so each caller gets a freshly initialized model.
            var billModul = _resolveNamed(PdaProxy.BillModels[key].GetType().Name, null) as IPdaBillModel;

            billModul.Initialization();
            return billModul;
        }
    }
   
}
