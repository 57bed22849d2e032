/*
 * Keeps live bill transactions in a process-wide static dictionary keyed by transaction id, with
 * the system cache as a backing copy. CreateBillData drops every earlier transaction of the same
 * model key and user, then builds a new instance of the model's data type with a fresh id; that
 * instance stays in memory only until SaveRedis writes it. SaveRedis stores the transaction as
 * UTF-8 JSON under pda_tranId_{id} for 7 days, and the id under pda_billdata_{model}_{user} for 14
 * days. GetBillData and GetBillDataForKey fall back to those entries on a memory miss, deserialize
 * into the model's data type and put the result back in the dictionary. GetPdaModel resolves a
 * model through the PdaProxy registry, named resolution and PdaGetModelFactory, and initializes it
 * on every call.
 */
using Admin.NET.Core.Service;
using Furion;
using Furion.DependencyInjection;
using Furion.FriendlyException;
using Furion.Localization;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Lanvirex.Application.ErrorCodes;
using Lanvirex.Application.Pda.Bill.Interface.Basic;
using Lanvirex.Application.Pda.Bill.Interface.Bill;
using Lanvirex.Application.Pda.Base;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Core.Entity.Pda;
using System.Collections.Concurrent;
using System.Dynamic;
using System.Text;
using Yitter.IdGenerator;

namespace Lanvirex.Application.Pda.Proxy;

/// <summary>
/// Pda数据缓存
/// </summary>
public class PdaDataCacheService : PdaCacheBaseService
{

    /// <summary>
    /// 日志接口
    /// </summary>
    protected ILogger<PdaCacheService> Logger => App.GetService<ILogger<PdaCacheService>>(_serviceProvider);

    /// <summary>
    /// 系统Redis缓存 🧩 从容器中获取
    /// </summary>
    protected SysCacheService SysCacheService => App.GetService<SysCacheService>(_serviceProvider);

    /// <summary>
    /// 单据数据缓存
    /// </summary>
    private static ConcurrentDictionary<long, IPdaData> PdaDatas = new();

    /// <summary>
    /// 构造函数
    /// </summary>
    /// <param name="serviceProvider"></param>
    /// <param name="resolveNamed"></param>
    public PdaDataCacheService(IServiceProvider serviceProvider, Func<string, ITransient, object> resolveNamed) : base(serviceProvider, resolveNamed)
    {
    }

    #region 单据数据缓存
    /// <summary>
    /// 新建一个单据实例
    /// </summary>
    /// <param name="modelKey"></param>
    /// <param name="userId"></param>
    /// <returns></returns>
    public IPdaData CreateBillData(string modelKey, long userId)
    {
        // Collects every transaction of the same model key and user, so that the new one replaces
        // them.
        var oldKeys = new List<long>();

        foreach (var pair in PdaDatas)
        {
            if (pair.Value.ModelKey.Equals(modelKey))
            {
                if (pair.Value.UserId.Equals(userId))
                {
                    oldKeys.Add(pair.Key);
                }
            }
        }

        // Each old transaction leaves memory and also loses its serialized copy in the cache.
        oldKeys.ForEach(r =>
        {
            Logger.LogWarning(L.Text["新建事务并删除事务Id:[{0}]", r]);

            if (PdaDatas.ContainsKey(r))
            {
                PdaDatas.Remove(r);
            }

            SysCacheService.Remove(key: $"pda_tranId_{r}");
        });

        // The pointer from this model/user pair to its last saved transaction is cleared too. That
        // transaction may exist only in the cache, for example after a restart, so without this
        // GetBillDataForKey could still restore it.
        string cachedTranId = SysCacheService.Get<string>(key: $"pda_billdata_{modelKey}_{userId}");
        if (!string.IsNullOrEmpty(cachedTranId))
        {
            SysCacheService.Remove(key: $"pda_tranId_{cachedTranId}");
        }
        SysCacheService.Remove(key: $"pda_billdata_{modelKey}_{userId}");

        // GetPdaModel throws for an unregistered key, and the data type must have a parameterless
        // constructor.
        IPdaData pdaBillData = (IPdaData)Activator.CreateInstance(GetPdaModel(modelKey).DataType);


        pdaBillData.ModelKey = modelKey;
        pdaBillData.UserId = userId;
        pdaBillData.TranId = YitIdHelper.NextId();

        // DataShow carries the same transaction and user ids as the data itself.
        pdaBillData.DataShow.TranId = pdaBillData.TranId;
        pdaBillData.DataShow.UserId = pdaBillData.UserId;

        // Nothing is written to the cache here; the transaction survives a restart only after
        // SaveRedis.
        _ = PdaDatas.TryAdd(pdaBillData.TranId, pdaBillData);


        return pdaBillData;

    }

