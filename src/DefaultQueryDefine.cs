using SqlSugar;

namespace Lanvirex.Application;

public class DefaultQueryDefine
{
    protected virtual IList<QueryColumnInfo> GetQueryColumnInfos(ISqlSugarClient context, QueryTableInfo tableInfo) => throw new NotImplementedException();
    protected virtual List<EntityColumnInfo> GetQueryTableInfoEntityColumnInfos(ISqlSugarClient context, QueryTableInfo tableInfo) => throw new NotImplementedException();
}
