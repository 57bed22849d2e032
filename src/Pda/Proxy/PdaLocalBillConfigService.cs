/*
 * Offers HTTP endpoints to list, read, save and delete the configuration of local bill models, and
 * supplies that configuration when models are resolved. Models are found by reflection as concrete
 * subclasses of PdaLocalBillModelBillBase<,> in the executing assembly, built with the service
 * provider and cached under one key. Settings for each key combine the model's defaults with a
 * database row when one exists. They are cached together in one dictionary under a second key and
 * filled under a named lock. Save and delete clear that whole dictionary, so the next read
 * rebuilds from the database.
 */
using Admin.NET.Core;
using Admin.NET.Core.Service;
using Furion;
using Furion.DependencyInjection;
using Furion.DynamicApiController;
using Furion.FriendlyException;
using Furion.JsonSerialization;
using Mapster;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Infrastructure;
using Lanvirex.Application.Pda.Bill.Interface.Bill;
using Lanvirex.Application.Pda.LocalBill.Link;
using Lanvirex.Application.Pda.LocalBill;
using Lanvirex.Application.Pda.Proxy.Dto;
using Lanvirex.Core.Entity.Pda;
using SqlSugar;
using System.Reflection;









namespace Lanvirex.Application.Pda.Proxy;

[ApiDescriptionSettings("手持终端设置", Name = "PdaLocalBillConfig", Order = 300)]
public class PdaLocalBillConfigService : IDynamicApiController, ITransient, IPrivateDependency
{
    /// <summary>
    /// Redis键名
    /// </summary>
    private string ModelTypesKey { get; } = "PdaLocalBillModelType";

    /// <summary>
    /// Redis键名
    /// </summary>
    private string ModelSettingKey { get; } = "PdaLocalBillModelSetting";

    /// <summary>
    /// 加载锁
    /// </summary>
    private string LockKey { get; } = "PdaLocalBillModelSettingLock";

    /// <summary>
    /// 服务器提供器
    /// </summary>
    private IServiceProvider ServiceProvider { get; }

    /// <summary>
    /// 系统Redis缓存 🧩 从容器中获取
    /// </summary>
    private SysCacheService SysCacheService { get; }

    /// <summary>
    /// 仓储
    /// </summary>
    private SqlSugarRepository<PdaLocalBillConfig> Rep { get; }

    /// <summary>
    /// 构造函数
    /// </summary>
    /// <param name="serviceProvider"></param>
    public PdaLocalBillConfigService(IServiceProvider serviceProvider)
    {
        // 如果方法注入直接定义属性，这里是不会注入赋值的
        ServiceProvider = serviceProvider;

        // 从容器中获取
        SysCacheService = App.GetService<SysCacheService>(ServiceProvider);
        // Both dependencies are resolved once, from the provider given to the constructor.
        Rep = App.GetService<SqlSugarRepository<PdaLocalBillConfig>>(ServiceProvider);
    }

    /// <summary>
    /// 获取PdaLocalBillModel列表
    /// </summary>
    [HttpPost("getLocalBillModels")]
    public Dictionary<string, PdaLocalBillModelBillBase<PdaLocalBillShow, PdaLocalBillData>> GetLocalBillModels()
    {
        // 判断是否存在缓存
        var redisModels = SysCacheService.Get<Dictionary<string, PdaLocalBillModelBillBase<PdaLocalBillShow, PdaLocalBillData>>>(ModelTypesKey);
        // Once the dictionary is cached, reflection discovery is skipped.
        if (redisModels != null)
        {
            return redisModels;
        }


        var baseType = typeof(PdaLocalBillModelBillBase<,>);
        // 使用反射获取从 PdaLocalBillModelBillBase 继承的所有实例
        var modelType = GetInheritedClassesFromGenericTypeDefinition(baseType);

        var result = new Dictionary<string, PdaLocalBillModelBillBase<PdaLocalBillShow, PdaLocalBillData>>();
        foreach (var item in modelType)
        {
            // Each discovered type needs a constructor taking IServiceProvider. A subclass closed
            // over other type arguments fails this cast with InvalidCastException.
            var instance = (PdaLocalBillModelBillBase<PdaLocalBillShow, PdaLocalBillData>)Activator.CreateInstance(item, ServiceProvider);
            if (instance != null)
            {
                // Add throws if two models report the same Key.
                result.Add(instance.Key, instance);
            }
        }

        // 缓存起来
        SysCacheService.Set(ModelTypesKey, result);

        return result;


    }

