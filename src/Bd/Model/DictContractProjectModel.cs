/*
 * Exposes the entries of one system dictionary type as lookup records, mapping each entry's Value
 * to Number and its Label to Name. GetAsync picks the entry with the requested id.
 * LookupQueryAsync can narrow the list to a warehouse named in the request JSON, then applies text
 * filters in memory and pages the result.
 */
using Admin.NET.Core;
using Admin.NET.Core.Service;
using Lanvirex.Application.Model;
using Newtonsoft.Json.Linq;
using SqlSugar;

namespace Lanvirex.Application.Bd.Model;

/// <summary>
/// 合同项目
/// </summary>
public class DictContractProjectModel : BaseBdModel, ITransient, IPrivateDependency
{
    /// <summary>
    /// Both methods read only the dictionary entries stored under this type code.
    /// </summary>
    private const string DictTypeCode = "DictContractProject";

    public DictContractProjectModel(IServiceProvider serviceProvider) : base(serviceProvider)
    {
    }

    public override Type ServiceType { get; set; }

    public override List<BdEditColumn> EditColumns { get; set; }

    public override async Task<object> GetAsync(IdInput input)
    {
        var sysDictData = (await App.GetService<SysDictTypeService>(ServiceProvider).GetDataList(new GetDataDictTypeInput { Code = DictTypeCode }))
            .Where(u => u.Id == input.Id);
        // First throws when no entry has the requested id, so an unknown id ends in an exception
        // rather than a null result.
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

        // 将 JObject 转换为不区分大小写的字典
        var caseInsensitiveDict = new Dictionary<string, object>(inputObject.ToObject<Dictionary<string, object>>(), StringComparer.OrdinalIgnoreCase);

        // 获取仓库ID，键名不区分大小写
        long warehouseId = caseInsensitiveDict.TryGetValue("WarehouseId", out var wareHomeId) ? Convert.ToInt64(wareHomeId) : 0;
        // Stays null when WarehouseId is missing, zero or negative, or when no warehouse row has
        // that id. While it is null, the remark check below lets every entry through.
        BdWarehouse warehouse = null;

        // 如果提供了有效的仓库ID，则获取对应的仓库信息
        if (warehouseId > 0)
        {
            warehouse = await App.GetService<SqlSugarRepository<BdWarehouse>>(ServiceProvider)
                .GetFirstAsync(u => u.Id == warehouseId);
        }

        // 尝试按仓库编号匹配备注
        var sysDictData = (await App.GetService<SysDictTypeService>(ServiceProvider).GetDataList(new GetDataDictTypeInput { Code = DictTypeCode }))
            .Where(u => string.IsNullOrEmpty(u.Remark) || warehouse == null || u.Remark == warehouse.EsNumber);
        // An entry is kept if its Remark is empty, if no warehouse was loaded, or if its Remark
        // equals the warehouse EsNumber. For example, with EsNumber W02, the remarks W02 and empty
        // pass, but W01 is dropped.
        var results = sysDictData.Select(u => new LookupOutput
        {
            Id = u.Id,
            Number = u.Value,
            Name = u.Label
        });

        // The filters stack, so every non-empty criterion must hold, and each Contains is a
        // case-sensitive substring match.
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

        // Paging runs last, over the fully filtered list.
        var pagedResults = results.ToPagedList(input.Page, input.PageSize);

        return pagedResults;
    }
}
