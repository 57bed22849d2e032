// Stand-in for Admin.NET.Core: dictionaries (SysDictType, SysDictData): values read by type code, and set through api/sysDictType and api/sysDictData add/update/page.
using Furion.DynamicApiController;

namespace Admin.NET.Core.Service;

public class SysDictDataService : IDynamicApiController
{
    private readonly SqlSugarRepository<SysDictData> _rep;

    public SysDictDataService(SqlSugarRepository<SysDictData> rep)
    {
        _rep = rep;
    }

    /// <summary>The values of a dictionary type whose code and value contain the input's, in order.</summary>
    [HttpPost("page")]
    public async Task<SqlSugarPagedList<SysDictData>> Page(PageDictDataInput input)
    {
        return await _rep.AsQueryable()
            .Where(u => u.DictTypeId == input.DictTypeId)
            .WhereIF(!string.IsNullOrWhiteSpace(input.Code), u => u.Code.Contains(input.Code))
            .WhereIF(!string.IsNullOrWhiteSpace(input.Value), u => u.Value.Contains(input.Value))
            .OrderBy(u => u.OrderNo).OrderBy(u => u.Code)
            .ToPagedListAsync(input.Page, input.PageSize);
    }

    /// <summary>Adds a value to a dictionary type; the value is unique in its type.</summary>
    [HttpPost("add")]
    public async Task AddDictData(SysDictData input)
    {
        if (await _rep.IsAnyAsync(u => u.Value == input.Value && u.DictTypeId == input.DictTypeId)) throw Oops.Oh(ErrorCodeEnum.D3003);
        await _rep.InsertAsync(input);
    }

    /// <summary>Updates the given (non-null) columns of a value; the value stays unique in its type.</summary>
    [HttpPost("update")]
    public async Task UpdateDictData(SysDictData input)
    {
        if (await _rep.IsAnyAsync(u => u.Value == input.Value && u.DictTypeId == input.DictTypeId && u.Id != input.Id)) throw Oops.Oh(ErrorCodeEnum.D3003);
        await _rep.AsUpdateable(input).IgnoreColumns(true).ExecuteCommandAsync();
    }

    /// <summary>The enabled values of the dictionary type with that code, in order.</summary>
    [NonAction]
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

public class SysDictTypeService : IDynamicApiController
{
    private readonly SqlSugarRepository<SysDictType> _rep;
    private readonly SysDictDataService _dictDataService;

    public SysDictTypeService(SqlSugarRepository<SysDictType> rep, SysDictDataService dictDataService)
    {
        _rep = rep;
        _dictDataService = dictDataService;
    }

    /// <summary>The dictionary types whose code and name contain the input's, in order.</summary>
    [HttpPost("page")]
    public async Task<SqlSugarPagedList<SysDictType>> Page(PageDictTypeInput input)
    {
        return await _rep.AsQueryable()
            .WhereIF(!string.IsNullOrWhiteSpace(input.Code), u => u.Code.Contains(input.Code))
            .WhereIF(!string.IsNullOrWhiteSpace(input.Name), u => u.Name.Contains(input.Name))
            .OrderBy(u => u.OrderNo).OrderBy(u => u.Code)
            .ToPagedListAsync(input.Page, input.PageSize);
    }

    /// <summary>Adds a dictionary type; its code is unique.</summary>
    [HttpPost("add")]
    public async Task AddDictType(SysDictType input)
    {
        if (await _rep.IsAnyAsync(u => u.Code == input.Code)) throw Oops.Oh(ErrorCodeEnum.D3000);
        await _rep.InsertAsync(input);
    }

    /// <summary>Updates the given (non-null) columns of a dictionary type; its code stays unique.</summary>
    [HttpPost("update")]
    public async Task UpdateDictType(SysDictType input)
    {
        if (await _rep.IsAnyAsync(u => u.Code == input.Code && u.Id != input.Id)) throw Oops.Oh(ErrorCodeEnum.D3000);
        await _rep.AsUpdateable(input).IgnoreColumns(true).ExecuteCommandAsync();
    }

    /// <summary>The enabled values of the dictionary type, in order.</summary>
    [NonAction]
    public Task<List<SysDictData>> GetDataList(GetDataDictTypeInput input) => _dictDataService.GetDataList(input.Code);
}
