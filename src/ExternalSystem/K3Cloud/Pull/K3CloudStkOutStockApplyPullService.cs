/*
 * Maps approved outbound-request bills from the external system into local StkOutNotice headers
 * and StkOutNoticeEntry lines, reusing the parent notice pull flow and overriding only its hooks.
 * BeforeEsQuery shapes the remote query, and GetQueryFieldKeys aliases the columns that the two
 * mapping hooks later read. GetExistLocalDetailObject pairs incoming rows with stored lines by
 * entry id. Header mapping resolves warehouse and department and translates the combo code through
 * the OutboundType dictionary before the base mapping runs.
 */
using Admin.NET.Core;
using Lanvirex.Application.Adapter.K3Cloud;
using Lanvirex.Core.Entity;
using Furion.DependencyInjection;
using Microsoft.Extensions.DependencyInjection;

namespace Lanvirex.Application.ExternalSystem.K3Cloud.Pull;
/// <summary>
/// 金蝶云星空出库申请单同步
/// </summary>
[Injection(Named = "K3Cloud:StkOutStockApply")]
public class K3CloudStkOutStockApplyPullService : K3CloudStkOutNoticePullService
{
    /// <summary>
    /// Resolved from the provider in the constructor rather than injected; used only for the
    /// dictionary lookup during header mapping.
    /// </summary>
    private readonly SqlSugarRepository<SysDictType> _sysDictReq;
    public K3CloudStkOutStockApplyPullService(IServiceScopeFactory scopeFactory, IServiceProvider serviceProvider) : base(scopeFactory, serviceProvider)
    {
        _sysDictReq = serviceProvider.GetService<SqlSugarRepository<SysDictType>>();
    }

    protected override Task<StkOutNoticeEntry> GetExistLocalDetailObject(IList<StkOutNoticeEntry> localDetailObjects, Dictionary<string, dynamic> esBillRow)
    {
        // A null FEntryID becomes an empty string, so that row can only match a stored line whose
        // EsEntryId is also empty; among several matches the first wins.
        return Task.FromResult(localDetailObjects.FirstOrDefault(u =>u.EsEntryId == (esBillRow["FEntryID"]?.ToString() ?? "")));
    }
    protected override string GetEsObjectBillNoField()
    {
        return "FBillNo";
    }

    protected override string GetLocalObjectBillNoField()
    {
        return "EsBillNo";
    }
    protected override string GetQueryBillNoField(EsSyncPullSetting pullSetting)
    {
        return "FBillNo";
    }
    protected override List<string> GetQueryTimeFields(EsSyncPullSetting pullSetting)
    {
        return new List<string> { "FApproveDate"};
    }

