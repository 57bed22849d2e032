/*
 * Generic standard service for any BdEntityBase type that rejects an add whose Number is null or
 * empty. A whitespace-only Number still passes IsNullOrEmpty.
 */
using Admin.NET.Core;
using Furion.DependencyInjection;
using Furion.FriendlyException;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Entity.Zf;
using System.ComponentModel.DataAnnotations;

namespace Lanvirex.Application.Model;

public class ProjBarPrintMappingModelService<TEntity> : BaseBdModelStdService<TEntity>, ITransient where TEntity : BdEntityBase, new()
{
    public ProjBarPrintMappingModelService(IServiceProvider serviceProvider, SqlSugarRepository<TEntity> rep) : base(serviceProvider, rep)
    {
    }

    protected override void OnBeforeAdd(TEntity entity)
    {
        if (string.IsNullOrEmpty(entity.Number))
            throw Oops.Bah("设备编码不能为空");
    }
    /// <summary>
    /// The override is empty and does not call base, so updates get no check here, and a Number
    /// cleared during an update is not rejected.
    /// </summary>
    protected override void OnBeforeUpdate(TEntity entity)
    {
    }
}
