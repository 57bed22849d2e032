/*
 * Base for pushing local records to Kingdee as one bill. SaveEsObject picks a client for the
 * creating user, or the default client, optionally merges rows that differ only in quantity, and
 * builds a SaveBillParam targeting the push setting's EsBizKey form. It then lets subclasses
 * adjust the parameter in BeforeCloudSaveBill and saves. When auto-audit is off it can submit the
 * saved bills as a separate step. The commit results of all steps are folded into one
 * EsSyncPushResult with the target ids and bill numbers.
 */
using Admin.NET.Core;
using Lanvirex.Application.Adapter.K3Cloud.ApiClient.Param;
using Lanvirex.Application.ExternalSystem;
using Lanvirex.Application.ExternalSystem.Dto;
using Lanvirex.Core.Entity;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;

namespace Lanvirex.Application.Adapter.K3Cloud;

/// <summary>
/// 推送到金蝶云星空：推送对象为一条分录（表头字段 "FDate"，分录字段 "[FEntity].FQty"），一张单据的推送对象保存为推送设置
/// 表单（EsBizKey）的一张单据；RuleId 与 SourceFormId 不为空时按转换规则关联源单
/// </summary>
/// <typeparam name="TLocalObject"></typeparam>
public abstract class K3CloudBasePushService<TLocalObject> : BaseEsSyncPushService<TLocalObject>
    where TLocalObject : EsBasePush
{
    protected K3CloudBasePushService(IServiceScopeFactory scopeFactory, IServiceProvider serviceProvider)
        : base(scopeFactory, serviceProvider)
    {
        // GetService gives null when K3CloudInterface is not registered.
        K3CloudInterface = serviceProvider.GetService<K3CloudInterface>();
    }

    /// <summary>
    /// 金蝶云接口
    /// </summary>
    protected K3CloudInterface K3CloudInterface { get; }

    /// <summary>
    /// 转换规则
    /// </summary>
    protected virtual string RuleId => "";

    /// <summary>
    /// 源单表单
    /// </summary>
    protected virtual string SourceFormId => "";

    /// <summary>
    /// 推送前合并除数量外相同的推送对象（数量相加）
    /// </summary>
    protected virtual bool IsSumQtyToBeforePush => true;

    /// <summary>
    /// 保存后自动提交并审核
    /// </summary>
    protected virtual bool IsAutoAudit => true;

    /// <summary>
    /// 不自动审核时，保存后只提交
    /// </summary>
    protected virtual bool IsAutoAuditToSubmit => false;

    /// <summary>
    /// Failure is reported through IsSuccess and Message, taken from the save, or from the submit
    /// when that step fails.
    /// </summary>
    protected override async Task<EsSyncPushResult> SaveEsObject(EsSyncPushSetting pushSetting, List<Dictionary<string, object>> pushObjects, SysUser createUser)
    {
        var client = createUser == null ? K3CloudInterface.GetK3CloudClient() : K3CloudInterface.GetK3CloudClient(createUser);
        // Rows are copied into new dictionaries with dynamic values, so changes to Data in
        // BeforeCloudSaveBill do not alter the dictionaries in pushObjects.
        var saveParam = new SaveBillParam
        {
            SourceFormId = SourceFormId,
            TargetFormId = pushSetting.EsBizKey,
            RuleId = RuleId,
            Data = (IsSumQtyToBeforePush ? SumQty(pushObjects) : pushObjects)
                .Select(u => u.ToDictionary(v => v.Key, v => (dynamic)v.Value)).ToList(),
        };
        BeforeCloudSaveBill(pushSetting, pushObjects, createUser, saveParam, client);

        // IsAutoAudit is handed to SaveBill itself; the separate submit below runs only when it is
        // false.
        var saveResult = await client.SaveBill(saveParam, IsAutoAudit);
        var commitResults = saveResult.CommitResults;
        // Submit runs only after a successful save, with auto-audit off and IsAutoAuditToSubmit
        // on.
        if (saveResult.IsSuccess && !IsAutoAudit && IsAutoAuditToSubmit)
        {
            // The ids are the distinct target bill ids of every commit result; a result with null
            // TargetInfos contributes none.
            var ids = commitResults.SelectMany(u => u.TargetInfos ?? new()).Select(u => u.TargetFid.ToString()).Distinct().ToList();
            var submit = client.WebApiClient.Submit(saveParam.TargetFormId, new SubmitParam { Ids = ids });
            // The submit result is appended so its raw text and targets appear in the push result.
            // A failed submit turns the whole result into a failure with the submit's message,
            // while the saved bills' ids are still reported.
            commitResults = commitResults.Append(submit).ToList();
            if (!submit.IsSuccess) saveResult = SaveBillResult.Fail(submit.Message, commitResults);
        }

        // Targets with TargetFid 0 are dropped. Ids and bill numbers are joined without
        // duplicates, so two rows saved into bill 100 give TargetId "100".
        var targets = commitResults.SelectMany(u => u.TargetInfos ?? new()).Where(u => u.TargetFid != 0).ToList();
        return new EsSyncPushResult
        {
            IsSuccess = saveResult.IsSuccess,
            BizKey = pushSetting.EsBizKey,
            Param = JsonConvert.SerializeObject(saveParam),
            Result = string.Join("\r\n", commitResults.Select(u => u.RawResult)),
            Message = saveResult.Message,
            TargetId = string.Join(",", targets.Select(u => u.TargetFid).Distinct()),
            TargetBillNo = string.Join(",", targets.Select(u => u.TargetBillNo).Distinct()),
        };
    }

    /// <summary>
    /// 保存前调整保存参数
    /// </summary>
    protected virtual void BeforeCloudSaveBill(EsSyncPushSetting pushSetting, List<Dictionary<string, object>> pushObjects, SysUser createUser,
        SaveBillParam saveParam, K3CloudClient client)
    {
    }

    /// <summary>
    /// 合并除数量字段（以 Qty 结尾）外都相同的推送对象，数量相加
    /// </summary>
    private static List<Dictionary<string, object>> SumQty(List<Dictionary<string, object>> pushObjects)
    {
        // Any key ending in Qty, ignoring case, counts as a quantity, such as FQty or
        // "[FEntity].FQty".
        static bool IsQty(string key) => key.EndsWith("Qty", StringComparison.OrdinalIgnoreCase);
        // Rows are grouped by the JSON of their non-quantity pairs sorted ordinally by key. Key
        // order therefore does not matter, but value types do: 1 and "1" serialize differently.
        return pushObjects
            .GroupBy(u => JsonConvert.SerializeObject(u.Where(v => !IsQty(v.Key)).OrderBy(v => v.Key, StringComparer.Ordinal)))
            .Select(g =>
            {
                // The first row of each group supplies the non-quantity values and the set of
                // quantity keys. A quantity key present only in other rows of the group is
                // dropped.
                var merged = new Dictionary<string, object>(g.First());
                // The keys are copied to a list before merged is written. Each quantity becomes
                // the decimal sum over the group, with a missing or null value counting as 0; for
                // example, FQty 2 and 3 merge to 5.
                foreach (var key in merged.Keys.Where(IsQty).ToList())
                    merged[key] = g.Sum(u => Convert.ToDecimal(u.GetValueOrDefault(key) ?? 0m));
                return merged;
            }).ToList();
    }
}