    /// <summary>
    /// 获取本地单据参数
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
    [HttpPost("getLocalBillModel")]
    public async Task<PdaLocalBillConfigGetOutput> GetLocalBillModel(string key)
    {

        // The lock spans the whole read-modify-write of the shared settings dictionary. Without
        // it, two callers could each read it, add different keys, and the later Set would drop the
        // earlier entry.
        using var locker = await LockManager.AcquireLockAsync(LockKey);


        var bills = SysCacheService.Get<Dictionary<string, PdaLocalBillConfigGetOutput>>(ModelSettingKey);
        if (bills != null)
        {
            if (bills.TryGetValue(key, out PdaLocalBillConfigGetOutput value1))
            {
                // A mapped copy is returned, so callers do not alter the cached object.
                return value1.Adapt<PdaLocalBillConfigGetOutput>();
            }
        }
        else
        {
            bills = new Dictionary<string, PdaLocalBillConfigGetOutput>();
        }


        var modelTypes = GetLocalBillModels();
        // A key with no discovered model throws before the database is queried.
        if (!modelTypes.TryGetValue(key, out PdaLocalBillModelBillBase<PdaLocalBillShow, PdaLocalBillData> model))
        {
            throw Oops.Bah("PdaLocalBillModelBillBase不存在Key[" + key + "]");
        }

        var config = await Rep.AsQueryable().FirstAsync(r => r.Key == key);


        // If a row exists, each of the three settings comes from its stored JSON, otherwise from
        // the model's defaults. Name always comes from the model; source title "A" and destination
        // title "B" give "A_B".
        var result = new PdaLocalBillConfigGetOutput
        {
            Key = key,
            Name = model.Config.BillSchema.BillLink.SourceTitle + "_" + model.Config.BillSchema.BillLink.DestTitle,
            BillParams = config != null ? JSON.Deserialize<PdaLocalBillModelParams>(config.BillParams) : model.Config.BillParams,
            BillSchema = config == null ? model.Config.BillSchema : JSON.Deserialize<PdaLocalBillSchemaBase>(config.BillSchema),
            LinkParam = config == null ? new LocalBillLinkService(ServiceProvider, key, true).LinkParam : JSON.Deserialize<LocalBillLinkParamBase>(config.LinkParam)
        };

        // Only reached when the key was absent, and the lock keeps another caller from adding it
        // in between.
        bills.Add(key, result);
        // 缓存起来
        SysCacheService.Set(ModelSettingKey, bills);


        return result.Adapt<PdaLocalBillConfigGetOutput>();

    }

    /// <summary>
    /// 保存本地单据参数
    /// </summary>
    /// <param name="input"></param>
    /// <returns></returns>
    [HttpPost("saveLocalBillModel")]
    public async Task SaveLocalBillModel(PdaLocalBillConfigSaveInput input)
    {
        // Upsert keyed by Key: an existing row is updated, otherwise a new one is inserted.
        var config = await Rep.AsQueryable().FirstAsync(r => r.Key == input.Key);

        if (config == null)
        {
            config = new PdaLocalBillConfig
            {
                Key = input.Key
            };
        }

        config.BillParams = JSON.Serialize(input.BillParams);
        config.BillSchema = JSON.Serialize(input.BillSchema);
        config.LinkParam = JSON.Serialize(input.LinkParam);


        await Rep.InsertOrUpdateAsync(config);

        // 清除缓存
        SysCacheService.Remove(ModelSettingKey);
    }


    /// <summary>
    /// 删除本地单据参数
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
    [HttpPost("delLocalBillModel")]
    public async Task DelLocalBillModel(string key)
    {
        // A missing row is not an error, and the cache is still cleared.
        var config = await Rep.AsQueryable().FirstAsync(r => r.Key == key);

        if (config != null)
        {
            await Rep.DeleteAsync(config);
        }

        // 清除缓存
        SysCacheService.Remove(ModelSettingKey);

    }

