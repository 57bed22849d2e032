/*
 * Binds the generic pull pipeline to a stored setting. The setting and its entries are loaded once
 * and cached, and the query override keeps the last external result. The mapping hooks copy header
 * entries from a bill's first row and detail entries from every row. Objects passed to the
 * default-value hook are remembered as added. The result and log hooks read source and target
 * numbers by reflection, and failure logs recover the bill's rows from the cached result.
 */
using Admin.NET.Core;
using Furion.FriendlyException;
using Lanvirex.Application.ExternalSystem.Dto;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Extension;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using SqlSugar;
using System.Reflection;

namespace Lanvirex.Application.ExternalSystem;

/// <summary>
/// ES 数据拉取同步：外部数据行为字段名到值的字典，按拉取设置（EsSyncPullSetting）及其明细的字段映射写入本地对象，
/// 每张单据写一行拉取日志（EsSyncPullLog）
/// </summary>
/// <typeparam name="TLocalObject"></typeparam>
/// <typeparam name="TLocalObjectDetail"></typeparam>
public abstract class BaseEsSyncPullService<TLocalObject, TLocalObjectDetail>
    : BaseEsSyncPullService<Dictionary<string, object>, TLocalObject, TLocalObjectDetail>
    where TLocalObject : class, new()
    where TLocalObjectDetail : class, new()
{
    /// <summary>
    /// Compared by reference, so distinct instances that compare as equal stay separate; objects
    /// recorded here are passed to the header mapping as added.
    /// </summary>
    private readonly HashSet<object> addedObjects = new(ReferenceEqualityComparer.Instance);
    private EsSyncPullSetting pullSetting;
    /// <summary>
    /// OnPullFailed searches this for the failed bill's rows, and the log copies its Param and
    /// BizKey.
    /// </summary>
    private EsSyncPullResult lastPullResult;

    protected BaseEsSyncPullService(IServiceScopeFactory scopeFactory, IServiceProvider serviceProvider)
        : base(scopeFactory, serviceProvider)
    {
    }

    /// <summary>
    /// 本地单据的服务（审核等）
    /// </summary>
    protected virtual ILanvirexService<TLocalObject> GetEntityService()
    {
        return null;
    }

    /// <summary>
    /// 按拉取设置查询外部系统
    /// </summary>
    protected abstract Task<EsSyncPullResult> OnEsQuery(EsSyncPullSetting pullSetting, DateTime? queryBeginTime = null, DateTime? queryEndTime = null,
        IList<string> queryBillNos = null);

    /// <inheritdoc />
    protected override async Task<IList<Dictionary<string, object>>> OnEsQuery(DateTime? queryBeginTime = null, DateTime? queryEndTime = null,
        IList<string>? queryBillNos = null)
    {
        // A null Result becomes an empty list instead of reaching the caller as null.
        lastPullResult = await OnEsQuery(await GetPullSettingWithEntries(), queryBeginTime, queryEndTime, queryBillNos);
        return lastPullResult.Result?.ToList() ?? new List<Dictionary<string, object>>();
    }

    /// <summary>
    /// 拉取设置及其字段映射明细（同一服务实例只读一次）
    /// </summary>
    protected async Task<EsSyncPullSetting> GetPullSettingWithEntries()
    {
        // Once the setting is cached, later edits to the stored setting are not seen by this
        // instance.
        if (pullSetting != null) return pullSetting;
        var setting = await GetPullSetting();
        // Entries are matched to the setting by Id and ordered by Seq, which is the order in which
        // the mapping applies them.
        setting.Entries = await Rep.Context.Queryable<EsSyncPullSettingEntry>().Where(u => u.Id == setting.Id).OrderBy(u => u.Seq).ToListAsync();
        return pullSetting = setting;
    }

    /// <summary>
    /// 获取本地单据保存后的单号字段（结果与日志中的目标单号）
    /// </summary>
    protected virtual string GetLocalObjectSavedBillNoField()
    {
        // BillNo takes precedence over Number; when the type has neither, the base's bill-number
        // field is used.
        if (FindProperty(typeof(TLocalObject), "BillNo") != null) return "BillNo";
        if (FindProperty(typeof(TLocalObject), "Number") != null) return "Number";
        return GetLocalObjectBillNoField();
    }

    /// <summary>
    /// 明细类型为 object 时实体按无明细处理
    /// </summary>
    protected override string GetDetailFieldName(Type modelType)
    {
        return typeof(TLocalObjectDetail) == typeof(object) ? "" : base.GetDetailFieldName(modelType);
    }

    /// <summary>
    /// 映射字段在查询结果中的名称："Key AS Alias" 取别名，否则为字段本身
    /// </summary>
    protected virtual string GetEsFieldNameOnResult(EsSyncPullSettingEntry settingEntry)
    {
        // Splits on " AS " with trimming and takes the last part, so "Code AS ItemCode" gives
        // "ItemCode" and "Qty" stays "Qty". The split is case-sensitive, so a lowercase " as " is
        // not treated as an alias.
        return settingEntry.EsFieldName.Split(" AS ", StringSplitOptions.TrimEntries)[^1];
    }

    #region 映射
    protected override Task OnLocalObjectDefaultValue(TLocalObject localObject, Dictionary<string, object> esBillFirstRow)
    {
        // The object is registered before the base sets its defaults, which marks it as added.
        addedObjects.Add(localObject);
        return base.OnLocalObjectDefaultValue(localObject, esBillFirstRow);
    }

    protected override Task OnLocalObjectMapped(TLocalObject localObject, List<Dictionary<string, object>> esBillRows)
    {
        return OnLocalObjectMapped(localObject, esBillRows, addedObjects.Contains(localObject));
    }

    /// <summary>
    /// 按设置中的表头字段映射本地对象
    /// </summary>
    protected virtual async Task OnLocalObjectMapped(TLocalObject localObject, List<Dictionary<string, object>> esBillRows, bool isAdd)
    {
        var setting = await GetPullSettingWithEntries();
        // Header entries read only the first row, so a header field whose value differs between a
        // bill's rows takes the first row's value.
        foreach (var settingEntry in setting.Entries.Where(u => !u.IsEntry && !string.IsNullOrEmpty(u.LocalFieldName)))
        {
            // An entry whose local field is not a property of TLocalObject throws, with the
            // setting number in the message.
            await OnSetLocalObjectPropValue(setting, settingEntry, esBillRows[0], GetMappedProperty(typeof(TLocalObject), settingEntry),
                GetEsFieldNameOnResult(settingEntry), localObject);
        }
    }

    protected override async Task OnLocalDetailObjectMapped(TLocalObjectDetail localDetailObject, Dictionary<string, object> esBillRow)
    {
        // The base mapping runs first, so a setting entry for the same property overwrites the
        // value the base set.
        await base.OnLocalDetailObjectMapped(localDetailObject, esBillRow);
        var setting = await GetPullSettingWithEntries();
        foreach (var settingEntry in setting.Entries.Where(u => u.IsEntry && !string.IsNullOrEmpty(u.LocalFieldName)))
        {
            // The property is looked up on the runtime type of the detail object, so properties of
            // derived detail classes can be mapped.
            await OnSetLocalDetailObjectPropValue(setting, settingEntry, esBillRow, GetMappedProperty(localDetailObject.GetType(), settingEntry),
                GetEsFieldNameOnResult(settingEntry), localDetailObject);
        }
    }

    /// <summary>
    /// 设置表头属性值
    /// </summary>
    protected virtual Task OnSetLocalObjectPropValue(EsSyncPullSetting pullSetting, EsSyncPullSettingEntry settingEntry, Dictionary<string, object> esBillFirstRow,
        PropertyInfo propertyInfo, string esFieldNameOnResult, TLocalObject localObject)
    {
        return SetPropValue(settingEntry, esBillFirstRow, propertyInfo, esFieldNameOnResult, localObject);
    }

    /// <summary>
    /// 设置明细属性值
    /// </summary>
    protected virtual Task OnSetLocalDetailObjectPropValue(EsSyncPullSetting pullSetting, EsSyncPullSettingEntry settingEntry, Dictionary<string, object> esBillRow,
        PropertyInfo propertyInfo, string esFieldNameOnResult, TLocalObjectDetail localDetailObject)
    {
        return SetPropValue(settingEntry, esBillRow, propertyInfo, esFieldNameOnResult, localDetailObject);
    }

    /// <summary>
    /// 直接取值；设置了引用拉取设置时取（必要时拉取）引用对象的本地 Id
    /// </summary>
    private async Task SetPropValue(EsSyncPullSettingEntry settingEntry, Dictionary<string, object> esBillRow, PropertyInfo propertyInfo,
        string esFieldNameOnResult, object target)
    {
        // A mapped field that is missing from the row throws, while a key that is present but
        // holds null passes through and is converted like any other value.
        if (!esBillRow.TryGetValue(esFieldNameOnResult, out var value))
            throw Oops.Bah($"拉取设置 {SettingNumber} 的外部字段 {esFieldNameOnResult} 不在查询结果中");
        // The reference lookup runs only when the entry names a referenced setting and the value
        // has non-empty text; for example, a code "C001" becomes the Id of the local object
        // returned for it, or null when nothing comes back.
        if (!string.IsNullOrEmpty(settingEntry.RefPullSettingNumber) && !string.IsNullOrEmpty(value?.ToString()))
        {
            var refObj = await GetLocalObjectOrPull<object>(EsType, settingEntry.RefPullSettingNumber, value.ToString());
            // The Id is read by reflection because the referenced type is only known at run time;
            // an object without an Id property gives null.
            value = refObj == null ? null : FindProperty(refObj.GetType(), "Id")?.GetValue(refObj);
        }
        propertyInfo.SetValue(target, ObjectExtension.ChangeType(value, propertyInfo.PropertyType));
    }

    private PropertyInfo GetMappedProperty(Type type, EsSyncPullSettingEntry settingEntry)
    {
        return FindProperty(type, settingEntry.LocalFieldName)
               ?? throw Oops.Bah($"拉取设置 {SettingNumber} 的本地字段 {settingEntry.LocalFieldName} 在 {type.Name} 中不存在");
    }

    private static PropertyInfo FindProperty(Type type, string name) => EsPropertyHelper.Find(type, name);

    private static string PropText(object obj, string name) => EsPropertyHelper.Value(obj, name)?.ToString() ?? "";
    #endregion

    #region 结果与日志
    protected override List<EsSyncHandleResult> ToHandleResults(List<(string message, object? ret)> pullSituation)
    {
        // Every entry is reported as Success, and both numbers are read from the returned local
        // object: one from its bill-number field, the other from its saved-number field.
        return pullSituation.Select(u => new EsSyncHandleResult(SettingNumber, pullSetting?.EsBizKey ?? "",
            PropText(u.ret, GetLocalObjectBillNoField()),
            PropText(u.ret, GetLocalObjectSavedBillNoField()),
            EsSyncHandleStatus.Success, u.message)).ToList();
    }

    protected override async Task OnLocalObjectSaved(TLocalObject localObject, List<Dictionary<string, object>> esBillRows)
    {
        await base.OnLocalObjectSaved(localObject, esBillRows);
        // The external bill number is empty when the first row lacks the bill-number field.
        var esBillNo = esBillRows[0].GetValueOrDefault(GetEsObjectBillNoField())?.ToString() ?? "";
        await WritePullLog(esBillNo, localObject, true, $"单据：{esBillNo} 拉取完成", esBillRows);
    }

    protected override async Task OnPullFailed(string esBillNo, Exception ex)
    {
        await base.OnPullFailed(esBillNo, ex);
        // Rows are matched to the failed bill by comparing the bill-number field as text; without
        // a cached result they are null, and the log stores JSON null.
        var rows = lastPullResult?.Result?.Where(u => (u.GetValueOrDefault(GetEsObjectBillNoField())?.ToString() ?? "") == esBillNo).ToList();
        await WritePullLog(esBillNo, null, false, ex.Message, rows);
    }

    private async Task WritePullLog(string esBillNo, TLocalObject localObject, bool isSuccess, string message, object rows)
    {
        // BizKey takes the cached setting's value first and falls back to the last pull result.
        var log = new EsSyncPullLog
        {
            Number = SettingNumber,
            EsType = EsType,
            BizKey = pullSetting?.EsBizKey ?? lastPullResult?.BizKey,
            BillNo = esBillNo,
            TargetBillId = PropText(localObject, "Id"),
            TargetBillNo = PropText(localObject, GetLocalObjectSavedBillNoField()),
            IsSuccess = isSuccess,
            Message = message,
            Param = lastPullResult?.Param,
            Result = JsonConvert.SerializeObject(rows),
        };
        // 日志用独立的上下文写入，不随单据事务回滚
        await ServiceProvider.GetRequiredService<SqlSugarRepository<EsSyncPullLog>>().CopyNew().InsertAsync(log);
    }
    #endregion
}
