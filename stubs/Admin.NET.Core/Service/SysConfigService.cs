// Stand-in for Admin.NET.Core: system parameters (SysConfig rows): read by code, and set through api/sysConfig add/update/page.
using Furion.DynamicApiController;

namespace Admin.NET.Core.Service;

public class SysConfigService : IDynamicApiController
{
    private readonly SqlSugarRepository<SysConfig> _rep;

    public SysConfigService(SqlSugarRepository<SysConfig> rep)
    {
        _rep = rep;
    }

    /// <summary>The parameters whose name and code contain the input's, of its group.</summary>
    [HttpPost("page")]
    public async Task<SqlSugarPagedList<SysConfig>> Page(PageConfigInput input)
    {
        return await _rep.AsQueryable()
            .WhereIF(!string.IsNullOrWhiteSpace(input.Name), u => u.Name.Contains(input.Name))
            .WhereIF(!string.IsNullOrWhiteSpace(input.Code), u => u.Code.Contains(input.Code))
            .WhereIF(!string.IsNullOrWhiteSpace(input.GroupCode), u => u.GroupCode == input.GroupCode)
            .OrderBuilder(input)
            .ToPagedListAsync(input.Page, input.PageSize);
    }

    /// <summary>Adds a parameter; name and code are unique.</summary>
    [HttpPost("add")]
    public async Task AddConfig(SysConfig input)
    {
        if (await _rep.IsAnyAsync(u => u.Name == input.Name || u.Code == input.Code)) throw Oops.Oh(ErrorCodeEnum.D9000);
        await _rep.InsertAsync(input);
    }

    /// <summary>Updates the given (non-null) columns of a parameter; name and code stay unique.</summary>
    [HttpPost("update")]
    public async Task UpdateConfig(SysConfig input)
    {
        if (await _rep.IsAnyAsync(u => (u.Name == input.Name || u.Code == input.Code) && u.Id != input.Id)) throw Oops.Oh(ErrorCodeEnum.D9000);
        await _rep.AsUpdateable(input).IgnoreColumns(true).ExecuteCommandAsync();
    }

    /// <summary>The parameter's value converted to T; default when the code has no value.</summary>
    public async Task<T> GetConfigValueByCode<T>(string code)
    {
        var value = (await _rep.GetFirstAsync(u => u.Code == code))?.Value;
        if (string.IsNullOrWhiteSpace(value)) return default;
        var type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
        return (T)(type.IsEnum ? Enum.Parse(type, value, true) : Convert.ChangeType(value, type));
    }

    public Task<T> GetConfigValue<T>(string code) => GetConfigValueByCode<T>(code);
}
