/*
 * Adapts a JSON-driven base-data model to a service that is resolved from the container by
 * ServiceType. Add, update, delete and get cast that service to ILanvirexService, and turn JObject
 * input into the entity type. That type is the first generic argument of the BaseBdService<,,>
 * found on the service's base chain. Most other operations go through InvokeAsync, which finds a
 * public instance method by name and argument count, converts JObject arguments to its parameter
 * types and awaits a returned Task. Service is resolved again on every access.
 */
using System.Reflection;
using Lanvirex.Application.Model;
using Lanvirex.Application.ErrorCodes;
using Newtonsoft.Json.Linq;

namespace Lanvirex.Application;

/// <summary>
/// 基础资料模型基类：界面的表单/列表说明，所有操作转交 ServiceType 所指的服务（BaseBdService 的子类），
/// JSON 输入按服务的实体类型或方法参数类型转换
/// </summary>
public abstract class BaseBdModel : IBdModel
{
    public BaseBdModel(IServiceProvider serviceProvider)
    {
        ServiceProvider = serviceProvider;
    }

    public IServiceProvider ServiceProvider { get; set; }

    /// <summary>
    /// Must name a type whose base chain contains a direct subclass of BaseBdService&lt;,,&gt;;
    /// otherwise EntityType throws BaseBdService1000.
    /// </summary>
    public virtual Type ServiceType { get; set; }

    public virtual List<BdEditColumn> EditColumns { get; set; }

    public virtual List<BdSearch> SearchColumns { get; set; }

    public virtual List<BdColumn> ListColumns { get; set; }

    public virtual List<BdSearchSchema> Search { get; set; }

    public virtual List<BdColumnSchema> Columns { get; set; }

    /// <summary>
    /// 服务实例（按 ServiceType 从容器取得）
    /// </summary>
    protected object Service => App.GetService(ServiceType, ServiceProvider) ?? throw Oops.Bah(BaseErrorCode.BaseBdService1000);

    /// <summary>
    /// 服务的实体类型：服务基类链上 BaseBdService 的第一个泛型参数
    /// </summary>
    protected Type EntityType => GetBaseBdServiceType(ServiceType).GetGenericArguments()[0];

    /// <summary>
    /// Returns this model whatever key is passed.
    /// </summary>
    public virtual IBdModel GetModel(string key) => this;

    public virtual Task<SqlSugarPagedList<Dictionary<string, object>>> CustomQueryPage(CustomPageInput input)
        => InvokeAsync<SqlSugarPagedList<Dictionary<string, object>>>(nameof(CustomQueryPage), input);

    public virtual Task<CustomQueryConfig> GetCustomQueryConfig(string tableId)
        => InvokeAsync<CustomQueryConfig>(nameof(GetCustomQueryConfig), tableId);

    /// <summary>
    /// 旧版界面的分页：按自定义查询分页
    /// </summary>
    public virtual async Task<object> PageAsync(JObject input)
        => await CustomQueryPage(input.ToObject<CustomPageInput>() ?? new CustomPageInput());

    /// <summary>
    /// The JSON is turned into the service's entity type before it is handed to AddAsync.
    /// </summary>
    public virtual async Task<object> AddAsync(JObject input)
        => await ((ILanvirexService)Service).AddAsync(ToEntity(input));

    public virtual Task UpdateAsync(JObject input)
        => ((ILanvirexService)Service).UpdateAsync(ToEntity(input));

    public virtual Task<List<ExecResult>> DeleteAsync(IdsInput input)
        => ((ILanvirexService)Service).DeleteAsync(input);

    public virtual Task<object> GetAsync(IdInput input)
        => ((ILanvirexService)Service).GetAsync(input);

    /// <summary>
    /// 报表数据：按 Id 取出的记录，每条转为字段字典
    /// </summary>
    public virtual Task<List<IDictionary<string, object>>> GetReportData(IdsInput input)
    {
        var service = (IReportData)Service;
        // Numeric ids are turned into strings for StringIdsInput, and the first argument is passed
        // as null.
        var rows = service.GetReportData(null, new StringIdsInput { Ids = input.Ids.Select(u => u.ToString()).ToList() });
        // Each row is serialized to a JObject and read back as a Dictionary, so its property names
        // become keys.
        return Task.FromResult(rows.Select(u => (IDictionary<string, object>)JObject.FromObject(u).ToObject<Dictionary<string, object>>()).ToList());
    }

