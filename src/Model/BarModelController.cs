/*
 * Exposes HTTP endpoints for barcode models, each chosen by a model key. Schema and parameter
 * requests read straight from the model that BarModelManageService loads and caches. Every other
 * action first turns the key into a named IBarModelService, using the model's ModelServiceName,
 * and hands the work to it. The three writing actions (Build, UpdatePrintedQty and Disuse) run
 * inside a unit of work. An unknown key fails inside GetModel before any service is resolved.
 */
using System.Collections.Generic;
using Lanvirex.Core.Entity;
using Microsoft.AspNetCore.Mvc;
using Furion.DependencyInjection;
using Furion.DynamicApiController;
using Admin.NET.Core;
using Lanvirex.Application.Erp.Barcode.Dto;

namespace Lanvirex.Application.Model;

/// <summary>
/// 条码模型控制器
/// 统一管理条码的查询、打印等相关功能
/// </summary>
[ApiDescriptionSettings("默认业务分组", Name = "BarModel", Order = 100)]
public class BarModelController(IServiceProvider serviceProvider) : IDynamicApiController
{
    private IServiceProvider ServiceProvider { get; } = serviceProvider;
    /// <summary>
    /// Resolved once per controller instance and shared by every action, so all actions see the
    /// same static model cache behind it.
    /// </summary>
    private BarModelManageService BarModelManageService { get; } = serviceProvider.GetService<BarModelManageService>();
    protected INamedServiceProvider<IBarModelService> BarModelServicesProvider { get; } = serviceProvider.GetService<INamedServiceProvider<IBarModelService>>();

    /// <summary>
    /// Resolves in two steps: the model key gives the cached model record, and that record's
    /// ModelServiceName picks the named service. For example, a model whose ModelServiceName is
    /// "BarcodeQueryService" resolves to the class registered under that name.
    /// </summary>
    private IBarModelService GetBarModelService(string modelKey)
    {
        var model = BarModelManageService.GetModel(modelKey);
        return BarModelServicesProvider.GetRequiredService<ITransient>(model.ModelServiceName);
    }

    /// <summary>
    /// 获取模型模式
    /// </summary>
    /// <param name="modelKey"></param>
    /// <returns></returns>
    [HttpGet("getModelSchema")]
    public BarModelSchema GetModelSchema(string modelKey)
    {
        // No service is resolved here, so the schema can be read even for a model whose service
        // would refuse other operations.
        var model = BarModelManageService.GetModel(modelKey);
        return model.ModelSchema;
    }

    /// <summary>
    /// 获取模型参数
    /// </summary>
    /// <param name="modelKey"></param>
    /// <returns></returns>
    [HttpGet("getModelParams")]
    public BarModelParams GetModelParams(string modelKey)
    {
        var model = BarModelManageService.GetModel(modelKey);
        return model.ModelParams;
    }

    /// <summary>
    /// 获取单据数据集分页
    /// </summary>
    /// <param name="modelKey"></param>
    /// <param name="input"></param>
    /// <returns></returns>
    [HttpPost("billPage")]
    public Task<SqlSugarPagedList<Dictionary<string, object>>> BillPage(string modelKey, [FromBody] BarModelBillPageInput input)
    {
        var service = GetBarModelService(modelKey);
        // The model key is passed on as well, so one service class can serve several models and
        // filter by key.
        return service.BillPage(modelKey, input);
    }

    /// <summary>
    /// 获取条码分页
    /// </summary>
    /// <param name="modelKey"></param>
    /// <param name="input"></param>
    /// <returns></returns>
    [HttpPost("barcodePage")]
    public Task<SqlSugarPagedList<Dictionary<string, object>>> BarcodePage(string modelKey, [FromBody] BarModelBarcodePageInput input)
    {
        var service = GetBarModelService(modelKey);
        return service.BarcodePage(modelKey, input);
    }

    /// <summary>
    /// 生成条码
    /// </summary>
    /// <param name="modelKey">模型key</param>
    /// <param name="input">条码生成请求参数</param>
    /// <returns></returns>
    [HttpPost("newBarcode")]
    public Task<List<BarBarcode>> NewBarcode(string modelKey, [FromBody] ErpNewBarcodeInput input)
    {
        var service = GetBarModelService(modelKey);
        return service.NewBarcode(modelKey, input);
    }

    /// <summary>
    /// 建单reportData数据集
    /// </summary>
    /// <param name="modelKey"></param>
    /// <param name="input"></param>
    /// <returns></returns>
    [HttpPost("build")]
    [UnitOfWork]
    public Task<long> Build(string modelKey, BarModelBuildInput input)
    {
        var service = GetBarModelService(modelKey);
        // The [UnitOfWork] attribute groups the service's database writes so they commit or roll
        // back together.
        return service.Build(modelKey, input);
    }

    /// <summary>
    /// 更新条码已打印数量
    /// </summary>
    /// <param name="modelKey"></param>
    /// <param name="input"></param>
    /// <returns></returns>
    [HttpPost("updatePrintedQty")]
    [UnitOfWork]
    public Task UpdatePrintedQty(string modelKey, BarModelUpdatePrintedQtyInput input)
    {
        var service = GetBarModelService(modelKey);
        // Here the key only picks the service; the input alone tells the service which barcodes to
        // update.
        return service.UpdatePrintedQty(input);
    }

    /// <summary>
    /// 条码作废
    /// </summary>
    /// <param name="modelKey"></param>
    /// <param name="input"></param>
    /// <returns></returns>
    [HttpPost("disuse")]
    [UnitOfWork]
    public Task Disuse(string modelKey, BarModelDisuseInput input)
    {
        var service = GetBarModelService(modelKey);
        return service.Disuse(input);
    }
}
