using Furion.DependencyInjection;
using Microsoft.Extensions.DependencyInjection;
using Lanvirex.Core.Entity;


namespace Lanvirex.Application.ExternalSystem.K3Cloud.Pull;


/// <summary>
/// 调拨申请单拉取
/// </summary>
[Injection(Named = "K3Cloud:StkTransferApply")]
public class K3CloudStkTransferApplyPullService : K3CloudStkTransferNoticePullService
{
    /// <summary>
    /// 创建K3Cloud库存转移申请单拉取服务
    /// </summary>
    /// <param name="scopeFactory">服务域工厂</param>
    /// <param name="serviceProvider">服务提供者</param>
    public K3CloudStkTransferApplyPullService(
        IServiceScopeFactory scopeFactory,
        IServiceProvider serviceProvider) : base(scopeFactory, serviceProvider)
    {
    }

    /// <summary>
    /// 获取已存在的明细对象（调拨申请单使用EntryID匹配）
    /// </summary>
    /// <param name="localDetailObjects">本地明细对象列表</param>
    /// <param name="esBillRow">ES单据行</param>
    /// <returns>匹配的明细对象或null</returns>
    protected override Task<StkTransferNoticeEntry> GetExistLocalDetailObject(
        IList<StkTransferNoticeEntry> localDetailObjects,
        Dictionary<string, object> esBillRow)
    {
        // A null FEntryID becomes an empty string, so it only matches a local entry whose
        // EsEntryId is also empty. The indexer throws if the row has no FEntryID key. When several
        // entries share an ID, only the first is returned.
        return Task.FromResult(localDetailObjects.FirstOrDefault((u) => u.EsEntryId == (esBillRow["FEntryID"]?.ToString() ?? "")));
    }

    /// <summary>
    /// 获取ES单据编号字段（调拨申请单使用FBillNo）
    /// </summary>
    /// <returns>字段名</returns>
    protected override string GetEsObjectBillNoField() => "FBillNo";

    /// <summary>
    /// 获取本地对象单据编号字段（调拨申请单使用EsBillNo）
    /// </summary>
    /// <returns>字段名</returns>
    protected override string GetLocalObjectBillNoField() => "EsBillNo";

    /// <summary>
    /// 获取查询单据编号字段（调拨申请单固定为FBillNo）
    /// </summary>
    /// <param name="pullSetting">拉取配置</param>
    /// <returns>字段名</returns>
    protected override string GetQueryBillNoField(EsSyncPullSetting pullSetting)
    {
        // The pull setting is ignored here. Bill-number queries for this document always search
        // FBillNo, whatever is configured.
        return "FBillNo";
    }

    /// <summary>
    /// 获取查询时间字段（调拨申请单固定为FModifyDate和FApproveDate）
    /// </summary>
    /// <param name="pullSetting">拉取配置</param>
    /// <returns>时间字段列表</returns>
    protected override List<string> GetQueryTimeFields(EsSyncPullSetting pullSetting)
    {
        // 调拨申请单固定查询修改日期和审核日期，不允许自定义
        return new List<string> { "FModifyDate", "FApproveDate" };
    }

    /// <summary>
    /// 获取单据类型编码（调拨申请单固定为DBSQD）
    /// </summary>
    /// <param name="esBillRow">ES单据行数据</param>
    /// <returns>单据类型编码</returns>
    protected override string GetBillTypeNumber(Dictionary<string, object> esBillRow)
    {
        // Every pulled row gets this same code regardless of its contents, so the row data never
        // changes the local bill type.
        return "DBSQD"; // 调拨申请单固定类型编码
    }
}
