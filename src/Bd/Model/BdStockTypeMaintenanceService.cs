/*
 * Concrete standard service for stock type maintenance entities, built on the generic base with an
 * injected repository.
 */
using Admin.NET.Core;
using Furion.DynamicApiController;
using Lanvirex.Application.Model;
using Lanvirex.Core.Entity;
using System;

namespace Lanvirex.Application.Bd.Model;

public class BdStockTypeMaintenanceService : BaseBdModelStdService<BdStockTypeMaintenance>
{
    public BdStockTypeMaintenanceService(IServiceProvider serviceProvider, SqlSugarRepository<BdStockTypeMaintenance> rep) : base(serviceProvider, rep)
    {
    }

    /// <summary>
    /// Both hooks are empty and do not call the base versions.
    /// </summary>
    protected override void OnBeforeAdd(BdStockTypeMaintenance entity)
    {
    }

    protected override void OnBeforeUpdate(BdStockTypeMaintenance entity)
    {
    }
}
