/*
 * Warehouse base-data service whose paged custom query is restricted by the warehouse filter
 * extension.
 */
using Admin.NET.Core;
using Furion.DynamicApiController;
using Microsoft.AspNetCore.Mvc;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Extension;
using System.Collections.Generic;
using Lanvirex.Application.Model;

namespace Lanvirex.Application;

/// <summary>
/// 仓库操作服务
/// </summary>


public class BdWarehouseService : BaseBdModelStdService<BdWarehouse>
{
    public BdWarehouseService(IServiceProvider serviceProvider, SqlSugarRepository<BdWarehouse> rep) : base(serviceProvider, rep)
    {
    }

    protected override void BeforeCustomQueryPage(IDictionary<string, QueryColumnInfo> columnInfos, CustomPageInput input, SqlSugar.ISugarQueryable<object> query)
    {
        // The filter matches on the warehouse's own Id column and is added before the base hook,
        // which then works on the same query object.
        query.AddWarehouseFilter(columnInfos, ServiceProvider, "Id");
        base.BeforeCustomQueryPage(columnInfos, input, query);
    }
}
