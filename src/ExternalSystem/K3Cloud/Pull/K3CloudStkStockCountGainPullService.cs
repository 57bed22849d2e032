/*
 * Pulls stock-count gain bills from K3Cloud into local StkAdjustment headers and
 * StkAdjustmentEntry rows by overriding hooks of K3CloudStkAdjustmentPullService. BeforeEsQuery
 * narrows the query by organization and document status. GetQueryFieldKeys names the columns, and
 * their aliases become the keys of each esBillRow. The two Mapped hooks copy those values and turn
 * master-data numbers into local ids through GetLocalObjectOrPull. Existing entries are matched by
 * the K3Cloud entry id, and each mapping hook calls its base version last.
 */
using Admin.NET.Core;
using Admin.NET.Core.Service;
using Furion.DependencyInjection;
using Mapster;
using Microsoft.Extensions.DependencyInjection;
using Lanvirex.Application.Adapter.K3Cloud;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;
using NewLife;
using SqlSugar;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Lanvirex.Application.ExternalSystem.K3Cloud.Pull;

/// <summary>
/// Registered under the name K3Cloud:StkStockCountGain so that a caller can select this pull
/// service by that key.
/// </summary>
[Injection(Named = "K3Cloud:StkStockCountGain")]
public class K3CloudStkStockCountGainPullService : K3CloudStkAdjustmentPullService
{
    public K3CloudStkStockCountGainPullService(IServiceScopeFactory scopeFactory, IServiceProvider serviceProvider) : base(scopeFactory, serviceProvider)
    {
    }

    /// <summary>
    /// Compares EsEntryId with the row's FEntryID as a string, and a null FEntryID compares as the
    /// empty string; when nothing matches, FirstOrDefault yields null.
    /// </summary>
    protected override Task<StkAdjustmentEntry> GetExistLocalDetailObject(IList<StkAdjustmentEntry> localDetailObjects, Dictionary<string, object> esBillRow)
    {
        return Task.FromResult(localDetailObjects.FirstOrDefault(u => u.EsEntryId == (esBillRow["FEntryID"]?.ToString() ?? "")));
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
        return new List<string>() { "FApproveDate" };
    }

    /// <summary>
    /// These bills carry no bill type, so every row reports the empty string.
    /// </summary>
    protected override string GetBillTypeNumber(Dictionary<string, object> esBillRow)
    {
        return "";
    }

    protected override List<string> GetQueryFieldKeys(EsSyncPullSetting pullSetting)
    {
        // The name after AS is the dictionary key the mapping hooks read, e.g. FMaterialId.FNumber
        // arrives as esBillRow["FMaterialIdNumber"]; FStockID and FBaseGainQty have no alias and
        // are read under their own names.
        return new List<string>() { "FID AS FID", "FBillNo", "FCreateDate", "FStockOrgIdEntry.FNumber AS FStockOrgIdEntryNumber", "FNote", "FBillEntry_FEntryID AS FEntryID", "FBillEntry_FSeq AS FEntrySeq", "FMaterialId.FNumber AS FMaterialIdNumber", "FLot.FNumber AS FLot_TEXT", "FStockID", "FBaseGainQty", "FUnitID.FNumber AS FUnitIDNumber", "FOwnerID.FNumber AS FOwnerIDNumber" };
    }

    protected override void BeforeEsQuery(EsSyncPullSetting pullSetting, QueryBillParam queryBillParam)
    {
        // The base filters go in first, and this service then appends an entry-level organization
        // filter and the status filter.
        base.BeforeEsQuery(pullSetting, queryBillParam);

        // Add the FStockOrgIdEntry.FNumber filter
        AddOrgQueryBillParam(pullSetting, queryBillParam, "FStockOrgIdEntry.FNumber");

        // Add the FDocumentStatus filter
        queryBillParam.Filters.Add(new QueryFilter("FDocumentStatus", QueryType.Equals, "C"));
    }

    protected override async Task OnLocalObjectMapped(StkAdjustment localObject, List<Dictionary<string, object>> esBillRows, bool isAdd)
    {
        // Header values come from the first row only, so an empty list throws
        // ArgumentOutOfRangeException.
        var esBillRow = esBillRows[0];

        // The warehouse is resolved from the stock organization number, and a lookup that returns
        // null stores 0.
        localObject.WarehouseId = (await GetLocalObjectOrPull<BdWarehouse>(EsType, nameof(BdWarehouse), esBillRow["FStockOrgIdEntryNumber"]?.ToString() ?? ""))?.Id ?? 0;
        localObject.DepartmentId = null;
        // Drops the time of day, so a create time of 14:30 becomes midnight of the same day; a
        // null value gives DateTime.MinValue.
        localObject.Date = Convert.ToDateTime(esBillRow["FCreateDate"]).Date;
        localObject.EsBillNo = esBillRow["FBillNo"]?.ToString() ?? "";
        localObject.EsId = esBillRow["FID"]?.ToString() ?? "";
        localObject.Memo = esBillRow["FNote"]?.ToString() ?? "";

        await base.OnLocalObjectMapped(localObject, esBillRows, isAdd);
    }

    protected override async Task OnLocalDetailObjectMapped(StkAdjustmentEntry localDetailObject, Dictionary<string, object> esBillRow)
    {
        // Convert.ToInt32 turns a null sequence into 0 and throws on non-numeric text.
        localDetailObject.Seq = Convert.ToInt32(esBillRow["FEntrySeq"]);
        localDetailObject.EsEntryId = esBillRow["FEntryID"]?.ToString() ?? "";

        localDetailObject.MaterialId = (await GetLocalObjectOrPull<BdMaterial>(EsType, nameof(BdMaterial), esBillRow["FMaterialIdNumber"]?.ToString() ?? ""))?.Id ?? 0;
        localDetailObject.BatchNo = esBillRow["FLot_TEXT"]?.ToString() ?? "";
        localDetailObject.ProduceDate = null;
        localDetailObject.ExpiryDate = null;
        localDetailObject.WhAreaId = (await GetLocalObjectOrPull<BdWhArea>(EsType, nameof(BdWhArea), esBillRow["FStockID"]?.ToString() ?? "")).Id;
        // A null quantity becomes 0 through Convert.ToDecimal.
        localDetailObject.Qty = Convert.ToDecimal(esBillRow["FBaseGainQty"]);
        localDetailObject.UnitId = (await GetLocalObjectOrPull<BdUnit>(EsType, nameof(BdUnit), esBillRow["FUnitIDNumber"]?.ToString() ?? ""))?.Id ?? 0;

        localDetailObject.OwnerId = (await GetLocalObjectOrPull<BdOwner>(EsType, nameof(BdOwner), esBillRow["FOwnerIDNumber"]?.ToString() ?? ""))?.Id ?? 0;

        // The base hook runs only after every id and value above is set, so it sees the mapped
        // entry.
        await base.OnLocalDetailObjectMapped(localDetailObject, esBillRow);
    }
}
