/*
 * Serves the cell-binding station's endpoints by forwarding most calls to a
 * PrdBindMaterialBarcodeService instance that this class builds for itself. Only raw-material
 * validation reads this class's own PrdCellBindRecord repository. That check first confirms the
 * barcode exists through the binding service, then loads the newest record and compares its grade.
 * FinishWork sets this class's FuncKey on the input before forwarding it. QueryDispatchList
 * converts the paged result into a different item type.
 */
using Admin.NET.Core;
using Furion.DynamicApiController;
using Furion.FriendlyException;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;
using Lanvirex.Core.Entity;
using SqlSugar;

namespace Lanvirex.Application;

/// <summary>
/// 工单绑定服务
/// 根据原料包装条形码查询工单信息
/// </summary>
[ApiDescriptionSettings("默认业务分组", Name = "PrdCellBind", Order = 100)]
public class PrdCellBindService : IDynamicApiController
{
    /// <summary>
    /// FinishWork writes this value into every input, replacing whatever FuncKey the caller sent.
    /// </summary>
    private const string FuncKey = "prdCellBind"; // 电芯绑定检测工序的功能标识
    private readonly SqlSugarRepository<PrdCellBindRecord> _cellBindRecordRep; // 电芯绑定记录仓储
    private readonly PrdBindMaterialBarcodeService _bindMaterialBarcodeService; // 绑定服务

    public PrdCellBindService(IServiceProvider serviceProvider, UserManager userManager)
    {
        _cellBindRecordRep = serviceProvider.GetService<SqlSugarRepository<PrdCellBindRecord>>();
        // The binding service is created with new rather than resolved from the container, so it
        // receives the same provider and user manager, and each PrdCellBindService instance owns
        // its own copy.
        _bindMaterialBarcodeService = new PrdBindMaterialBarcodeService(serviceProvider, userManager);
    }

    /// <summary>
    /// 获取默认人员
    /// </summary>
    public async Task<BdEmployee> GetDefaultReportEmployee()
    {
        return await _bindMaterialBarcodeService.GetDefaultReportEmployee();
    }

    /// <summary>
    /// 判断扫描的条码是否是合法的工号
    /// </summary>
    /// <param name="scanCode"></param>
    /// <returns></returns>
    public async Task<PrdOperReportDeskScanEmpOutput> IsScanEmp(string scanCode)
    {
        return await _bindMaterialBarcodeService.IsScanEmp(scanCode);
    }

    /// <summary>
    /// 检查原料条码是否存在
    /// </summary>
    [HttpGet("checkRawMaterialBarcode")]
    public async Task<bool> CheckRawMaterialBarcode(string scanCode)
    {
        return await _bindMaterialBarcodeService.CheckRawMaterialBarcode(scanCode);
    }

    /// <summary>
    /// 校验原料条码状态与品级
    /// </summary>
    /// <param name="scanCode">原料SN</param>
    /// <param name="currentGrade">当前扫描条码品级</param>
    [HttpGet("validateRawMaterialBarcode")]
    public async Task<PrdCellBindRawMaterialBarcodeCheckOutput> ValidateRawMaterialBarcode(string scanCode, string currentGrade = null)
    {
        // A null, empty or whitespace-only value is rejected before trimming, so " " fails here
        // rather than at the existence check.
        if (string.IsNullOrWhiteSpace(scanCode))
        {
            throw Oops.Bah("原料SN不能为空");
        }

        // The trimmed value is used for the existence check, the record query, every error message
        // and the returned ScanCode.
        scanCode = scanCode.Trim();
        if (!await _bindMaterialBarcodeService.CheckRawMaterialBarcode(scanCode))
        {
            throw Oops.Bah($"原料SN[{scanCode}]不存在");
        }

        // Non-deleted records for this SN are sorted by CreateTime and then Id, both descending,
        // so the newest record comes first and Id settles ties between records with the same
        // timestamp.
        var rawMaterialRecord = await _cellBindRecordRep.AsQueryable()
            .Where(x => x.Sn == scanCode && !x.IsDelete)
            .OrderByDescending(x => x.CreateTime)
            .OrderByDescending(x => x.Id)
            .FirstAsync();
        if (rawMaterialRecord == null)
        {
            throw Oops.Bah($"原料SN[{scanCode}]未找到最新检测记录");
        }

        // A record without a grade cannot be compared or returned as a valid grade, so it is
        // rejected even when the caller passes no currentGrade.
        if (string.IsNullOrWhiteSpace(rawMaterialRecord.Grade))
        {
            throw Oops.Bah($"原料SN[{scanCode}]最新检测记录未维护品级");
        }

        // The comparison runs only when currentGrade is supplied, and both sides are trimmed and
        // compared case-insensitively. For example, "a " against a stored "A" passes, while "A"
        // against "B" throws.
        if (!string.IsNullOrWhiteSpace(currentGrade) && !string.Equals(currentGrade.Trim(), rawMaterialRecord.Grade.Trim(), StringComparison.OrdinalIgnoreCase))
        {
            throw Oops.Bah($"品级不一致，不允许绑定");
        }

        // Grade is returned as stored, without trimming, although the comparison above used
        // trimmed values.
        return new PrdCellBindRawMaterialBarcodeCheckOutput
        {
            ScanCode = scanCode,
            Grade = rawMaterialRecord.Grade,
            Result = rawMaterialRecord.Result,
            BatchCode = rawMaterialRecord.BatchCode,
            TestDate = rawMaterialRecord.TestDate
        };
    }

