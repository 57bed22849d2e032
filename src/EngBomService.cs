/*
 * Exposes product BOM records as a dynamic API on the shared base service. It supplies default
 * search columns and result fields for custom queries. A GET endpoint loads one BOM with its
 * entries and returns it reset for entry as a new record.
 */
using Lanvirex.Core.Extension;
using Furion.DynamicApiController;

namespace Lanvirex.Application;

/// <summary>
/// 产品BOM
/// </summary>
[ApiDescriptionSettings("默认业务分组", Name = "EngBom", Order = 100)]
public class EngBomService : BaseBdService<EngBom, LookupInput, LookupOutput>, IDynamicApiController, ITransient
{
    public EngBomService(IServiceProvider serviceProvider, SqlSugarRepository<EngBom> rep) : base(serviceProvider, rep)
    {
    }

    protected override List<LiteSearchColumn>? GetCustomQueryDefaultSearchColumns(IDictionary<string, QueryColumnInfo> columnInfos)
    {
        // Number and Name default to Like matching through plain text inputs.
        var liteSearches = new List<LiteSearchColumn>()
        {
            new(){ FieldName="Number", Op= DataQueryOp.Like, InputCtrl= InputCtrlType.Input },
            new(){ FieldName="Name", Op= DataQueryOp.Like, InputCtrl= InputCtrlType.Input },
        };
        return liteSearches;
    }

    protected override List<string>? GetCustomQueryDefaultFieldNames(IDictionary<string, QueryColumnInfo> columnInfos)
    {
        var customFieldNames = new List<string>()
        {
            "Number", "Name", "Description", "IsForbid",
            "MaterialNumber", "MaterialName", "MaterialProp",
            "UnitNumber", "UnitName",
            "Entries_ChildMaterialNumber", "Entries_ChildMaterialName", "Entries_ChildMaterialProp",
            "Entries_ChildUnitNumber", "Entries_ChildUnitName", "Entries_Qty",
        };
        return customFieldNames;
    }

    protected override void OnBeforeAdd(EngBom entity)
    {
        base.OnBeforeAdd(entity);
    }

    protected override void OnBeforeUpdate(EngBom entity)
    {
        base.OnBeforeUpdate(entity);
    }


    [HttpGet("copyForEdit")]
    public async Task<EngBom> CopyForEdit([FromQuery] IdInput input)
    {
        var entity = await Rep.AsQueryable().IncludeNavCol(false)
            .FirstAsync(u => u.Id == input.Id);
        // Zeroing Id and clearing Number, the audit fields and the forbid flag leave the copy with
        // no identity, numbering or audit data from the source, and its creation time becomes the
        // current time.
        entity.Id = 0;
        entity.Number = null;
        entity.CreateTime = DateTime.Now;
        entity.CreateUserId = null;
        entity.CreateUserName = null;
        entity.UpdateTime = null;
        entity.UpdateUserId = null;
        entity.UpdateUserName = null;
        entity.IsForbid = false;
        foreach (var entry in entity.Entries)
        {
            // Entry Id and EntryId are zeroed so the copied lines carry no keys from the source's
            // lines.
            entry.Id = 0;
            entry.EntryId = 0;
        }
        return entity;
    }
}
