/*
 * Bill services built on this abstract base use a query definition that limits which columns
 * joined tables return. The root table keeps the default column set, navigation columns included.
 * Child tables for materials and auxiliary property values are cut down to a fixed list of plain
 * properties. Any other child table gets the default columns unchanged.
 */
using Lanvirex.Core.Entity;
using SqlSugar;

namespace Lanvirex.Application;

public abstract class QmBaseBillService<TEntity> : BaseBillService<TEntity> where TEntity : BillEntityBase, new()
{
    protected QmBaseBillService(IServiceProvider serviceProvider, SqlSugarRepository<TEntity> rep) : base(serviceProvider, rep)
    {
    }

    protected override IQueryDefine GetQueryDefine()
    {
        return new QmBillQueryDefine();
    }
}


public class QmBillQueryDefine : DefaultQueryDefine
{
    public QmBillQueryDefine()
    {
    }

    protected override List<EntityColumnInfo> GetQueryTableInfoEntityColumnInfos(ISqlSugarClient context, QueryTableInfo tableInfo)
    {
        var entityInfo = context.EntityMaintenance.GetEntityInfo(tableInfo.EntityType);

        //只有主表查询出其列导航的字段，而子表不会查询出列导航的数据
        if (tableInfo.IsRootTable)
        {
            return base.GetQueryTableInfoEntityColumnInfos(context, tableInfo);
        }

        // Navigation columns are dropped first, so the name lists below pick only from plain
        // mapped columns.
        var cols = entityInfo.Columns.Where(u => u.Navigat == null).ToList();


        if (tableInfo.EntityType == typeof(BdMaterial))
        {
            // Only these seven properties survive. A name that is not a mapped non-navigation
            // column is skipped without error.
            return cols.Where(u => new string[] { nameof(BdMaterial.Number), nameof(BdMaterial.Name), nameof(BdMaterial.Specification), nameof(BdMaterial.IsBatchManage), nameof(BdMaterial.IsKfPeriod), nameof(BdMaterial.ExpPeriod), nameof(BdMaterial.ExpUnit) }.Contains(u.PropertyName)).ToList();
        }

        if (tableInfo.EntityType == typeof(BdAuxPropValue))
        {
            return cols.Where(u => new string[] { nameof(BdAuxPropValue.Number), nameof(BdAuxPropValue.Name) }.Contains(u.PropertyName)).ToList();
        }

        return base.GetQueryTableInfoEntityColumnInfos(context, tableInfo);
    }
}
