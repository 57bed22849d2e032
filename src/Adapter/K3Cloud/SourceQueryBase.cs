/*
 * Query hook for listing the source bills of one conversion rule. BeforeQuery acts only on a
 * QuerySourceBillParam whose rule, source form and (when given) target form match. It adds the
 * rule's filters, swaps each "_Qty_" field for an empty placeholder, and adds the material, unit
 * and extra fields the calculation needs. The placeholder aliases and the added fields are stored
 * in the shared extra dictionary. AfterQuery reads them back to compute each row's remaining base
 * quantity, convert it to the row's unit, write it into each placeholder and remove the added
 * fields. BeforeQuery returns null in every case, so the server query still runs.
 */
using Lanvirex.Application.Adapter.K3Cloud.ApiClient;

namespace Lanvirex.Application.Adapter.K3Cloud;

/// <summary>
/// 源单查询处理器：按转换规则查询可下推的源单时(QuerySourceBillParam)，附加规则的过滤条件，
/// 并把字段 "_Qty_" 计算为剩余可下推数量(基本单位剩余数量换算到单位字段的单位)
/// </summary>
public abstract class SourceQueryBase : IQueryHandle
{
    /// <summary>
    /// The helper fields are added under these fixed aliases, and AfterQuery reads the unit
    /// conversion inputs from them.
    /// </summary>
    private const string QtyFieldKey = "_Qty_";
    private const string MaterialIdAlias = "SourceQuery_MaterialId";
    private const string BaseUnitIdAlias = "SourceQuery_BaseUnitId";
    private const string UnitIdAlias = "SourceQuery_UnitId";

    public abstract string SourceFormId { get; }
    public abstract string TargetFormId { get; }
    public abstract string RuleId { get; }

    /// <summary>
    /// 物料id字段名
    /// </summary>
    protected abstract string MaterialIdFieldName { get; }

    /// <summary>
    /// 基本单位id字段名
    /// </summary>
    protected abstract string BaseUnitIdFieldName { get; }

    /// <summary>
    /// 单位id字段名
    /// </summary>
    protected abstract string UnitIdFieldName { get; }

    /// <summary>
    /// 计算基本单位数量需额外查询的字段
    /// </summary>
    protected abstract List<string> GetExtraFieldKeys4CalcBaseUnitQty();

    /// <summary>
    /// 计算剩余的基本单位数量
    /// </summary>
    protected abstract decimal CalcBaseUnitQty(K3CloudClient client, Dictionary<string, object> record, Dictionary<string, object> extra, ILogger logger, IMemoryCache memoryCache);

    /// <summary>
    /// 附加查询条件
    /// </summary>
    protected abstract List<QueryFilter> GetAdditionalQueryFilters();

    /// <summary>
    /// 附加自定义查询条件
    /// </summary>
    protected abstract string GetAdditionalCustomerFilter();

    /// <summary>
    /// The key uses the concrete class name, so several handlers can keep separate state in one
    /// extra dictionary.
    /// </summary>
    private string ExtraKey => $"{GetType().Name}_SourceQuery";

    public List<Dictionary<string, object>> BeforeQuery(K3CloudClient client, QueryBillParam param, Dictionary<string, object> extra, ILogger logger, IMemoryCache memoryCache)
    {
        // A null result with nothing changed means this handler does not apply to the query.
        if (param is not QuerySourceBillParam sourceParam || sourceParam.RuleId != RuleId || !string.Equals(param.FormId, SourceFormId, StringComparison.OrdinalIgnoreCase)
            || (!string.IsNullOrEmpty(sourceParam.TargetFormId) && !string.Equals(sourceParam.TargetFormId, TargetFormId, StringComparison.OrdinalIgnoreCase)))
        {
            return null;
        }
        // Filters are added to the caller's parameter object itself.
        param.Filters.AddRange(GetAdditionalQueryFilters());
        var customFilter = GetAdditionalCustomerFilter();
        if (!string.IsNullOrWhiteSpace(customFilter))
        {
            // Existing and extra custom filters are ANDed, each in parentheses.
            param.CustomFilter = string.IsNullOrWhiteSpace(param.CustomFilter) ? customFilter : $"({param.CustomFilter}) AND ({customFilter})";
        }
        // 数量字段替换为占位字段，查询计算所需的字段
        var qtyAliases = new List<string>();
        for (var i = 0; i < param.FieldKeys.Count; i++)
        {
            // Each field whose origin name is exactly "_Qty_" is replaced by an empty-text
            // constant under the same alias.
            if (K3CloudWebApiClient.GetOriginFieldName(param.FieldKeys[i]) != QtyFieldKey) continue;
            var alias = K3CloudWebApiClient.GetFieldAliasName(param.FieldKeys[i]);
            param.FieldKeys[i] = $"'' AS {alias}";
            qtyAliases.Add(alias);
        }
        // Without a _Qty_ field nothing is stored, so AfterQuery does nothing, but the filters
        // added above still apply.
        if (qtyAliases.Count == 0) return null;
        // A helper field whose alias is already selected, ignoring case, is not added again, and
        // only the fields actually added are listed for removal later.
        var existsAliases = param.FieldKeys.Select(K3CloudWebApiClient.GetFieldAliasName).ToList();
        var addedAliases = new List<string>();
        foreach (var fieldKey in new[] { $"{MaterialIdFieldName} AS {MaterialIdAlias}", $"{BaseUnitIdFieldName} AS {BaseUnitIdAlias}", $"{UnitIdFieldName} AS {UnitIdAlias}" }
                     .Concat(GetExtraFieldKeys4CalcBaseUnitQty()))
        {
            var alias = K3CloudWebApiClient.GetFieldAliasName(fieldKey);
            if (existsAliases.Contains(alias, StringComparer.OrdinalIgnoreCase)) continue;
            param.FieldKeys.Add(fieldKey);
            existsAliases.Add(alias);
            addedAliases.Add(alias);
        }
        // Stored as a tuple, which AfterQuery casts back.
        extra[ExtraKey] = (qtyAliases, addedAliases);
        return null;
    }

    public void AfterQuery(K3CloudClient client, QueryBillParam param, List<Dictionary<string, object>> result, Dictionary<string, object> extra, ILogger logger, IMemoryCache memoryCache)
    {
        // Runs only when BeforeQuery stored state for this class in the same extra dictionary.
        if (!extra.TryGetValue(ExtraKey, out var value)) return;
        var (qtyAliases, addedAliases) = ((List<string>, List<string>))value;
        // null, DBNull and empty text become id 0; other values go through Convert.ToInt64.
        static long IdOf(object id) => id == null || id is DBNull || id is "" ? 0 : Convert.ToInt64(id);
        // Material data for all distinct ids is preloaded once, before the per-row conversions.
        client.PreloadedMaterialInfoForUnitConvert(result.Select(u => IdOf(u[MaterialIdAlias])).Distinct().ToList());
        foreach (var record in result)
        {
            var baseQty = CalcBaseUnitQty(client, record, extra, logger, memoryCache);
            // The subclass's remaining quantity in the base unit is converted to the row's unit,
            // and the same value fills every _Qty_ alias of that row.
            var qty = client.DoUnitConvert(IdOf(record[MaterialIdAlias]), IdOf(record[BaseUnitIdAlias]), IdOf(record[UnitIdAlias]), baseQty);
            qtyAliases.ForEach(alias => record[alias] = qty);
            // The helper fields this handler added are removed, so the caller sees only the fields
            // it asked for.
            addedAliases.ForEach(alias => record.Remove(alias));
        }
    }
}
