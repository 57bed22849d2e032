/*
 * Serves the asset outbound category dictionary as a lookup source. Both methods load the full
 * data list of the "DictAssetCategory" dictionary type through SysDictTypeService and turn each
 * entry into a LookupOutput, with Value as Number and Label as Name. GetAsync picks one entry by
 * id, and LookupQueryAsync filters and pages the list in memory.
 */
using Admin.NET.Core;
using Admin.NET.Core.Service;
using Furion.DatabaseAccessor;
using Furion.DependencyInjection;
using Mapster;
using Lanvirex.Application.Model;
using Newtonsoft.Json.Linq;

namespace Lanvirex.Application.Bd.Model;

/// <summary>
/// 资产出库类别
/// </summary>
public class DictAssetCategoryModel : BaseBdModel, ITransient
{
    /// <summary>
    /// Dictionary type code that both methods pass to GetDataList.
    /// </summary>
    private const string DictTypeCode = "DictAssetCategory";

    public DictAssetCategoryModel(IServiceProvider serviceProvider) : base(serviceProvider)
    {
    }

    public override Type ServiceType { get; set; }
    public override List<BdEditColumn> EditColumns { get; set; }

    public override async Task<object> GetAsync(IdInput input)
    {
        // The whole list is fetched before filtering by id.
        var records = (await App.GetService<SysDictTypeService>(ServiceProvider).GetDataList(new GetDataDictTypeInput { Code = DictTypeCode }))
            .Where(u => u.Id == input.Id);
        // First throws when no entry has the id, so an unknown id fails with an exception rather
        // than returning null.
        return records.Select(u => new LookupOutput
        {
            Id = u.Id,
            Number = u.Value,
            Name = u.Label
        }).First();
    }

    //查询
    public override async Task<object> LookupQueryAsync(JObject inputObject)
    {
        var input = inputObject.Adapt<LookupInput>();
        var records = await App.GetService<SysDictTypeService>(ServiceProvider).GetDataList(new GetDataDictTypeInput { Code = DictTypeCode });
        var query = records.Select(u => new LookupOutput
        {
            Id = u.Id,
            Number = u.Value,
            Name = u.Label
        });

        // The filters stack. With Keyword "A" and Name "B", an entry is kept only if Number or
        // Name contains "A" and Name also contains "B". Contains is case-sensitive here.
        if (!string.IsNullOrEmpty(input.Keyword))
            query = query.Where(u => u.Number.Contains(input.Keyword) || u.Name.Contains(input.Keyword)).ToList();
        if (!string.IsNullOrEmpty(input.Number))
            query = query.Where(u => u.Number.Contains(input.Number)).ToList();
        if (!string.IsNullOrEmpty(input.Name))
            query = query.Where(u => u.Name.Contains(input.Name)).ToList();

        // Paging runs on the already filtered in-memory list.
        return query.ToPagedList(input.Page, input.PageSize);
    }
}
