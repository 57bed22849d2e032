/*
 * Owner base-data service whose paged custom query is restricted by the owner filter extension.
 */
using Admin.NET.Core;
using Furion.DynamicApiController;
using Microsoft.AspNetCore.Mvc;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Extension;
using Lanvirex.Application.Model;
using System.Collections.Generic;

namespace Lanvirex.Application;

/// <summary>
/// 货主操作服务
/// </summary>
public class BdOwnerService : BaseBdModelStdService<BdOwner>
{
    public BdOwnerService(IServiceProvider serviceProvider, SqlSugarRepository<BdOwner> rep) : base(serviceProvider, rep)
    {
    }

    protected override void BeforeCustomQueryPage(IDictionary<string, QueryColumnInfo> columnInfos, CustomPageInput input, SqlSugar.ISugarQueryable<object> query)
    {
        // Applies the filter to the owner's own Id column, then lets the base hook add its own
        // conditions to the same query.
        query.AddOwnerFilter(columnInfos, ServiceProvider, "Id");
        base.BeforeCustomQueryPage(columnInfos, input, query);
    }
}
