/*
 * Keeps the set of production lines tied to a material: one endpoint reads a material's line rows,
 * and the bind endpoints replace that set as a whole. BindLineList checks that the material exists
 * and that no line appears twice, deletes every existing row for the material, then inserts fresh
 * copies of the given rows. BatchBindLineList repeats that replacement for each material id with
 * the same line list.
 */
using Furion.FriendlyException;
using Mapster;
using Microsoft.AspNetCore.Mvc;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Extension;
using SqlSugar;
namespace Lanvirex.Application;

/// <summary>
/// 物料产线
/// </summary>
[ApiDescriptionSettings("默认业务分组", Name = "ApsMaterialLine", Order = 100)]
public class ApsMaterialLineService : IDynamicApiController, ITransient
{
    
    /// <summary>
    /// 服务提供器
    /// </summary>
    private IServiceProvider ServiceProvider { get; }
    protected SqlSugarRepository<ApsMaterialLine> Rep { get; }

    public ApsMaterialLineService(IServiceProvider serviceProvider)
    {
        ServiceProvider = serviceProvider;
        Rep = serviceProvider.GetService<SqlSugarRepository<ApsMaterialLine>>();
    }

    [HttpGet("getMaterialLineList")]
    public async Task<List<ApsMaterialLine>> GetMaterialLineList(long materialId)
    {
        return  await Rep.AsQueryable().IncludeNavCol().Where(t => t.MaterialId == materialId)
            .ToListAsync();
    }

    [HttpPost("bindLineList")]
    [UnitOfWork]
    public async Task BindLineList(ApsMaterialLineBindInput input)
    {
        var material = await Rep.Change<BdMaterial>().AsQueryable()
            .Where(t => t.Id == input.MaterialId)
            .FirstAsync();
        if (material == null)
        {
            throw Oops.Oh("物料不存在");
        }

        // Duplicates are judged by LineId alone, so two rows with LineId 5 throw even if their
        // other fields differ; the check runs before the delete.
        if (input.ApsMaterialLineList.GroupBy((u) => u.LineId).Any(u => u.Count() > 1))
        {
            throw Oops.Oh("产线不能重复");
        }

        await Rep.AsDeleteable().Where(u => u.MaterialId == input.MaterialId).ExecuteCommandAsync();
        var materialLineList = new List<ApsMaterialLine>();
        foreach (var p in input.ApsMaterialLineList)
        {
            var materialLine = p.Adapt<ApsMaterialLine>();
            // Adapt makes a new object, so the caller's rows stay unchanged and the same list can
            // be bound to several materials; Id 0 marks each copy as a new row.
            materialLine.Id = 0;
            materialLine.MaterialId = input.MaterialId;
            materialLineList.Add(materialLine);
        }

        await Rep.InsertRangeAsync(materialLineList);
    }
    
    
    [HttpPost("batchBindLineList")]
    [UnitOfWork]
    public async Task BatchBindLineList(ApsMaterialLineBatchBindInput input)
    {
        // An empty MaterialIdList does nothing, and any error stops the loop at that material.
        foreach (var materialId in input.MaterialIdList)
        {
            await BindLineList(new ApsMaterialLineBindInput()
            {
                MaterialId = materialId,
                ApsMaterialLineList = input.ApsMaterialLineList,
            });
        }
    }
}

public class ApsMaterialLineBindInput
{
    public long MaterialId { get; set; }
    public List<ApsMaterialLine> ApsMaterialLineList { get; set; }
}

public class ApsMaterialLineBatchBindInput
{
    public List<long> MaterialIdList { get; set; }
    public List<ApsMaterialLine> ApsMaterialLineList { get; set; }
}
