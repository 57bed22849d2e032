namespace Lanvirex.Application;

/// <summary>
/// The columns a custom page query of an entity may select, filter and sort by, keyed by field name:
/// the root table's properties, "{Nav}{Prop}" for a one-to-one navigation (e.g. MaterialNumber) and
/// "{Lines}_{...}" for the lines of a one-to-many navigation (e.g. Entries_Qty, Entries_MaterialNumber).
/// </summary>
public interface IQueryDefine
{
    IDictionary<string, QueryColumnInfo> GetQueryColumnInfos(ISqlSugarClient context, Type entityType);
}
