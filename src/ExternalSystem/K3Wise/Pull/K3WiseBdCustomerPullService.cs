/*
 * Pulls customer records by building SQL over t_Organization left-joined to t_BaseProperty,
 * running it through WiseInterface.QueryData and returning the rows as dictionaries in an
 * EsSyncPullResult. GetEsObjectBillNoField and GetLocalObjectBillNoField pair the source FNumber
 * column with the local EsNumber property. OnLocalObjectMapped then fills a BdCustomer from the
 * first row. The detail type is object, and GetExistLocalDetailObject always returns null.
 */
using Lanvirex.Application.ExternalSystem.Dto;

namespace Lanvirex.Application.ExternalSystem.K3Wise.Pull;

/// <summary>
/// 拉取金蝶云组织-客户档案任务
/// </summary>
[Injection(Named = "K3Wise:BdCustomer")]
public class K3WiseBdCustomerPullService
    : K3WiseBasePullService<BdCustomer, object>
{
    public K3WiseBdCustomerPullService(
        IServiceScopeFactory scopeFactory,
        IServiceProvider serviceProvider)
        : base(scopeFactory, serviceProvider)
    {
    }

    protected override ILanvirexService<BdCustomer> GetEntityService()
    {
        return null;
    }

    protected override Task<EsSyncPullResult> OnEsQuery(EsSyncPullSetting pullSetting,
        DateTime? queryBeginTime = null,
        DateTime? queryEndTime = null, IList<string> queryBillNos = null)
    {
        // Rows marked deleted are excluded. FModifyTime is cast to BIGINT, so it arrives as a
        // number rather than in its stored form.
        var sql = $@"
SELECT
t1.FItemId,
t1.FNumber,
t1.FName,
t1.FPhone,
t1.FAddress,
t1.FContact,
t1.FTaxNum,
t1.FDeleted,
CAST(t1.FModifyTime AS BIGINT) AS FModifyTime,
t2.FCreateDate,
t2.FLastModDate
FROM t_Organization t1
LEFT JOIN t_BaseProperty t2 ON t1.FItemId = t2.FItemId
WHERE t1.FDeleted = 0
";
        // Each bill number becomes an exact FNumber match with single quotes doubled, and a null
        // number becomes an empty string. For example, ["C01","O'K"] appends AND (t1.FNumber='C01'
        // OR t1.FNumber='O''K'). A null or empty list adds no filter.
        sql += queryBillNos == null || queryBillNos.Count == 0
            ? ""
            : "AND (" + string.Join(" OR ", queryBillNos.Select(u => "t1.FNumber='" + (u ?? "").Replace("'", "''") + "'")) + ")\r\n";
        // A row passes the begin bound when either its create date or its last-modified date is at
        // or after it. The end bound works the same way with at or before, so the two bounds may
        // be met by different dates.
        if (queryBeginTime.HasValue)
        {
            sql += $"AND (t2.FCreateDate >= '{queryBeginTime}' OR t2.FLastModDate >= '{queryBeginTime}')\r\n";
        }

        if (queryEndTime.HasValue)
        {
            sql += $"AND (t2.FCreateDate <= '{queryEndTime}' OR t2.FLastModDate <= '{queryEndTime}')\r\n";
        }

        var dt = WiseInterface.QueryData(sql);
        // Param carries the executed SQL text next to the returned rows.
        return Task.FromResult(new EsSyncPullResult()
        {
            BizKey = pullSetting.EsBizKey,
            Param = sql,
            Result = dt.ToDictionary()
        });
    }

    protected override Task<object> GetExistLocalDetailObject(IList<object> localDetailObjects,
        Dictionary<string, object> esBillRow)
    {
        return Task.FromResult((object) null);
    }

    protected override string GetEsObjectBillNoField()
    {
        return "FNumber";
    }


    protected override string GetLocalObjectBillNoField()
    {
        return nameof(EsBillBase.EsNumber);
    }

    protected override async Task OnLocalObjectMapped(BdCustomer localObject, List<Dictionary<string, object>> esBillRows,
        bool isAdd)
    {
        await base.OnLocalObjectMapped(localObject, esBillRows, isAdd);

        // Only the first row is read, because a customer has no detail lines. A missing column key
        // throws, while a null value becomes an empty string. Number and EsNumber both take
        // FNumber, and IsForbid is reset to false on every mapping, including updates.
        var esBillRow = esBillRows[0];
        localObject.Number = esBillRow["FNumber"]?.ToString() ?? "";
        localObject.Name = esBillRow["FName"]?.ToString() ?? "";
        localObject.IsForbid = false;
        localObject.EsNumber = esBillRow["FNumber"]?.ToString() ?? "";
        localObject.EsId = esBillRow["FItemId"]?.ToString() ?? "";
    }
}
