/*
 * Describes base-data models to the front end and serves them through one dynamic API controller
 * that routes every request by a string key. GetModel looks the key up among IBdModel services
 * registered by name, asks the found service for its model, and throws BaseBd1004 when nothing
 * comes back; every other endpoint starts there and forwards its input to that model.
 * GetModelSchema maps the model to BaseBdModelShow, works out the entity type from the model's
 * service, fills enum options for select and radio columns, rewrites each column Type to its
 * description text and adds a default Id mapping to lookup columns. BaseBdModelStdService supplies
 * default Number and Name query columns and a CopyForEdit that turns a stored row into an unsaved
 * copy.
 */
using Lanvirex.Core.Converter;
using Newtonsoft.Json.Linq;
using System.ComponentModel;
using Admin.NET.Core;
using Furion;
using Furion.FriendlyException;
using Mapster;
using Lanvirex.Application.Contract;
using Lanvirex.Core.Extension;
using Lanvirex.Application.ErrorCodes;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;
using Newtonsoft.Json;
using System.Reflection;

namespace Lanvirex.Application.Model;

/// <summary>
/// A search field entry: a label, the property it filters, the input kind and an optional enum type
/// for its options; Prop passes through CamelCaseValueConverter when written with Newtonsoft.Json.
/// </summary>
public class BdSearch
{
    public string Label { get; set; }
    [JsonConverter(typeof(CamelCaseValueConverter))]
    public string Prop { get; set; }
    public SchemaInputType Type { get; set; }
    public Type? OptionEnum { get; set; }
}

/// <summary>
/// A list column entry; Field passes through CamelCaseValueConverter, and OptionEnum holds an enum
/// Type rather than a value.
/// </summary>
public class BdColumn
{
    [JsonConverter(typeof(CamelCaseValueConverter))]
    public string Field { get; set; }

    public string Title { get; set; }

    public bool Sortable { get; set; }

    public SchemaFormatter Formatter { get; set; }

    public Type? OptionEnum { get; set; }

    public bool IsLink { get; set; }
}

/// <summary>
/// Edit-form column as a model declares it. GetModelSchema copies it by member name into
/// BdEditColumnShow, where Type becomes a string holding the enum member name until it is rewritten
/// to description text.
/// </summary>
public class BdEditColumn
{
    public SchemaEditInputType Type { get; set; }

    public string? Label { get; set; }

    [JsonConverter(typeof(CamelCaseValueConverter))]
    public string Prop { get; set; }

    public int Col { get; set; }

    public string? LookupKey { get; set; }
    public string? LookupArgs { get; set; }

    /// <summary>
    /// Get-only and set to an empty list, so it is never null and mappings can only be added to it.
    /// </summary>
    public List<SchemaLookupMapping> LookupMapping { get; } = [];

    public Type? OptionEnum { get; set; }

    /// <summary>
    /// Left null unless the model sets it; for enum-typed select and radio columns, GetModelSchema
    /// fills the copied list from dictionary data.
    /// </summary>
    public List<EnumOptionSchema> Options { get; set; }

    public bool IsReadOnly { get; set; }

    public bool IsRequired { get; set; }

    public List<BdLookupLink> Links { get; set; } = [];
}

/// <summary>
/// Ties a child property to two lookup id field names given through the primary constructor; all
/// three pass through CamelCaseValueConverter.
/// </summary>
public class  BdLookupLink(string childProp, string lookupChildIdName, string lookupParentIdName)
{
    [JsonConverter(typeof(CamelCaseValueConverter))]
    public string ChildProp { get; set; } = childProp;
    [JsonConverter(typeof(CamelCaseValueConverter))]
    public string LookupChildIdName { get; set; } = lookupChildIdName;
    [JsonConverter(typeof(CamelCaseValueConverter))]
    public string LookupParentIdName { get; set; } = lookupParentIdName;
}

/// <summary>
/// Adds no members: it only narrows BaseBdService to entities deriving from BdEntityBase with a
/// parameterless constructor, and to lookup input deriving from LookupInput.
/// </summary>
public abstract class BaseBdModelService<TEntity, TLookupInputDto, TLookupOutputDto>(IServiceProvider serviceProvider, SqlSugarRepository<TEntity> rep) : BaseBdService<TEntity, TLookupInputDto, TLookupOutputDto>(serviceProvider, rep)
    where TEntity : BdEntityBase, new()
    where TLookupInputDto : LookupInput
    where TLookupOutputDto : class, new();

