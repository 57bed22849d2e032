/*
 * Pulls transfer bills from K3Cloud into local StkTransfer headers and StkTransferEntry rows by
 * overriding hooks of K3CloudStkTransferDirectPullService. The query keeps only bills with a fixed
 * document status and adds no organization filter of its own. The header takes its values from a
 * bill's first row and is marked PushFlag.EsInsert. Each row becomes an entry with source and
 * destination areas and locations, plus material, unit and owner ids. Entries are matched to
 * existing ones by FEntryID, and each mapping hook calls its base version last.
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

[Injection(Named = "K3Cloud:StkTransferDirectPull")]
public class K3CloudStkTransferPullService : K3CloudStkTransferDirectPullService
{
    public K3CloudStkTransferPullService(IServiceScopeFactory scopeFactory, IServiceProvider serviceProvider) : base(scopeFactory, serviceProvider)
    {
    }

    /// <summary>
    /// Matches on EsEntryId equal to the row's FEntryID as text, where null counts as the empty
    /// string; no match returns null.
    /// </summary>
    protected override Task<StkTransferEntry> GetExistLocalDetailObject(IList<StkTransferEntry> localDetailObjects, Dictionary<string, object> esBillRow)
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

    protected override string GetBillTypeNumber(Dictionary<string, object> esBillRow)
    {
        // Every row reports the fixed bill type number ZJDBD, whatever its content.
        return "ZJDBD";
    }

    protected override List<string> GetQueryFieldKeys(EsSyncPullSetting pullSetting)
    {
        // The name after AS is the key read from esBillRow, e.g. FLot.FNumber arrives as
        // FLot_TEXT; the four stock and location fields and FQty keep their own names.
        return new List<string>() { "FID AS FID", "FBillNo", "FCreateDate", "FStockOutOrgId.FNumber AS FStockOutOrgIdNumber", "FStockOrgId.FNumber AS FStockOrgIdNumber", "FNote", "FBillEntry_FEntryID AS FEntryID", "FBillEntry_FSeq AS FEntrySeq", "FMaterialId.FNumber AS FMaterialIdNumber", "FLot.FNumber AS FLot_TEXT", "FSrcStockId", "FDestStockId", "FSrcStockLocId", "FDestStockLocId", "FQty", "FUnitID.FNumber AS FUnitIDNumber", "FOwnerID.FNumber AS FOwnerIDNumber", "FCustId.FNumber AS FCustIdNumber" };
    }

    protected override void BeforeEsQuery(EsSyncPullSetting pullSetting, QueryBillParam queryBillParam)
    {
        // Only the status filter is appended after the base filters; no organization filter is
        // added in this override.
        base.BeforeEsQuery(pullSetting, queryBillParam);

        // Add the FDocumentStatus filter
        queryBillParam.Filters.Add(new QueryFilter("FDocumentStatus", QueryType.Equals, "C"));
    }

    protected override async Task OnLocalObjectMapped(StkTransfer localObject, List<Dictionary<string, object>> esBillRows, bool isAdd)
    {
        // Header fields are read from the first row only, and an empty list throws
        // ArgumentOutOfRangeException.
        var esBillRow = esBillRows[0];

        // The warehouse is resolved from FStockOrgIdNumber, and a null lookup stores 0.
        localObject.WarehouseId = (await GetLocalObjectOrPull<BdWarehouse>(EsType, nameof(BdWarehouse), esBillRow["FStockOrgIdNumber"]?.ToString() ?? ""))?.Id ?? 0;
        localObject.Date = Convert.ToDateTime(esBillRow["FCreateDate"]).Date;
        localObject.EsBillNo = esBillRow["FBillNo"]?.ToString() ?? "";
        localObject.EsId = esBillRow["FID"]?.ToString() ?? "";
        localObject.Memo = esBillRow["FNote"]?.ToString() ?? "";
        // Assigned on both insert and update, because isAdd is not consulted before this line.
        localObject.PushFlag = PushFlag.EsInsert;

        await base.OnLocalObjectMapped(localObject, esBillRows, isAdd);
    }

    protected override async Task OnLocalDetailObjectMapped(StkTransferEntry localDetailObject, Dictionary<string, object> esBillRow)
    {
        // Convert.ToInt32 gives 0 for a null sequence and throws on non-numeric text.
        localDetailObject.Seq = Convert.ToInt32(esBillRow["FEntrySeq"]);
        localDetailObject.EsEntryId = esBillRow["FEntryID"]?.ToString() ?? "";
        localDetailObject.MaterialId = (await GetLocalObjectOrPull<BdMaterial>(EsType, nameof(BdMaterial), esBillRow["FMaterialIdNumber"]?.ToString() ?? ""))?.Id ?? 0;
        localDetailObject.BatchNo = esBillRow["FLot_TEXT"]?.ToString() ?? "";
        localDetailObject.ProduceDate = null;
        localDetailObject.ExpiryDate = null;
        // The source area comes from FSrcStockId and falls back to 0 when the lookup returns null.
        localDetailObject.SrcWhAreaId = (await GetLocalObjectOrPull<BdWhArea>(EsType, nameof(BdWhArea), esBillRow["FSrcStockId"]?.ToString() ?? ""))?.Id ?? 0;
        // Each location is created or found under the area from the same side of the row,
        // FSrcStockLocId with FSrcStockId here and FDestStockLocId with FDestStockId on the next
        // line; the area passed in can be null when its lookup fails.
        var bdSrcWhLoc = GetOrCreateWhLoc(esBillRow["FSrcStockLocId"]?.ToString() ?? "", await GetLocalObjectOrPull<BdWhArea>(EsType, nameof(BdWhArea), esBillRow["FSrcStockId"]?.ToString() ?? ""));
        var bdDestWhLoc = GetOrCreateWhLoc(esBillRow["FDestStockLocId"]?.ToString() ?? "", await GetLocalObjectOrPull<BdWhArea>(EsType, nameof(BdWhArea), esBillRow["FDestStockId"]?.ToString() ?? ""));
        localDetailObject.DestWhAreaId = (await GetLocalObjectOrPull<BdWhArea>(EsType, nameof(BdWhArea), esBillRow["FDestStockId"]?.ToString() ?? ""))?.Id ?? 0;
        // A location that cannot be resolved falls back to 0, as the areas do.
        localDetailObject.SrcWhLocId = bdSrcWhLoc?.Id ?? 0;
        localDetailObject.DestWhLocId = bdDestWhLoc?.Id ?? 0;
        // The transfer uses FQty, and a null quantity converts to 0.
        localDetailObject.Qty = Convert.ToDecimal(esBillRow["FQty"]);
        localDetailObject.UnitId = (await GetLocalObjectOrPull<BdUnit>(EsType, nameof(BdUnit), esBillRow["FUnitIDNumber"]?.ToString() ?? ""))?.Id ?? 0;
        localDetailObject.OwnerId = (await GetLocalObjectOrPull<BdOwner>(EsType, nameof(BdOwner), esBillRow["FOwnerIDNumber"]?.ToString() ?? ""))?.Id ?? 0;

        // The base hook runs after all source, destination and master-data ids are assigned.
        await base.OnLocalDetailObjectMapped(localDetailObject, esBillRow);
    }
}
