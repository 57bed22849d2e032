/*
 * Guards updates to auxiliary property types: a type's Number cannot change while any BdMaterial's
 * AuxPropTypeNumbers still contains its currently stored Number.
 */
using Admin.NET.Core;
using Furion.FriendlyException;
using Lanvirex.Application.Model;
using Lanvirex.Core.Entity;

namespace Lanvirex.Application;

public class BdAuxPropTypeService : BaseBdModelStdService<BdAuxPropType>
{
	public BdAuxPropTypeService(IServiceProvider serviceProvider
							, SqlSugarRepository<BdAuxPropType> rep) : base(serviceProvider, rep)
	{
	}

	protected override void OnBeforeUpdate(BdAuxPropType entity)
	{
		base.OnBeforeUpdate(entity);
		var originEntity = Rep.GetFirst(u => u.Id == entity.Id);
		// If no stored row is found or the Number is unchanged, the check is skipped and the
		// update proceeds.
		if (originEntity != null && originEntity.Number != entity.Number)
		{
			if (Rep.Context.Queryable<BdMaterial>().Any(u => u.AuxPropTypeNumbers.Contains(originEntity.Number)))
			{
				throw Oops.Bah(ErrorCodes.BdErrorCode.BdAuxPropType1000, originEntity.Number);
			};
		}
	}
}
