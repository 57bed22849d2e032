/*
 * Wraps a K3 Cloud web API client with reading, writing and master-data helpers. QueryBillData
 * runs a static chain of query handlers, any of which may answer a query before it reaches the
 * API. When none does, it turns structured filters into a filter string, then lets the handlers
 * that ran post-process the rows in reverse order. SaveBill groups flat rows by their head fields
 * into one JSON model per bill, saves each bill, maps returned entry ids back to caller data and
 * can submit and audit each bill; DeleteBill reverses a bill's status before deleting it.
 * Stock-location, auxiliary-property and unit data are read once per client instance into lazily
 * built caches, and unit conversion rates are loaded per material on demand.
 */
using System.Collections;
using System.Collections.Concurrent;
using System.Globalization;
using Lanvirex.Application.Adapter.K3Cloud;
using Lanvirex.Application.Adapter.K3Cloud.ApiClient;
using Lanvirex.Application.Adapter.K3Cloud.ApiClient.Param;
using Newtonsoft.Json.Linq;

namespace Lanvirex.Application;

/// <summary>
/// 金蝶云星空数据客户端：查询(经查询处理器)、保存(带源单关联)、提交审核、删除，以及仓位、辅助属性、单位换算的基础资料
/// </summary>
public class K3CloudClient
{
    /// <summary>
    /// 查询处理器，按顺序执行查询前处理，查询后按相反顺序处理结果；源单查询处理器(SourceQueryBase 的子类)在通用处理器之前
    /// </summary>
    private static readonly List<IQueryHandle> QueryHandles =
    [
        new StartWithUnderlineHandleQuery(),
        new BdStockStockLocQuery(),
        new StkInventoryQuery(),
        .. typeof(SourceQueryBase).Assembly.GetTypes()
            .Where(u => u.IsSubclassOf(typeof(SourceQueryBase)) && !u.IsAbstract)
            .Select(u => (IQueryHandle)Activator.CreateInstance(u)),
        new AuxPropHandleQuery(),
        new StockLocHandleQuery(),
        new BdFlexItemDetailQuery(),
        new BdFlexValuesDetailQuery(),
    ];

    /// <summary>
    /// Fallback cache handed to the query handlers when the application container returns no
    /// IMemoryCache; being static, it is shared by every client instance.
    /// </summary>
    private static readonly IMemoryCache LocalCache = new MemoryCache(new MemoryCacheOptions());

    /// <summary>
    /// Passed to each query handler and used for debug logging of loaded unit conversion rates.
    /// </summary>
    private readonly ILogger _logger;
    /// <summary>
    /// Backs Cached: each key holds a Lazy of its value, so every caller of a given key must ask
    /// for the same T, or the cast in Cached throws.
    /// </summary>
    private readonly ConcurrentDictionary<string, object> _cache = new();
    /// <summary>
    /// Material ids whose conversion rates have already been queried, including ids for which no
    /// rows came back, so they are not queried again.
    /// </summary>
    private readonly ConcurrentDictionary<long, bool> _unitConvertLoaded = new();
    /// <summary>
    /// Conversion rates keyed "{material}:{fromUnit}:{toUnit}", e.g. "7:101:102"; filled by
    /// PreloadedMaterialInfoForUnitConvert and read by DoUnitConvert.
    /// </summary>
    private readonly ConcurrentDictionary<string, UnitConvertRateInfo> _unitConvertRates = new();

    /// <summary>
    /// Each client builds its own K3CloudWebApiClient from the login info, so its caches and event
    /// subscriptions belong to that one connection.
    /// </summary>
    public K3CloudClient(LoginInfo loginInfo, ILogger<K3CloudInterface> logger)
    {
        WebApiClient = new K3CloudWebApiClient(loginInfo);
        _logger = logger;
    }

    /// <summary>
    /// 金蝶WebApi客户端
    /// </summary>
    public K3CloudWebApiClient WebApiClient { get; }

    /// <summary>
    /// 账套编码
    /// </summary>
    public string AccountNumber => WebApiClient.LoginInfo.AccountNumber;

    /// <summary>
    /// 金蝶数据库类型，影响过滤条件的生成
    /// </summary>
    public DatabaseType DbType { get; set; } = DatabaseType.MS_SQL_Server;

    /// <summary>
    /// 每次接口调用完成后触发
    /// </summary>
    public event EventHandler<ApiCalledEventArgs> ApiCalled
    {
        // Handlers are attached to the web API client itself, so they fire for every call it
        // makes, including those from QueryBillData, SaveBill, SubmitAndAudit and DeleteBill.
        add => WebApiClient.ApiCalled += value;
        remove => WebApiClient.ApiCalled -= value;
    }

    #region 查询

    /// <summary>
    /// 查询单据数据，每行一个字典(键为字段别名，不区分大小写)
    /// </summary>
    public Task<List<Dictionary<string, object>>> QueryBillData(QueryBillParam param, long? relateTranId = null)
    {
        // Scratch state shared by all handlers of this one query, from their BeforeQuery through
        // their AfterQuery.
        var extra = new Dictionary<string, object>();
        var memoryCache = App.GetService<IMemoryCache>() ?? LocalCache;
        // Records each handler whose BeforeQuery ran, including the one that answered, so that
        // only those get AfterQuery.
        var handled = new List<IQueryHandle>();
        List<Dictionary<string, object>> result = null;
        foreach (var handle in QueryHandles)
        {
            handled.Add(handle);
            // A non-null result means the handler answered the query itself; the loop stops, and
            // neither the later handlers nor the web API are called.
            result = handle.BeforeQuery(this, param, extra, _logger, memoryCache);
            if (result != null) break;
        }
        if (result == null)
        {
            // Empty parts are dropped: with only one part the filter string is that part
            // unchanged; with both, each is parenthesized and joined as "(A) AND (B)"; with none
            // it is "".
            var filters = new[] { BuildFilterStr(param.Filters, DbType), param.CustomFilter }.Where(u => !string.IsNullOrWhiteSpace(u)).ToList();
            // Paging: PageNo 3 with PageSize 50 gives StartRow 100 and Limit 50; PageNo 0 or 1
            // both start at row 0, and a PageSize of 0 or less gives StartRow 0 and Limit 0.
            var queryParam = new QueryParam
            {
                FormId = param.FormId,
                FieldKeys = param.FieldKeys.ToList(),
                FilterString = filters.Count > 1 ? string.Join(" AND ", filters.Select(u => $"({u})")) : filters.FirstOrDefault() ?? "",
                OrderString = param.Orders.Select(BuildOrderStr).ToList(),
                StartRow = param.PageSize > 0 ? Math.Max(param.PageNo - 1, 0) * param.PageSize : 0,
                Limit = Math.Max(param.PageSize, 0),
            };
            result = WebApiClient.ExecuteBillQuery(queryParam, relateTranId);
        }
        // Runs in reverse order, so the first handler in the chain is the last to post-process the
        // rows.
        for (var i = handled.Count - 1; i >= 0; i--)
        {
            handled[i].AfterQuery(this, param, result, extra, _logger, memoryCache);
        }
        // All work above is synchronous and the task is already completed when returned, so
        // callers in this class can block on it without waiting.
        return Task.FromResult(result);
    }

