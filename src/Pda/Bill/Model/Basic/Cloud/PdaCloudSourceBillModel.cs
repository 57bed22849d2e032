/*
 * Base for K3Cloud source-bill lookups: subclasses supply the source and target forms, the rule,
 * the org field and the head and detail field lists, and this class turns them into
 * QuerySourceBillParam queries. Every query goes through CreateQueryParam, which adds an org
 * filter from the current transaction's scan head when one exists and sorts by FBillNo. The head
 * queries (keyword, id, bill number) collapse repeated SourceBillId rows to the first one, while
 * detail queries return every row. GetLookupOutput then maps head rows to key, title and date
 * subtitle for the PDA.
 */
using System.Data;
using System.Globalization;
using Lanvirex.Application.ErrorCodes;
using Lanvirex.Application.Pda.Bill.Interface.Basic;
using Lanvirex.Application.Pda.Enum;

namespace Lanvirex.Application.Pda.Bill.Model.Basic.Cloud;

/// <summary>
/// K3Cloud 源单选择模型基类: 源单按转换规则(RuleId)可下推到目标单; 查询当前组织的源单头和明细
/// (LookupKey 为 源单_目标单(转换规则))
/// </summary>
public abstract class PdaCloudSourceBillModel : PdaCloudModelBase, IPdaBillLookupModel, ITransient
{
    protected PdaCloudSourceBillModel(IServiceProvider serviceProvider, K3CloudInterface k3CloudInterface) : base(serviceProvider, k3CloudInterface)
    {
    }

    /// <summary>源单头字段(须有 SourceBillId, SourceBillNo)</summary>
    public abstract List<string> HeadSelect { get; }

    /// <summary>源单明细字段</summary>
    public abstract List<string> DetailSelect { get; }

    /// <summary>
    /// The K3Cloud form queried for source bills, and the first part of LookupKey.
    /// </summary>
    protected abstract string SourceFormId { get; }

    /// <summary>
    /// The form the source bills are pushed to. It is sent with RuleId, so only bills convertible
    /// by that rule are queried.
    /// </summary>
    protected abstract string TargetFormId { get; }

    /// <summary>
    /// The conversion rule id, shown in brackets at the end of LookupKey.
    /// </summary>
    protected abstract string RuleId { get; }

    /// <summary>源单的组织字段(按单据头的组织过滤)</summary>
    protected abstract string SourceFormOrgIdFieldKey { get; }

    /// <summary>按关键字查询的字段</summary>
    public virtual List<string> FilterFieldKeys => new() { "FBillNo" };

    /// <summary>
    /// For example SAL_SaleOrder, SAL_OUTSTOCK and SaleOrder-OutStock give
    /// SAL_SaleOrder_SAL_OUTSTOCK(SaleOrder-OutStock).
    /// </summary>
    public virtual string LookupKey => $"{SourceFormId}_{TargetFormId}({RuleId})";

    public virtual LookupType LookupType => LookupType.bill;

    /// <summary>源单查询参数: 当前组织, 可按规则下推的源单</summary>
    protected virtual QuerySourceBillParam CreateQueryParam(long tranId, List<string> fieldKeys)
    {
        // FieldKeys is a new list, so filters and queries never change the subclass's HeadSelect
        // or DetailSelect.
        var param = new QuerySourceBillParam { FormId = SourceFormId, TargetFormId = TargetFormId, RuleId = RuleId, FieldKeys = fieldKeys.ToList() };
        string orgId;
        try
        {
            // Reads the OrgId of the transaction's scan head. Only error Pda1004 is caught below,
            // and any other failure propagates to the caller.
            orgId = GetScanHeadOrgId(tranId, "OrgId", false);
        }
        // 其他 Pda 模型(api/pdaModel, 如返工)的事务不在单据缓存中, 没有单据头组织
        catch (AppFriendlyException e) when (Equals(e.OriginErrorCode, PdaErrorCode.Pda1004))
        {
            // With no head org, no org filter is added, so source bills of every org can be
            // returned.
            orgId = null;
        }

        // An empty org or an empty SourceFormOrgIdFieldKey both skip the filter rather than adding
        // a filter with a blank field or value.
        if (!string.IsNullOrEmpty(orgId) && !string.IsNullOrEmpty(SourceFormOrgIdFieldKey))
        {
            param.Filters.Add(new QueryFilter(SourceFormOrgIdFieldKey, QueryType.Equals, orgId));
        }

        // Added after any org filter, so every query built here returns rows ordered by bill
        // number.
        param.Orders.Add(new QueryOrder("FBillNo"));
        return param;
    }

