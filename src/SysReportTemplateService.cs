/*
 * Stores report templates and turns them into Stimulsoft reports. Templates are paged, renamed,
 * JSON-updated and auto-numbered through a code rule service. Lists of IDs can be parked in the
 * cache for two hours under a generated key. GetReport loads a template's layout JSON and resolves
 * a data provider type by name from the service container. It registers that provider's data as a
 * business object or DataSet named "业务数据" and adds a CurUserName variable. ExportToPdf renders
 * that report to a PDF download, while LoadFontFile registers every file in the application's
 * fonts folder with the font collection.
 */
using Admin.NET.Core;
using Admin.NET.Core.Service;
using Furion.DependencyInjection;
using Furion.DynamicApiController;
using Furion.FriendlyException;
using Mapster;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;
using Lanvirex.Application.ErrorCodes;
using Lanvirex.Core.Entity;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Stimulsoft.Base;
using Stimulsoft.Report;
using Stimulsoft.Report.Dictionary;
using Stimulsoft.Report.Export;
using System.Collections;
using System.Data;
using System.Linq.Dynamic.Core;
using System.Reflection;
using System.Security;
using Yitter.IdGenerator;

namespace Lanvirex.Application;

/// <summary>
/// 报表模板服务
/// </summary>
[ApiDescriptionSettings("默认业务分组", Name = "SysReportTemplate", Order = 100)]
public class SysReportTemplateService : LanvirexBaseService<SysReportTemplate>, IDynamicApiController, ITransient
{
    /// <summary>
    /// Used only by GenerateNumberAsync; resolved with GetService, so it is null if the container
    /// has no registration for the type.
    /// </summary>
    protected SysCodeRuleService CodeRuleService { get; }
    protected SysCacheService CacheService { get; }
    public SysReportTemplateService(IServiceProvider serviceProvider, SqlSugarRepository<SysReportTemplate> rep) : base(serviceProvider, rep)
    {
        CodeRuleService = serviceProvider.GetService<SysCodeRuleService>();
        CacheService = serviceProvider.GetService<SysCacheService>();
    }

    /// <summary>
    /// 分页查询报表模板 
    /// </summary>
    /// <param name="input"></param>
    /// <returns></returns>
    [HttpPost("pageByKeyword")]
    public async Task<SqlSugarPagedList<SysReportTemplateOutput>> PageByKeywordAsync(SysReportTemplateInput2 input)
    {
        // Each filter is applied only when its input is non-empty; the keyword matches a substring
        // of either Number or Name, and only Id, Number and Name are projected before ordering and
        // paging.
        return await Rep.Context.Queryable<SysReportTemplate>()
            .WhereIF(!string.IsNullOrEmpty(input.FuncKey), u => u.FuncKey == input.FuncKey)
            .WhereIF(!string.IsNullOrEmpty(input.Keyword), u => u.Number.Contains(input.Keyword) || u.Name.Contains(input.Keyword))
            .Select(u => new SysReportTemplateOutput()
            {
                Id = u.Id,
                Number = u.Number,
                Name = u.Name,
            }).OrderBuilder(input).ToPagedListAsync(input.Page, input.PageSize);
    }


    #region CURD


    /// <inheritdoc/>
    protected override void OnBeforeAdd(SysReportTemplate entity)
    {
        base.OnBeforeAdd(entity);
        // A blank number is generated by the code rule (blocking on the task's Result); a supplied
        // number is checked for an existing row and a duplicate aborts the add.
        if (string.IsNullOrWhiteSpace(entity.Number))
            entity.Number = GenerateNumberAsync(entity).Result;
        else if (Rep.GetFirst(u => u.Number == entity.Number) is { } o)
        {
            // 若单号重复则终止操作
            throw Oops.Bah(BaseErrorCode.BaseBd1002, entity.Number);
        }
    }




    /// <summary>
    /// 修改报表模板 
    /// </summary>
    /// <param name="input"></param>
    /// <returns></returns>
    [NonAction]
    public override Task UpdateAsync(SysReportTemplate input)
    {
        // The generic update is blocked and hidden from the API by NonAction, so changes must go
        // through RenameAsync or UpdateReportJsonAsync.
        throw new NotSupportedException();
    }



