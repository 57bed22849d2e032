/*
 * Pulls K3Cloud materials into BdMaterial under the service name K3Cloud:BdMaterial. Rows are
 * matched by FNumber against the local EsNumber, and time ranges filter on FApproveDate.
 * FForbidStatus is always requested so the forbid flag can be set.
 */
namespace Lanvirex.Application.ExternalSystem.K3Cloud.Pull;

/// <summary>
/// 金蝶云物料同步拉取服务类：单据拉取时按物料编码（本地 EsNumber）取物料，本地没有时经此拉取
/// </summary>
[Injection(Named = "K3Cloud:BdMaterial")]
public class K3CloudBdMaterialPullService : K3CloudBasePullService<BdMaterial, object>
{
    public K3CloudBdMaterialPullService(IServiceScopeFactory scopeFactory, IServiceProvider serviceProvider) : base(scopeFactory, serviceProvider)
    {
    }

    /// <summary>
    /// 按金蝶物料编码拉取
    /// </summary>
    public Task<List<EsSyncHandleResult>> Pull(List<string> esNumbers)
    {
        // The numbers are sent as bill numbers, so each becomes an Equals filter on FNumber.
        return Pull(queryBillNos: esNumbers);
    }

    protected override Task<object> GetExistLocalDetailObject(IList<object> localDetailObjects, Dictionary<string, object> esBillRow)
    {
        // Always null: materials are pulled without detail rows.
        return Task.FromResult<object>(default);
    }

    protected override string GetEsObjectBillNoField()
    {
        return "FNumber";
    }

    protected override string GetLocalObjectBillNoField()
    {
        return nameof(BdMaterial.EsNumber);
    }

    protected override List<string> GetQueryTimeFields(EsSyncPullSetting pullSetting)
    {
        return new List<string> { "FApproveDate" };
    }

    protected override List<string> GetQueryFieldKeys(EsSyncPullSetting pullSetting)
    {
        // FForbidStatus is added here so that the indexer read in OnLocalObjectMapped finds the
        // key.
        return base.GetQueryFieldKeys(pullSetting).Append("FForbidStatus").Distinct().ToList();
    }

    protected override async Task OnLocalObjectMapped(BdMaterial localObject, List<Dictionary<string, object>> esBillRows, bool isAdd)
    {
        await base.OnLocalObjectMapped(localObject, esBillRows, isAdd);
        // Only the first row of the group is read.
        var esBillRow = esBillRows[0];
        // A null FNumber stores an empty EsNumber. A status of B marks the material forbidden, and
        // any other value enables it.
        localObject.EsNumber = esBillRow["FNumber"]?.ToString() ?? "";
        // 禁用状态
        localObject.IsForbid = (esBillRow["FForbidStatus"]?.ToString() ?? "") == "B";
    }
}
