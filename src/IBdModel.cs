/*
 * Declares the contract for a base-data screen model. It covers paged custom queries and their
 * configuration, add, update, get and delete with untyped JObject input, forbid and enable, report
 * data and its schema, lookups, copy-for-edit, and Excel template, import and export. GetModel
 * returns another model by a string key.
 */
using Newtonsoft.Json.Linq;
using Admin.NET.Core;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Lanvirex.Application.Model;

namespace Lanvirex.Application;

/// <summary>
/// 基础资料模型：一个基础资料界面，操作转交 ServiceType 所指的基础资料服务
/// </summary>
public interface IBdModel
{
    IBdModel GetModel(string key);
    Type ServiceType { get; set; }
    List<BdEditColumn> EditColumns { get; set; }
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
    /// <summary>
    /// ImportTemplate and Export hand back file content as a FileContentResult, while Import takes
    /// the uploaded IFormFile and returns no value.
    /// </summary>
    Task<FileContentResult> ImportTemplate();
    Task Import(IFormFile file);
    Task<FileContentResult> Export(IdsInput input);
    Task<object> CopyForEdit(IdInput input);
}