    public virtual DataTable QuerySourceHead(long tranId, string filter)
    {
        // Keyword search over head fields. A null or empty filter adds no keyword condition, which
        // lists every convertible bill of the org.
        var param = CreateQueryParam(tranId, HeadSelect);
        if (!string.IsNullOrEmpty(filter))
        {
            // Adds one Contains condition per FilterFieldKeys entry, each tagged "keyword". By
            // default that is only FBillNo.
            FilterFieldKeys.ForEach(r => param.Filters.Add(new QueryFilter(r, QueryType.Contains, filter, "keyword")));
        }

        // The head query can return the same bill on several rows, so they are collapsed to one
        // row per SourceBillId.
        return DistinctHead(Query(param));
    }

    public virtual DataTable GetSourceHeadForId(long tranId, string sourceId)
    {
        var param = CreateQueryParam(tranId, HeadSelect);
        // Adds an exact match on the internal id FID on top of the org filter. A bill of another
        // org therefore yields an empty table.
        param.Filters.Add(new QueryFilter("FID", QueryType.Equals, sourceId));
        return DistinctHead(Query(param));
    }

    public virtual DataTable GetSourceHeadForBillNo(long tranId, string billNo)
    {
        var param = CreateQueryParam(tranId, HeadSelect);
        // Each filter key gets an exact Equals match on billNo, tagged "billNo", unlike the
        // Contains match used for keyword search.
        FilterFieldKeys.ForEach(r => param.Filters.Add(new QueryFilter(r, QueryType.Equals, billNo, "billNo")));
        return DistinctHead(Query(param));
    }

    public virtual DataTable GetSourceDetailForIds(long tranId, List<string> ids)
    {
        var param = CreateQueryParam(tranId, DetailSelect);
        // StdIn matches any of the given bill ids. The result is not deduplicated, since each
        // entry row is wanted.
        param.Filters.Add(new QueryFilter("FID", QueryType.StdIn, ids));
        return Query(param);
    }

    /// <summary>
    /// Not virtual, but it calls the virtual list version, so a subclass override of that method
    /// also applies here.
    /// </summary>
    public DataTable GetSourceDetailForId(long tranId, string id) => GetSourceDetailForIds(tranId, new List<string> { id });

    public virtual List<PdaLookupOutput> GetLookupOutput(long tranId, DataTable table)
    {
        // The subtitle is the FDate value reformatted as yyyy-MM-dd when it parses with the
        // table's locale. Otherwise it is the raw value, or empty when the table has no FDate
        // column.
        return table.Rows.Cast<DataRow>().Select(row => new PdaLookupOutput
        {
            Key = $"{row["SourceBillId"]}",
            Title = $"{row["SourceBillNo"]}",
            SubTitle = table.Columns.Contains("FDate") && DateTime.TryParse($"{row["FDate"]}", table.Locale, DateTimeStyles.None, out var date) ? date.ToString("yyyy-MM-dd") : $"{(table.Columns.Contains("FDate") ? row["FDate"] : "")}"
        }).ToList();
    }

    protected DataTable Query(QueryBillParam param)
    {
        // The field list is taken before the call and passed with the result to ConvertToDataTable
        // to build the table columns.
        var fieldKeys = param.FieldKeys.ToList();
        // Blocks on the asynchronous K3Cloud query, so the calling thread waits for the remote
        // response.
        var result = K3CloudInterface.GetK3CloudClient().QueryBillData(param).GetAwaiter().GetResult();
        return ConvertToDataTable(result, fieldKeys);
    }

    /// <summary>每张源单一行</summary>
    protected static DataTable DistinctHead(DataTable table)
    {
        // Tables without a SourceBillId column are returned unchanged, so custom head selects
        // without that alias are never deduplicated.
        if (!table.Columns.Contains("SourceBillId")) return table;
        var seen = new HashSet<string>();
        // Iterates over a snapshot so rows can be removed during the loop. The first row of each
        // id is kept, so ids 7, 7, 9 leave 7, 9.
        foreach (var row in table.Rows.Cast<DataRow>().ToList())
        {
            if (!seen.Add($"{row["SourceBillId"]}")) table.Rows.Remove(row);
        }

        // Commits the row changes so the returned table's rows are all in the Unchanged state.
        table.AcceptChanges();
        return table;
    }
}
