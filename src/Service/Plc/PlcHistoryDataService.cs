/*
 * Stores snapshots of other services' paged results as history rows, and lists and deletes those
 * rows. AddAsync looks up a service by DataType through a factory delegate and reads the input DTO
 * type from that service's generic base class. It then builds an input asking for page 1 of 5000
 * rows, calls PageAsync by reflection and inserts the serialized result. PageAsync queries the
 * stored rows without loading their JSON payloads.
 */
using Admin.NET.Core;
using OpcDemo.Dto;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Entity.Plc;
using Furion.DependencyInjection;
using Furion.DynamicApiController;
using Newtonsoft.Json;
using Furion;
using Furion.FriendlyException;
using Microsoft.Extensions.Logging;
using Microsoft.AspNetCore.Mvc;
using SqlSugar;
using System;
using System.Reflection;
using System.Threading.Tasks;

namespace Lanvirex.Application.Service.Plc;

/// <summary>
/// DCS Plc历史数据服务
/// </summary>
[ApiDescriptionSettings("OpcUa服务", Name = "PlcHistoryData", Order = 100)]
public class PlcHistoryDataService : IDynamicApiController, ITransient
{
    private readonly ILogger<OpcUaService> _logger;

    /// <summary>
    /// 服务提供器
    /// </summary>
    IServiceProvider ServiceProvider { get; set; }

    /// <summary>
    /// 仓储
    /// </summary>
    SqlSugarRepository<PlcHistoryData> Rep { get; set; }

    /// <summary>
    /// 构造函数
    /// </summary>
    public PlcHistoryDataService(IServiceProvider serviceProvider)
    {
        this.ServiceProvider = serviceProvider;
        // The logger uses the OpcUaService category and, like the repository, is resolved from the
        // passed provider instead of being injected.
        this._logger = App.GetService<ILogger<OpcUaService>>(ServiceProvider);
        this.Rep = App.GetService<SqlSugarRepository<PlcHistoryData>>(this.ServiceProvider);
    }

    /// <summary>
    /// 查询Plc历史数据
    /// </summary>
    /// <param name="input"></param>
    /// <returns></returns>
    [HttpPost("page")]
    public async Task<SqlSugarPagedList<PlcHistoryData>> PageAsync(PlcHistoryDataPageInput input)
    {
        // The Data column is left out so paging never loads the stored JSON. Each filter applies
        // only when its input is set, both time bounds are inclusive, and rows come back newest
        // first.
        var query = Rep.Change<PlcHistoryData>().AsQueryable()
                .IgnoreColumns(r => r.Data)
                .WhereIF(input.CreateTimeBegin.HasValue, r => r.CreateTime >= input.CreateTimeBegin)
                .WhereIF(input.CreateTimeEnd.HasValue, r => r.CreateTime <= input.CreateTimeEnd)
                .WhereIF(!string.IsNullOrEmpty(input.DataType), r => r.DataType.Equals(input.DataType))
                .OrderBy(r => r.CreateTime, OrderByType.Desc);

        return await query.ToPagedListAsync(input.Page, input.PageSize);
    }

    /// <summary>
    /// 添加Opc Plc历史数据
    /// </summary>
    [HttpPost("add")]
    public async Task AddAsync(PlcHistoryDataAddInput input)
    {
        // 获取OPC数据服务实例
        var serviceType = App.GetService<Func<string, ITransient, object>>(ServiceProvider)(input.DataType, null);
        // The factory yields null for an unknown DataType, which becomes a friendly error.
        if (serviceType == null)
        {
            throw Oops.Bah("未找到服务: " + input.DataType);
        }

        // 获取服务类型的泛型参数
        var serviceClassType = serviceType.GetType();
        var baseType = serviceClassType.BaseType;
        // If the base type is not generic or has fewer than two type arguments, the method returns
        // without inserting anything and without any error.
        if (baseType != null && baseType.IsGenericType)
        {
            var genericArgs = baseType.GetGenericArguments();
            if (genericArgs.Length >= 2)
            {
                // The first generic argument is taken as the paging input type; the second is only
                // logged.
                var inputType = genericArgs[0];
                var outputType = genericArgs[1];

                _logger.LogInformation($"服务类型: {serviceClassType.Name}, 输入类型: {inputType.Name}, 输出类型: {outputType.Name}");

                // 创建输入类型的实例
                var inputInstance = Activator.CreateInstance(inputType);
                if (inputInstance == null)
                {
                    throw Oops.Bah("无法创建输入类型实例: " + inputType.Name);
                }

                // 设置分页参数
                var pageProperty = inputInstance.GetType().GetProperty("Page");
                if (pageProperty != null)
                {
                    // The value is a boxed int, so a Page property of another type makes SetValue
                    // throw. Missing properties are skipped, leaving their defaults.
                    pageProperty.SetValue(inputInstance, 1);
                }
                var pageSizeProperty = inputInstance.GetType().GetProperty("PageSize");
                if (pageSizeProperty != null)
                {
                    // With page 1 and size 5000, a snapshot holds at most the first 5000 rows.
                    pageSizeProperty.SetValue(inputInstance, 5000);
                }

                // 调用PageAsync方法获取数据
                var pageMethod = serviceClassType.GetMethod("PageAsync");
                if (pageMethod != null)
                {
                    // If PageAsync does not return a Task, the cast gives null and nothing is
                    // saved.
                    var taskResult = pageMethod.Invoke(serviceType, new object[] { inputInstance }) as Task;
                    if (taskResult != null)
                    {
                        await taskResult;

                        // 获取Task的Result属性值
                        var result = taskResult.GetType().GetProperty("Result")?.GetValue(taskResult);

                        // 处理返回结果
                        var history = new PlcHistoryData
                        {
                            DataType = input.DataType,
                            Data = JsonConvert.SerializeObject(result)
                        };

                        await Rep.InsertAsync(history);
                    }
                }
            }
        }
    }

    /// <summary>
    /// 删除Opc Plc历史数据
    /// </summary>
    /// <returns></returns>
    [HttpPost("delete")]
    public async Task DeleteAsync(IdInput input)
    {
        var dcsPlcHistory = await Rep.GetFirstAsync(r => r.Id == input.Id);

        // A missing id throws instead of deleting silently.
        if (dcsPlcHistory == null)
        {
            throw Oops.Bah($"找不到历史数据: {input.Id}");
        }

        await Rep.DeleteAsync(dcsPlcHistory);
    }
}
