// Stand-in for Admin.NET.Core: reads dictionary values (SysDictData) by dictionary type code.
namespace Admin.NET.Core.Service;

public class SysDictDataService
{
    private readonly SqlSugarRepository<SysDictData> _rep;

    public SysDictDataService(SqlSugarRepository<SysDictData> rep)
    {
        _rep = rep;
    }

    /// <summary>The enabled values of the dictionary type with that code, in order.</summary>
    public async Task<List<SysDictData>> GetDataList(string code)
    {
        return await _rep.Context.Queryable<SysDictType>()
            .LeftJoin<SysDictData>((t, d) => t.Id == d.DictTypeId)
            .Where((t, d) => t.Code == code && t.Status == StatusEnum.Enable && d.Status == StatusEnum.Enable)
            .OrderBy((t, d) => d.OrderNo)
            .Select((t, d) => d)
            .ToListAsync();
    }
}

public class SysDictTypeService
{
    private readonly SysDictDataService _dictDataService;

    public SysDictTypeService(SysDictDataService dictDataService)
    {
        _dictDataService = dictDataService;
    }

    /// <summary>The enabled values of the dictionary type, in order.</summary>
    public Task<List<SysDictData>> GetDataList(GetDataDictTypeInput input) => _dictDataService.GetDataList(input.Code);
}
