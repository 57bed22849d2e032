/*
 * Pulls organization records from the K3Cloud ORG_Organizations form and maps them onto local
 * BdOrganization objects through the overrides the base pull service calls. OnEsQuery builds and
 * runs the remote query, the two bill-number field overrides pair the remote FNumber with the
 * local EsNumber, and OnLocalObjectMapped fills each local object from its rows.
 */
using Lanvirex.Application.Adapter.K3Cloud;
using Lanvirex.Core.Entity;

namespace Lanvirex.Application.ExternalSystem.K3Cloud.Pull;

[Injection(Named = "K3Cloud:BdOrganization")]
public class K3CloudBdOrganizationPullService : K3CloudBasePullService<BdOrganization, object>
{
    public K3CloudBdOrganizationPullService(
        IServiceScopeFactory scopeFactory,
        IServiceProvider serviceProvider) : base(scopeFactory, serviceProvider)
    {
    }

    protected override async Task<IList<Dictionary<string, object>>> OnEsQuery(
        DateTime? queryBeginTime = null,
        DateTime? queryEndTime = null, IList<string> queryBillNos = null)
    {
        var client = K3CloudInterface.GetK3CloudClient();
        // Only rows whose FDocumentStatus equals "C" are returned. Any given bill numbers are ORed
        // into one FNumber filter with single quotes doubled, so ["A1","B'2"] gives (FNumber='A1'
        // OR FNumber='B''2'). A null or empty list gives an empty filter.
        var param = new QueryBillParam
        {
            FormId = "ORG_Organizations",
            FieldKeys = new List<string>()
            {
                "FOrgID AS FID",
                "FNumber",
                "FName",
                "FForbidStatus"
            },
            Filters = new List<QueryFilter>()
            {
                new("FDocumentStatus", QueryType.Equals, "C")
            },
            CustomFilter = (queryBillNos?.Count ?? 0) == 0
                ? ""
                : $"({string.Join(" OR ", queryBillNos.Select(u => $"FNumber='{u?.Replace("'", "''")}'"))})"
        };


        // Both audit-date bounds are inclusive, and either may be null, which leaves that side
        // open.
        if (queryBeginTime != null)
            param.Filters.Add(new QueryFilter("FAUDITDATE", QueryType.GreaterThanOrEquals, queryBeginTime));

        if (queryEndTime != null)
            param.Filters.Add(new QueryFilter("FAUDITDATE", QueryType.LessThanOrEquals, queryEndTime));

        var data = await client.QueryBillData(param);

        return data;
    }

    protected override Task<object> GetExistLocalDetailObject(IList<object> localDetailObjects,
        Dictionary<string, object> esBillRow)
    {
        return Task.FromResult<object>(null);
    }

    protected override string GetEsObjectBillNoField()
    {
        return "FNumber";
    }

    protected override string GetLocalObjectBillNoField()
    {
        return nameof(EsBdEntityBase.EsNumber);
    }

    protected override async Task OnLocalObjectMapped(BdOrganization localObject,
        List<Dictionary<string, object>> esBillRows)
    {
        await base.OnLocalObjectMapped(localObject, esBillRows);
        // Only the first row is read, after the base mapping has run. An FForbidStatus of "B" sets
        // IsForbid; any other or null value clears it.
        var esBillRow = esBillRows[0];

        localObject.Number = esBillRow["FNumber"]?.ToString() ?? "";
        localObject.Name = esBillRow["FName"]?.ToString() ?? "";
        localObject.IsForbid = (esBillRow["FForbidStatus"]?.ToString() ?? "") == "B";
        localObject.EsNumber = esBillRow["FNumber"]?.ToString() ?? "";
        localObject.EsId = esBillRow["FID"]?.ToString() ?? "";
    }
}
