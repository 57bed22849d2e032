/*
 * Resolves barcode model definitions by key and keeps them in a static, process-wide cache in
 * front of the SysModelBar table. Because the cache is static, every transient instance of the
 * service shares it. The cache compares keys case-insensitively. On a miss, GetModel reads the
 * row, checks that its ModelContent is valid JSON, deserializes it into a BarModel and stores it.
 * The add, update and delete methods change only the cache and never the table.
 */
using System.Collections.Concurrent;
using Lanvirex.Core.Entity;
using System.ComponentModel.DataAnnotations;
using Lanvirex.Application.ErrorCodes;
using Furion.DependencyInjection;
using Furion.FriendlyException;
using Furion.JsonSerialization;

namespace Lanvirex.Application.Model;

/// <summary>
/// 条码模型管理服务
/// </summary>
public class BarModelManageService: ITransient, IPrivateDependency
{
    /// <inheritdoc />
    public BarModelManageService(IServiceProvider serviceProvider)
    {
        ServiceProvider = serviceProvider;
        ModelBarRep = serviceProvider.GetService<SqlSugarRepository<SysModelBar>>();
    }

    private IServiceProvider ServiceProvider { get; }

    private SqlSugarRepository<SysModelBar> ModelBarRep { get; }

    /// <summary>
    /// 缓存，使用单例模式，使程序能够获取到所有的模型对象
    /// </summary>
    private static readonly IDictionary<string, IBarModel> Models =
        new ConcurrentDictionary<string, IBarModel>(StringComparer.CurrentCultureIgnoreCase);

    /// <summary>
    /// 根据模型key获取模型对象
    /// </summary>
    /// <param name="modelKey"></param>
    /// <returns></returns>
    public IBarModel GetModel(string modelKey)
    {
        // A cache hit returns without touching the database, so table edits are not seen until the
        // key is removed.
        if (Models.TryGetValue(modelKey, out var model))
            return model;

        // Takes the first row whose ModelKey matches; a missing row raises BarModel1002 with the
        // key as its argument.
        var modelBarInfo = ModelBarRep.GetFirst(u => u.ModelKey == modelKey);

        //不允许为空或无值
        if (modelBarInfo == null) throw Oops.Bah(BarErrorCode.BarModel1002, modelKey);

        //验证模版数据有效性
        if (!JSON.IsValid(modelBarInfo.ModelContent)) throw Oops.Bah(BarErrorCode.BarModel1003, modelKey);

        // Two concurrent misses for one key can both load the row, and the later write simply
        // replaces the earlier one.
        model = JSON.Deserialize<BarModel>(modelBarInfo.ModelContent);
        Models[modelKey] = model;
        return model;
    }

    /// <summary>
    /// 添加一个模型对象
    /// </summary>
    /// <param name="modelKey"></param>
    /// <param name="model"></param>
    public void AddModel(string modelKey, IBarModel model)
    {
        // Uses the indexer and not Add, so an existing key is overwritten instead of throwing;
        // UpdateModel behaves the same way.
        Models[modelKey] = model;
    }

    /// <summary>
    /// 更新模型对象
    /// </summary>
    /// <param name="modelKey"></param>
    /// <param name="model"></param>
    public void UpdateModel(string modelKey, IBarModel model)
    {
        Models[modelKey] = model;
    }
    /// <summary>
    /// 删除一个模型
    /// </summary>
    /// <param name="modelKey"></param>
    public void DeleteModel(string modelKey)
    {
        // After removal, the next GetModel for this key reloads the model from the table.
        Models.Remove(modelKey);
    }

    /// <summary>
    /// 判断是否存在该模型
    /// </summary>
    /// <param name="modelKey"></param>
    /// <returns></returns>
    public bool ContainModel(string modelKey)
    {
        // Reports cache state only: a key present in the table but not yet loaded returns false.
        return Models.ContainsKey(modelKey);
    }

    /// <summary>
    /// 根据模型Code获取并构造模型模式
    /// </summary>
    /// <param name="modelKey"></param>
    /// <returns></returns>
    public BarModelSchema GetModelSchema(string modelKey)
    {
        var model = GetModel(modelKey);
        return model.ModelSchema;
    }
}