    /// <summary>
    /// 获取PdaModel接口实例
    /// </summary>
    /// <param name="model"></param>
    /// <returns></returns>
    public async Task<IPdaModel> GetPdaModelExplain(IPdaModel model)
    {
        // Settings are fetched before the type check, so an unknown key throws even for a model
        // that would be returned unchanged.
        var modelParams = await GetLocalBillModel(model.Key);
        if (model is not PdaLocalBillModelBillBase<PdaLocalBillShow, PdaLocalBillData> localBillModel)
        {
            return model;
        }

        // Only BillParams and BillSchema are written, onto the instance passed in. The link
        // parameter is served separately by GetLocalBillLinkParamExplain.
        localBillModel.Config.BillParams = modelParams.BillParams;
        localBillModel.Config.BillSchema = modelParams.BillSchema;

        return localBillModel;
    }

    /// <summary>
    /// 获取LocalBillLinkParam接口实例
    /// </summary>
    /// <param name="localBillLinkParam"></param>
    /// <returns></returns>
    public async Task<ILocalBillLinkParam> GetLocalBillLinkParamExplain(ILocalBillLinkParam localBillLinkParam)
    {
        var modelParams = await GetLocalBillModel(localBillLinkParam.Key);

        if (modelParams == null)
        {
            return localBillLinkParam;
        }

        // The configured link parameter replaces the one passed in.
        return modelParams.LinkParam;
    }


    /// <summary>
    /// 使用反射获取从指定泛型类型定义继承的所有实例
    /// </summary>
    /// <param name="genericTypeDefinition"></param>
    /// <param name="assembly"></param>
    /// <returns></returns>
    /// <exception cref="ArgumentException"></exception>
    private Type[] GetInheritedClassesFromGenericTypeDefinition(Type genericTypeDefinition, Assembly assembly = null)
    {
        if (!genericTypeDefinition.IsGenericTypeDefinition)
        {
            throw new ArgumentException("提供的类型必须是泛型类型定义（如 typeof(PdaLocalBillModelBillBase<,>)）", nameof(genericTypeDefinition));
        }

        if (assembly == null)
        {
            // By default only the assembly containing this code is scanned.
            assembly = Assembly.GetExecutingAssembly();
        }

        return assembly.GetTypes()
            .Where(t => t.IsClass && !t.IsAbstract && IsSubclassOfGenericTypeDefinition(t, genericTypeDefinition))
            .ToArray();
    }

    /// <summary>
    /// 辅助方法：检查类型是否继承自指定的泛型类型定义
    /// </summary>
    /// <param name="type"></param>
    /// <param name="genericTypeDefinition"></param>
    /// <returns></returns>
    private bool IsSubclassOfGenericTypeDefinition(Type type, Type genericTypeDefinition)
    {
        // Walks up the base-class chain; interfaces are not considered. For X : Mid and Mid :
        // PdaLocalBillModelBillBase<S,D>, X's base Mid is not generic, so the check recurses on
        // Mid, whose base matches and yields true.
        if (type.IsGenericType && type.GetGenericTypeDefinition() == genericTypeDefinition)
        {
            return true;
        }

        if (type.BaseType == null || type.BaseType == typeof(object))
        {
            return false;
        }

        if (type.BaseType.IsGenericType && type.BaseType.GetGenericTypeDefinition() == genericTypeDefinition)
        {
            return true;
        }

        return IsSubclassOfGenericTypeDefinition(type.BaseType, genericTypeDefinition);
    }

    /// <summary>
    /// 获取本地单据参数分页
    /// <param name="input"></param>
    /// </summary>
    [HttpPost("page")]
    public Task<SqlSugarPagedList<PdaLocalBillConfigPageOutput>> Page(PdaLocalBillConfigPageInput input)
    {
        // The list comes from the discovered models, not from saved database rows.
        var models = GetLocalBillModels();

        var outputs = new List<PdaLocalBillConfigPageOutput>();

        foreach (var item in models)
        {

            var billLink = item.Value.Config.BillSchema.BillLink;

            outputs.Add(new PdaLocalBillConfigPageOutput
            {
                Key = item.Key,
                Name = billLink.SourceTitle + "_" + billLink.DestTitle,

            });

        }

        if (!string.IsNullOrEmpty(input.Key))
        {
            // Both filters use case-sensitive substring matching and apply one after the other.
            outputs = outputs.Where(r => r.Key.Contains(input.Key)).ToList();
        }

        if (!string.IsNullOrEmpty(input.Name))
        {
            outputs = outputs.Where(r => r.Name.Contains(input.Name)).ToList();
        }

        // Filtering and paging happen in memory; the task is already complete when returned.
        return Task.FromResult(outputs.ToPagedList(input.Page, input.PageSize));

    }
}