    /// <summary>
    /// 查询条件的总行数(与相同字段的查询行数一致，分录字段时按分录计)
    /// </summary>
    public async Task<int> QueryBillDataTotalCount(QueryBillParam param, long? relateTranId = null)
    {
        // Copies only the form, fields and filters, leaving paging and ordering at their defaults,
        // and queries "FID" when no fields are given. The rows pass through the same handler chain
        // and are counted in memory, so entry-level field keys count one row per entry.
        var countParam = new QueryBillParam
        {
            FormId = param.FormId,
            FieldKeys = param.FieldKeys.Count > 0 ? param.FieldKeys.ToList() : ["FID"],
            Filters = param.Filters.ToList(),
            CustomFilter = param.CustomFilter,
        };
        return (await QueryBillData(countParam, relateTranId)).Count;
    }

    /// <summary>
    /// 生成过滤字符串：相同OrGroup的条件以OR组合，其余以AND组合；字符串值的单引号转义，通配符不转义
    /// </summary>
    public string BuildFilterStr(List<QueryFilter> filters, DatabaseType dbType)
    {
        var parts = new List<string>();
        // A filter with no OrGroup gets a fresh Guid key and stands alone, while filters sharing
        // an OrGroup form one group: A (no group) plus B and C (group g) give "A AND (B OR C)". A
        // null or empty list yields an empty string.
        foreach (var group in (filters ?? []).GroupBy(u => string.IsNullOrEmpty(u.OrGroup) ? Guid.NewGuid().ToString() : u.OrGroup))
        {
            var conditions = group.Select(u => BuildCondition(u, dbType)).ToList();
            parts.Add(conditions.Count > 1 ? $"({string.Join(" OR ", conditions)})" : conditions[0]);
        }
        return string.Join(" AND ", parts);
    }

    private static string BuildCondition(QueryFilter filter, DatabaseType dbType)
    {
        var field = filter.FieldKey;
        // Text for the LIKE operators: string and null values are used as is (null as empty),
        // while other values use FormatValue's text with the surrounding quotes trimmed. Quotes
        // are then doubled (O'Brien becomes O''Brien), and % and _ stay wildcards.
        var text = filter.Value is string or null ? (string)filter.Value ?? "" : FormatValue(filter.Value).Trim('\'');
        var like = text.Replace("'", "''");
        // Oracle 中空字符串即 NULL
        var isOracleEmpty = dbType == DatabaseType.Oracle && filter.Value is null or "";
        // Equals and NotEquals with null become IS NULL and IS NOT NULL on any database, but an
        // empty string does so only on Oracle and elsewhere compares to ''. A value such as
        // "#FMasterId" compares against another field. StdIn with no values becomes "1 = 0", which
        // matches no row, and any operator not listed here throws K3CloudClientException.
        return filter.Op switch
        {
            QueryType.Equals => isOracleEmpty ? $"{field} IS NULL" : filter.Value == null ? $"{field} IS NULL" : $"{field} = {FormatValue(filter.Value)}",
            QueryType.NotEquals => isOracleEmpty ? $"{field} IS NOT NULL" : filter.Value == null ? $"{field} IS NOT NULL" : $"{field} <> {FormatValue(filter.Value)}",
            QueryType.GreaterThan => $"{field} > {FormatValue(filter.Value)}",
            QueryType.GreaterThanOrEquals => $"{field} >= {FormatValue(filter.Value)}",
            QueryType.LessThanOrEquals => $"{field} <= {FormatValue(filter.Value)}",
            QueryType.Contains => $"{field} LIKE '%{like}%'",
            QueryType.NotContains => $"{field} NOT LIKE '%{like}%'",
            QueryType.StartsWith => $"{field} LIKE '{like}%'",
            QueryType.EndsWith => $"{field} LIKE '%{like}'",
            QueryType.IsNull => $"{field} IS NULL",
            QueryType.IsNotNull => $"{field} IS NOT NULL",
            QueryType.StdIn => InValues(filter.Value) is { Count: > 0 } values ? $"{field} IN ({string.Join(",", values.Select(FormatValue))})" : "1 = 0",
            _ => throw new K3CloudClientException(L.Text["不支持的查询操作符: {0}", filter.Op]),
        };
    }

    /// <summary>
    /// A string is split on commas before the IEnumerable case could treat it as characters, so "A,
    /// B,,C" gives A, B and C. Those parts stay strings and are quoted by FormatValue: "1,2" gives
    /// IN ('1','2'). Other sequences drop null items, and any other single value becomes a one-item
    /// list.
    /// </summary>
    private static List<object> InValues(object value) => value switch
    {
        null => [],
        string s => s.Split(',', StringSplitOptions.RemoveEmptyEntries).Select(u => (object)u.Trim()).ToList(),
        IEnumerable e => e.Cast<object>().Where(u => u != null).ToList(),
        _ => [value],
    };

    /// <summary>
    /// Renders a literal: null as NULL, bool as '1' or '0', dates as 'yyyy-MM-dd HH:mm:ss', enums
    /// by their numeric value, numbers in invariant culture (1.5, not 1,5), and anything else
    /// quoted with its quotes doubled. A string of two or more characters starting with '#' is
    /// emitted without quotes or the '#', so "#FMasterId" yields FMasterId, while a lone "#" is
    /// quoted.
    /// </summary>
    private static string FormatValue(object value) => value switch
    {
        null => "NULL",
        string s when s.Length > 1 && s[0] == '#' => s[1..], // "#FMasterId": the value of another field
        bool b => b ? "'1'" : "'0'",
        DateTime d => $"'{d:yyyy-MM-dd HH:mm:ss}'",
        System.Enum e => Convert.ToInt64(e).ToString(),
        sbyte or byte or short or ushort or int or uint or long or ulong or float or double or decimal => Convert.ToString(value, CultureInfo.InvariantCulture),
        _ => $"'{value.ToString()!.Replace("'", "''")}'",
    };

