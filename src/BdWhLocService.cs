/*
 * Serves warehouse location records through the shared base service, adding warehouse and area
 * filters to custom paged queries.
 */
using Furion.DynamicApiController;

namespace Lanvirex.Application;

/// <summary>
/// 仓库货位服务
/// </summary>
public class BdWhLocService : BaseBdModelStdService<BdWhLoc>
{
    public BdWhLocService(IServiceProvider serviceProvider, SqlSugarRepository<BdWhLoc> rep) : base(serviceProvider, rep)
    {

    }

    protected override void BeforeCustomQueryPage(IDictionary<string, QueryColumnInfo> columnInfos, CustomPageInput input, ISugarQueryable<object> query)
    {
        query.AddWarehouseFilter(columnInfos, ServiceProvider, "WarehouseId");
        // Locations reference their area through WhAreaId, so the area filter keys on that column.
        query.AddWhAreaFilter(columnInfos, ServiceProvider, "WhAreaId");
        base.BeforeCustomQueryPage(columnInfos, input, query);
    }
}
