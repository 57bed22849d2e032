/*
 * Serves warehouse area records through the shared base service, adding warehouse and area filters
 * to custom paged queries before base processing.
 */
using Furion.DynamicApiController;

namespace Lanvirex.Application;

/// <summary>
/// 仓库库区服务
/// </summary>
public class BdWhAreaService : BaseBdModelStdService<BdWhArea>
{
    public BdWhAreaService(IServiceProvider serviceProvider, SqlSugarRepository<BdWhArea> rep) : base(serviceProvider, rep)
    {

    }

    protected override void BeforeCustomQueryPage(IDictionary<string, QueryColumnInfo> columnInfos, CustomPageInput input, ISugarQueryable<object> query)
    {
        query.AddWarehouseFilter(columnInfos, ServiceProvider, "WarehouseId");
        // The area filter keys on Id here because each row is itself an area.
        query.AddWhAreaFilter(columnInfos, ServiceProvider, "Id");
        base.BeforeCustomQueryPage(columnInfos, input, query);
    }
}