    /// <summary>
    /// 排序字符串，如 "FBillNo DESC"
    /// </summary>
    public string BuildOrderStr(QueryOrder order) => $"{order.FieldKey} {(order.QueryOrderType == QueryOrderType.Desc ? "DESC" : "ASC")}";

    #endregion

    #region 保存、提交审核、删除

    /// <summary>
    /// 保存单据。Data 每行为一条分录：表头字段为 "FDate"、"FStockOrgId.FNumber"，分录字段为 "[实体].FQty"；
    /// "[实体]._SourceBillId_"/"_SourceBillEntryId_" 按 RuleId 关联源单分录，"[实体]._RelateData_" 保存后带回分录内码；
    /// "{stockLoc}"、"{auxProp}" 为仓位、辅助属性的维度值(以"."分隔)；"_Xxx_" 形式的表头键不提交。表头相同的行保存为一张单据。
    /// 有 TargetOrgId 时先切换到该组织再保存。
    /// </summary>
    public Task<SaveBillResult> SaveBill(SaveBillParam param, bool isAutoAudit = false, long? tranId = null)
    {
        // Empty input fails before any org switch or web API call.
        if (param.Data == null || param.Data.Count == 0)
        {
            return Task.FromResult(SaveBillResult.Fail(L.Text["没有需要保存的数据"]));
        }
        if (param.TargetOrgId != null)
        {
            // Resolves the org number from its id through QueryBillData, blocking on the completed
            // task. If no org matches, SwitchOrg receives a null OrgNumber, and its result alone
            // decides whether to continue.
            var org = QueryBillData(new QueryBillParam { FormId = "ORG_Organizations", FieldKeys = ["FNumber"], Filters = [new QueryFilter("FOrgID", QueryType.Equals, param.TargetOrgId)] }, tranId).Result;
            var switchOrg = WebApiClient.SwitchOrg(new SwitchOrgParam { OrgNumber = org.FirstOrDefault()?["FNumber"]?.ToString() }, tranId);
            if (!switchOrg.IsSuccess)
            {
                return Task.FromResult(SaveBillResult.Fail(switchOrg.Message, [switchOrg]));
            }
        }
        var commitResults = new List<CommitResult>();
        var messages = new List<string>();
        // Copies each row into a Dictionary<string, object> so the grouping and model builders can
        // read values of any type.
        var rows = param.Data.Select(u => u.ToDictionary(v => v.Key, v => (object)v.Value)).ToList();
        // Builds one bill per distinct head key and saves the bills one after another. The first
        // failed save or audit returns at once with all commit results so far; bills saved before
        // it are not undone by this method.
        foreach (var bill in rows.GroupBy(HeadKeyOf).Select(u => u.ToList()))
        {
            var (model, relateDatas) = BuildSaveModel(param, bill);
            // IsDeleteEntry is set on every save. NeedReturnFields lists only the entities that
            // carry _RelateData_, so FillRelateData can read their entry ids back.
            var saveParam = new SaveParam<JObject>(model) { IsDeleteEntry = true, NeedReturnFields = relateDatas.Keys.ToList() };
            var save = WebApiClient.Save(param.TargetFormId, saveParam, tranId);
            commitResults.Add(save);
            if (!save.IsSuccess)
            {
                return Task.FromResult(SaveBillResult.Fail(save.Message, commitResults));
            }
            FillRelateData(save, relateDatas);
            messages.Add(save.Message);
            if (isAutoAudit)
            {
                // Submits and audits every bill listed in the save's TargetInfos, appending the
                // submit and audit results after the save's result.
                var audit = SubmitAndAudit(param.TargetFormId, save.TargetInfos.Select(u => u.TargetFid).ToList(), tranId).Result;
                commitResults.AddRange(audit.CommitResults);
                if (!audit.IsSuccess)
                {
                    return Task.FromResult(SaveBillResult.Fail(audit.Message, commitResults));
                }
                messages.Add(audit.Message);
            }
        }
        // Messages are concatenated with no separator between them.
        return Task.FromResult(SaveBillResult.Success(string.Join("", messages), commitResults));
    }

    /// <summary>
    /// A control key is wrapped in underscores with at least one character between them, e.g.
    /// "_SourceBillId_"; "__" and "_" are ordinary keys.
    /// </summary>
    private static bool IsControlKey(string key) => key.Length > 2 && key.StartsWith('_') && key.EndsWith('_');

    /// <summary>
    /// Only null and DBNull count as empty; an empty string is a value and is sent.
    /// </summary>
    private static bool IsEmpty(object value) => value == null || value is DBNull;

    /// <summary>
    /// 表头键值，相同的行属于同一张单据
    /// </summary>
    private static string HeadKeyOf(Dictionary<string, object> row) =>
        string.Join("\u0001", row.Where(u => !u.Key.StartsWith('[') && !IsControlKey(u.Key)).OrderBy(u => u.Key, StringComparer.Ordinal)
            .Select(u => $"{u.Key}={(IsEmpty(u.Value) ? "" : Convert.ToString(u.Value, CultureInfo.InvariantCulture))}"));

