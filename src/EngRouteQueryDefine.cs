/*
 * Picks the entity columns each table contributes to a route query. Root tables and every joined
 * table other than EngOper get the base class's column list. EngOper gets its columns without
 * navigation properties and without the listed id, audit, tenant and soft-delete fields.
 */
using Admin.NET.Core;
using Lanvirex.Application.Model;
using Lanvirex.Core.Entity;
using SqlSugar;
using System.Collections.Generic;
using System.Linq;

namespace Lanvirex.Application;

public class EngRouteQueryDefine : DefaultQueryDefine
{
    protected override List<EntityColumnInfo> GetQueryTableInfoEntityColumnInfos(ISqlSugarClient context, QueryTableInfo tableInfo)
    {
        var entityInfo = context.EntityMaintenance.GetEntityInfo(tableInfo.EntityType);
        if(tableInfo.IsRootTable )
            return base.GetQueryTableInfoEntityColumnInfos(context, tableInfo);
        // Columns whose Navigat is null, meaning scalar columns only. Only the EngOper branch
        // below uses this list.
        var enColumnInfos = entityInfo.Columns.Where(u => u.Navigat == null).ToList();
        if (tableInfo.EntityType == typeof(EngOper))
        {
            // Each name is matched against PropertyName exactly, case-sensitively, so these
            // entries must equal the property names.
            var ignorePropertyNameList = new List<string> { nameof(BdEntityBase.Id), nameof(BdEntityBase.CreateTime), nameof(BdEntityBase.CreateUserId),
            nameof(BdEntityBase.CreateUserName), nameof(BdEntityBase.IsDelete), nameof(BdEntityBase.TenantId), nameof(BdEntityBase.UpdateTime),
            nameof(BdEntityBase.UpdateUserId), nameof(BdEntityBase.UpdateUserName)};
            return enColumnInfos.Where(u => !ignorePropertyNameList.Contains(u.PropertyName)).ToList();
        }
      
        return base.GetQueryTableInfoEntityColumnInfos(context, tableInfo); ;
    }
}
