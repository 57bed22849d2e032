using Admin.NET.Core;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;

namespace Lanvirex.Application;

public interface IBdModel
{
    IBdModel GetModel(string key);
    Type ServiceType { get; set; }
    Task<SqlSugarPagedList<Dictionary<string, object>>> CustomQueryPage(CustomPageInput input);
    Task<CustomQueryConfig> GetCustomQueryConfig(string tableId);
    Task<object> AddAsync(JObject input);
    Task<List<ExecResult>> DeleteAsync(IdsInput input);
    Task UpdateAsync(JObject input);
    Task<object> GetAsync(IdInput input);
    Task<List<IDictionary<string, object>>> GetReportData(IdsInput input);
    Task<IDictionary<string, object>> GetReportDataSchema();
    Task<List<ExecResult>> ForbidAsync(IdsInput input);
    Task<List<ExecResult>> EnableAsync(IdsInput input);
    Task<object> LookupQueryAsync(JObject input);
    Task<object> GetLookupDataAsync(StringIdInput input);
    Task<FileContentResult> ImportTemplate();
    Task Import(IFormFile file);
    Task<FileContentResult> Export(IdsInput input);
    Task<object> CopyForEdit(IdInput input);
    string EditColumns { get; set; }
}
