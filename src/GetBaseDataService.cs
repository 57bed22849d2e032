/*
 * Gives default picks for base data (first warehouse, area, location, owner and material entry)
 * that a client can use to prefill forms. Warehouse, area and owner queries go through each
 * entity's standard service after adding a filter to that repository's context. Location and
 * material-entry queries switch the material repository to another entity and query it with no
 * added filter.
 */
using Admin.NET.Core.Service;

namespace Lanvirex.Application;

/// <summary>
/// 基础资料统一接口 ⚡
/// </summary>
[ApiDescriptionSettings("默认业务分组", Name = "GetBaseData", Order = 100)]
public class GetBaseDataService : IDynamicApiController, ITransient
{
    private readonly IServiceProvider ServiceProvider;
    /// <summary>
    /// This is the material repository, used only as a starting point for Change&lt;T&gt;() to
    /// reach other entities' repositories.
    /// </summary>
    private readonly SqlSugarRepository<BdMaterial> Rep;
    public GetBaseDataService(IServiceProvider serviceProvider)
    {
        ServiceProvider = serviceProvider;
        Rep = serviceProvider.GetRequiredService<SqlSugarRepository<BdMaterial>>();
    }


    /// <summary>
    /// 首个仓库
    /// </summary>
    /// <returns></returns>
    [HttpGet("getWarehouseFirst")]
    public async Task<BdWarehouse> GetWarehouseFirst()
    {
        // 构造仓库服务
        var warehouseService = App.GetService<BaseBdModelStdService<BdWarehouse>>(ServiceProvider);
        // The warehouse filter is added before the query, so the first row is chosen from the
        // warehouses that the filter allows.
        warehouseService.Rep.Context.AddWarehouseFilter<BdWarehouse>(ServiceProvider, u => u.Id);

        return await warehouseService.Rep.AsQueryable().FirstAsync();
    }

    /// <summary>
    /// 仓库下的首个库区
    /// </summary>
    /// <returns></returns>
    [HttpGet("getWhAreaFirst")]
    public async Task<BdWhArea> GetWhAreaFirst(long warehouseId)
    {
        // 构造库区服务
        var whAreaService = App.GetService<BaseBdModelStdService<BdWhArea>>(ServiceProvider);
        // The area filter is applied first, and then the result is narrowed to the given
        // warehouse.
        whAreaService.Rep.Context.AddWhAreaFilter<BdWhArea>(ServiceProvider, u => u.Id);

        return await whAreaService.Rep.AsQueryable().Where(t => t.WarehouseId == warehouseId).FirstAsync();
    }

    /// <summary>
    /// 获取库区下的首个储位信息
    /// </summary>
    /// <param name="whAreaId"></param>
    /// <returns></returns>
    [HttpGet("getWhLocFirst")]
    public async Task<BdWhLoc> GetWhLocFirst(long whAreaId)
    {
        // No filter is added here, so any location in the area can be returned.
        return await Rep.Change<BdWhLoc>().AsQueryable().Where(t => t.WhAreaId == whAreaId).FirstAsync();
    }

    /// <summary>
    /// 首个货主
    /// </summary>
    /// <returns></returns>
    [HttpGet("getOwnerFirst")]
    public async Task<BdOwner> GetOwnerFirst()
    {
        // 构造货主服务
        var ownerService = App.GetService<BaseBdModelStdService<BdOwner>>(ServiceProvider);
        // The owner filter is added before the query, so the first row is chosen from the owners
        // that the filter allows.
        ownerService.Rep.Context.AddOwnerFilter<BdOwner>(ServiceProvider, u => u.Id);

        return await ownerService.Rep.AsQueryable().FirstAsync();
    }

    /// <summary>
    /// 获取物料Entry
    /// </summary>
    /// <param name="materialId"></param>
    /// <param name="customerId"></param>
    /// <returns></returns>
    [HttpGet("geBdMaterialEntry")]
    public async Task<BdMaterialEntry> GeBdMaterialEntry(long materialId, long customerId)
    {
        // Ordering by Id makes the returned row the lowest-Id match for both ids.
        return await Rep.Change<BdMaterialEntry>().AsQueryable().Where(t => t.Id == materialId && t.CustomerId == customerId).OrderBy(x => x.Id).FirstAsync();
    }
}