    /// <summary>
    /// Head fields come from the group's first row only. Other rows in the group have the same head
    /// key, but null, DBNull and "" render alike in that key, so the first row decides whether such
    /// a field is sent.
    /// </summary>
    private (JObject Model, Dictionary<string, List<object>> RelateDatas) BuildSaveModel(SaveBillParam param, List<Dictionary<string, object>> rows)
    {
        var model = new JObject();
        foreach (var item in rows[0].Where(u => !u.Key.StartsWith('[') && !IsControlKey(u.Key) && !IsEmpty(u.Value)))
        {
            SetModelValue(model, item.Key, item.Value, null);
        }
        // TargetBillTypeId is used only when the rows carry no FBillTypeID head field, matched
        // case-insensitively.
        if (!string.IsNullOrEmpty(param.TargetBillTypeId) && model.GetValue("FBillTypeID", StringComparison.OrdinalIgnoreCase) == null)
        {
            model["FBillTypeID"] = new JObject { ["FNumber"] = param.TargetBillTypeId };
        }
        var relateDatas = new Dictionary<string, List<object>>();
        foreach (var row in rows)
        {
            var entries = new Dictionary<string, JObject>();
            foreach (var item in row.Where(u => u.Key.StartsWith('[')))
            {
                // "[FEntity].FMaterialId.FNumber" splits into entity "FEntity" and field
                // "FMaterialId.FNumber"; end + 2 skips the "]" and the dot.
                var end = item.Key.IndexOf(']');
                var entityKey = item.Key[1..end];
                var fieldKey = item.Key[(end + 2)..];
                // The entry object is created before the field checks, so an entity named only by
                // control keys or empty values still adds an entry line.
                if (!entries.TryGetValue(entityKey, out var entry))
                {
                    entries[entityKey] = entry = new JObject();
                }
                if (fieldKey == "_RelateData_")
                {
                    continue;
                }
                if (!IsEmpty(item.Value) && !IsControlKey(fieldKey))
                {
                    // The same row's "[entity].FStockId.FNumber" is passed so that a {stockLoc}
                    // path can be split by that stock's dimensions.
                    SetModelValue(entry, fieldKey, item.Value, row.GetValueOrDefault($"[{entityKey}].FStockId.FNumber"));
                }
            }
            foreach (var (entityKey, entry) in entries)
            {
                var sourceBillId = row.GetValueOrDefault($"[{entityKey}]._SourceBillId_");
                var sourceEntryId = row.GetValueOrDefault($"[{entityKey}]._SourceBillEntryId_");
                // A link is added only when there is a RuleId and a non-empty source entry id; the
                // source bill id is optional and is sent as null when missing.
                if (!string.IsNullOrEmpty(param.RuleId) && !IsEmpty(sourceEntryId))
                {
                    entry[$"{entityKey}_Link"] = new JArray(new JObject
                    {
                        [$"{entityKey}_Link_FRuleId"] = param.RuleId,
                        [$"{entityKey}_Link_FSBillId"] = IsEmpty(sourceBillId) ? null : JToken.FromObject(sourceBillId),
                        [$"{entityKey}_Link_FSId"] = JToken.FromObject(sourceEntryId),
                    });
                }
                // The first row that uses an entity creates both its JArray and its relate-data
                // list, so the two grow in step, and index i of one matches index i of the other.
                if (model[entityKey] is not JArray list)
                {
                    model[entityKey] = list = new JArray();
                    relateDatas[entityKey] = [];
                }
                list.Add(entry);
                var relateData = row.GetValueOrDefault($"[{entityKey}]._RelateData_");
                relateDatas[entityKey].Add(IsEmpty(relateData) ? null : relateData);
            }
        }
        // 只需带回有关联数据的实体
        foreach (var key in relateDatas.Where(u => u.Value.All(v => v == null)).Select(u => u.Key).ToList())
        {
            relateDatas.Remove(key);
        }
        return (model, relateDatas);
    }

    /// <summary>
    /// 按字段路径赋值："A.FNumber" 为 {"A":{"FNumber":v}}；"A.{stockLoc}.FNumber"/"A.{auxProp}.FNumber" 按维度拆分；
    /// "&lt;A&gt;.F" 为子实体 {"A":[{"F":v1},{"F":v2}]}
    /// </summary>
    private void SetModelValue(JObject target, string fieldKey, object value, object stockNumber)
    {
        // Walks every part but the last, creating or reusing nested objects, so
        // "FStockOrgId.FNumber" gives {"FStockOrgId":{"FNumber":v}}, and a second key under the
        // same prefix adds to that same object.
        var parts = fieldKey.Split('.');
        var obj = target;
        for (var i = 0; i < parts.Length - 1; i++)
        {
            // A sub-entity part ends the walk. The key's last part names the field of each line,
            // so "<FSerialSubEntity>.FSerialNo" with "S1,S2" yields two lines, and any value
            // already stored under that name is replaced.
            if (parts[i].StartsWith('<') && parts[i].EndsWith('>'))
            {
                // "<子实体>.字段": 逗号分隔的每个值为子实体的一行(如序列号)
                obj[parts[i][1..^1]] = new JArray(Convert.ToString(value, CultureInfo.InvariantCulture).Split(',', StringSplitOptions.RemoveEmptyEntries)
                    .Select(v => new JObject { [parts[^1]] = v }));
                return;
            }
            // For a dimension path, the part before the placeholder, upper-cased, prefixes one
            // property per dimension. "FStockLocId.{stockLoc}.FNumber" with "A.01" and keys
            // FF100001, FF100002 gives
            // {"FStockLocId":{"FSTOCKLOCID__FF100001":{"FNumber":"A"},"FSTOCKLOCID__FF100002":{"FNumber":"01"}}}.
            // With no part after the placeholder, the leaf is FNumber.
            if (parts[i + 1] is "{stockLoc}" or "{auxProp}")
            {
                var flexObject = new JObject();
                var flexField = parts[i].ToUpperInvariant();
                var leaf = parts.Length > i + 2 ? parts[i + 2] : "FNumber";
                var flexes = parts[i + 1] == "{stockLoc}" ? GetStockLocFlexValues(value?.ToString() ?? "", stockNumber?.ToString()) : GetAuxPropFlexValues(value?.ToString() ?? "");
                foreach (var (flexKey, flexValue) in flexes)
                {
                    flexObject[$"{flexField}__{flexKey}"] = new JObject { [leaf] = flexValue };
                }
                obj[parts[i]] = flexObject;
                return;
            }
            // A non-object value already stored under a prefix is replaced by a new object.
            if (obj[parts[i]] is not JObject child)
            {
                obj[parts[i]] = child = new JObject();
            }
            obj = child;
        }
        // A DateTime is written as text in yyyy-MM-dd HH:mm:ss, and other values go through
        // JToken.FromObject; the callers in this class pass only non-empty values.
        obj[parts[^1]] = value is DateTime date ? date.ToString("yyyy-MM-dd HH:mm:ss") : JToken.FromObject(value);
    }

    /// <summary>
    /// 保存结果带回的分录内码与 _RelateData_ 按行序对应
    /// </summary>
    private static void FillRelateData(CommitResult save, Dictionary<string, List<object>> relateDatas)
    {
        // When no entity asked for return data, the raw result is not parsed and no entries are
        // added.
        if (relateDatas.Count == 0) return;
        // Reads only the first returned bill, in line with one bill saved per call.
        var returnData = JObject.Parse(save.RawResult)["Result"]?["NeedReturnData"] as JArray;
        var bill = returnData?.FirstOrDefault() as JObject;
        foreach (var (entityKey, datas) in relateDatas)
        {
            var entries = bill?.GetValue(entityKey, StringComparison.OrdinalIgnoreCase) as JArray;
            // Adds one CommitResultEntry per submitted line of the entity, with a 1-based Seq. A
            // line with no returned FEntryID gets EntryId 0, and a line without relate data still
            // gets an entry, with a null RelateData.
            for (var i = 0; i < datas.Count; i++)
            {
                var entryId = entries != null && i < entries.Count ? (entries[i] as JObject)?.GetValue("FEntryID", StringComparison.OrdinalIgnoreCase) : null;
                save.CommitResultEntries.Add(new CommitResultEntry
                {
                    EntryId = entryId == null ? 0 : Convert.ToInt64(((JValue)entryId).Value),
                    Seq = i + 1,
                    RelateData = datas[i]?.ToString(),
                });
            }
        }
    }

