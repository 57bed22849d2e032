/*
 * Extends the base material query columns with a virtual boolean column, IsExistBind, titled as
 * whether the material is bound to a production line.
 */
using SqlSugar;

namespace Lanvirex.Application;

public class BdMaterialQueryDefine : DefaultQueryDefine
{
    protected override IList<QueryColumnInfo> GetQueryColumnInfos(ISqlSugarClient context, QueryTableInfo tableInfo)
    {
        var r = base.GetQueryColumnInfos(context, tableInfo);

        r.Add(new QueryColumnInfo
        {
            FieldName = "IsExistBind",
            Title = "是否已绑定产线",
            DataType = typeof(Boolean),
            IsVirtual = true,
        });

        return r;
    }
}
