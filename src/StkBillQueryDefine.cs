/*
 * Narrows the columns offered for each table in a stock bill query. The root table keeps the base
 * column set. Joined material, auxiliary property value and container tables expose only a fixed
 * whitelist of property names. Any other joined table falls back to the base set.
 */
using Mapster;
using Lanvirex.Core.Entity;
using SqlSugar;

namespace Lanvirex.Application;

public class StkBillQueryDefine : DefaultQueryDefine
{
    protected override List<EntityColumnInfo> GetQueryTableInfoEntityColumnInfos(ISqlSugarClient context, QueryTableInfo tableInfo)
    {
        var entityInfo = context.EntityMaintenance.GetEntityInfo(tableInfo.EntityType!);
        if (tableInfo.IsRootTable)
        {
            //主表
            return base.GetQueryTableInfoEntityColumnInfos(context, tableInfo);
        }
        // Navigation properties are dropped before whitelisting, so only plain mapped columns are
        // returned for the three listed types. A whitelisted name that the entity lacks simply
        // yields no column.
        var allColumns = entityInfo.Columns.Where(u => u.Navigat == null).ToList();
        if (tableInfo.EntityType == typeof(BdMaterial))
        {
            //物料
            return allColumns.Where(u => new[] { "Number", "Name", "Specification", "IsBatchManage", "IsKfPeriod", "ExpPeriod", "ExpUnit", "IsCheckReceive", "IsSnManage" }.Contains(u.PropertyName)).ToList();
        }
        else if (tableInfo.EntityType == typeof(BdAuxPropValue))
        {
            //辅助属性值
            return allColumns.Where(u => new[] { "Number", "Name" }.Contains(u.PropertyName)).ToList();
        }
        else if (tableInfo.EntityType == typeof(BdContainer))
        {
            //容器(托盘)
            return allColumns.Where(u => u.PropertyName == "Number").ToList();
        }
        return base.GetQueryTableInfoEntityColumnInfos(context, tableInfo);
    }
}
