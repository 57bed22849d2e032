/*
 * Pushes local data to an external system one bill at a time. The service's injection name gives
 * its external type and setting number, and these select the stored push setting. A subclass
 * supplies the data query and flag write-back through GetPushQuery and the external save through
 * SaveEsObject. An error thrown while mapping or saving becomes a failed result for that bill, and
 * the push goes on with the next bill. Requested bill numbers that return no data each get a
 * failure result.
 */
using Admin.NET.Core;
using Furion.DependencyInjection;
using Lanvirex.Application.ExternalSystem.Dto;
using Lanvirex.Core.Entity;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System.Reflection;

namespace Lanvirex.Application.ExternalSystem;

/// <summary>
/// ES 数据推送同步：查询待推送的本地数据，按单据分组，每条数据按推送设置（EsSyncPushSetting）的字段映射生成一个推送对象，
/// 推送到外部系统，回写推送标志，每张单据写一行推送日志（EsSyncPushLog）
/// </summary>
/// <typeparam name="TLocalObject"></typeparam>
public abstract class BaseEsSyncPushService<TLocalObject> : IEsSyncPushService, ITransient, IPrivateDependency
    where TLocalObject : EsBasePush
{
    protected BaseEsSyncPushService(IServiceScopeFactory scopeFactory, IServiceProvider serviceProvider)
    {
        ScopeFactory = scopeFactory;
        ServiceProvider = serviceProvider;
        // Both services are resolved with GetService, which returns null rather than throwing when
        // a service is not registered; WriteLog checks Logger for null.
        Rep = serviceProvider.GetService<SqlSugarRepository<EsSyncPushSetting>>();
        Logger = serviceProvider.GetService<ILogger<BaseEsSyncPushService<TLocalObject>>>();
        // 命名 "EsType:SettingNumber"，同拉取服务
        var named = GetType().GetCustomAttribute<InjectionAttribute>()?.Named.Split(':');
        // An injection name "Erp:SaleOut" gives EsType "Erp" and SettingNumber "SaleOut". A name
        // without a colon sets only EsType, and a class without an InjectionAttribute leaves both
        // empty.
        EsType = named?[0] ?? "";
        SettingNumber = named?.Length > 1 ? named[1] : "";
    }

    #region 属性
    protected IServiceScopeFactory ScopeFactory { get; }
    protected IServiceProvider ServiceProvider { get; }
    /// <summary>
    /// 推送设置仓储
    /// </summary>
    protected SqlSugarRepository<EsSyncPushSetting> Rep { get; }
    protected ILogger<BaseEsSyncPushService<TLocalObject>> Logger { get; }
    /// <summary>
    /// 设置编码
    /// </summary>
    public string SettingNumber { get; protected set; }
    /// <summary>
    /// ES 单据类型
    /// </summary>
    public string EsType { get; protected set; }
    #endregion

    #region 子类实现
    /// <summary>
    /// 推送数据的查询与回写
    /// </summary>
    protected abstract BasePushHandle<TLocalObject> GetPushQuery();

    /// <summary>
    /// 保存到外部系统（一张单据的全部推送对象）
    /// </summary>
    protected abstract Task<EsSyncPushResult> SaveEsObject(EsSyncPushSetting pushSetting, List<Dictionary<string, object>> pushObjects, SysUser createUser);

    /// <summary>
    /// 设置推送对象：按设置明细取本地数据的属性路径（如 Entry_Material.EsNumber），为空时取默认值
    /// </summary>
    protected virtual Task AfterSetPushObject(EsSyncPushSetting pushSetting, TLocalObject localObject, Dictionary<string, object> pushObject)
    {
        // Entries are applied in Seq order as loaded by GetPushSetting, so a later entry for the
        // same external field overwrites an earlier one.
        foreach (var entry in pushSetting.Entries ?? new List<EsSyncPushSettingEntry>())
        {
            var value = string.IsNullOrEmpty(entry.LocalFieldName) ? null : GetPathValue(localObject, entry.LocalFieldName);
            // The default is used only when the path yields null, and an empty DefaultValue leaves
            // the field null. Defaults stay strings, so "1" is stored in the push object as text.
            pushObject[entry.EsFieldName] = value ?? (string.IsNullOrEmpty(entry.DefaultValue) ? null : entry.DefaultValue);
        }
        return Task.CompletedTask;
    }

    /// <summary>
    /// 保存前调整一张单据的全部推送对象
    /// </summary>
    protected virtual Task BeforeSaveEsObject(EsSyncPushSetting pushSetting, List<TLocalObject> localObjects, List<Dictionary<string, object>> pushObjects)
    {
        return Task.CompletedTask;
    }
    #endregion

    #region 推送
    /// <summary>
    /// 推送上一次推送时间之后的单据
    /// </summary>
    public async Task<List<EsSyncHandleResult>> PushByLastPushTime()
    {
        // 推送前记下时间；从上一次推送时间前 10 分钟开始，重叠的单据已推送过的不会再被查出
        var nowDate = DateTime.Now;
        var setting = await GetPushSetting();
        // With no last push time, a fixed start is used. Either way the window opens ten minutes
        // earlier, so a last push at 10:00 gives a window starting at 09:50.
        var beginTime = (setting.LastPushTime ?? new DateTime(2022, 1, 1)).AddMinutes(-10);
        WriteLog($"开始推送，最后推送时间：{setting.LastPushTime}，调整为 {beginTime} 后进行处理");
        // No end time and no bill numbers are passed, so everything after beginTime is pushed, and
        // the flag update is told the push runs by last push time.
        var results = await PushInner(beginTime, null, null, true);

        // The setting is read again so that the time update starts from the row as currently
        // stored, not from the copy loaded before the push.
        setting = await Rep.GetFirstAsync(u => u.Id == setting.Id);
        setting.LastPushTime = nowDate;
        await Rep.UpdateAsync(setting);
        WriteLog($"结束推送，更新推送时间：{nowDate}");
        return results;
    }

    /// <summary>
    /// 按时间区间或单号推送
    /// </summary>
    public Task<List<EsSyncHandleResult>> Push(DateTime? queryBeginTime = null, DateTime? queryEndTime = null, IList<string>? queryBillNos = null)
    {
        return PushInner(queryBeginTime, queryEndTime, queryBillNos, false);
    }

    protected async Task<List<EsSyncHandleResult>> PushInner(DateTime? queryBeginTime, DateTime? queryEndTime, IList<string>? queryBillNos, bool isByLastPushTime)
    {
        WriteLog($"推送区间：{queryBeginTime}->{queryEndTime}, queryBillNos: {string.Join(",", queryBillNos ?? new List<string>())}");
        var setting = await GetPushSetting();
        var pushQuery = GetPushQuery();
        // A null query result is treated as no data.
        var localObjects = await pushQuery.QueryLocalObject(queryBeginTime, queryEndTime, queryBillNos) ?? new List<TLocalObject>();

        var results = new List<EsSyncHandleResult>();
        // 同一张单据的数据一起推送
        foreach (var bill in localObjects.GroupBy(u => u.BillId ?? u.BillNo).Select(u => u.ToList()))
        {
            // Rows are grouped by BillId, or by BillNo when BillId is null; the first row supplies
            // the bill number and the creating user for the whole group.
            var billNo = bill[0].BillNo;
            var pushObjects = new List<Dictionary<string, object>>();
            EsSyncPushResult pushResult;
            // Any error while mapping, adjusting or saving becomes a failed result whose Param
            // holds the objects mapped so far, so later bills are still pushed.
            try
            {
                foreach (var localObject in bill)
                {
                    var pushObject = new Dictionary<string, object>();
                    await AfterSetPushObject(setting, localObject, pushObject);
                    pushObjects.Add(pushObject);
                }
                await BeforeSaveEsObject(setting, bill, pushObjects);
                pushResult = await SaveEsObject(setting, pushObjects, bill[0].CreateUser);
            }
            catch (Exception ex)
            {
                WriteLog($"单据：{billNo} 推送异常：{ex.Message}，{ex.StackTrace}");
                pushResult = new EsSyncPushResult
                {
                    IsSuccess = false,
                    BizKey = setting.EsBizKey,
                    Param = JsonConvert.SerializeObject(pushObjects),
                    Message = ex.Message,
                };
            }

            var message = pushResult.IsSuccess
                ? $"单据：{billNo} 推送成功[{pushResult.TargetBillNo}]"
                : $"单据：{billNo} 推送失败：{pushResult.Message}";
            // Failures are logged and flagged the same way as successes; UpdateFlag receives the
            // result and the push mode.
            await WritePushLog(setting, billNo, pushResult, message, bill[0].CreateUser);
            await pushQuery.UpdateFlag(bill, pushResult, isByLastPushTime);
            // A BizKey from the external result takes precedence over the setting's.
            results.Add(new EsSyncHandleResult(SettingNumber, pushResult.BizKey ?? setting.EsBizKey, billNo, pushResult.TargetBillNo,
                pushResult.IsSuccess ? EsSyncHandleStatus.Success : EsSyncHandleStatus.Fail, message));
        }

        // 指定的单号没有查出待推送数据（不存在、未审核或已推送）
        foreach (var billNo in (queryBillNos ?? new List<string>()).Where(u => localObjects.All(o => o.BillNo != u)))
        {
            // A requested number counts as found only when a queried row's BillNo equals it
            // exactly, so "so-1" does not match "SO-1".
            results.Add(new EsSyncHandleResult(SettingNumber, setting.EsBizKey, billNo, "", EsSyncHandleStatus.Fail,
                $"单据：{billNo} 没有需要推送的数据"));
        }
        WriteLog(string.Join("\r\n", results.Select(u => u.Message)));
        return results;
    }
    #endregion

    /// <summary>
    /// 推送设置及其明细；没有时按服务的命名新建
    /// </summary>
    protected async Task<EsSyncPushSetting> GetPushSetting()
    {
        // A missing setting is inserted with this service's number and type, an empty name and the
        // fixed default start time, and it starts out with no entries.
        var setting = await Rep.GetFirstAsync(u => u.Number == SettingNumber);
        if (setting == null)
        {
            setting = new EsSyncPushSetting
            {
                Number = SettingNumber,
                Name = "",
                EsType = EsType,
                LastPushTime = new DateTime(2022, 1, 1)
            };
            await Rep.InsertAsync(setting);
        }
        // Entries are matched to the setting by Id and sorted by Seq, and they are reloaded on
        // every call.
        setting.Entries = await Rep.Context.Queryable<EsSyncPushSettingEntry>().Where(u => u.Id == setting.Id).OrderBy(u => u.Seq).ToListAsync();
        return setting;
    }

    /// <summary>
    /// 属性路径的值，如 "Entry_Material.EsNumber"；中途为空时为 null
    /// </summary>
    protected static object GetPathValue(object source, string path)
    {
        // The source is checked for null before each step, so a null reached midway stops the
        // walk, and a null from the last step is returned as is.
        foreach (var name in path.Split('.'))
        {
            if (source == null) return null;
            source = EsPropertyHelper.Value(source, name);
        }
        return source;
    }

    private async Task WritePushLog(EsSyncPushSetting setting, string billNo, EsSyncPushResult pushResult, string message, SysUser createUser)
    {
        // The bill's first-row CreateUser fills the creator fields, and a null user leaves both
        // fields null.
        var log = new EsSyncPushLog
        {
            Number = SettingNumber,
            EsType = EsType,
            BizKey = pushResult.BizKey ?? setting.EsBizKey,
            BillNo = billNo,
            TargetBillId = pushResult.TargetId,
            TargetBillNo = pushResult.TargetBillNo,
            IsSuccess = pushResult.IsSuccess,
            Message = message,
            Param = pushResult.Param,
            Result = pushResult.Result,
            CreateUserId = createUser?.Id,
            CreateUserName = createUser?.RealName,
        };
        // 日志用独立的上下文写入
        await ServiceProvider.GetRequiredService<SqlSugarRepository<EsSyncPushLog>>().CopyNew().InsertAsync(log);
    }

    protected void WriteLog(string message)
    {
        // Each log line carries the time, external type, setting number and managed thread id, so
        // concurrent pushes can be told apart.
        Logger?.LogInformation($"{DateTime.Now:yyyy/MM/dd HH:mm:ss} 推送-->{EsType}[{SettingNumber}]: 线程Id: {Environment.CurrentManagedThreadId}, {message}");
    }
}
