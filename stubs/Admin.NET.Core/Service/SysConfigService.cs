// Stand-in for Admin.NET.Core: reads system parameters (SysConfig rows) by code.
namespace Admin.NET.Core.Service;

public class SysConfigService
{
    private readonly SqlSugarRepository<SysConfig> _rep;

    public SysConfigService(SqlSugarRepository<SysConfig> rep)
    {
        _rep = rep;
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