    /// <summary>
    /// 修改名称 
    /// </summary>
    /// <param name="input"></param>
    /// <returns></returns>
    [HttpPost("rename")]
    public async Task RenameAsync(UpdateSysReportTemplateInput input)
    {
        // A missing ID raises Base1000; Adapt then copies whatever members the rename input maps
        // onto the loaded entity, so only those columns change.
        var entity = await Rep.AsQueryable().FirstAsync(o => o.Id == input.Id);
        if (entity == null)
            throw Oops.Bah(BaseErrorCode.Base1000, input.Id);
        input.Adapt(entity);
        await Rep.UpdateAsync(entity);
    }


    /// <summary>
    /// 更新报表模板信息 
    /// </summary>
    /// <param name="input"></param>
    /// <returns></returns>
    [HttpPost("updateReportJson")]
    public async Task UpdateReportJsonAsync(UpdateSysReportTemplateInput2 input)
    {
        // Same load-check-map-save sequence as RenameAsync, but with the second input type, so a
        // different set of members is copied.
        var entity = await Rep.AsQueryable().FirstAsync(o => o.Id == input.Id);
        if (entity == null)
            throw Oops.Bah(BaseErrorCode.Base1000, input.Id);
        input.Adapt(entity);
        await Rep.UpdateAsync(entity);
    }

    /// <summary>
    /// 生成单号
    /// </summary>
    /// <param name="entity"></param>
    /// <returns></returns>
    protected virtual Task<string> GenerateNumberAsync(SysReportTemplate entity)
    {
        // The rule key is the runtime type name plus "_Number", e.g. "SysReportTemplate_Number"; a
        // subclass entity would look up its own rule.
        return CodeRuleService.GenerateNoAsync(entity.GetType().Name + "_Number", entity);
    }

    /// <summary>
    /// 转换前端雪花ID到缓存并获取缓存ID
    /// </summary>
    /// <param name="input">单据前端雪花ID集合</param> 
    /// <returns>缓存ID</returns>
    [HttpPost("exchangeToCacheId")]
    public Task<string> ExchangeToCacheId(StringIdsInput input)
    {
        // A snowflake ID becomes the handle; the "exchangeCacheId:" prefix is shared with
        // DeleteCacheId and ExchangeFromCacheId, and the entry expires after two hours.
        var cacheId = YitIdHelper.NextId().ToString() ?? "";
        // 将input缓存
        CacheService.Set("exchangeCacheId:" + cacheId, input.Ids, TimeSpan.FromHours(2));
        return Task.FromResult(cacheId);
    }


    /// <summary>
    /// 删除缓存
    /// </summary>
    /// <param name="cacheId">缓存ID</param> 
    /// <returns></returns>
    [HttpPost("deleteCacheId")]
    public Task DeleteCacheId(string cacheId)
    {
        // Uses the same key prefix as ExchangeToCacheId, so callers pass the bare ID that method
        // returned.
        CacheService.Remove("exchangeCacheId:" + cacheId);
        return Task.CompletedTask;
    }

    /// <summary>
    /// 从缓存获取ID集合
    /// </summary>
    /// <param name="cacheId">缓存ID</param> 
    /// <returns></returns>
    [HttpPost("exchangeFromCacheId")]
    public Task<List<string>> ExchangeFromCacheId(string cacheId)
    {
        // After the two-hour expiry or for an unknown ID, the result is whatever the cache returns
        // for a missing key.
        return Task.FromResult(CacheService.Get<List<string>>("exchangeCacheId:" + cacheId));
    }
    #endregion



