/*
 * Adapts the outbound-notice pull service to one K3Cloud bill kind, registered under the name
 * "K3Cloud:SubPickMtrl". It only overrides base-class hooks: matching local entries by FEntryID,
 * naming the bill number fields, fixing the query time fields and returning a fixed bill type
 * code.
 */
using Furion.DependencyInjection;
using Microsoft.Extensions.DependencyInjection;
using Lanvirex.Core.Entity;

namespace Lanvirex.Application.ExternalSystem.K3Cloud.Pull;

/// <summary>
/// 委外领料单拉取（通用）
/// </summary>
[Injection(Named = "K3Cloud:SubPickMtrl")]
public class K3CloudSubPickMtrlPullService : K3CloudStkOutNoticePullService
{
    public K3CloudSubPickMtrlPullService(
        IServiceScopeFactory scopeFactory,
        IServiceProvider serviceProvider) : base(scopeFactory, serviceProvider)
    {
    }

    /// <summary>
    /// 获取已存在的明细对象（委外领料单使用EntryID匹配）
    /// </summary>
    /// <param name="localDetailObjects">本地明细对象列表</param>
    /// <param name="esBillRow">ES单据行</param>
    /// <returns>匹配的明细对象或null</returns>
    protected override Task<StkOutNoticeEntry> GetExistLocalDetailObject(
        IList<StkOutNoticeEntry> localDetailObjects,
        Dictionary<string, object> esBillRow)
    {
        // A local entry matches when its EsEntryId equals FEntryID as text, and a null FEntryID
        // compares as an empty string. A missing FEntryID key throws, and no match yields null.
        return Task.FromResult(localDetailObjects.FirstOrDefault((u) => u.EsEntryId == (esBillRow["FEntryID"]?.ToString() ?? "")));
    }

    /// <summary>
    /// The remote query and rows both use FBillNo, and the local side stores that value in
    /// EsBillNo. The pull setting is ignored.
    /// </summary>
    protected override string GetEsObjectBillNoField()=>"FBillNo";
    protected override string GetLocalObjectBillNoField()=>"EsBillNo";
    protected override string GetQueryBillNoField(EsSyncPullSetting pullSetting)=>"FBillNo";

    /// <summary>
    /// 获取查询时间字段（委外领料单固定为FModifyDate和FApproveDate）
    /// </summary>
    /// <param name="pullSetting">拉取配置</param>
    /// <returns>时间字段列表</returns>
    protected override List<string> GetQueryTimeFields(EsSyncPullSetting pullSetting)
    {
        // 委外领料单固定查询修改日期和审核日期，不允许自定义
        return new List<string> { "FModifyDate", "FApproveDate" };
    }

    /// <summary>
    /// Every row gets the same code, and esBillRow is never read.
    /// </summary>
    protected override string GetBillTypeNumber(Dictionary<string, object> esBillRow)
    {
        return "WWLLD";//委外领料单
    }
}
