using Lanvirex.Application.Model;

namespace Lanvirex.Application;

public class BaseBdModel
{
    public virtual Type ServiceType { get; set; }
    public virtual List<BdEditColumn> EditColumns { get; set; }
    public virtual Task<object> AddAsync(JObject input) => throw new NotImplementedException();
    public virtual Task UpdateAsync(JObject input) => throw new NotImplementedException();
    public virtual Task<object> LookupQueryAsync(JObject input) => throw new NotImplementedException();
    public virtual Task<object> GetLookupDataAsync(StringIdInput input) => throw new NotImplementedException();
    public virtual List<BdSearchSchema> Search { get; set; }
    public virtual List<BdColumnSchema> Columns { get; set; }
    public virtual Task<object> PageAsync(JObject input) => throw new NotImplementedException();
    public virtual List<BdSearch> SearchColumns { get; set; }
    public virtual List<BdColumn> ListColumns { get; set; }
    public virtual Task<object> GetAsync(IdInput input) => throw new NotImplementedException();
    public virtual Task<List<ExecResult>> DeleteAsync(IdsInput input) => throw new NotImplementedException();
    public virtual Task<List<ExecResult>> EnableAsync(IdsInput input) => throw new NotImplementedException();
    public virtual Task<List<ExecResult>> ForbidAsync(IdsInput input) => throw new NotImplementedException();
    public virtual IBdModel GetModel(string key) => throw new NotImplementedException();
    public BaseBdModel(IServiceProvider serviceProvider) { }
    public BaseBdModel() { }
    protected bool IsExistAndNotNull(Dictionary<string, object> inputArg, string arg2) => throw new NotImplementedException();
    protected string BdDepartmentModel { get; set; }
    protected string BdWhAreaModel { get; set; }
    protected string BdWhLocModel { get; set; }
    protected string JsonConvert { get; set; }
    protected string JArray { get; set; }
    protected object GetBaseBdServiceType(Type arg1) => throw new NotImplementedException();
    protected string SysUserModel { get; set; }
    public IServiceProvider ServiceProvider { get; set; }
}