    /// <summary>
    /// 删除单据数据缓存
    /// </summary>
    /// <param name="tranId"></param>
    public void DelBillData(long tranId)
    {
        Logger.LogWarning(L.Text["新建事务并删除事务Id:[{0}]", tranId]);

        if (PdaDatas.ContainsKey(tranId))
        {
            Logger.LogWarning(L.Text["删除事务Id:[{0}]", tranId]);
            PdaDatas.Remove(tranId);
        }
        // The pda_billdata pointer is left in place. GetBillDataForKey will then find the id, get
        // no buffer and return null.
        SysCacheService.Remove(key: $"pda_tranId_{tranId}");
    }

    /// <summary>
    /// 获取单据数据缓存
    /// </summary>
    /// <param name="key"></param>
    /// <param name="tranId"></param>
    /// <returns></returns>
    public IPdaData GetBillData(string key, long tranId)
    {
        // On a memory miss the transaction is restored from its cached JSON; a missing cache entry
        // throws Pda1004 with the id.
        if (!PdaDatas.ContainsKey(tranId))
        {
            Logger.LogWarning(L.Text["没找到[{0}],找Redis还原", tranId]);
            // 如果没从Dictionary() 中找到，在从缓存中查询，如果找到的话，反序列化一下，再存到Dictionary() 中一份
            byte[] buffer = SysCacheService.Get<byte[]>(key: $"pda_tranId_{tranId}");
            if (buffer == null)
            {
                throw Oops.Bah(PdaErrorCode.Pda1004, tranId);
            }
            string Hkjson = Encoding.UTF8.GetString(buffer);

            IPdaModel pdaModel = GetPdaModel(key); // 获取实例

            // The key chooses the concrete data type. Newtonsoft matches property names
            // case-insensitively, so the camelCase JSON written by SaveRedis binds back.
            IPdaData pdaData = (IPdaData)JsonConvert.DeserializeObject(Hkjson, pdaModel.DataType);

            PdaDatas[tranId] = pdaData;
        }
        // Every call returns the same instance. Changes to it are seen by later calls in this
        // process, but they reach the cache only through SaveRedis.
        return PdaDatas[tranId];

    }

    /// <summary>
    /// 获取单据数据缓存
    /// </summary>
    /// <param name="key"></param>
    /// <param name="userId"></param>
    /// <returns></returns>
    public IPdaData GetBillDataForKey(string key, long userId)
    {
        // Finds the first in-memory transaction for this model and user that is not empty. A
        // freshly created empty one is skipped and the cache is tried instead.
        var firstOrDefault = PdaDatas.Values.FirstOrDefault(f =>
        {
            if (f.ModelKey.Equals(key))
            {
                if (f.UserId.Equals(userId))
                {
                    return !f.IsEmptyData();
                }
            }
            return false;
        });

        if (firstOrDefault == null)
        {
            // Fallback path: cached id for the pair, then that id's JSON. Each missing step
            // returns null instead of throwing.
            string tranId = SysCacheService.Get<string>(key: $"pda_billdata_{key}_{userId}");
            if (string.IsNullOrEmpty(tranId))
            {
                return null;
            }

            byte[] buffer = SysCacheService.Get<byte[]>($"pda_tranId_{tranId}");
            if (buffer == null)
            {
                return null;
            }
            string Hkjson = Encoding.UTF8.GetString(buffer);

            IPdaModel s = GetPdaModel(key); // 获取实例

            IPdaData newPdaData = (IPdaData)JsonConvert.DeserializeObject(Hkjson, s.DataType);
            if (newPdaData == null)
            {
                return null;
            }

            // Empty restored data is reported as null and is not put back into memory.
            if (newPdaData.IsEmptyData())
            {
                return null;
            }

            // The cached id is a string, so it is converted to the long dictionary key.
            PdaDatas[Convert.ToInt64(tranId)] = newPdaData;
            return newPdaData;


        }
        else { return firstOrDefault; }
    }