    /// <summary>
    /// 提交并审核单据
    /// </summary>
    public Task<AuditBillResult> SubmitAndAudit(string formId, List<long> interIds, long? tranId = null)
    {
        // Ids go to the web API as strings. A failed submit stops before audit and returns only
        // the submit result.
        var ids = interIds.Select(u => u.ToString()).ToList();
        var submit = WebApiClient.Submit(formId, new SubmitParam { Ids = ids }, tranId);
        if (!submit.IsSuccess)
        {
            return Task.FromResult(AuditBillResult.Fail(submit.Message, [submit]));
        }
        var audit = WebApiClient.Audit(formId, new AuditParam { Ids = ids }, tranId);
        return Task.FromResult(audit.IsSuccess
            ? AuditBillResult.Success(audit.Message, [submit, audit])
            : AuditBillResult.Fail(audit.Message, [submit, audit]));
    }

    /// <summary>
    /// 按单据编号删除单据；isUnAudit 时先反审核(已审核)或撤销(已提交)，用于回滚已提交到金蝶的单据
    /// </summary>
    public Task<DeleteBillResult> DeleteBill(string formId, string billNo, bool isUnAudit = false, long? tranId = null)
    {
        var results = new List<CommitResult>();
        // Status C is un-audited and status B is cancelled first; any other status, or none found,
        // goes straight to delete. A failure in that first step returns without deleting.
        if (isUnAudit)
        {
            var status = ViewStatus(formId, billNo, tranId);
            if (status == "C")
            {
                var unAudit = WebApiClient.UnAudit(formId, new UnAuditParam { Numbers = [billNo] }, tranId);
                results.Add(unAudit);
                if (!unAudit.IsSuccess) return Task.FromResult(DeleteBillResult.Fail(unAudit.Message, results));
            }
            else if (status == "B")
            {
                var cancel = WebApiClient.CancelAssign(formId, new CancelAssignParam { Numbers = [billNo] }, tranId);
                results.Add(cancel);
                if (!cancel.IsSuccess) return Task.FromResult(DeleteBillResult.Fail(cancel.Message, results));
            }
        }
        var delete = WebApiClient.Delete(formId, new DeleteParam { Numbers = [billNo] }, tranId);
        results.Add(delete);
        return Task.FromResult(delete.IsSuccess ? DeleteBillResult.Success(delete.Message, results) : DeleteBillResult.Fail(delete.Message, results));
    }

    private string ViewStatus(string formId, string billNo, long? tranId)
    {
        // Expects the View response to be JSON. The status is read from Result.Result, first as
        // FDocumentStatus and then as DocumentStatus, case-insensitively, and is null when neither
        // is present.
        var view = JObject.Parse(WebApiClient.View(formId, new ViewParam { Number = billNo }, tranId));
        return (view["Result"]?["Result"] as JObject)?.GetValue("FDocumentStatus", StringComparison.OrdinalIgnoreCase)?.ToString()
               ?? (view["Result"]?["Result"] as JObject)?.GetValue("DocumentStatus", StringComparison.OrdinalIgnoreCase)?.ToString();
    }

    /// <summary>
    /// 保质期换算为天数：FExpUnit 为 D(日)、M(月，按30天)、Y(年，按365天)
    /// </summary>
    public static int CalcExpPeriod(int expPeriod, string expUnit) => (expUnit ?? "").Trim().ToUpperInvariant() switch
    {
        "M" => expPeriod * 30,
        "Y" => expPeriod * 365,
        _ => expPeriod,
    };

    #endregion

    #region 仓位

    /// <summary>
    /// Lazy makes concurrent first callers share one factory run instead of each querying the API.
    /// Cached values stay for the life of this instance, since nothing in this class removes them.
    /// </summary>
    private T Cached<T>(string key, Func<T> factory) => ((Lazy<T>)_cache.GetOrAdd(key, _ => new Lazy<T>(factory))).Value;

    /// <summary>
    /// Queries a whole form with no filters or paging set, through the same handler chain, and
    /// blocks on the already completed task.
    /// </summary>
    private List<Dictionary<string, object>> QueryAll(string formId, params string[] fieldKeys) =>
        QueryBillData(new QueryBillParam { FormId = formId, FieldKeys = fieldKeys.ToList() }).GetAwaiter().GetResult();

    /// <summary>
    /// 仓位维度(值集)的字段，如 FF100001
    /// </summary>
    public List<string> GetStockLocFlexFieldKeys() => Cached("StockLocFlexFieldKeys", () =>
        QueryAll("BD_FLEXVALUES", "FFlexNumber").Select(u => u["FFlexNumber"]?.ToString()).Where(u => !string.IsNullOrEmpty(u)).Distinct().ToList());

    /// <summary>
    /// 全部仓位(维度值组合)：FID、编码(各维度编码以"."连接)、名称和所含维度
    /// </summary>
    private Dictionary<long, StockLocInfo> GetAllStockLocInfos() => Cached("AllStockLocInfos", () =>
        QueryAll("BD_FLEXVALUESDETAIL", "FID", "FNumber", "FName").Where(u => u["FID"] != null).Select(u => new StockLocInfo
        {
            Id = Convert.ToInt64(u["FID"]),
            Number = u["FNumber"]?.ToString() ?? "",
            Name = u["FName"]?.ToString() ?? "",
            FlexKeys = SplitCombo(u.GetValueOrDefault("FComboFlexKeys")),
            FlexNumbers = SplitCombo(u.GetValueOrDefault("FComboFlexValues_FNumber")),
            FlexNames = SplitCombo(u.GetValueOrDefault("FComboFlexValues_FName")),
        }).GroupBy(u => u.Id).ToDictionary(u => u.Key, u => u.First()));

    /// <summary>
    /// Combo columns hold values joined by "||": "FF100001||FF100002" gives two items, and null
    /// gives an empty list.
    /// </summary>
    private static List<string> SplitCombo(object value) => (value?.ToString() ?? "").Split("||", StringSplitOptions.RemoveEmptyEntries).ToList();

    /// <summary>
    /// 仓位信息；没有找到时 Id 为 0，编码和名称为传入的值
    /// </summary>
    public StockLocInfo GetStockLocInfo(long stockLocRecordId) =>
        GetAllStockLocInfos().TryGetValue(stockLocRecordId, out var info)
            ? info
            : new StockLocInfo { Id = 0, Number = stockLocRecordId.ToString(), Name = stockLocRecordId.ToString() };