    protected override string GetBillTypeNumber(Dictionary<string, dynamic> esBillRow)
    {
        // The bill type is fixed for every row; esBillRow is ignored.
        return "QTCKSQ";
    }
    protected override List<string> GetQueryFieldKeys(EsSyncPullSetting pullSetting)
    {
        // Each alias is a key the mapping hooks read, such as FMaterialIDNumber; renaming an alias
        // without its reader makes the dictionary indexer throw.
        return new List<string> { "FID AS FID", "FBillNo", "FCreateDate", "FStockOrgIdEntry.FNumber AS FStockOrgIdEntryNumber", "FNote", "FEntity_FEntryID AS FEntryID", "FEntity_FSEQ AS FEntrySeq", "FMaterialID.FNumber AS FMaterialIDNumber", "FLot.FNumber AS FLot_TEXT", "FStockID", "FQty", "FUnitID.FNumber AS FUnitIDNumber", "FOwnerID.FNumber AS FOwnerIDNumber", "F_PBGK_Combo", "FDeptId", "FBizType", "F_PBGK_Base1.FName AS F_PBGK_Base1Name", "F_PBGK_Base1.FStaffNumber AS F_PBGK_Base1StaffNumber" };
    }
    protected override void BeforeEsQuery(EsSyncPullSetting pullSetting, QueryBillParam queryBillParam)
    {
        // Base filters come first; the ones below are appended to the same list.
        base.BeforeEsQuery(pullSetting, queryBillParam);
        AddOrgQueryBillParam(pullSetting,queryBillParam,"FStockOrgIdEntry.FNumber");
        queryBillParam.Filters.Add(new QueryFilter("FDocumentStatus", QueryType.Equals, "C"));
        // Rows whose stock number contains any of these three substrings are excluded, one
        // NotContains filter per substring.
        queryBillParam.Filters.Add(new QueryFilter("FStockId.FNumber", QueryType.NotContains, "2D1"));
        queryBillParam.Filters.Add(new QueryFilter("FStockId.FNumber", QueryType.NotContains, "8D1"));
        queryBillParam.Filters.Add(new QueryFilter("FStockId.FNumber", QueryType.NotContains, "STS"));
    }
    protected override async Task OnLocalObjectMapped(StkOutNotice localObject, List<Dictionary<string, dynamic>> esBillRows, bool isAdd)
    {
        // Header values come from the first row only, so esBillRows must be non-empty.
        var esBillRow = esBillRows[0];
        // An unresolved warehouse or department becomes 0, and CustomerId is cleared on both adds
        // and updates.
        localObject.WarehouseId = (await GetLocalObjectOrPull<BdWarehouse>(EsType, nameof(BdWarehouse), esBillRow["FStockOrgIdEntryNumber"]?.ToString() ?? ""))?.Id ?? 0;
        localObject.CustomerId = null;
        localObject.DepartmentId = (await GetLocalObjectOrPull<BdDepartment>(EsType, nameof(BdDepartment), esBillRow["FDeptId"]?.ToString() ?? ""))?.Id ?? 0;
        localObject.Date = Convert.ToDateTime(esBillRow["FCreateDate"]).Date;
        localObject.EsBillNo = esBillRow["FBillNo"]?.ToString() ?? "";
        localObject.EsId = esBillRow["FID"]?.ToString() ?? "";
        localObject.Memo = esBillRow["FNote"]?.ToString() ?? "";
        // Requires both the OutboundType type and its data row to be enabled; the cast to object
        // keeps dynamic dispatch out of the query expression, which expression trees do not allow.
        var dictData = await _sysDictReq.Context.Queryable(_sysDictReq.AsQueryable()
            .LeftJoin<SysDictData>((t, d) => t.Id == d.DictTypeId)
            .Where((t, d) => t.Code == "OutboundType")
            .Where((t, d) => d.Status == StatusEnum.Enable)
            .Where((t, d) => t.Status == StatusEnum.Enable)
            .Where((t, d) => d.Code == ((object)esBillRow["F_PBGK_Combo"]).ToString())
            .Select((t, d) => (object)new { d.Value, d.Code, d.Name })).FirstAsync();
        // With no matching entry, PBgkCombo keeps whatever value it already had.
        if (dictData != null)
        {
            localObject.PBgkCombo = dictData.ToDictionary()["Name"]?.ToString() ?? "";
        }
        localObject.PBgkBase1Name = esBillRow["F_PBGK_Base1Name"]?.ToString() ?? "";
        localObject.PBgkBase1StaffNumber = esBillRow["F_PBGK_Base1StaffNumber"]?.ToString() ?? "";
        // Base mapping runs after these assignments, so any field it also sets ends with the base
        // value.
        await base.OnLocalObjectMapped(localObject, esBillRows, isAdd);
    }

    protected override async Task OnLocalDetailObjectMapped(StkOutNoticeEntry localDetailObject, Dictionary<string, dynamic> esBillRow)
    {
        // Convert throws if FEntrySeq or FQty is not numeric.
        localDetailObject.Seq = Convert.ToInt32(esBillRow["FEntrySeq"]);
        localDetailObject.EsEntryId = esBillRow["FEntryID"]?.ToString() ?? "";
        localDetailObject.MaterialId = (await GetLocalObjectOrPull<BdMaterial>(EsType, nameof(BdMaterial), esBillRow["FMaterialIDNumber"]?.ToString() ?? ""))?.Id ?? 0;
        localDetailObject.BatchNo = esBillRow["FLot_TEXT"]?.ToString() ?? "";
        // Production and expiry dates are always cleared for these lines.
        localDetailObject.ProduceDate = null;
        localDetailObject.ExpiryDate = null;
        // Unlike the other lookups, an unresolved area leaves WhAreaId null instead of 0.
        localDetailObject.WhAreaId = (await GetLocalObjectOrPull<BdWhArea>(EsType, nameof(BdWhArea), esBillRow["FStockID"]?.ToString() ?? ""))?.Id;
        localDetailObject.Qty = Convert.ToDecimal(esBillRow["FQty"]);
        localDetailObject.UnitId = (await GetLocalObjectOrPull<BdUnit>(EsType, nameof(BdUnit), esBillRow["FUnitIDNumber"]?.ToString() ?? ""))?.Id ?? 0;
        localDetailObject.OwnerId = (await GetLocalObjectOrPull<BdOwner>(EsType, nameof(BdOwner), esBillRow["FOwnerIDNumber"]?.ToString() ?? ""))?.Id ?? 0;
        await base.OnLocalDetailObjectMapped(localDetailObject, esBillRow);
    }
}
