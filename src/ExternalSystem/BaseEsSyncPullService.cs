/*
 * Pulls bill records from an external system (ES) and saves them as local entities, each with an
 * optional one-to-many list of detail rows. A subclass supplies the ES query, the bill-number
 * field names and the mapping hooks. PullInner groups the ES rows by bill number. For each bill it
 * loads or creates the local object, matches or creates one detail per row, marks unmatched
 * details for deletion, and saves everything through SqlSugar Storageable in one unit of work.
 * PullByLastPullTime and GetLocalObjectOrPull are built on PullInner. A static mutex dictionary
 * keeps concurrent pulls of the same bill number apart.
 */
using Admin.NET.Core;
using Furion.DependencyInjection;
using Furion.FriendlyException;
using Magicodes.IE.Core;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Lanvirex.Application.ErrorCodes;
using Lanvirex.Application.ExternalSystem.Dto;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Extension;
using Newtonsoft.Json.Linq;
using SqlSugar;
using System.Collections.Concurrent;
using System.Reflection;

namespace Lanvirex.Application.ExternalSystem;
/// <summary>
/// ES 数据拉取同步
/// </summary>
/// <typeparam name="TEsObject"></typeparam>
/// <typeparam name="TLocalObject"></typeparam>
/// <typeparam name="TLocalObjectDetail"></typeparam>
public abstract class BaseEsSyncPullService<TEsObject, TLocalObject, TLocalObjectDetail>
    : IEsSyncPullService
    , ITransient, IPrivateDependency
    where TEsObject : class
    where TLocalObject : class, new()
    where TLocalObjectDetail : class, new()
{
    /// <summary>
    /// The service's InjectionAttribute Named value is split on ':', so "Sale:S01" gives EsType
    /// "Sale" and SettingNumber "S01". With no attribute both are empty, and with no colon
    /// SettingNumber is empty. GetEsPullService rebuilds the same "esType:settingNumber" key to
    /// find a service.
    /// </summary>
    public BaseEsSyncPullService(IServiceScopeFactory scopeFactory, IServiceProvider serviceProvider)
    {
        ScopeFactory = scopeFactory;
        ServiceProvider = serviceProvider;

        // These services come from the injected provider, so they share the scope this transient
        // instance was created in.
        MemoryCache = serviceProvider.GetService<IMemoryCache>();
        Rep = serviceProvider.GetService<SqlSugarRepository<EsSyncPullSetting>>();
        Logger = serviceProvider.GetService<ILogger<BaseEsSyncPullService<TEsObject, TLocalObject, TLocalObjectDetail>>>();
        var named = GetType().GetCustomAttribute<InjectionAttribute>()?.Named.Split(':');
        EsType = named?[0] ?? "";
        SettingNumber = named?.Length > 1 ? named[1] : "";
    }

    #region 属性
    /// <summary>
    /// 子类返回 ES 中对象查询的结果集
    /// </summary>
    /// <param name="queryBeginTime"></param>
    /// <param name="queryEndTime"></param>
    /// <param name="queryBillNos"></param>
    /// <returns></returns>
    protected abstract Task<IList<TEsObject>> OnEsQuery(DateTime? queryBeginTime = null, DateTime? queryEndTime = null
        , IList<string>? queryBillNos = null);

    /// <summary>
    /// 尝试获取已经存在的本地明细对象
    /// </summary>
    /// <returns></returns>
    protected abstract Task<TLocalObjectDetail?> GetExistLocalDetailObject(IList<TLocalObjectDetail> localDetailObjects, TEsObject esBillRow);


    /// <summary>
    /// 获取 ES 单据号的字段名
    /// </summary>
    /// <returns></returns>
    protected abstract string GetEsObjectBillNoField();

    /// <summary>
    /// 获取本地单据号的字段名
    /// </summary>
    /// <returns></returns>
    protected abstract string GetLocalObjectBillNoField();



    /// <summary>
    /// 服务范围
    /// </summary>
    protected IServiceScopeFactory ScopeFactory { get; }
    /// <summary>
    /// 服务提供器
    /// </summary>
    protected IServiceProvider ServiceProvider { get; }
    /// <summary>
    /// ES 同步拉取缓存
    /// </summary>
    protected IMemoryCache MemoryCache { get; set; }
    /// <summary>
    /// ES 同步拉取仓储对象
    /// </summary>
    protected SqlSugarRepository<EsSyncPullSetting> Rep { get; set; }
    /// <summary>
    /// 日志记录器
    /// </summary>
    protected ILogger<BaseEsSyncPullService<TEsObject, TLocalObject, TLocalObjectDetail>> Logger { get; set; }
    /// <summary>
    /// 设置编码
    /// </summary>
    public string SettingNumber { get; protected set; }
    /// <summary>
    /// ES 单据类型
    /// </summary>
    public string EsType { get; protected set; }
    #endregion

    #region 拉取数据入库
    /// <summary>
    /// 基于最后一次拉取时间拉取数据
    /// </summary>
    /// <returns></returns>
    public async Task<List<EsSyncHandleResult>> PullByLastPullTime()
    {
        // The time is taken before the pull starts and is later stored as LastPullTime. Records
        // changed during the pull therefore fall inside the next run's window, which also starts
        // 10 minutes earlier (a last pull at 10:00 queries from 09:50).
        var nowDate = DateTime.Now;
        var msgs = new List<string>();

        var setting = await GetPullSetting();
        var beginTime = setting.LastPullTime.AddMinutes(-10); // 从上一次拉取时间前 10 分钟开始进行拉取
        WriteLog($"开始拉取，最后拉取时间：{setting.LastPullTime}，调整为 {beginTime} 后进行处理");
        // Only a lower bound is passed; the end is left open. PullInner rethrows on the first
        // failing bill, so the LastPullTime update below is skipped and the next run covers the
        // same window again.
        var pullSituation = await PullInner(queryBeginTime: beginTime);
        msgs.AddRange(pullSituation.Select(u => u.message).Where(u => !string.IsNullOrEmpty(u)));

        // 更新同步拉取时间
        setting = await Rep.GetFirstAsync(u => u.Id == setting.Id);
        // The setting was re-read by Id just above so the write uses the row's current values, and
        // only LastPullTime moves to the time captured at the start.
        setting.LastPullTime = nowDate;
        await Rep.UpdateAsync(setting);

        WriteLog(string.Join("\r\n", msgs));
        WriteLog($"结束拉取，更新拉取时间：{nowDate}");
        return ToHandleResults(pullSituation);
    }

    /// <summary>
    /// 拉取 ES 中的数据并入库
    /// </summary>
    /// <param name="queryBeginTime">时间开始</param>
    /// <param name="queryEndTime">时间结束</param>
    /// <param name="queryBillNos">查询的编码集合</param>
    /// <returns></returns>
    public async Task<List<EsSyncHandleResult>> Pull(DateTime? queryBeginTime = null, DateTime? queryEndTime = null
        , IList<string>? queryBillNos = null)
    {
        return ToHandleResults(await PullInner(queryBeginTime, queryEndTime, queryBillNos));
    }

    /// <summary>
    /// 拉取结果转为同步结果（每张单据一项）
    /// </summary>
    protected virtual List<EsSyncHandleResult> ToHandleResults(List<(string message, object? ret)> pullSituation)
    {
        // Each tuple becomes a Success result carrying only its message; the pulled object is
        // dropped and the two middle strings are empty.
        return pullSituation.Select(u => new EsSyncHandleResult(SettingNumber, EsType, "", "", EsSyncHandleStatus.Success, u.message)).ToList();
    }

    /// <summary>
    /// 拉取ES数据
    /// </summary>
    /// <param name="queryBeginTime"></param>
    /// <param name="queryEndTime"></param>
    /// <param name="queryBillNos"></param>
    /// <returns></returns>
    protected async Task<List<(string message, object? ret)>> PullInner(DateTime? queryBeginTime = null, DateTime? queryEndTime = null
        , IList<string>? queryBillNos = null)
    {
        // 获取 ES 查询结果
        WriteLog($"拉取区间：{queryBeginTime}->{queryEndTime}, queryBillNos: {string.Join(",", queryBillNos ?? new List<string>())}");
        // The three filters are handed through unchanged, so how null bounds or a null bill list
        // behave is decided by the subclass query.
        var esQueryResult = await OnEsQuery(queryBeginTime, queryEndTime, queryBillNos);

        // 一次查询所有信息
        var esObjectBillNoField = GetEsObjectBillNoField();
        var localObjectBillNoField = GetLocalObjectBillNoField();
        var localObjectType = typeof(TLocalObject);
        // An empty name here means the entity has no one-to-many navigation, which turns off all
        // detail matching below.
        var detailFieldName = GetDetailFieldName(localObjectType);

        // 拆分为 ES 单据编码
        var esBillNos = esQueryResult.Select(u => u.GetPropertyValue(esObjectBillNoField)?.ToString() ?? "").Distinct().ToList();
        // ES rows whose bill-number field is null are grouped under the empty string. Each
        // distinct number is processed once, in the order it first appears.
        WriteLog($"ES 查询结果单据号列表: {string.Join(",", esBillNos)}");

        // Only bills that saved successfully are added. A failure rethrows and stops the loop,
        // while bills already committed stay saved.
        var msgs = new List<(string message, object? ret)>();
        foreach (var esBillNo in esBillNos)
        {
            TLocalObject? localObject = null;
            var isAdd = false;
            var deleteDetailObjects = new List<TLocalObjectDetail>();
            var isSuccess = false;
            var message = "";
            try
            {
                // With throwIfExecuting false, a second pull of the same bill number waits for the
                // first instead of failing. It waits only within the same generic instantiation,
                // because the key store is a static per closed generic type.
                await MutexExecuteAsync(esBillNo, false, async () =>
                {
                    // The local lookup runs inside the mutex, so a record just created by a
                    // concurrent pull of this bill is found and updated rather than inserted
                    // twice.
                    localObject = await QueryLocalObject(localObjectBillNoField, esBillNo);

                    var esBillRows = esQueryResult.Where(u => (u.GetPropertyValue(esObjectBillNoField)?.ToString() ?? "") == esBillNo).ToList();
                    // This list can't be empty, since esBillNo was taken from these same rows.
                    var esBillFirstRow = esBillRows[0];

                    // 单据保存
                    using var db = Rep.RootContext!.CreateContext(Rep.Context.Ado.IsNoTran());
                    // No Commit is reached if anything below throws, so the using block ends the
                    // unit of work without committing.
                    if (localObject == null)
                    {
                        // 需要创建新对象
                        isAdd = true;
                        // A new object gets its defaults, such as a generated Id, before mapping.
                        // Details created below copy that Id.
                        localObject = (TLocalObject)Activator.CreateInstance(localObjectType)!;
                        await OnLocalObjectDefaultValue(localObject, esBillFirstRow);
                    }

                    // 查询实体是否带明细
                    var handledDetailObjects = new List<TLocalObjectDetail>();
                    IList<TLocalObjectDetail> localDetailObjects = new List<TLocalObjectDetail>();
                    if (!string.IsNullOrEmpty(detailFieldName))
                    {
                        // 实体明细
                        var detailProp = localObjectType.GetProperty(detailFieldName)!;
                        // An existing detail list loaded with the object is reused so its rows can
                        // be matched. Otherwise a fresh list of the property's type is created and
                        // assigned, which requires that property type to be
                        // List<TLocalObjectDetail> or derive from it.
                        if (localObject.GetPropertyValue(detailFieldName) is IList<TLocalObjectDetail> propValue)
                        {
                            localDetailObjects = propValue;
                        }
                        else
                        {
                            localDetailObjects = (List<TLocalObjectDetail>)Activator.CreateInstance(detailProp.PropertyType)!;
                            localObject.SetPropertyValue(detailFieldName, localDetailObjects, true);
                        }
                        // New detail instances use the list's element type taken from the
                        // property, not TLocalObjectDetail directly.
                        var detailModelType = detailProp.PropertyType.GenericTypeArguments[0];

                        foreach (var esBillRow in esBillRows)
                        {
                            // 明细对象
                            var localDetailObject = await GetExistLocalDetailObject(localDetailObjects, esBillRow);
                            if (localDetailObject == null)
                            {
                                localDetailObject = (TLocalObjectDetail)Activator.CreateInstance(detailModelType)!;
                                await OnLocalDetailObjectDefaultValue(localDetailObject, localObject);
                                localDetailObjects.Add(localDetailObject);
                            }

                            await OnLocalDetailObjectMapped(localDetailObject, esBillRow);
                            // Every detail touched this round is recorded. Details that stay
                            // unrecorded are queued for deletion by reference: with local details
                            // A, B, C and rows matching A and C, B is deleted.
                            handledDetailObjects.Add(localDetailObject);
                        }
                        // 需要删除的明细
                        deleteDetailObjects.AddRange(localDetailObjects.Where(u => !handledDetailObjects.Contains(u)));
                    }

                    // 映射拉取的数据到本地单据对象
                    await OnLocalObjectMapped(localObject, esBillRows);

                    // 单据保存入库
                    var storage = await Rep.Context.Storageable<TLocalObject>(localObject)
                        .SplitInsert(u => u.NotAny()).SplitUpdate(u => u.Any()).ToStorageAsync();
                    // Storageable sorts the single object into the insert or update set depending
                    // on whether it already exists, so only one of these two calls has work to do.
                    await storage.AsInsertable.ExecuteCommandAsync();
                    await storage.AsUpdateable.ExecuteCommandAsync();

                    // A subclass whose detail type is object has no detail table, and this check
                    // skips detail saving for it.
                    if (typeof(TLocalObjectDetail) != typeof(object))
                    {
                        // 明细对象保存入库
                        var storageDetail = await Rep.Context.Storageable(localDetailObjects.ToList()).SplitInsert(u => u.NotAny()).SplitUpdate(u => u.Any())
                            .SplitDelete(u => deleteDetailObjects.Contains(u.Item)).ToStorageAsync();
                        // The whole list, including the details queued for deletion, is passed in.
                        // Those items are picked out for the delete set by membership in
                        // deleteDetailObjects.
                        await storageDetail.AsInsertable.ExecuteCommandAsync();
                        await storageDetail.AsUpdateable.ExecuteCommandAsync();
                        await storageDetail.AsDeleteable.ExecuteCommandAsync();
                    }

                    // 提交事务完成保存
                    db.Commit();
                    // This hook runs after commit, so an exception from it still counts as a pull
                    // failure and is rethrown even though the data is already stored.
                    await OnLocalObjectSaved(localObject, esBillRows);

                    isSuccess = true;
                    // The message reports whether the bill was inserted or updated. The saved
                    // object goes with it so callers like GetLocalObjectOrPull can return it.
                    message = $"单据：{esBillNo} 拉取完成[{(isAdd ? "新增" : "更新")}]";
                    msgs.Add((message, localObject));
                });
            }
            catch (Exception ex)
            {
                // The log includes the details queued for deletion, serialised as compact JSON, to
                // help trace a failed save.
                WriteLog($"处理异常：{ex.Message}，{ex.StackTrace},deleteDetails:{JObject.FromObject(new { deleteDetailObjects, count = deleteDetailObjects.Count }).ToString(Newtonsoft.Json.Formatting.None)}");
                await OnPullFailed(esBillNo, ex);
                // A bare throw keeps the original stack trace after the failure hook has run.
                throw;
            }
        }

        return msgs;
    }
    #endregion

    #region 子进程匹配管理并返回结果
    /// <summary>
    /// The result for each EsType, SettingNumber and bill number is cached with a 30-second sliding
    /// expiry, so repeated lookups of the same bill reuse it. A null result (the bill is neither
    /// local nor in ES) is cached the same way.
    /// </summary>
    public async Task<object?> GetLocalObjectOrPull(string billNo)
    {
        return await MemoryCache!.GetOrCreateAsync<object?>($"{EsType}_{SettingNumber}_{billNo}", async cacheEntry =>
        {
            cacheEntry.SlidingExpiration = new TimeSpan(0,0,30);

            var localObjectBillNoField = GetLocalObjectBillNoField();
            while (true)
            {
                // The local copy is returned whenever it exists. ES is queried for this one bill
                // number only when it is missing.
                var result = await QueryLocalObject(localObjectBillNoField, billNo);
                if (result != null) return result;

                // 按需要去拉取
                IList<string> queryBillNos = new List<string> { billNo };
                var ret = await PullInner(queryBillNos: queryBillNos);
                if (ret.Count > 0)
                {
                    // The call throws with every message joined when all returned entries carry a
                    // null object.
                    if (ret.All(u => u.ret == null)) throw new Exception(string.Join(Environment.NewLine, ret.Select(u => u.message)));
                }

                var retValue = ret.Count > 0 ? ret[0].ret : null;
                // An object of type RetryTag means wait three seconds and start over from the
                // local lookup.
                if (retValue is RetryTag) // 添加锁定，请等待
                {
                    await Task.Delay(3000);
                    continue;
                }

                
                // Otherwise the first entry's object is returned, or null when the ES query found
                // nothing.
                return (TLocalObject?)retValue;
            }
        });
    }

    /// <summary>
    /// 从本地获取对象或拉取
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="esType"></param>
    /// <param name="settingNumber"></param>
    /// <param name="billNo"></param>
    /// <returns></returns>
    protected async Task<T?> GetLocalObjectOrPull<T>(string esType, string settingNumber, string billNo)
    {
        // This delegates to whichever registered pull service matches the type and setting, in a
        // new scope by default, and casts its result to T.
        var targetServ = GetEsPullService(esType, settingNumber);
        return (T?)(await targetServ.GetLocalObjectOrPull(billNo));
    }
    protected async Task<TLocalObject?> QueryLocalObject(string localBillNoPropName, string esBillNo)
    {
        // The query loads the entity by its bill-number property and also loads first-layer
        // navigations.
        var query = Rep.Context.Queryable<TLocalObject>();

        // 只下钻第一层的导航属性
        var includeProps = Rep.Context.EntityMaintenance.GetEntityInfo<TLocalObject>().Columns.Where(u => u.Navigat is not null
            && u.Navigat.GetNavigateType() != NavigateType.OneToMany).Select(u => u.PropertyName).ToArray();
        query = query.IncludesAllFirstLayer(includeProps);

        // The property name is written into the SQL text, while the bill number itself is bound as
        // the @esBillNo parameter.
        query = query.Where($"{localBillNoPropName} = @esBillNo", new { esBillNo });
        query = await BeforeLocalObjectQuery(query, localBillNoPropName, esBillNo);

        // FirstAsync gives null when no row matches, and PullInner treats that as a new bill to
        // insert.
        var localObject = await query.FirstAsync();

        await AfterLocalObjectQuery(query, localObject);
        return localObject;
    }
    /// <summary>
    /// 本地对象查询预处理
    /// </summary>
    /// <param name="query"></param>
    /// <returns></returns>
    protected virtual Task<ISugarQueryable<TLocalObject>> BeforeLocalObjectQuery(ISugarQueryable<TLocalObject> query, string localBillNoPropName, string esBillNo)
    {
        return Task.FromResult(query);
    }

    /// <summary>
    /// 本地对象查询后置处理
    /// </summary>
    /// <param name="query"></param>
    /// <param name="localObject"></param>
    /// <returns></returns>
    protected virtual Task AfterLocalObjectQuery(ISugarQueryable<TLocalObject> query, TLocalObject? localObject)
    {
        return Task.CompletedTask;
    }
    #endregion

    /// <summary>
    ///  获取拉取设置项
    /// </summary>
    /// <returns></returns>
    protected async Task<EsSyncPullSetting> GetPullSetting()
    {
        // The setting is looked up by Number alone. If it is missing, a row is created with this
        // service's EsType and a fixed initial LastPullTime, so the first timed pull starts from
        // that point.
        var setting = await Rep.GetFirstAsync(u => u.Number == SettingNumber);
        if (setting == null)
        {
            setting = new EsSyncPullSetting
            {
                Number = SettingNumber,
                Name = "",
                EsType = EsType,
                LastPullTime = new DateTime(2022, 1, 1)
            };
            await Rep.InsertAsync(setting);
        }

        return setting;
    }

    /// <summary>
    /// 获取 ES 推送服务
    /// </summary>
    /// <param name="esType"></param>
    /// <param name="settingNumber"></param>
    /// <param name="newScope"></param>
    /// <returns></returns>
    /// <exception cref="ErrorCodeException"></exception>
    protected IEsSyncPullService GetEsPullService(string esType, string settingNumber, bool newScope = true)
    {
        // Both parts are required, because together they form the named-service key
        // "esType:settingNumber".
        if (string.IsNullOrEmpty(esType)) throw Oops.Bah(EsErrorCode.ES_1000, "esType");
        if (string.IsNullOrEmpty(settingNumber)) throw Oops.Bah(EsErrorCode.ES_1000, "settingNumber");

        // With newScope true, a fresh scope's provider resolves the target service, so it gets its
        // own scoped dependencies rather than sharing this one's.
        var services = (newScope ? ScopeFactory.CreateScope().ServiceProvider : ServiceProvider).GetRequiredService<INamedServiceProvider<IEsSyncPullService>>();
        // An ES_1001 error is raised when no service is registered under that name.
        return services.GetService<ITransient>(esType + ":" + settingNumber) ?? throw Oops.Bah(EsErrorCode.ES_1001, settingNumber, esType, nameof(IEsSyncPullService));
    }

    #region 同步块
    /// <summary>
    /// 映射单据默认值
    /// </summary>
    /// <param name="localObject"></param>
    /// <returns></returns>
    protected virtual Task OnLocalObjectDefaultValue(TLocalObject localObject, TEsObject esBillFirstRow)
    {
        // 单据 Id
        if (localObject is EntityBaseId localObjectId) localObjectId.Id = Yitter.IdGenerator.YitIdHelper.NextId();
        // Only entities derived from EntityBaseId get a generated Id; other types are left as
        // constructed.
        return Task.CompletedTask;
    }

    /// <summary>
    /// 子类映射明细对象默认值
    /// </summary>
    /// <param name="localDetailObject"></param>
    /// <returns></returns>
    protected virtual Task OnLocalDetailObjectDefaultValue(TLocalObjectDetail localDetailObject, TLocalObject localObject)
    {
        // 单据明细 Id
        if (localDetailObject is EntryEntityBase entryEm)
        {
            // Each new detail gets its own EntryId and copies the header's Id as its link. This
            // relies on the header defaults having run first, which PullInner ensures for new
            // headers.
            entryEm.EntryId = Yitter.IdGenerator.YitIdHelper.NextId();
            if (localObject is EntityBaseId localObjectId) entryEm.Id = localObjectId.Id;
        }
        return Task.CompletedTask;
    }

    /// <summary>
    /// 子类映射拉取对象到本地单据对象
    /// </summary>
    /// <param name="localObject"></param>
    /// <param name="esBillRows"></param>
    /// <returns></returns>
    protected virtual Task OnLocalObjectMapped(TLocalObject localObject, List<TEsObject> esBillRows)
    {
        // The subclass copies header fields from all ES rows of the bill. It runs after the
        // details are mapped and before saving.
        return Task.CompletedTask;
    }

    /// <summary>
    /// 单据保存（事务提交）后的处理
    /// </summary>
    protected virtual Task OnLocalObjectSaved(TLocalObject localObject, List<TEsObject> esBillRows)
    {
        // This hook sees the committed object and the same ES rows used to build it.
        return Task.CompletedTask;
    }

    /// <summary>
    /// 单据拉取失败时的处理（之后异常继续抛出）
    /// </summary>
    protected virtual Task OnPullFailed(string esBillNo, Exception ex)
    {
        // This hook runs before the exception is rethrown and cannot suppress it.
        return Task.CompletedTask;
    }

    /// <summary>
    /// 子类映射拉取对象到本地对象明细对象
    /// </summary>
    /// <param name="localDetailObject"></param>
    /// <param name="esBillRow"></param>
    /// <returns></returns>
    protected virtual Task OnLocalDetailObjectMapped(TLocalObjectDetail localDetailObject, TEsObject esBillRow)
    {
        // The subclass copies one ES row's values onto its matched or newly created detail.
        return Task.CompletedTask;
    }

    /// <summary>
    /// 获取实体的明细字段名
    /// </summary>
    /// <returns></returns>
    protected virtual string GetDetailFieldName(Type modelType)
    {
        // The first OneToMany navigation in column order is used. An entity with several
        // one-to-many lists has only that first one synchronised.
        return (Rep.Context.EntityMaintenance.GetEntityInfo(modelType).Columns.FirstOrDefault(u => u.Navigat != null && u.Navigat.GetNavigateType() == NavigateType.OneToMany))?.PropertyName ?? "";
    }

    /// <summary>
    /// 后续基于此日志写入的数据持久化入库业务日志
    /// </summary>
    /// <param name="message"></param>
    protected void WriteLog(string message)
    {
        // Each line carries the time, EsType, SettingNumber and managed thread id, so interleaved
        // concurrent pulls can be told apart.
        var txt = $"{DateTime.Now:yyyy/MM/dd HH:mm:ss} 拉取-->{EsType}[{SettingNumber}]: 线程Id: {Thread.CurrentThread.ManagedThreadId}, {message}";
        Logger.LogInformation(txt);
    }

    /// <summary>
    /// This is a marker type: a pull result of this type makes the loop in GetLocalObjectOrPull
    /// wait and retry.
    /// </summary>
    private sealed class RetryTag { }

    #endregion

    /// <summary>
    /// Keys are bill numbers currently being processed; the values are placeholders. Being static
    /// in a generic class, there is one dictionary per closed generic type.
    /// </summary>
    private static readonly ConcurrentDictionary<string, object> ExecutingKeys = new ConcurrentDictionary<string, object>();

    /// <summary>
    /// 按互斥键执行，已经存在相同的键时等待或抛出异常
    /// </summary>
    /// <param name="mutexKey"></param>
    /// <param name="throwIfExecuting"></param>
    /// <param name="execute"></param>
    /// <returns></returns>
    protected async Task MutexExecuteAsync(string mutexKey, bool throwIfExecuting, Func<Task> execute)
    {
        // TryAdd is atomic, so exactly one caller claims a key. Others either throw or poll every
        // 100 ms with Thread.Sleep, which blocks the calling thread while waiting.
        if (!ExecutingKeys.TryAdd(mutexKey, new object()))
        {
            if (throwIfExecuting) throw new MutexKeyExecutingException();
            while (!ExecutingKeys.TryAdd(mutexKey, new object())) Thread.Sleep(100);
        }

        try
        {
            await execute();
        }
        finally
        {
            // The key is released in finally, so a failing pull still lets waiting callers of the
            // same bill number proceed.
            ExecutingKeys.TryRemove(mutexKey, out _);
        }
    }
}
