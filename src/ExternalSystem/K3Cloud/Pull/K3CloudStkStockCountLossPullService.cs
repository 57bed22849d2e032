/*
 * Pulls stock-count bills from K3Cloud into StkAdjustment headers and StkAdjustmentEntry rows by
 * overriding hooks of K3CloudStkAdjustmentPullService. The query asks for an entry-level
 * organization number and a fixed document status. Each returned row is a dictionary keyed by the
 * field aliases. The header takes its values from the first row of a bill, and each row becomes an
 * entry matched to existing ones by FEntryID. The quantity is read from FBaseGainQty, and
 * master-data numbers are turned into local ids through GetLocalObjectOrPull.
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
/// Registered under the name K3Cloud:StkStockCountLoss so that a caller can select this pull
/// service by that key.
/// </summary>
[Injection(Named = "K3Cloud:StkStockCountLoss")]
public class K3CloudStkStockCountLossPullService : K3CloudStkAdjustmentPullService
{
    public K3CloudStkStockCountLossPullService(IServiceScopeFactory scopeFactory, IServiceProvider serviceProvider) : base(scopeFactory, serviceProvider)
    {
    }

    /// <summary>
    /// An entry counts as existing when its EsEntryId equals the row's FEntryID text; a null
    /// FEntryID is treated as the empty string, and no match returns null.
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
    /// No bill type is read from the row; the empty string is returned for every bill.
    /// </summary>
    protected override string GetBillTypeNumber(Dictionary<string, object> esBillRow)
    {
        return "";
    }

    protected override List<string> GetQueryFieldKeys(EsSyncPullSetting pullSetting)
    {
        // Aliased names such as FUnitIDNumber and FOwnerIDNumber are the keys read in
        // OnLocalDetailObjectMapped; unaliased fields keep their own names as keys.
        return new List<string>() { "FID AS FID", "FBillNo", "FCreateDate", "FStockOrgIdEntry.FNumber AS FStockOrgIdEntryNumber", "FNote", "FBillEntry_FEntryID AS FEntryID", "FBillEntry_FSeq AS FEntrySeq", "FMaterialId.FNumber AS FMaterialIdNumber", "FLot.FNumber AS FLot_TEXT", "FStockID", "FBaseGainQty", "FUnitID.FNumber AS FUnitIDNumber", "FOwnerID.FNumber AS FOwnerIDNumber" };
    }

    protected override void BeforeEsQuery(EsSyncPullSetting pullSetting, QueryBillParam queryBillParam)
    {
        // The base filters come first, then the organization filter on FStockOrgIdEntry.FNumber
        // and the status filter are appended.
        base.BeforeEsQuery(pullSetting, queryBillParam);

        // Add the FStockOrgIdEntry.FNumber filter
        AddOrgQueryBillParam(pullSetting, queryBillParam, "FStockOrgIdEntry.FNumber");

        // Add the FDocumentStatus filter
        queryBillParam.Filters.Add(new QueryFilter("FDocumentStatus", QueryType.Equals, "C"));
    }

    protected override async Task OnLocalObjectMapped(StkAdjustment localObject, List<Dictionary<string, object>> esBillRows, bool isAdd)
    {
        // Only the first row feeds the header, and an empty list throws
        // ArgumentOutOfRangeException.
        var esBillRow = esBillRows[0];

        // A warehouse that cannot be resolved from the organization number is stored as 0.
        localObject.WarehouseId = (await GetLocalObjectOrPull<BdWarehouse>(EsType, nameof(BdWarehouse), esBillRow["FStockOrgIdEntryNumber"]?.ToString() ?? ""))?.Id ?? 0;
        localObject.DepartmentId = null;
        // Keeps only the date part, so 09:15 on a given day maps to midnight of that day; null
        // gives DateTime.MinValue.
        localObject.Date = Convert.ToDateTime(esBillRow["FCreateDate"]).Date;
        localObject.EsBillNo = esBillRow["FBillNo"]?.ToString() ?? "";
        localObject.EsId = esBillRow["FID"]?.ToString() ?? "";
        localObject.Memo = esBillRow["FNote"]?.ToString() ?? "";

        await base.OnLocalObjectMapped(localObject, esBillRows, isAdd);
    }

    protected override async Task OnLocalDetailObjectMapped(StkAdjustmentEntry localDetailObject, Dictionary<string, object> esBillRow)
    {
        // A null sequence converts to 0, and text that is not a number throws FormatException.
        localDetailObject.Seq = Convert.ToInt32(esBillRow["FEntrySeq"]);
        localDetailObject.EsEntryId = esBillRow["FEntryID"]?.ToString() ?? "";

        localDetailObject.MaterialId = (await GetLocalObjectOrPull<BdMaterial>(EsType, nameof(BdMaterial), esBillRow["FMaterialIdNumber"]?.ToString() ?? ""))?.Id ?? 0;
        localDetailObject.BatchNo = esBillRow["FLot_TEXT"]?.ToString() ?? "";
        localDetailObject.ProduceDate = null;
        localDetailObject.ExpiryDate = null;
        localDetailObject.WhAreaId = (await GetLocalObjectOrPull<BdWhArea>(EsType, nameof(BdWhArea), esBillRow["FStockID"]?.ToString() ?? "")).Id;
        // Convert.ToDecimal maps a null quantity to 0.
        localDetailObject.Qty = Convert.ToDecimal(esBillRow["FBaseGainQty"]);
        localDetailObject.UnitId = (await GetLocalObjectOrPull<BdUnit>(EsType, nameof(BdUnit), esBillRow["FUnitIDNumber"]?.ToString() ?? ""))?.Id ?? 0;

        localDetailObject.OwnerId = (await GetLocalObjectOrPull<BdOwner>(EsType, nameof(BdOwner), esBillRow["FOwnerIDNumber"]?.ToString() ?? ""))?.Id ?? 0;

        // The base hook is called last so that it works on the fully mapped entry.
        await base.OnLocalDetailObjectMapped(localDetailObject, esBillRow);
    }
}
