/*
 * Standard base-data service for BdNSWarehouse, with no behaviour beyond the shared base service.
 */
using Admin.NET.Core;
using Furion.DynamicApiController;
using Microsoft.AspNetCore.Mvc;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Extension;
using Lanvirex.Application.Model;

namespace Lanvirex.Application;

/// <summary>
/// 应用仓库服务
/// </summary>
public class BdNSWarehouseService : BaseBdModelStdService<BdNSWarehouse>
{
    public BdNSWarehouseService(IServiceProvider serviceProvider, SqlSugarRepository<BdNSWarehouse> rep) : base(serviceProvider, rep)
    {

    }
}