    #region 获取实体转报表StiReport部分
    /// <summary>
    /// 获取报表，获取的报表最后需要调用RenderAsync进行渲染。该方法自动添加一个名称为CurUserName的变量，若该报表无需该变量可先做删除，并自己添加变量
    /// </summary>
    /// <param name="templateId">报表模板ID</param>
    /// <param name="typeofIReportData">获取数据的数据类，类须实现<see cref="IReportData"/>或<see cref="IReportDataSet"/>接口</param>
    /// <param name="ids">业务ID集合</param>
    [NonAction]
    public async Task<StiReport> GetReport(long templateId, string typeofIReportData, List<string> ids)
    {
        // Checks run in order: template exists, type name given, type resolves, type implements
        // one of the data interfaces, container yields an instance; each failure has its own error
        // code.
        var report = await GetAsync(new IdInput() { Id = templateId });
        if (report == default)
            throw Oops.Bah(SysErrorCode.SysReportTemplate1001, templateId);



        if (string.IsNullOrEmpty(typeofIReportData))
            throw Oops.Bah(SysErrorCode.SysReportTemplate1002);

        // Type.GetType needs an assembly-qualified name unless the type lives in the calling
        // assembly or the core library.
        var curType = Type.GetType(typeofIReportData);




        if (curType == null)
            throw Oops.Bah(SysErrorCode.SysReportTemplate1003, typeofIReportData);

        if (!typeof(IReportData).IsAssignableFrom(curType) && !typeof(IReportDataSet).IsAssignableFrom(curType))
            throw Oops.Bah(SysErrorCode.SysReportTemplate1004, typeofIReportData);

        // The provider must be registered in the container under its concrete type, not only under
        // an interface.
        var obj = ServiceProvider.GetService(curType);
        if (!(obj is IReportData) && !(obj is IReportDataSet))
            throw Oops.Bah(SysErrorCode.SysReportTemplate1005, typeofIReportData);

        var stiReport = StiReport.CreateNewReport();
        // Without stored JSON the report stays an empty new report, and data is still registered
        // into it.
        if (!string.IsNullOrWhiteSpace(report.Json))
        {
            //可能支持数据库等其他地方存储报表设计可以通过StiReport.Load的重载方法进行加载
            stiReport.LoadFromJson(report.Json);
        }

        // Yields e.g. "[RT001]Invoice", which ExportToPdf also uses as the file name prefix.
        stiReport.ReportFile = "[" + report.Number + "]" + report.Name;


        IReportData reportData;
        // An object implementing both interfaces passes through both branches and registers both a
        // business object and a DataSet.
        if ((reportData = obj as IReportData) != null)
        {

            const string businessObjectName = "业务数据";
            var businessObject = stiReport.Dictionary.BusinessObjects[businessObjectName];
            IDictionary<string, object>? oldBusinessObjectGuid = null;
            if (businessObject != null)
            {
                // GUIDs of the old business object tree are captured by name before removal so
                // they can be put back onto the freshly registered tree.
                oldBusinessObjectGuid = GetBusinessObjectGuid(businessObject);
                //重新注册前需要移除旧的
                stiReport.Dictionary.BusinessObjects.Remove(businessObject);
            }
            var datas = reportData.GetReportData(report, new StringIdsInput() { Ids = ids });
            //因为存在列取别名了，实际数据对象并不是实体的名称，这里需要重设别名
            var reportDataColAlias = reportData.GetReportDataColAlias();
            if (datas != null)
            {
                // Synchronizing builds the columns and child objects from the data's type; aliases
                // and GUIDs can be applied only after that step.
                stiReport.RegBusinessObject(businessObjectName, datas);
                stiReport.Dictionary.SynchronizeBusinessObjects();
                if (reportDataColAlias != null)
                {
                    HandleReportDictionaryColAlias(reportDataColAlias, stiReport.Dictionary.BusinessObjects, businessObjectName);
                }

                if (oldBusinessObjectGuid != null)
                {
                    // Runs only when the template already had a "业务数据" object; a first
                    // registration keeps the new GUIDs.
                    RestoreBusinessObjectGuid(stiReport.Dictionary.BusinessObjects[businessObjectName], oldBusinessObjectGuid);
                }
                // 跟着参数添加程序集
                if (datas.Count > 0)
                {
                    // Assemblies are derived from the first item's type only and merged with those
                    // already referenced, with duplicates removed.
                    Type? dataType = datas.First().GetType();
                    if (dataType != null)
                    {
                        List<string> assemblies = new List<string>(stiReport.ReferencedAssemblies);
                        assemblies.AddRange(GetReportDataAssemblies(dataType, 0));
                        stiReport.ReferencedAssemblies = assemblies.Distinct().ToArray();
                    }


                }

            }
        }

        IReportDataSet reportDataSet;
        if ((reportDataSet = obj as IReportDataSet) != null)
        {
            const string businessDataSourceName = "业务数据";
            var dataSourceConnectionString = stiReport.Dictionary.DataSources[businessDataSourceName];
            if (dataSourceConnectionString != null)
            { //重新注册前需要移除旧的
                // Removing the old data source first keeps the report from holding a stale "业务数据"
                // source next to the new registration.
                stiReport.Dictionary.DataSources.Remove(dataSourceConnectionString);
            }
            var dataSet = reportDataSet.GetReportDataSet(report, new StringIdsInput() { Ids = ids });

            if (dataSet != null)
            {
                // Renaming the DataSet makes its registration use the same "业务数据" name the old
                // source was found under.
                dataSet.DataSetName = businessDataSourceName;
                await stiReport.RegDataAsync(dataSet);
                await stiReport.Dictionary.SynchronizeAsync();
            }
        }


        // Removing before adding replaces any stored CurUserName, so the variable always carries
        // the current user's name.
        if (stiReport.Dictionary.Variables.Contains("CurUserName"))
        {
            stiReport.Dictionary.Variables.Remove("CurUserName");
        }

        stiReport.Dictionary.Variables.Add(new StiVariable("", "CurUserName", "当前用户名", typeof(string), CurUserName, true));
        return stiReport;
    }


