/*
 * Presents the entries of one system dictionary type as lookup records, with Value as Number and
 * Label as Name. GetAsync returns the entry with the given id. LookupQueryAsync filters the full
 * list by keyword, number and name, then pages it.
 */
using Admin.NET.Core;
using Admin.NET.Core.Service;
using Lanvirex.Application.Model;
using Newtonsoft.Json.Linq;

namespace Lanvirex.Application.Bd.Model;

/// <summary>
/// 向供应商发出类型
/// </summary>
public class DictOutTypeModel : BaseBdModel, ITransient, IPrivateDependency
{
    private const string DictTypeCode = "DictOutType";

    public DictOutTypeModel(IServiceProvider serviceProvider) : base(serviceProvider)
    {
    }

    public override Type ServiceType { get; set; }

    public override List<BdEditColumn> EditColumns { get; set; }

    public override async Task<object> GetAsync(IdInput input)
    {
        // The whole list for the type is fetched and then searched in memory for the id.
        var sysDictData = (await App.GetService<SysDictTypeService>(ServiceProvider).GetDataList(new GetDataDictTypeInput { Code = DictTypeCode }))
            .Where(u => u.Id == input.Id);
        // First throws when no entry has the requested id.
        var results = sysDictData.Select(u => new LookupOutput
        {
            Id = u.Id,
            Number = u.Value,
            Name = u.Label
        }).First();

        return results;
    }

    public override async Task<object> LookupQueryAsync(JObject inputObject)
    {
        var input = inputObject.Adapt<LookupInput>();

        var sysDictDataList = await App.GetService<SysDictTypeService>(ServiceProvider).GetDataList(new GetDataDictTypeInput { Code = DictTypeCode });
        // Every entry of the type is a candidate; no remark or warehouse condition applies here.
        var results = sysDictDataList.Select(u => new LookupOutput
        {
            Id = u.Id,
            Number = u.Value,
            Name = u.Label
        });

        // The criteria combine as AND, each one a case-sensitive substring test, and an empty
        // criterion is skipped.
        if (!string.IsNullOrEmpty(input.Keyword))
        {
            results = results
                .Where(u => u.Number.Contains(input.Keyword) || u.Name.Contains(input.Keyword)).ToList();
        }

        if (!string.IsNullOrEmpty(input.Number))
        {
            results = results.Where(u => u.Number.Contains(input.Number)).ToList();
        }

        if (!string.IsNullOrEmpty(input.Name))
        {
            results = results.Where(u => u.Name.Contains(input.Name)).ToList();
        }

        // Page and PageSize from the request apply after all filtering.
        var pagedResults = results.ToPagedList(input.Page, input.PageSize);

        return pagedResults;
    }
}