    /// <summary>
    /// 全部仓库：是否启用仓位与仓位维度
    /// </summary>
    private List<StockFlexInfo> GetAllStockFlexInfos() => Cached("AllStockFlexInfos", () =>
        QueryAll("BD_STOCK", "FStockId", "FNumber", "FName", "FIsOpenLocation", "FUseOrgId", "FUseOrgId.FNumber AS FUseOrgIdNumber",
                "FUseOrgId.FName AS FUseOrgIdName", "FFlexId.FFlexNumber AS FFlexNumber")
            .Where(u => u["FStockId"] != null)
            .GroupBy(u => Convert.ToInt64(u["FStockId"]))
            .Select(u => new StockFlexInfo
            {
                StockId = u.Key,
                Number = u.First()["FNumber"]?.ToString() ?? "",
                Name = u.First()["FName"]?.ToString() ?? "",
                IsOpenLocation = ToBool(u.First()["FIsOpenLocation"]),
                UseOrgId = u.First()["FUseOrgId"],
                UseOrgNumber = u.First()["FUseOrgIdNumber"]?.ToString() ?? "",
                UseOrgName = u.First()["FUseOrgIdName"]?.ToString() ?? "",
                FlexKeys = u.Select(v => v["FFlexNumber"]?.ToString()).Where(v => !string.IsNullOrEmpty(v)).Distinct().ToList(),
            }).ToList());

    /// <summary>
    /// A string is true only for "1" and three spellings of true, so "0", "yes" and "false" are all
    /// false; any other value is true when it is non-zero as a decimal.
    /// </summary>
    private static bool ToBool(object value) => value switch
    {
        null or DBNull => false,
        bool b => b,
        string s => s is "1" or "true" or "True" or "TRUE",
        _ => Convert.ToDecimal(value) != 0,
    };

    /// <summary>
    /// 仓库的仓位设置；没有找到的仓库为不启用仓位
    /// </summary>
    public StockFlexInfo GetStockFlexInfo(long flexGroupId) =>
        GetAllStockFlexInfos().FirstOrDefault(u => u.StockId == flexGroupId) ?? new StockFlexInfo { StockId = flexGroupId, FlexKeys = [] };

    /// <summary>
    /// 仓库仓位表：每个启用仓位的仓库与其维度相同的仓位一行
    /// </summary>
    public DataTable GetStockStockLocTable() => Cached("StockStockLocTable", () =>
    {
        // FID is a string key built from stock id and location id, e.g. "100_2001", since one
        // location can appear under several stocks.
        var table = new DataTable("BD_StockStockLoc");
        table.Columns.Add("FID", typeof(string));
        table.Columns.Add("FStockId", typeof(long));
        table.Columns.Add("FStockIdNumber", typeof(string));
        table.Columns.Add("FStockIdName", typeof(string));
        table.Columns.Add("FStockLocId", typeof(long));
        table.Columns.Add("FStockLocIdNumber", typeof(string));
        table.Columns.Add("FStockLocIdName", typeof(string));
        table.Columns.Add("FUseOrgId", typeof(long));
        table.Columns.Add("FUseOrgIdNumber", typeof(string));
        table.Columns.Add("FUseOrgIdName", typeof(string));
        var locs = GetAllStockLocInfos().Values;
        foreach (var stock in GetAllStockFlexInfos().Where(u => u.IsOpenLocation && u.FlexKeys.Count > 0))
        {
            // A location fits a stock when it has as many dimension keys as the stock and none
            // outside the stock's keys, i.e. the same set in any order: stock keys FF100001,
            // FF100002 match a location keyed FF100002||FF100001.
            foreach (var loc in locs.Where(u => u.FlexKeys.Count == stock.FlexKeys.Count && !u.FlexKeys.Except(stock.FlexKeys).Any()))
            {
                // A stock with no use org gets 0 in FUseOrgId.
                table.Rows.Add($"{stock.StockId}_{loc.Id}", stock.StockId, stock.Number, stock.Name, loc.Id, loc.Number, loc.Name,
                    stock.UseOrgId == null ? 0L : Convert.ToInt64(stock.UseOrgId), stock.UseOrgNumber, stock.UseOrgName);
            }
        }
        // AcceptChanges leaves every row Unchanged; because the table is cached, every caller
        // receives the same instance.
        table.AcceptChanges();
        return table;
    });

    /// <summary>
    /// 仓位编码(各维度编码以"."连接)拆分为维度与编码：优先取已有仓位的维度，其次取仓库的维度，最后按全部仓位维度顺序
    /// </summary>
    private List<(string FlexKey, string Value)> GetStockLocFlexValues(string number, string stockNumber)
    {
        var stock = GetAllStockFlexInfos().FirstOrDefault(u => u.Number == stockNumber);
        // Prefers a location with this number whose dimension keys equal the stock's in the same
        // order, otherwise any location with this number; the descending bool sort puts true
        // first.
        var loc = GetAllStockLocInfos().Values.Where(u => u.Number == number)
            .OrderByDescending(u => stock != null && u.FlexKeys.SequenceEqual(stock.FlexKeys)).FirstOrDefault();
        if (loc != null) return loc.FlexKeys.Zip(loc.FlexNumbers).ToList();
        // With no known location, the number is split on dots and paired with the stock's keys, or
        // with all location keys when the stock has none. Zip stops at the shorter list, so
        // "A.01.X" with two keys gives (key1, A) and (key2, 01) and drops X.
        var keys = stock?.FlexKeys.Count > 0 ? stock.FlexKeys : GetStockLocFlexFieldKeys();
        return keys.Zip(number.Split('.')).ToList();
    }

    #endregion

    #region 辅助属性

    /// <summary>
    /// 辅助属性维度及其取值类型
    /// </summary>
    public List<AuxPropFlexInfo> GetAuxPropFlexFieldKeys() => Cached("AuxPropFlexFieldKeys", () =>
        QueryAll("BD_FLEXAUXPROPERTY", "FFlexNumber", "FValueType")
            .Where(u => !string.IsNullOrEmpty(u["FFlexNumber"]?.ToString()))
            .Select(u => new AuxPropFlexInfo { FlexNumber = u["FFlexNumber"].ToString(), ValueType = ParseValueType(u["FValueType"]) })
            .GroupBy(u => u.FlexNumber).Select(u => u.First()).ToList());

