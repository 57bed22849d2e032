/*
 * Material service built on the standard base-data service. It adds a custom query definition, a
 * guard on auxiliary property types, and group-aware filtering for the paged query.
 */
using Admin.NET.Core;
using Furion.DynamicApiController;
using Microsoft.AspNetCore.Mvc;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Extension;
using Lanvirex.Application.Model;
using Mapster;
using Furion.FriendlyException;
using SqlSugar;
using Lanvirex.Application.ErrorCodes;

namespace Lanvirex.Application;

/// <summary>
/// 物料操作服务
/// </summary>
public class BdMaterialService : BaseBdModelStdService<BdMaterial>
{
    public BdMaterialService(IServiceProvider serviceProvider, SqlSugarRepository<BdMaterial> rep) : base(serviceProvider, rep)
    {
    }

    protected override IQueryDefine GetQueryDefine()
    {
        return new BdMaterialQueryDefine();
    }

    protected override void OnBeforeUpdate(BdMaterial entity)
    {
        base.OnBeforeUpdate(entity);

        // Compares with the stored row. Auxiliary property types may change only while no
        // inventory row refers to this material.
        var originEntity = Rep.GetFirst(u => u.Id == entity.Id);
        if (originEntity != null && originEntity.AuxPropTypeNumbers != entity.AuxPropTypeNumbers)
        {
            if (Rep.Context.Queryable<StkInventory>().Any(u => u.MaterialId == originEntity.Id))
            {
                throw Oops.Bah(BdErrorCode.BdMaterial1000, originEntity.Number);
            }
        }
    }

    protected override void BeforeCustomQueryPageBuildQueryable(CustomPageInput input)
    {
        base.BeforeCustomQueryPageBuildQueryable(input);

        var materialGroupService = App.GetService<BdMaterialGroupService>(ServiceProvider);
        // Finds the MaterialGroupId condition by case-insensitive name, and copies ExtraParam into
        // a case-insensitive dictionary so IsWithChildGroup matches in any case.
        var condition = input.Conditions.FirstOrDefault(u => u.FieldName.Equals("MaterialGroupId", StringComparison.OrdinalIgnoreCase));
        var extraParam = new Dictionary<string, object>(input.ExtraParam, StringComparer.OrdinalIgnoreCase);
        if (condition != null && extraParam.TryGetValue("IsWithChildGroup", out var isWith))
        {
            // Unboxing throws unless the value is an Int64. Example: group 5 with children 7 and 9
            // and the flag true becomes In [5, 5, 7, 9], because the child list includes 5 again.
            // With the flag false, the list holds only 5.
            var mgId = (Int64)condition.Value;
            var lstMGId = new List<long>() { mgId };
            if (Convert.ToBoolean(isWith))
            {
                var lstChildMgId = materialGroupService.GetChildIdListWithSelfById(mgId).GetAwaiter().GetResult();
                lstMGId.AddRange(lstChildMgId);
            }
            condition.Op = DataQueryOp.In;
            condition.Value = lstMGId;
        }
    }
}
