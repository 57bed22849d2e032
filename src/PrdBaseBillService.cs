/*
 * Supplies a base for production bill services whose queries trim the columns read from joined
 * tables. The service passes its own query definer to the inherited query machinery. That definer
 * keeps every column of the root table and only a fixed few for joined material and auxiliary
 * property value tables. Every other table uses the default column set.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Admin.NET.Core;

using Lanvirex.Core.Entity;

using SqlSugar;

namespace Lanvirex.Application;

/// <summary>
/// 单据服务基类
/// </summary>
/// <typeparam name="TEntity"></typeparam>
public abstract class PrdBaseBillService<TEntity> : BaseBillService<TEntity> where TEntity : BillEntityBase, new()
{
    protected PrdBaseBillService(IServiceProvider serviceProvider, SqlSugarRepository<TEntity> rep) : base(serviceProvider, rep)
    {
    }

    /// <summary>
    /// 获取查询定义器
    /// </summary>
    /// <returns></returns>
    protected override IQueryDefine GetQueryDefine()
    {
        // A fresh definer is built on each call, so no column choices carry over from one query to
        // the next.
        return new PrdBillQueryDefine();
    }
}

/// <summary>
/// 单据查询定义器
/// </summary>
public class PrdBillQueryDefine : DefaultQueryDefine
{
    /// <summary>
    /// 处理特定的表查询方式
    /// <para>比如说获取表的字段等等</para>
    /// </summary>
    /// <param name="context">数据库上下文</param>
    /// <param name="tableInfo">查询表格信息</param>
    /// <returns></returns>
    protected override List<EntityColumnInfo> GetQueryTableInfoEntityColumnInfos(ISqlSugarClient context,
        QueryTableInfo tableInfo)
    {
        var entityInfo = context.EntityMaintenance.GetEntityInfo(tableInfo.EntityType);
        //根表，就是主表 获取全部列
        if (tableInfo.IsRootTable)
        {
            // The root table is the bill itself, so none of its fields are trimmed.
            return base.GetQueryTableInfoEntityColumnInfos(context, tableInfo);
        }

        // Navigation properties point to related entities rather than columns of this table, so
        // they are removed before filtering by name.
        List<EntityColumnInfo> columnInfos = entityInfo.Columns.Where(u => u.Navigat == null).ToList();

        if (tableInfo.EntityType == typeof(BdMaterial))
        {
            // Only the seven named properties survive, matched by property name; a listed name
            // that has no mapped column simply yields one column fewer.
            return columnInfos.Where(u =>
                    new[]
                    {
                        nameof(BdMaterial.Number), nameof(BdMaterial.Name), nameof(BdMaterial.Specification),
                        nameof(BdMaterial.IsBatchManage), nameof(BdMaterial.IsKfPeriod),
                        nameof(BdMaterial.ExpPeriod), nameof(BdMaterial.ExpUnit)
                    }.Contains(u.PropertyName))
                .ToList();
        }

        if (tableInfo.EntityType == typeof(BdAuxPropValue))
        {
            return columnInfos.Where(u =>
                    new[]
                    {
                        nameof(BdAuxPropValue.Number), nameof(BdAuxPropValue.Name)
                    }.Contains(u.PropertyName))
                .ToList();
        }

        // Joined tables other than the two above get the default column set.
        return base.GetQueryTableInfoEntityColumnInfos(context, tableInfo);
    }
}