    /// <summary>
    /// A number defined in FlexValueType maps directly; otherwise the text is parsed as a member
    /// name, and text that parses neither way becomes 手工输入.
    /// </summary>
    private static AuxPropFlexInfo.FlexValueType ParseValueType(object value) =>
        int.TryParse(value?.ToString(), out var i) && System.Enum.IsDefined(typeof(AuxPropFlexInfo.FlexValueType), i)
            ? (AuxPropFlexInfo.FlexValueType)i
            : System.Enum.TryParse<AuxPropFlexInfo.FlexValueType>(value?.ToString(), out var t) ? t : AuxPropFlexInfo.FlexValueType.手工输入;

    /// <summary>
    /// 全部辅助属性(维度值组合)：FID、FNumber、FName(各维度值以"."连接)及其维度
    /// </summary>
    public DataTable GetAllAuxPropInfoTable() => Cached("AllAuxPropInfoTable", () =>
    {
        var table = new DataTable("BD_FLEXSITEMDETAILV");
        table.Columns.Add("FID", typeof(long));
        table.Columns.Add("FNumber", typeof(string));
        table.Columns.Add("FName", typeof(string));
        table.Columns.Add("FComboFlexKeys", typeof(string));
        table.Columns.Add("FComboFlexValues_FNumber", typeof(string));
        foreach (var row in QueryAll("BD_FLEXSITEMDETAILV", "FID", "FNumber", "FName").Where(u => u["FID"] != null))
        {
            // The combo columns are filled only when the queried rows contain them, and are empty
            // strings otherwise.
            table.Rows.Add(Convert.ToInt64(row["FID"]), row["FNumber"]?.ToString() ?? "", row["FName"]?.ToString() ?? "",
                row.GetValueOrDefault("FComboFlexKeys")?.ToString() ?? "", row.GetValueOrDefault("FComboFlexValues_FNumber")?.ToString() ?? "");
        }
        table.AcceptChanges();
        return table;
    });

    /// <summary>
    /// 辅助属性信息；没有找到时 Id 为 0，编码和名称为传入的值
    /// </summary>
    public AuxPropInfo GetAuxPropInfo(long auxPropId)
    {
        // Scans the cached table on each call, and with duplicate FIDs the first row wins. An
        // unknown id such as 1005 gives Id 0 with Number and Name "1005".
        var row = GetAllAuxPropInfoTable().AsEnumerable().FirstOrDefault(u => u.Field<long>("FID") == auxPropId);
        return row == null
            ? new AuxPropInfo { Id = 0, Number = auxPropId.ToString(), Name = auxPropId.ToString() }
            : new AuxPropInfo { Id = auxPropId, Number = row.Field<string>("FNumber"), Name = row.Field<string>("FName") };
    }

    private List<(string FlexKey, string Value)> GetAuxPropFlexValues(string number)
    {
        // Looks the number up among known combinations first and pairs their stored keys and
        // values; otherwise the number is split on dots and paired with all dimension keys in
        // query order, with Zip dropping any extra parts.
        var row = GetAllAuxPropInfoTable().AsEnumerable().FirstOrDefault(u => u.Field<string>("FNumber") == number);
        if (row != null) return SplitCombo(row["FComboFlexKeys"]).Zip(SplitCombo(row["FComboFlexValues_FNumber"])).ToList();
        return GetAuxPropFlexFieldKeys().Select(u => u.FlexNumber).Zip(number.Split('.')).ToList();
    }

    #endregion

    #region 单位换算

    /// <summary>
    /// 计量单位：精度、舍入类型与单位组内换算(1单位 = 分子/分母 基准单位)
    /// </summary>
    private Dictionary<long, Dictionary<string, object>> GetUnits() => Cached("Units", () =>
        QueryAll("BD_UNIT", "FUNITID", "FNumber", "FPrecision", "FRoundType", "FUnitGroupId", "FConvertNumerator", "FConvertDenominator")
            .Where(u => u["FUNITID"] != null).GroupBy(u => Convert.ToInt64(u["FUNITID"])).ToDictionary(u => u.Key, u => u.First()));

    /// <summary>
    /// 预加载物料的单位换算率，减少逐行换算时的查询
    /// </summary>
    public void PreloadedMaterialInfoForUnitConvert(List<long> materialIds)
    {
        // Only ids not yet loaded are queried. The id 0 is added to the filter so that general
        // rates, stored with material 0, come back together with the material-specific ones.
        var ids = materialIds.Distinct().Where(u => !_unitConvertLoaded.ContainsKey(u)).ToList();
        if (ids.Count == 0) return;
        var rows = QueryBillData(new QueryBillParam
        {
            FormId = "BD_UNITCONVERTRATE",
            FieldKeys = ["FMaterialId", "FCurrentUnitId", "FDestUnitId", "FConvertNumerator", "FConvertDenominator", "FConvertType"],
            Filters = [new QueryFilter("FMaterialId", QueryType.StdIn, ids.Append(0L).ToList())],
        }).GetAwaiter().GetResult();
        var units = GetUnits();
        foreach (var row in rows)
        {
            var info = new UnitConvertInfo
            {
                MaterialId = ToLong(row["FMaterialId"]),
                CurrentUnitId = ToLong(row["FCurrentUnitId"]),
                DestUnitId = ToLong(row["FDestUnitId"]),
                ConvertNumerator = ToDecimal(row["FConvertNumerator"]),
                ConvertDenominator = ToDecimal(row["FConvertDenominator"]),
                ConvertType = row["FConvertType"]?.ToString() ?? "",
            };
            // Rows with a zero numerator or denominator cannot give a rate and are skipped, as are
            // rows for materials outside this batch.
            if (info.ConvertNumerator == 0 || info.ConvertDenominator == 0 || (info.MaterialId != 0 && !ids.Contains(info.MaterialId))) continue;
            (info.DestUnitPrecision, info.DestUnitRoundType) = PrecisionOf(units, info.DestUnitId);
            (info.CurrentUnitPrecision, info.CurrentUnitRoundType) = PrecisionOf(units, info.CurrentUnitId);
            _logger?.LogDebug("单位换算率{NewLine}{Info}", Environment.NewLine, info);
            // 物料专用换算优先于通用换算(物料为0)
            foreach (var materialId in info.MaterialId == 0 ? ids : [info.MaterialId])
            {
                // Each row is stored in both directions. Numerator 12 and denominator 1 give a
                // forward rate of 12 with the destination unit's precision and a backward rate of
                // 1/12 with the current unit's. A general row fills a material's key only while it
                // is still free, but a material-specific row always writes, so the specific rate
                // wins whatever the row order.
                var forward = $"{materialId}:{info.CurrentUnitId}:{info.DestUnitId}";
                var backward = $"{materialId}:{info.DestUnitId}:{info.CurrentUnitId}";
                if (info.MaterialId != 0 || !_unitConvertRates.ContainsKey(forward))
                    _unitConvertRates[forward] = new UnitConvertRateInfo { ConvertRate = info.ConvertNumerator / info.ConvertDenominator, Precision = info.DestUnitPrecision, RoundType = info.DestUnitRoundType };
                if (info.MaterialId != 0 || !_unitConvertRates.ContainsKey(backward))
                    _unitConvertRates[backward] = new UnitConvertRateInfo { ConvertRate = info.ConvertDenominator / info.ConvertNumerator, Precision = info.CurrentUnitPrecision, RoundType = info.CurrentUnitRoundType };
            }
        }
        // Ids are marked only after all rows are stored, including ids that returned no rows, so
        // later calls do not query them again.
        ids.ForEach(u => _unitConvertLoaded[u] = true);
    }

