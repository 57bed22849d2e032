/*
 * Customizes the query definition for the storage-area entity. It adds the entity's MesId column
 * to the column list that the default definition builds.
 */
using System.Collections.Generic;
using System.Linq;
using Admin.NET.Core;
using Admin.NET.Core.Service;
using Furion.DynamicApiController;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;
using Lanvirex.Core;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Entity.Plc;
using Lanvirex.Core.Enum;
using Lanvirex.Core.Enum.Plc;
using Newtonsoft.Json;
using NewLife.Data;
using OpcDemo.Report;
using SqlSugar;

namespace Lanvirex.Application
{
    /// <summary>
    /// 库区
    /// </summary>
    public class WhLocQueryDefine : DefaultQueryDefine
    {
        protected override List<EntityColumnInfo> GetQueryTableInfoEntityColumnInfos(ISqlSugarClient context, QueryTableInfo tableInfo)
        {
            var result = base.GetQueryTableInfoEntityColumnInfos(context, tableInfo);
            // Takes the entity's mapped columns, excluding ignored columns and navigation
            // properties.
            var columns = context.EntityMaintenance
                            .GetEntityInfo(tableInfo.EntityType)
                            .Columns
                            .Where(u => !u.IsIgnore && u.Navigat == null).ToList();
            // Appends only the column whose property is named MesId. If the entity has none, the
            // base list is returned unchanged.
            result.AddRange(columns.Where(u => u.PropertyName == "MesId"));

            return result;
        }
    }
}