    /// <summary>
    /// 迭代获取实体类型里用到的类型的程序集名称，用于报表动态编译
    /// </summary>
    /// <param name="dataType">数据类型</param>
    /// <param name="nestedLevel">嵌套层级</param>
    /// <returns>引用程序集名称集合</returns>
    protected List<string> GetReportDataAssemblies(Type dataType, int nestedLevel)
    {
        // Collects the manifest module file name of the type and, recursively, of its property
        // types; depths 0 through 4 are walked, and the check stops at level 5.
        List<string> result = new List<string>() { dataType.Assembly.ManifestModule.Name };
        // 嵌套过层迭代停止
        if (nestedLevel > 3) return result;

        var propertyInfos = dataType.GetProperties();
        foreach (var propertyInfo in propertyInfos)
        {
            // For generic properties only the first type argument is followed, e.g. List<Line>
            // walks Line, while Dictionary<K,V> walks only K.
            var propertyType = propertyInfo.PropertyType.GenericTypeArguments.Length > 0 ? propertyInfo.PropertyType.GenericTypeArguments[0] : propertyInfo.PropertyType;
            result.AddRange(GetReportDataAssemblies(propertyType, nestedLevel + 1));
        }

        return result.Distinct().ToList();
    }

    /// <summary>
    /// 迭代处理报表对象里的数据集别名替换
    /// </summary>
    /// <param name="reportDataColAlias">数据集别名</param>
    /// <param name="businessObjects"></param>
    /// <param name="businessObjectName"></param>
    private void HandleReportDictionaryColAlias(IDictionary<string, object> reportDataColAlias, StiBusinessObjectsCollection businessObjects, string businessObjectName)
    {
        // Keys map either to a nested dictionary for a child object of that name or to an alias
        // for a column; e.g. {"Qty":"数量","Lines":{"Price":"单价"}} aliases Qty and recurses into
        // Lines. Unknown names are skipped, and a null value sets an empty alias.
        var businessObject = businessObjects[businessObjectName];
        if (businessObject == null) return;
        foreach (var oldName in reportDataColAlias.Keys)
        {
            var value = reportDataColAlias[oldName];
            var dictValue = value as IDictionary<string, object>;
            if (dictValue != null)
            {
                //下一层级
                HandleReportDictionaryColAlias(dictValue, businessObject.BusinessObjects, oldName);
            }
            else
            {
                var dataColumn = businessObject.Columns[oldName];
                if (dataColumn != null)
                {
                    dataColumn.Alias = value?.ToString() ?? "";
                }
            }
        }
    }