/// <summary>
/// 返回给 FE 的类
/// </summary>
public class BaseBdModelShow
{
    public string Key { set; get; }
    public string TypeFullName { set; get; }
    /// <summary>
    /// May be null when the model declares no columns; GetModelSchema checks for that before both
    /// of its passes over the list.
    /// </summary>
    public List<BdEditColumnShow> EditColumns { get; set; }
}

public class BdEditColumnShow
{
    /// <summary>
    /// Holds the SchemaEditInputType member name after mapping, which UpdateBdSearchColumnSchema
    /// compares against, and that member's Description text after GetModelSchema rewrites it; the
    /// default lookup mapping is added only when that text is exactly "lookup".
    /// </summary>
    public string Type { get; set; }

    public string? Label { get; set; }

    [JsonConverter(typeof(CamelCaseValueConverter))]
    public string Prop { get; set; }

    public int Col { get; set; }

    public string? LookupKey { get; set; }
    public string? LookupArgs { get; set; }

    /// <summary>
    /// When this is empty on a column whose Type text is "lookup", GetModelSchema adds one entry
    /// mapping the lookup's Id to Prop plus "Id".
    /// </summary>
    public List<SchemaLookupMapping> LookupMapping { get; set; } = [];

    public List<EnumOptionSchema> Options { get; set; }

    public bool IsReadOnly { get; set; }

    public bool IsRequired { get; set; }

    public List<BdLookupLink> Links { get; set; } = [];

    /// <summary>
    /// 需要为 lookupForm 的 链接属性组成一个新的字典
    /// </summary>
    public Dictionary<string, object> Link { get; set; } = [];
    
}

/// <summary>
/// 基础标准模型类（将自动拥有模板提供的功能）.
/// </summary>
public class BaseBdModelStdService<TEntity>(IServiceProvider serviceProvider, SqlSugarRepository<TEntity> rep) : BaseBdModelService<TEntity, LookupInput, LookupOutput>(serviceProvider, rep), ITransient
    where TEntity : BdEntityBase, new()
{
    /// <inheritdoc />
    protected override List<LiteSearchColumn> GetCustomQueryDefaultSearchColumns(IDictionary<string, QueryColumnInfo> columnInfos)
    {
        // Returns the same two Like filters on Number and Name, each with a text input, whatever
        // column information is passed.
        return new List<LiteSearchColumn>()
        {
            new()
            {
                FieldName = nameof(BdEntityBase.Number),
                InputCtrl = InputCtrlType.Input,
                Op = DataQueryOp.Like
            },
            new()
            {
                FieldName = nameof(BdEntityBase.Name),
                InputCtrl = InputCtrlType.Input,
                Op = DataQueryOp.Like
            }
        };
    }

    /// <inheritdoc />
    protected override List<string> GetCustomQueryDefaultFieldNames(IDictionary<string, QueryColumnInfo> columnInfos)
    {
        // Number, Name, CreateTime and CreateUserName, in that order, whatever column information
        // is passed.
        return new List<string>()
        {
            nameof(BdEntityBase.Number),
            nameof(BdEntityBase.Name),
            nameof(EntityBase.CreateTime),
            nameof(EntityBase.CreateUserName)
        };
    }
    
    
    
    /// <summary>
    /// 复制为编辑表单（包括子表）.
    /// </summary>
    /// <param name="input"></param>
    /// <returns></returns>
    [HttpGet("copyForEdit")]
    public virtual async Task<TEntity> CopyForEdit([FromQuery] IdInput input)
    {
        
        // If no row has this Id, the query yields null and the first assignment below throws a
        // NullReferenceException.
        var entity = await Rep.AsQueryable().IncludeNavCol(false).FirstAsync(u => u.Id == input.Id);
       
        // Zeroing Id and clearing Number make the result look like a new, unnumbered record.
        // Creation time is reset to now, and the creator, updater and forbidden state are cleared,
        // so the copy carries none of the source's audit data. Only the header entity is reset
        // here; rows loaded through navigation keep the values they were read with.
        entity.Id = 0;
        entity.Number = null;
        entity.CreateTime = DateTime.Now;
        entity.CreateUserId = null;
        entity.CreateUserName = null;
        entity.UpdateTime = null;
        entity.UpdateUserId = null;
        entity.UpdateUserName = null;
        entity.IsForbid = false;

        // Nothing is written back; the caller gets an unsaved copy to edit and submit.
        return entity;
    }

}

[ApiDescriptionSettings("默认业务分组", Name = "BdModel", Order = 100)]
public class BdModelController(IServiceProvider serviceProvider) : IDynamicApiController, ITransient
{
    private IServiceProvider ServiceProvider { get; } = serviceProvider;

