/*
 * Serves unit records. Its lookup query lists units that are not forbidden as paged rows of id,
 * name and number. Its add and update hooks check the base unit after the base hooks run: a Basic
 * unit has its base unit cleared, and any other unit must name an existing Basic unit.
 */
using Lanvirex.Core.Entity;

namespace Lanvirex.Application.Bd.Model;

public class BdUnitService : BaseBdModelService<BdUnit, UnitLookupInput, LookupOutput>, ITransient
{
    public BdUnitService(IServiceProvider serviceProvider, SqlSugarRepository<BdUnit> rep) : base(serviceProvider,
        rep)
    {
    }

    public override async Task<SqlSugarPagedList<LookupOutput>> LookupQueryAsync(UnitLookupInput input)
    {
        // Each WhereIF applies only when its text is neither null nor empty. LookupArgs only needs
        // to be present: any value, together with Keyword "kg", returns Basic units whose Number
        // or Name contains "kg".
        return await Rep.AsQueryable()
            .Where(u => u.IsForbid == false)
            .WhereIF(!string.IsNullOrEmpty(input.Keyword),
                u => u.Number.Contains(input.Keyword) || u.Name.Contains(input.Keyword))
            .WhereIF(!string.IsNullOrEmpty(input.Number), u => u.Number.Contains(input.Number))
            .WhereIF(!string.IsNullOrEmpty(input.Name), u => u.Name.Contains(input.Name))
            .WhereIF(!string.IsNullOrEmpty(input.LookupArgs), u => u.UnitType == UnitType.Basic)
            .OrderBuilder(input)
            .Select<LookupOutput>(u => new LookupOutput
            {
                Id = u.Id,
                Name = u.Name,
                Number = u.Number
            })
            .ToPagedListAsync(input.Page, input.PageSize);
    }

    protected override void OnBeforeAdd(BdUnit entity)
    {
        base.OnBeforeAdd(entity);
        CheckSaveUnit(entity);
    }

    protected override void OnBeforeUpdate(BdUnit entity)
    {
        base.OnBeforeUpdate(entity);
        CheckSaveUnit(entity);
    }

    private void CheckSaveUnit(BdUnit entity)
    {
        // 如果当前单位是基本单位，则不允许有基准单位
        if (entity.UnitType == UnitType.Basic)
        {
            // Clearing the value instead of rejecting it means a Basic unit sent with a BaseUnitId
            // goes on with that value dropped.
            entity.BaseUnitId = null;
            return;
        }

        if (entity.BaseUnitId == null) throw Oops.Bah(L.Text["基础单位不能为空"]);
        var baseUnit = Rep.GetFirst(r => r.Id == entity.BaseUnitId);
        if (baseUnit == null) throw Oops.Bah(L.Text["基础单位不存在"]);
        // This check stops a derived unit from pointing at another derived unit, so base-unit
        // chains stay one level deep.
        if (baseUnit.UnitType != UnitType.Basic) throw Oops.Bah(L.Text["基础单位类型错误"]);
    }
}

public class UnitLookupInput : LookupInput
{
    // 额外查询参数
    public string LookupArgs { get; set; }
}