    public virtual Task<IDictionary<string, object>> GetReportDataSchema()
        => Task.FromResult(((IReportData)Service).GetReportDataColAlias());

    public virtual Task<List<ExecResult>> ForbidAsync(IdsInput input)
        => InvokeAsync<List<ExecResult>>(nameof(ForbidAsync), input);

    public virtual Task<List<ExecResult>> EnableAsync(IdsInput input)
        => InvokeAsync<List<ExecResult>>(nameof(EnableAsync), input);

    public virtual Task<object> LookupQueryAsync(JObject input)
        => InvokeAsync<object>(nameof(LookupQueryAsync), input);

    public virtual Task<object> GetLookupDataAsync(StringIdInput input)
        => InvokeAsync<object>(nameof(GetLookupDataAsync), input);

    /// <summary>
    /// Called with no arguments, so only a parameterless ImportTemplate on the service can match.
    /// </summary>
    public virtual Task<FileContentResult> ImportTemplate()
        => InvokeAsync<FileContentResult>(nameof(ImportTemplate));

    /// <summary>
    /// Any value the service method returns is discarded.
    /// </summary>
    public virtual Task Import(IFormFile file)
        => InvokeAsync<object>(nameof(Import), file);

    public virtual Task<FileContentResult> Export(IdsInput input)
        => InvokeAsync<FileContentResult>(nameof(Export), input);

    public virtual Task<object> CopyForEdit(IdInput input)
        => InvokeAsync<object>(nameof(CopyForEdit), input);

    /// <summary>
    /// 参数中是否有该键且值不为空
    /// </summary>
    protected bool IsExistAndNotNull(Dictionary<string, object> inputArgs, string key)
        => inputArgs.TryGetValue(key, out var value) && value != null && !string.IsNullOrEmpty(value.ToString());

    /// <summary>
    /// 沿基类链找到直接继承 BaseBdService 的类型；找不到时报 BaseBdService1000
    /// </summary>
    protected Type GetBaseBdServiceType(Type type)
    {
        // Reached after the walk passes object, whose BaseType is null.
        if (type == null)
            throw Oops.Bah(BaseErrorCode.BaseBdService1000);
        // Only the base type is tested, not the type itself. For X : Y : BaseBdService<A,B,C>, the
        // call on X recurses to Y and returns BaseBdService<A,B,C>.
        if (type.BaseType is { IsGenericType: true } baseType && baseType.GetGenericTypeDefinition() == typeof(BaseBdService<,,>))
            return baseType;
        return GetBaseBdServiceType(type.BaseType);
    }

    private object ToEntity(JObject input) => input.ToObject(EntityType);

    /// <summary>
    /// 调用服务上的同名公开方法；JSON 参数按方法的参数类型转换，返回任务的结果
    /// </summary>
    private async Task<T> InvokeAsync<T>(string methodName, params object[] args)
    {
        // Resolved once, so the method lookup and the invoke use the same instance.
        var service = Service;
        // Matches on name and parameter count only, not on parameter types; no match throws
        // BaseBd1004 with "Service.Method".
        var method = service.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
            .FirstOrDefault(u => u.Name == methodName && u.GetParameters().Length == args.Length)
            ?? throw Oops.Bah(BaseErrorCode.BaseBd1004, ServiceType.Name + "." + methodName);
        var parameters = method.GetParameters();
        for (var i = 0; i < args.Length; i++)
        {
            // Converts in place in the params array. Non-JSON arguments such as IdsInput or
            // IFormFile pass unchanged, and a JObject parameter keeps the raw JSON.
            if (args[i] is JObject json && parameters[i].ParameterType != typeof(JObject))
                args[i] = json.ToObject(parameters[i].ParameterType);
        }
        object result;
        try
        {
            result = method.Invoke(service, args);
        }
        catch (TargetInvocationException ex) when (ex.InnerException != null)
        {
            // Rethrows the service's own exception with its stack trace, instead of the reflection
            // wrapper.
            System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
            // Never reached; it only lets result count as assigned.
            throw;
        }
        // The result type is not known statically, so Result is read through reflection after
        // awaiting.
        if (result is Task task)
        {
            await task;
            var resultProp = task.GetType().GetProperty("Result");
            // An async method returning plain Task can run as Task<VoidTaskResult>, whose Result
            // means no value, so it maps to null. A Task with no Result property also yields null.
            result = resultProp?.PropertyType.Name == "VoidTaskResult" ? null : resultProp?.GetValue(task);
        }
        return (T)result;
    }
}
