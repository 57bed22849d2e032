namespace Lanvirex.Application;

/// <summary>
/// The default query definition: the root table as t0, each one-to-one navigation of the root and of its
/// lines, and each one-to-many navigation (lines) of the root, as left-joined tables t1, t2, ...
/// </summary>
public class DefaultQueryDefine : IQueryDefine
{
    private readonly Dictionary<QueryTableInfo, (string FieldPrefix, string TitlePrefix)> _prefixes = [];

    public IDictionary<string, QueryColumnInfo> GetQueryColumnInfos(ISqlSugarClient context, Type entityType)
    {
        _prefixes.Clear();
        var entityInfo = context.EntityMaintenance.GetEntityInfo(entityType);
        var root = new QueryTableInfo
        {
            TableName = entityInfo.DbTableName,
            AsName = "t0",
            EntityType = entityType,
            IsRootTable = true,
            IsEntryTable = true,
            DependencyTableInfos = [],
        };
        var tables = new List<QueryTableInfo> { root };
        _prefixes[root] = ("", "");
        AddNavTables(context, root, tables, true);

        var columnInfos = new Dictionary<string, QueryColumnInfo>(StringComparer.OrdinalIgnoreCase);
        // On a name clash the column met first wins: the root's WarehouseId, not Warehouse + Id of the joined table.
        foreach (var table in tables)
            foreach (var columnInfo in GetQueryColumnInfos(context, table))
                columnInfos.TryAdd(columnInfo.FieldName, columnInfo);
        return columnInfos;
    }

    /// <summary>Adds the tables reached through the navigations of table: one-to-one always, one-to-many only from the root.</summary>
    private void AddNavTables(ISqlSugarClient context, QueryTableInfo table, List<QueryTableInfo> tables, bool withLines)
    {
        var entityInfo = context.EntityMaintenance.GetEntityInfo(table.EntityType);
        var (fieldPrefix, titlePrefix) = _prefixes[table];
        foreach (var navCol in entityInfo.Columns.Where(u => u.Navigat != null))
        {
            var navType = navCol.Navigat.GetNavigateType();
            var isLines = navType == NavigateType.OneToMany;
            if (navType != NavigateType.OneToOne && !(isLines && withLines)) continue;
            var navEntityType = isLines ? navCol.UnderType.GenericTypeArguments.FirstOrDefault() : navCol.UnderType;
            if (navEntityType == null || !navEntityType.IsDefined(typeof(SugarTable), true)) continue;
            var navEntityInfo = context.EntityMaintenance.GetEntityInfo(navEntityType);
            var navPk = navEntityInfo.Columns.FirstOrDefault(u => u.IsPrimarykey);
            var ownPk = entityInfo.Columns.FirstOrDefault(u => u.IsPrimarykey);
            // One-to-one: this table's foreign key = the other's key; one-to-many: this key = the lines' foreign key.
            var parentRefCol = isLines ? ownPk : entityInfo.Columns.FirstOrDefault(u => u.PropertyName == navCol.Navigat.GetName());
            var refCol = isLines ? navEntityInfo.Columns.FirstOrDefault(u => u.PropertyName == navCol.Navigat.GetName())
                : navEntityInfo.Columns.FirstOrDefault(u => u.PropertyName == navCol.Navigat.GetName2()) ?? navPk;
            if (parentRefCol == null || refCol == null) continue;

            var navTable = new QueryTableInfo
            {
                TableName = navEntityInfo.DbTableName,
                AsName = "t" + tables.Count,
                EntityType = navEntityType,
                DependencyTableInfos = [.. table.DependencyTableInfos, table],
                ParentColName = navCol.PropertyName,
                ParentColDescription = navCol.ColumnDescription,
                ParentTableAsName = table.AsName,
                ParentRefColName = parentRefCol.DbColumnName,
                RefColName = refCol.DbColumnName,
            };
            tables.Add(navTable);
            var title = titlePrefix + (string.IsNullOrEmpty(navCol.ColumnDescription) ? navCol.PropertyName : navCol.ColumnDescription);
            _prefixes[navTable] = isLines ? (fieldPrefix + navCol.PropertyName + "_", title + "_") : (fieldPrefix + navCol.PropertyName, title);
            if (isLines) AddNavTables(context, navTable, tables, false);
        }
    }

    /// <summary>The query columns of one table (override to add computed columns).</summary>
    protected virtual IList<QueryColumnInfo> GetQueryColumnInfos(ISqlSugarClient context, QueryTableInfo tableInfo)
    {
        var (fieldPrefix, titlePrefix) = _prefixes[tableInfo];
        return GetQueryTableInfoEntityColumnInfos(context, tableInfo).Select(col => new QueryColumnInfo
        {
            FieldName = fieldPrefix + col.PropertyName,
            PropertyName = col.PropertyName,
            Title = titlePrefix + (string.IsNullOrEmpty(col.ColumnDescription) ? col.PropertyName : col.ColumnDescription),
            SelectFieldName = $"{tableInfo.AsName}.\"{col.DbColumnName}\"",
            DataType = Nullable.GetUnderlyingType(col.UnderType) ?? col.UnderType,
            IsPrimaryKey = col.IsPrimarykey,
            IsNullable = col.IsNullable,
            TableInfo = tableInfo,
        }).ToList();
    }

    /// <summary>The entity columns of one table that the query offers: its stored columns (override to narrow them).</summary>
    protected virtual List<EntityColumnInfo> GetQueryTableInfoEntityColumnInfos(ISqlSugarClient context, QueryTableInfo tableInfo)
    {
        return context.EntityMaintenance.GetEntityInfo(tableInfo.EntityType).Columns.Where(u => !u.IsIgnore && u.Navigat == null).ToList();
    }
}