    /// <summary>
    /// Resolved once when the controller is built; if the service is not registered this stays
    /// null, and the first lookup in GetModel throws.
    /// </summary>
    private INamedServiceProvider<IBdModel> BdModelServices { get; } = serviceProvider.GetService<INamedServiceProvider<IBdModel>>();

    /// <summary>
    /// 根据关键字获取模型对象 IBdModel.
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
    [HttpGet("getModel")]
    public IBdModel GetModel(string key)
    {
        // The key selects a named service, and the same key is passed again to that service's
        // GetModel; the null-conditional call turns an unknown key into a null model here instead
        // of an exception.
        var model = BdModelServices.GetService<ITransient>(key)?.GetModel(key);

        if (model == null)
        {
            throw Oops.Bah(BaseErrorCode.BaseBd1004, key);
        }

        return model;
    }

    /// <summary>
    /// 根据关键字获取模型schema
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
    [HttpGet("getModelSchema")]
    public BaseBdModelShow GetModelSchema(string key)
    {
        // Resolves the model's ServiceType from the container so that its runtime class can be
        // inspected for the entity type.
        var model = GetModel(key);
        var service = App.GetService(model.ServiceType, ServiceProvider);
        // The class just below BaseBdService<,,> has the entity as its first generic argument. For
        // BaseBdModelStdService<BdWhLoc>, the walk stops at BaseBdModelService<BdWhLoc,
        // LookupInput, LookupOutput>, so tableType is BdWhLoc.
        var tableType = GetBaseBdServiceType(service.GetType()).GetGenericArguments()[0];

        // Mapster copies members by name, including the EditColumns list into BdEditColumnShow
        // items.
        var schema = model.Adapt<BaseBdModelShow>();
        // The option lookup must run before the Type rewrite, because it compares Type against
        // enum member names and the rewrite replaces them with description text.
        foreach (var item in schema.EditColumns ?? new List<BdEditColumnShow>())
        {
            UpdateBdSearchColumnSchema(item, tableType); // 更新搜索栏属性映射关系
            item.Type = ModelUtils.GetEnumValue(item.Type, typeof(SchemaEditInputType)); // 自动把枚举转字符串
        }

        if (schema.EditColumns != null) //  默认生成主键与主键的映射关系
        {
            schema.EditColumns.ForEach(r =>
            {
                // Example: a lookup column with Prop "Stock" and no mappings gets SourceFieldName
                // "Id" and TargetFieldName "StockId".
                if (r.Type == "lookup" && r.LookupMapping.Count <= 0)
                {
                    r.LookupMapping.Add(new SchemaLookupMapping()
                    {
                        SourceFieldName = "Id",
                        TargetFieldName = r.Prop + "Id"
                    });
                }
            });
        }

        return schema;
    }

    /// <summary>
    /// Walks up the inheritance chain and returns the first class whose direct base is a
    /// constructed BaseBdService&lt;,,&gt;. Running past the top of the chain passes null and
    /// throws BaseBdService1000. Every base type met before a match must be generic, because
    /// GetGenericTypeDefinition throws InvalidOperationException on a non-generic one.
    /// </summary>
    protected Type GetBaseBdServiceType(Type type)
    {
        if (type == null)
        {
            throw Oops.Bah(BaseErrorCode.BaseBdService1000);
        }

        if (type.BaseType?.GetGenericTypeDefinition() == typeof(BaseBdService<,,>))
        {
            return type;
        }
        else
        {
            return GetBaseBdServiceType(type.BaseType);
        }
    }

    /// <summary>
    /// Fills Options from dictionary data only for select or radio columns that have no options of
    /// their own and whose property on the entity type is an enum.
    /// </summary>
    private void UpdateBdSearchColumnSchema(BdEditColumnShow schema, Type inputType)
    {
        if (schema.Type != SchemaEditInputType.Select.ToString() && schema.Type != SchemaEditInputType.Radio.ToString())
        {
            return;
        }

        if (schema.Options is { Count: > 0 })
        {
            return;
        }

        // Case-sensitive lookup of a public property. Prop must name one on the entity type,
        // because a null result is dereferenced on the next check.
        var prop = inputType.GetProperty(schema.Prop);

        if (!prop.PropertyType.IsEnum)
        {
            return;
        }

        // The options come from the system dictionary entries stored under the enum type's name,
        // not from the enum's members.
        schema.Options = ModelUtils.GetEnumOptionSchema(prop.PropertyType);
    }
    
