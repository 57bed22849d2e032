/*
 * Exposes paging for special-material bills and, when a bill is audited or un-audited, rewrites
 * one flag on the materials its entries name. Audit and un-audit both call HandleMaterial, which
 * splits the entry numbers into exact codes and codes containing '%'. It then loads the matching
 * BdMaterial rows and saves each one. Un-audit sets each flag back to the opposite value that
 * audit gave it.
 */
using Admin.NET.Core;
using Furion.DependencyInjection;
using Furion.DynamicApiController;
using Microsoft.AspNetCore.Mvc;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Entity.Proj;
using Lanvirex.Core.Enum.Proj;

namespace Lanvirex.Application.Proj;

/// <summary>
/// 项目特殊用料服务
/// </summary>
[ApiDescriptionSettings("默认业务分组", Name = "ProjSpecialCase", Order = 100)]
public class ProjSpecialCaseService : BaseBillService<ProjSpecialCase, ProjSpecialCaseInput, ProjSpecialCase>, IPrivateDependency {

    public ProjSpecialCaseService(IServiceProvider serviceProvider, SqlSugarRepository<ProjSpecialCase> rep)
        : base(serviceProvider, rep) {
    }

    /// <summary>
    /// Each filter applies only when its input field is set; BillNo is matched as a substring, not
    /// exactly.
    /// </summary>
    public override async Task<SqlSugarPagedList<ProjSpecialCase>> PageAsync(ProjSpecialCaseInput input) {
        return await Rep.Context.Queryable<ProjSpecialCase>()
                        .WhereIF(!string.IsNullOrEmpty(input.BillNo), u => u.BillNo.Contains(input.BillNo))
                        .WhereIF(input.DocumentStatus != null, u => u.DocumentStatus == input.DocumentStatus)
                        .WhereIF(input.SpecialCaseType != null, u => u.SpecialCaseType == input.SpecialCaseType)
                        .Select(u => u)
                        .OrderBuilder(input)
                        .ToPagedListAsync(input.Page, input.PageSize);
    }

    protected override void OnAfterAudit(ProjSpecialCase entity) {
        base.OnAfterAudit(entity);
        // Runs after the base audit handling, so materials change only once that handling returns
        // without throwing.
        HandleMaterial(entity, true);
    }

    protected override void OnAfterUnAudit(ProjSpecialCase entity) {
        base.OnAfterUnAudit(entity);
        HandleMaterial(entity, false);
    }

    private void HandleMaterial(ProjSpecialCase entity, bool isAudit) {
        // Entry numbers without '%' are compared exactly against BdMaterial.Number, using one
        // Contains-on-list condition.
        var eqMaterialNumbers = entity.ProjSpecialCaseEntries
                                      .Where(u => !u.MaterialNumber.Contains("%"))
                                      .Select(u => u.MaterialNumber)
                                      .ToList();
        // Entry numbers containing '%' are each matched with a separate substring condition on
        // Number.
        var likeMaterialNumbers = entity.ProjSpecialCaseEntries
                                        .Where(u => u.MaterialNumber.Contains("%"))
                                        .Select(u => u.MaterialNumber)
                                        .ToList();
        // Conditions are joined with Or, so a material matching any entry is updated once. With no
        // entries at all, no material is changed.
        if (eqMaterialNumbers.Count == 0 && likeMaterialNumbers.Count == 0) {
            return;
        }
        var conditional = SqlSugar.Expressionable.Create<BdMaterial>();
        conditional.OrIF(eqMaterialNumbers.Count > 0, u => eqMaterialNumbers.Contains(u.Number));
        foreach (var likeMaterialNumber in likeMaterialNumbers) {
            conditional.Or(u => u.Number.Contains(likeMaterialNumber));
        }

        // Switches the repository to the material table and loads every row that matches any of
        // the conditions.
        var materials = Rep.Change<BdMaterial>().AsQueryable().Where(conditional.ToExpression()).ToList();
        foreach (var material in materials) {
            // Audit sets IsAllowAllocate, IsMustFifo and IsExpandBom to false and sets IsOverOut
            // and IsBarcodeKfPeriod to true; for example, auditing an IsMustFifo bill gives false
            // and un-auditing gives true. An unlisted type throws only when at least one material
            // matched.
            switch (entity.SpecialCaseType) {
                case SpecialCaseType.IsAllowAllocate:
                    material.IsAllowAllocate = !isAudit;
                    break;
                case SpecialCaseType.IsMustFifo:
                    material.IsMustFifo = !isAudit;
                    break;
                case SpecialCaseType.IsOverOut:
                    material.IsOverOut = isAudit;
                    break;
                case SpecialCaseType.IsExpandBom:
                    material.IsExpandBom = !isAudit;
                    break;
                case SpecialCaseType.IsBarcodeKfPeriod:
                    material.IsBarcodeKfPeriod = isAudit;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            // Each material is saved with its own update call.
            Rep.Change<BdMaterial>().Update(material);
        }
    }

}
