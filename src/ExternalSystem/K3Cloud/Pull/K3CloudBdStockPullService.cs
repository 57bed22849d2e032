/*
 * Pulls warehouse records from the K3Cloud BD_STOCK form into local BdStock objects. OnEsQuery
 * also fetches the using organization's number and rewrites each row's FNumber with it, keeping
 * the remote number in _FNumber. Rows are then paired with local objects by FID against EsId, and
 * OnLocalObjectMapped copies the fields from the first row.
 */
using Lanvirex.Application.Adapter.K3Cloud;
using Lanvirex.Core.Entity;

namespace Lanvirex.Application.ExternalSystem.K3Cloud.Pull;

[Injection(Named = "K3Cloud:BdStock")]
public class K3CloudBdStockPullService : K3CloudBasePullService<BdStock, object>
{
    public K3CloudBdStockPullService(
        IServiceScopeFactory scopeFactory,
        IServiceProvider serviceProvider) : base(scopeFactory, serviceProvider)
    {
    }

    protected override async Task<IList<Dictionary<string, object>>> OnEsQuery(
        DateTime? queryBeginTime = null,
        DateTime? queryEndTime = null,
        IList<string> queryBillNos = null)
    {
        var client = K3CloudInterface.GetK3CloudClient();
        // Bill numbers passed in are matched against FStockId, the column aliased as FID, rather
        // than against FNumber. Single quotes in them are doubled before they go into the filter
        // text.
        var param = new QueryBillParam
        {
            FormId = "BD_STOCK",
            FieldKeys = new List<string>()
            {
                "FStockId AS FID",
                "FNumber",
                "FName",
                "FForbidStatus",
                "FUseOrgId.FNumber AS FUseOrgIdNumber"
            },
            Filters = new List<QueryFilter>()
            {
                new("FDocumentStatus", QueryType.Equals, "C")
            },
            CustomFilter = (queryBillNos?.Count ?? 0) == 0
                ? ""
                : $"({string.Join(" OR ", queryBillNos.Select(u => $"FStockId='{u?.Replace("'", "''")}'"))})"
        };


        // Audit-date bounds are inclusive, and a null bound leaves that side unfiltered.
        if (queryBeginTime != null)
            param.Filters.Add(new QueryFilter("FAuditDate", QueryType.GreaterThanOrEquals, queryBeginTime));

        if (queryEndTime != null)
            param.Filters.Add(new QueryFilter("FAuditDate", QueryType.LessThanOrEquals, queryEndTime));

        var data = await client.QueryBillData(param);


        //一个库存组织建多个仓库，仓库编号可能相同，因此在仓库编号末增加库存组织编号
        foreach (var dict in data)
        {
            // For example, FNumber "CK01" with FUseOrgIdNumber "100" becomes "CK01-100", while
            // _FNumber keeps "CK01". A null organization number gives "CK01-".
            dict["_FNumber"] = dict["FNumber"];
            dict["FNumber"] = $"{dict["FNumber"]}-{dict["FUseOrgIdNumber"]}";
        }

        return data;
    }

    protected override Task<object> GetExistLocalDetailObject(IList<object> localDetailObjects,
        Dictionary<string, object> esBillRow)
    {
        return Task.FromResult<object>(null);
    }

    protected override string GetEsObjectBillNoField()
    {
        return "FID";
    }

    protected override string GetLocalObjectBillNoField()
    {
        return nameof(EsBdEntityBase.EsId);
    }

    protected override async Task OnLocalObjectMapped(BdStock localObject,
        List<Dictionary<string, object>> esBillRows)
    {
        await base.OnLocalObjectMapped(localObject, esBillRows);
        var esBillRow = esBillRows[0];

        // Number takes the combined value, while EsNumber takes the unchanged remote number from
        // _FNumber. IsForbid is true only when FForbidStatus is "B".
        localObject.Number = esBillRow["FNumber"]?.ToString() ?? "";
        localObject.Name = esBillRow["FName"]?.ToString() ?? "";
        localObject.IsForbid = (esBillRow["FForbidStatus"]?.ToString() ?? "") == "B";
        localObject.EsNumber = esBillRow["_FNumber"]?.ToString() ?? "";
        localObject.EsId = esBillRow["FID"]?.ToString() ?? "";
        
    }
}