    /// <summary>
    /// 自定义查询分页.
    /// </summary>
    /// <param name="key"></param>
    /// <param name="input">json格式为 旧版本的格式 Datainfo
    /// QueryCondition 查询条件模板
    /// 如有 LinkedLinenoQueryCondition 则为【关联行Id查询】
    /// 如有 LinkedIdQueryCondition 则为【关联Id查询】
    /// 如有 LinkedEntryIdQueryCondition 则为【关联分录Id查询】
    /// </param>
    /// <returns></returns>
    [HttpPost("customQueryPage")]
    public async Task<SqlSugarPagedList<Dictionary<string, object>>> CustomQueryPage(string key,CustomPageInput input)
    {
        // Like every endpoint below, this resolves the model by key and forwards the input
        // unchanged, so an unknown key fails with BaseBd1004 before the input is used.
        return await GetModel(key).CustomQueryPage(input);
    }
    /// <summary>
    /// 合并后获取自定义查询的配置
    /// </summary>
    /// <param name="key"></param>
    /// <param name="tableId"></param>
    /// <returns></returns>
    [HttpGet("getCustomQueryConfig")]
    public async Task<CustomQueryConfig> GetCustomQueryConfig(string key,[FromQuery] string tableId)
    {
        return await GetModel(key).GetCustomQueryConfig(tableId);
    }
    #region Crud

    /// <summary>
    /// 增加.
    /// </summary>
    /// <param name="key"></param>
    /// <param name="input"></param>
    /// <returns></returns>
    [UnitOfWork]
    [HttpPost("add")]
    public async Task<object> AddAsync(string key,JObject input)
    {
        // Add, delete, update and import carry UnitOfWork; forbid and enable do not.
        return await GetModel(key).AddAsync(input);
    }

    /// <summary>
    /// 删除.
    /// </summary>
    /// <param name="key"></param>
    /// <param name="input"></param>
    /// <returns></returns>
    [UnitOfWork]
    [HttpPost("delete")]
    public async Task<List<ExecResult>> DeleteAsync(string key,IdsInput input)
    {
        return await GetModel(key).DeleteAsync(input);
    }

    /// <summary>
    /// 修改.
    /// </summary>
    /// <param name="key"></param>
    /// <param name="input"></param>
    /// <returns></returns>
    [UnitOfWork]
    [HttpPost("update")]
    public async Task UpdateAsync(string key, JObject input)
    {
        await GetModel(key).UpdateAsync(input);
    }

    /// <summary>
    /// 获取详情.
    /// </summary>
    /// <param name="key"></param>
    /// <param name="input"></param>
    /// <returns></returns>
    [HttpPost("get")]
    public virtual async Task<object> GetAsync(string key,IdInput input)
    {
        return await GetModel(key).GetAsync(input);
    }

    /// <summary>
    /// 获取报表数据(目前只支持导出pdf/导出office).
    /// </summary>
    /// <param name="key"></param>
    /// <param name="input"></param>
    /// <returns></returns>
    [HttpPost("getReportData")]
    public async Task<List<IDictionary<string, object>>> GetReportData(string key,IdsInput input)
    {
        return await GetModel(key).GetReportData(input);
    }

    /// <summary>
    /// 获取报表数据Schema(目前只支持导出pdf/导出office).
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
    [HttpPost("getReportDataSchema")]
    public async Task<IDictionary<string, object>> GetReportDataSchema(string key)
    {
        return await GetModel(key).GetReportDataSchema();
    }

    #endregion

    #region 禁用/启用

    /// <summary>
    /// 禁用.
    /// </summary>
    /// <param name="key"></param>
    /// <param name="input"></param>
    /// <returns></returns>
    [HttpPost("forbid")]
    public async Task<List<ExecResult>> ForbidAsync(string key,IdsInput input)
    {
        return await GetModel(key).ForbidAsync(input);
    }

    /// <summary>
    /// 启用.
    /// </summary>
    /// <param name="key"></param>
    /// <param name="input"></param>
    /// <returns></returns>
    [HttpPost("enable")]
    public async Task<List<ExecResult>> EnableAsync(string key, IdsInput input)
    {
        return await GetModel(key).EnableAsync(input);
    }

    #endregion

    #region LookupForm
    
    /// <summary>
    /// 为弹出式表单查询列表数据
    /// </summary>
    /// <param name="key"></param>
    /// <param name="input"></param>
    /// <returns></returns>
    [HttpPost("lookupQuery")]
    public async Task<object> LookupQueryAsync(string key,JObject input)
    {
        
        return await GetModel(key).LookupQueryAsync(input);
    }