    /// <summary>
    /// 获取报表对象里的Guid信息
    /// </summary>
    /// <param name="businessObject">业务对象</param>
    /// <returns>Guid信息</returns>
    private IDictionary<string, object>? GetBusinessObjectGuid(StiBusinessObject businessObject)
    {
        // Builds a tree: the "Guid" key holds this object's GUID, and each child object's name
        // maps to its own nested dictionary.
        var data = new Dictionary<string, object>()
        {
            {
                nameof(StiBusinessObject.Guid),
                businessObject.Guid
            }
        };
        if (businessObject.BusinessObjects == null)
            return data;
        foreach (StiBusinessObject item in businessObject.BusinessObjects)
        {
            data[item.Name] = GetBusinessObjectGuid(item);
        }
        return data;
    }

    /// <summary>
    /// 还原报表对象里的Guid信息
    /// </summary>
    /// <param name="businessObject">业务对象</param>
    /// <param name="oldBusinessObjectGuid">旧的Guid信息</param>
    private void RestoreBusinessObjectGuid(StiBusinessObject businessObject, IDictionary<string, object> oldBusinessObjectGuid)
    {
        if (oldBusinessObjectGuid.ContainsKey(nameof(StiBusinessObject.Guid)))
        {
            // A null stored GUID is written back as an empty string.
            businessObject.Guid = oldBusinessObjectGuid[nameof(StiBusinessObject.Guid)]?.ToString() ?? "";
        }
        if (businessObject.BusinessObjects == null)
            return;
        foreach (StiBusinessObject item in businessObject.BusinessObjects)
        {
            // Children absent from the saved tree keep the GUIDs generated by the new
            // registration.
            if (oldBusinessObjectGuid.ContainsKey(item.Name))
            {
                RestoreBusinessObjectGuid(item, (IDictionary<string, object>)oldBusinessObjectGuid[item.Name]);
            }
        }
    }
    #endregion


    #region 导出PDF部分


    /// <summary>
    /// 导出单据
    /// </summary>
    /// <param name="input"></param>
    /// <returns></returns>
    [HttpPost("exportToPdf")]
    public async Task<IActionResult> ExportToPdf(SysReportTemplateExportPdfInput input)
    {
        // The stream is handed to FileStreamResult, which disposes it after writing the response.
        MemoryStream ms = new MemoryStream();
        var report = await GetReport(input.TemplateId, input.TypeofIReportData, input.Ids);


        // Rendering must finish before export; the PDF embeds images at 300 dpi, and the stream is
        // rewound so the response starts at byte zero.
        await report.RenderAsync();
        await report.ExportDocumentAsync(StiExportFormat.Pdf, ms, new StiPdfExportSettings() { ImageResolution = 300 });
        ms.Seek(0, SeekOrigin.Begin);
        // The name appends local server time, e.g. "[RT001]Invoice_20240101120000.pdf".
        return new FileStreamResult(ms, "application/octet-stream") { FileDownloadName = $"{report.ReportFile}_{DateTime.Now:yyyyMMddHHmmss}.pdf" };
    }

    /// <summary>
    /// 重新加载字体文件
    /// </summary>
    /// <returns></returns>
    [HttpGet("reloadFontFile")]
    public List<string> ReloadFontFile()
    {
        // Re-scans the fonts folder and returns the file names that were registered.
        return LoadFontFile();
    }
    #endregion

    /// <summary>
    /// 加载字体，好像多线程导报表的时候会异常，可能StiFontCollection不是线程安全的，干脆自启动加载好了
    /// </summary>
    public static List<string> LoadFontFile()
    {
        var files = new List<string>();
        // A missing folder yields an empty list; otherwise every file in it is registered with no
        // extension filter, and its name is returned.
        var fontPath = Path.Combine(AppContext.BaseDirectory, "fonts");
        if (!Directory.Exists(fontPath))
            return files;
        foreach (var file in Directory.EnumerateFiles(fontPath))
        {
            var fileName = Path.GetFileName(file);
            files.Add(fileName);
            StiFontCollection.AddFontFile(file);
        }
        return files;
    }
}