    /// <summary>
    /// 获取PdaModel
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
    public IPdaModel GetPdaModel(string key)
    {
        // Keys exist only if UsePdaProxy registered them at startup.
        if (!PdaProxy.PdaModels.ContainsKey(key))
            throw Oops.Bah(L.Text["没有找到PdaModel的Key[{0}]", key]);

        // Resolves by the class name of the registered instance, rather than handing out the
        // registry object itself.
        var model = _resolveNamed.Invoke(PdaProxy.PdaModels[key].GetType().Name, null) as IPdaModel;

        // The factory may apply stored local-bill configuration to the model before it is
        // returned.
        var result = App.GetService<PdaGetModelFactory>(_serviceProvider).GetPdaModel(model);


        // Initialization runs on every lookup, including the many made from other methods here.
        result.Initialization();
        return result;
    }


    /// <summary>
    /// 获取PdaModel
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
    public IPdaModelBill GetPdaModelBill(string key)
    {
        if (!PdaProxy.PdaModels.ContainsKey(key))
            throw Oops.Bah(L.Text["没有找到PdaModel的Key[{0}]", key]);

        // Same resolution path as GetPdaModel, but typed as IPdaModelBill.
        var model = _resolveNamed.Invoke(PdaProxy.PdaModels[key].GetType().Name, null) as IPdaModelBill;

        var result = (IPdaModelBill)App.GetService<PdaGetModelFactory>(_serviceProvider).GetPdaModel(model);

        result.Initialization();
        return result;
    }

    /// <summary>
    /// 重新加载单据数据缓存
    /// </summary>
    /// <param name="pdaBillData"></param>
    /// <returns></returns>
    public IPdaData ReLoadBillData(IPdaData pdaBillData)
    {
        // Replaces all in-memory transactions of the same model and user with the given one. An
        // entry under the same TranId is removed too, together with its cached JSON, and it is
        // re-added to memory only.
        List<long> oldKeys = new();

        foreach (var pair in PdaDatas)
        {
            if (pair.Value.ModelKey.Equals(pdaBillData.ModelKey))
            {

                if (pair.Value.UserId.Equals(pdaBillData.UserId))
                {
                    oldKeys.Add(pair.Key);
                }
            }
        }

        oldKeys.ForEach(r =>
        {
            Logger.LogWarning(L.Text["新建事务并删除事务Id:[{0}]", r]);

            if (PdaDatas.ContainsKey(r))
            {
                PdaDatas.Remove(r);
            }
            SysCacheService.Remove(key: $"pda_tranId_{r}");
        });

        _ = PdaDatas.TryAdd(pdaBillData.TranId, pdaBillData);

        // Runs after the data is in the dictionary under its TranId.
        GetPdaModel(pdaBillData.ModelKey).RefreshShow(pdaBillData.TranId);

        return pdaBillData;

    }

    /// <summary>单据数据转为具体类型</summary>
    public static T FormatData<T>(IPdaData pdaData) where T : IPdaData => (T)pdaData;

    /// <summary>模型转为具体类型(或接口)</summary>
    public static T FormatModel<T>(IPdaModel pdaModel) => (T)pdaModel;

    /// <summary>
    /// GetBillData either restores the transaction or throws Pda1004, so only a known transaction
    /// can be saved. The id pointer outlives the data by 7 days: after 7 days without a save,
    /// GetBillDataForKey finds the pointer but no JSON and returns null.
    /// </summary>
    public void SaveRedis(string key, long tranId)
    {
        var sysCacheService = App.GetService<SysCacheService>();

        var newData = GetBillData(key, tranId);

        // Property names in camelCase, dates as yyyy-MM-dd HH:mm:ss, reference loops skipped and
        // null values omitted.
        var hkjson = JsonConvert.SerializeObject(newData, new JsonSerializerSettings
        {
            ContractResolver = new CamelCasePropertyNamesContractResolver(),
            DateFormatString = "yyyy-MM-dd HH:mm:ss",
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            NullValueHandling = NullValueHandling.Ignore
        });

        sysCacheService.Set($"pda_tranId_{tranId}",
            Encoding.UTF8.GetBytes(hkjson),
            TimeSpan.FromDays(7));

        sysCacheService.Set($"pda_billdata_{newData.ModelKey}_{newData.UserId}",
          tranId.ToString() ?? "",
          TimeSpan.FromDays(14));
    }

    #endregion  
}