    /// <summary>
    /// Null, DBNull and an empty string read as 0.
    /// </summary>
    private static long ToLong(object value) => value == null || value is DBNull || value is "" ? 0 : Convert.ToInt64(value);

    private static decimal ToDecimal(object value) => value == null || value is DBNull || value is "" ? 0 : Convert.ToDecimal(value, CultureInfo.InvariantCulture);

    /// <summary>
    /// An unknown unit uses precision 10 with Round, and an FRoundType that is not a number from 1
    /// to 3 also means Round.
    /// </summary>
    private static (int, RoundType) PrecisionOf(Dictionary<long, Dictionary<string, object>> units, long unitId) =>
        units.TryGetValue(unitId, out var unit)
            ? ((int)ToLong(unit["FPrecision"]), int.TryParse(unit["FRoundType"]?.ToString(), out var r) && r is >= 1 and <= 3 ? (RoundType)r : RoundType.Round)
            : (10, RoundType.Round);

    /// <summary>
    /// 物料数量从一个单位换算到另一个单位，按目标单位的精度与舍入类型取舍；
    /// 先取物料的换算率，其次通用换算率，最后同一单位组内按各自与基准单位的换算
    /// </summary>
    public decimal DoUnitConvert(long seq, long fromUnitId, long toUnitIdStock, decimal baseQty)
    {
        var units = GetUnits();
        // Rounding always follows the target unit's precision and round type as read from
        // GetUnits.
        var (precision, roundType) = PrecisionOf(units, toUnitIdStock);
        decimal rate;
        // For the same unit the rate is 1 and no lookup happens, but the quantity is still
        // rounded.
        if (fromUnitId == toUnitIdStock)
        {
            rate = 1;
        }
        else
        {
            // seq serves as the material key for both the preload and the rate lookup.
            PreloadedMaterialInfoForUnitConvert([seq]);
            if (_unitConvertRates.TryGetValue($"{seq}:{fromUnitId}:{toUnitIdStock}", out var info))
            {
                rate = info.ConvertRate;
            }
            else if (units.TryGetValue(fromUnitId, out var from) && units.TryGetValue(toUnitIdStock, out var to)
                     && ToLong(from["FUnitGroupId"]) != 0 && ToLong(from["FUnitGroupId"]) == ToLong(to["FUnitGroupId"])
                     && ToDecimal(from["FConvertDenominator"]) != 0 && ToDecimal(to["FConvertNumerator"]) != 0)
            {
                rate = ToDecimal(from["FConvertNumerator"]) / ToDecimal(from["FConvertDenominator"])
                       / (ToDecimal(to["FConvertNumerator"]) / ToDecimal(to["FConvertDenominator"]));
            }
            else
            {
                throw new K3CloudClientException(L.Text["物料[{0}]没有单位[{1}]到单位[{2}]的换算率", seq, fromUnitId, toUnitIdStock]);
            }
        }
        var qty = baseQty * rate;
        // Precision is capped at 10. Ceiling and Floor act on the magnitude and then restore the
        // sign: at precision 2, Ceiling turns 1.231 into 1.24 and -1.231 into -1.24, while Floor
        // gives 1.23 and -1.23. The default rounds midpoints away from zero, so 2.345 becomes
        // 2.35.
        var factor = (decimal)Math.Pow(10, Math.Min(precision, 10));
        return roundType switch
        {
            RoundType.Ceiling => Math.Sign(qty) * Math.Ceiling(Math.Abs(qty) * factor) / factor,
            RoundType.Floor => Math.Sign(qty) * Math.Floor(Math.Abs(qty) * factor) / factor,
            _ => Math.Round(qty, Math.Min(precision, 10), MidpointRounding.AwayFromZero),
        };
    }

    #endregion

    /// <summary>
    /// 仓位信息
    /// </summary>
    public class StockLocInfo
    {
        /// <summary>
        /// An Id of 0 marks a location that was not found.
        /// </summary>
        public long Id { get; set; }
        public string Number { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// FlexKeys, FlexNumbers and FlexNames are parallel lists: index i of each describes the
        /// same dimension, split from the combo columns.
        /// </summary>
        public List<string> FlexKeys { get; set; } = [];
        public List<string> FlexNumbers { get; set; } = [];
        public List<string> FlexNames { get; set; } = [];
    }

    /// <summary>
    /// 仓库的仓位设置
    /// </summary>
    public class StockFlexInfo
    {
        public long StockId { get; set; }
        public string Number { get; set; }
        public string Name { get; set; }
        public bool IsOpenLocation { get; set; }
        public List<string> FlexKeys { get; set; } = [];
        /// <summary>
        /// Holds the raw use-org value as queried, which GetStockStockLocTable converts to a
        /// number. The not-found fallback of GetStockFlexInfo leaves these three properties null.
        /// </summary>
        internal object UseOrgId { get; set; }
        internal string UseOrgNumber { get; set; }
        internal string UseOrgName { get; set; }
    }

    /// <summary>
    /// 辅助属性信息
    /// </summary>
    public class AuxPropInfo
    {
        public long Id { get; set; }
        public string Number { get; set; }
        public string Name { get; set; }
    }

    /// <summary>
    /// 辅助属性维度
    /// </summary>
    public class AuxPropFlexInfo
    {
        /// <summary>
        /// 维度字段，如 FF100001
        /// </summary>
        public string FlexNumber { get; set; }

        /// <summary>
        /// Set by ParseValueType from FValueType.
        /// </summary>
        public FlexValueType ValueType { get; set; }

        /// <summary>
        /// 维度取值类型(FValueType)
        /// </summary>
        public enum FlexValueType
        {
            /// <summary>
            /// These numeric values are the ones ParseValueType accepts from a numeric FValueType.
            /// </summary>
            基础资料 = 0,
            辅助资料 = 1,
            手工输入 = 2,
        }
    }
}