    /// <summary>
    /// 以查找带回的形式获取数据
    /// </summary>
    /// <param name="input"></param>
    /// <returns></returns>
    [HttpPost("getLookupData")]
    public async Task<object> GetLookupDataAsync(string key,StringIdInput input)
    {
        return await GetModel(key).GetLookupDataAsync(input);
    }

    #endregion

    #region Excel

    /// <summary>
    /// 获取模板.
    /// </summary>
    /// <returns></returns>
    [HttpGet("importTemplate")]
    public async Task<FileContentResult> ImportTemplate(string key)
    {
        return await GetModel(key).ImportTemplate();
    }

    /// <summary>
    /// 导入.
    /// </summary>
    /// <param name="key"></param>
    /// <param name="file"></param>
    /// <returns></returns>
    [HttpPost("import")]
    [UnitOfWork]
    public async Task Import(string key,IFormFile file)
    {
        await GetModel(key).Import(file);
    }

    /// <summary>
    /// 导出.
    /// </summary>
    /// <param name="key"></param>
    /// <param name="input"></param>
    /// <returns></returns>
    [HttpPost("export")]
    public async Task<FileContentResult> Export(string key, IdsInput input)
    {
        return await GetModel(key).Export(input);
    }

    #endregion
    
    /// <summary>
    /// 复制为编辑表单（包括子表）.
    /// </summary>
    /// <param name="key"></param>
    /// <param name="input"></param>
    /// <returns></returns>
    [HttpPost("copyForEdit")]
    public async Task<object> CopyForEdit(string key, IdInput input)
    {
        // Forwarded as a POST here, while BaseBdModelStdService exposes its own CopyForEdit as a
        // GET that takes the Id from the query string.
        return await GetModel(key).CopyForEdit(input);
    }
}

/// <summary>
/// Enum members here and in the classes below are written by name through StringEnumConverter, and
/// field names pass through CamelCaseValueConverter.
/// </summary>
public class DataQueryInfo
{
    [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    public DataQueryType Type { get; set; }
    public string Content { get; set; }
    public string IdFieldName { get; set; }
    public string EntryIdFieldName { get; set; }
}

public class EditColumn
{
    [JsonConverter(typeof(CamelCaseValueConverter))]
    public string FieldName { get; set; }

    public string Title { get; set; }

    public Dictionary<string, string> MultiLangTitle { get; set; }

    [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    public InputCtrlType InputCtrl { get; set; }

    public int Width { get; set; }

    [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    public FormatType? Format { get; set; }

    public string? OptionType { get; set; }

    public List<SelectOption> Options { get; set; }

    public object DefaultValue { get; set; }

    public bool ReadOnly { get; set; }
}

public class ListColumn
{
    [JsonConverter(typeof(CamelCaseValueConverter))]
    public string FieldName { get; set; }

    public string Title { get; set; }

    public Dictionary<string, string> MultiLangTitle { get; set; }

    public bool Sortable { get; set; }

    public int Width { get; set; }

    [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    public FormatType? Format { get; set; }

    public string? OptionType { get; set; }

    public List<SelectOption> Options { get; set; }

    public bool IsHide { get; set; }

    public bool IsMerge { get; set; }

    public bool IsLink { get; set; }

    [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    public FieldDataType FieldDataType { get; set; }

    public string Tip { get; set; }
}

/// <summary>
/// The short search column form that BaseBdModelStdService returns as its default search columns: a
/// field, an input control, an operator and an optional default value.
/// </summary>
public class LiteSearchColumn
{
    [JsonConverter(typeof(CamelCaseValueConverter))]
    public string FieldName { get; set; }

    [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    public InputCtrlType InputCtrl { get; set; }

    [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    public DataQueryOp Op { get; set; }

    public object DefaultValue { get; set; }
}

public class SearchColumn
{
    [JsonConverter(typeof(CamelCaseValueConverter))]
    public string FieldName { get; set; }

    public string Title { get; set; }

    public Dictionary<string, string> MultiLangTitle { get; set; }

    [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    public InputCtrlType InputCtrl { get; set; }

    [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    public DataQueryOp Op { get; set; }

    public string? OptionType { get; set; }

    public List<SelectOption> Options { get; set; }

    public object DefaultValue { get; set; }
}

public class SelectOption
{
    public object Value { get; set; }

    public string Title { get; set; }

    public Dictionary<string, string> MultiLangTitle { get; set; }
}