    /// <summary>
    /// 根据扫描的条码查询本机在做工单对应可用的工序列表(通过此方法判断产品是否需要扫描原材料)
    /// </summary>
    public async Task<PrdOperReportDeskMiOperInfo> QueryOperList(string scanCode)
    {
        return await _bindMaterialBarcodeService.QueryOperList(scanCode);
    }

    /// <summary>
    /// 根据扫描的条码查询可报工的工单信息
    /// </summary>
    /// <param name="scanCode">扫描的条码</param>
    /// <returns>工单信息</returns>
    [HttpGet("queryFinishBySn")]
    public async Task<PrdBindMaterialBarcodeDispatchInfo> QueryFinishBySn(string scanCode)
    {
        return await _bindMaterialBarcodeService.QueryFinishBySn(scanCode);
    }

    /// <summary>
    /// 分页查询可选工单列表
    /// </summary>
    [HttpPost("queryDispatchList")]
    public async Task<SqlSugarPagedList<PrdOperReportDeskDispatchInfo>> QueryDispatchList(PrdOperReportDeskQueryDispatchListInput input)
    {
        var pagedResult = await _bindMaterialBarcodeService.QueryDispatchList(input);
        // The binding service pages PrdBindMaterialBarcodeDispatchInfo items, while this endpoint
        // exposes PrdOperReportDeskDispatchInfo.
        return ConvertDispatchPagedList(pagedResult);
    }

    /// <summary>
    /// 执行报工操作，完成工单并更新相关状态
    /// </summary>
    [HttpPost("finishWork")]
    public async Task<string> FinishWork(PrdBindMaterialBarcodeFinishWorkInput input)
    {
        input.FuncKey = FuncKey;
        return await _bindMaterialBarcodeService.FinishWork(input);
    }

    [HttpPost("startWork")]
    public async Task<string> StartWork(PrdOperReportDeskStartWorkInput input)
    {
        return await _bindMaterialBarcodeService.StartWork(input);
    }

    /// <summary>
    /// The paging metadata is copied unchanged. A null Items becomes an empty list. Cast throws
    /// InvalidCastException at runtime if any item is not actually a PrdOperReportDeskDispatchInfo.
    /// </summary>
    private static SqlSugarPagedList<PrdOperReportDeskDispatchInfo> ConvertDispatchPagedList(
        SqlSugarPagedList<PrdBindMaterialBarcodeDispatchInfo> pagedResult)
    {
        return new SqlSugarPagedList<PrdOperReportDeskDispatchInfo>
        {
            Page = pagedResult.Page,
            PageSize = pagedResult.PageSize,
            Total = pagedResult.Total,
            TotalPages = pagedResult.TotalPages,
            HasPrevPage = pagedResult.HasPrevPage,
            HasNextPage = pagedResult.HasNextPage,
            Items = pagedResult.Items?.Cast<PrdOperReportDeskDispatchInfo>().ToList() ?? new List<PrdOperReportDeskDispatchInfo>()
        };
    }
}

public class PrdCellBindRawMaterialBarcodeCheckOutput
{
    /// <summary>
    /// 原料SN
    /// </summary>
    public string ScanCode { get; set; }
 
     /// <summary>
     /// 品级
     /// </summary>
     public string Grade { get; set; }
     
     /// <summary>
     /// 测试结果
     /// </summary>
     public string Result { get; set; }
     
     /// <summary>
     /// 批次码
     /// </summary>
     public string BatchCode { get; set; }
     
     /// <summary>
     /// 检测时间
     /// </summary>
     public string TestDate { get; set; }
}
