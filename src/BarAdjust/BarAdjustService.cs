/*
 * Undoes the barcode movements recorded against one bill number. GetBarAdjustInfo finds every
 * barcode with a log targeting the bill and checks that each barcode's newest unreversed log is
 * one for this bill. It returns those logs with their barcode rows. QueryBarAdjust2BillNo shows
 * them. SubmitBarAdjust2BillNo puts each barcode back to the log's source location, quantity and
 * stock flags, writes a mirrored BarAdjust2 log, and adds a BarAdjustLog row pointing at the
 * original log so later calls treat it as reversed.
 */
using Admin.NET.Core;
using Admin.NET.Core.Service;
using Furion.DatabaseAccessor;
using Furion.DependencyInjection;
using Furion.DynamicApiController;
using Furion.FriendlyException;
using Mapster;
using Microsoft.AspNetCore.Mvc;
using Lanvirex.Application.Adapter;
using Lanvirex.Application.BarAdjust.Dto;
using Lanvirex.Application.ErrorCodes;
using Lanvirex.Core;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;
using SqlSugar;
using System.Linq.Expressions;
using Yitter.IdGenerator;

namespace Lanvirex.Application.BarAdjust;

/// <summary>
/// 条码调整单服务
/// </summary>
[ApiDescriptionSettings("默认业务分组", Name = "BarAdjust", Order = 100)]
public class BarAdjustService : IDynamicApiController, ITransient
{
    /// <summary>
    /// 条码记录表
    /// </summary>
    protected SqlSugarRepository<BarBarcodeLog> BarcodeLogRep { get; }

    /// <summary>
    /// 条码主表
    /// </summary>
    protected SqlSugarRepository<BarBarcode> BarcodeRep { get; }

    /// <summary>
    /// 条码调整记录
    /// </summary>
    protected SqlSugarRepository<BarAdjustLog> BarAdjustLogRep { get; }

    /// <summary>
    /// 用户管理
    /// </summary>
    protected UserManager UserManager { get; }

    /// <summary>
    /// 构造函数
    /// </summary>
    /// <param name="barcodeLogRep"></param>
    /// <param name="barcodeRep"></param>
    /// <param name="barAdjustLogRep"></param>
    /// <param name="userManager"></param>
    public BarAdjustService(
        SqlSugarRepository<BarBarcodeLog> barcodeLogRep,
        SqlSugarRepository<BarBarcode> barcodeRep,
        SqlSugarRepository<BarAdjustLog> barAdjustLogRep,
        UserManager userManager)
    {
        BarcodeLogRep = barcodeLogRep;
        BarcodeRep = barcodeRep;
        BarAdjustLogRep = barAdjustLogRep;
        UserManager = userManager;
    }

    /// <summary>
    /// 获取批次调整记录
    /// </summary>
    /// <param name="input"></param>
    /// <returns></returns>
    [HttpPost("queryBarAdjust2BillNo")]
    public async Task<SqlSugarPagedList<BarBarcodeLog>> QueryBarAdjust2BillNo(
        [FromBody] BarAdjust2BillNoInput input)
    {
        // All logs come back as a single page, page 1 with size int.MaxValue.
        var adjustInfo = await GetBarAdjustInfo(input.BillNo);

        // 返回条码记录
        return adjustInfo.BarBarCcodeLogs.ToPagedList(1, int.MaxValue);
    }

    /// <summary>
    /// 提交批次调整记录
    /// </summary>
    /// <param name="input"></param>
    /// <returns></returns>
    [HttpPost("submitBarAdjust2BillNo")]
    [UnitOfWork]
    public async Task<bool> SubmitBarAdjust2BillNo(
        [FromBody] BarAdjust2BillNoInput input)
    {
        // The UnitOfWork attribute runs this action in one transaction, so barcode updates and new
        // log rows commit or roll back together; the checks run again here so a submit does not
        // depend on an earlier query.
        var adjustInfo = await GetBarAdjustInfo(input.BillNo);

        // 回退库存条码
        foreach (var bar in adjustInfo.BarBarcodes)
        {
            // Each barcode was loaded from the ids of these logs, so a matching log exists for it.
            var log = adjustInfo.BarBarCcodeLogs.First(r => r.BarcodeId == bar.Id);
            bar.StockId = log.SourceStockId;
            bar.StockNumber = log.SourceStockNumber;
            bar.StockName = log.SourceStockName;
            bar.StockLocId = log.SourceStockLocId;
            bar.StockLocNumber = log.SourceStockLocNumber;
            bar.StockLocName = log.SourceStockLocName;
            bar.Qty = log.OriginQty;
            bar.IsInStock = log.IsInStockOrigin;
            bar.IsOnceInStock = log.IsOnceInStockOrigin;
            await BarcodeRep.UpdateAsync(bar);
        }

        // 回退条码记录
        foreach (var log in adjustInfo.BarBarCcodeLogs)
        {
            // 生成反向记录
            var logNew = log.Adapt<BarBarcodeLog>();
            // Adapt copies every field, including TargetBillNo and Barcode, from the original; the
            // lines below give it a new id and creator, mark it BarAdjust2 so GetBarAdjustInfo
            // ignores it, and swap source and target.
            logNew.Id = YitIdHelper.NextId();
            logNew.CreateTime = DateTime.Now;
            logNew.CreateUserId = UserManager.UserId;
            logNew.CreateUserName = UserManager.Account;
            logNew.TenantId = UserManager.TenantId;
            logNew.OpType = BarOpType.BarAdjust2;
            logNew.SourceStockId = log.TargetStockId;
            logNew.SourceStockNumber = log.TargetStockNumber;
            logNew.SourceStockName = log.TargetStockName;
            logNew.SourceStockLocId = log.TargetStockLocId;
            logNew.SourceStockLocNumber = log.TargetStockLocNumber;
            logNew.SourceStockLocName = log.TargetStockLocName;
            logNew.TargetStockId = log.SourceStockId;
            logNew.TargetStockNumber = log.SourceStockNumber;
            logNew.TargetStockName = log.SourceStockName;
            logNew.TargetStockLocId = log.SourceStockLocId;
            logNew.TargetStockLocNumber = log.SourceStockLocNumber;
            logNew.TargetStockLocName = log.SourceStockLocName;
            // Quantities swap too: an original with OriginQty 5 and OpQty 8 yields a reversal with
            // OriginQty 8 and OpQty 5; the in-stock flags swap the same way.
            logNew.OriginQty = log.OpQty;
            logNew.OpQty = log.OriginQty;
            logNew.IsInStockOrigin = log.IsInStock;
            logNew.IsInStock = log.IsInStockOrigin;
            logNew.IsOnceInStockOrigin = log.IsOnceInStock;
            logNew.IsOnceInStock = log.IsOnceInStockOrigin;
            await BarcodeLogRep.InsertAsync(logNew);

            // Linking the original log's Id here puts it in the adjusted list, so the next lookup
            // moves on to that barcode's previous log.
            var adjust = new BarAdjustLog
            {
                BarcodeId = log.BarcodeId,
                BarcodeLogId = log.Id,
                Barcode = log.Barcode,
                BillNo = log.TargetBillNo
            };

            await BarAdjustLogRep.InsertAsync(adjust);
        }

        return true;
    }

    /// <summary>
    /// 获取单据调整信息
    /// </summary>
    /// <param name="barcode"></param>
    /// <returns></returns>
    private async Task<BarAdjustInfo> GetBarAdjustInfo(string barcode)
    {
        // The parameter holds the bill number and is compared to TargetBillNo; null or empty
        // throws BarAdjust1004.
        if (string.IsNullOrEmpty(barcode))
        {
            throw Oops.Bah(BarErrorCode.BarAdjust1004);
        }

        // 获取所有条码ID
        var barIds = await BarcodeLogRep.AsQueryable()
            .Where(r => r.TargetBillNo.Equals(barcode))
            .Select(r => r.BarcodeId)
            .Distinct()
            .ToListAsync();
        // No log targets this bill, so BarAdjust1001 is raised with the bill number.
        if (barIds.Count <= 0)
        {
            throw Oops.Bah(BarErrorCode.BarAdjust1001, barcode);
        }

        // Loads every movement of these barcodes, not only this bill's, so the newest one per
        // barcode can be found.
        var allLogsQueryable = BarcodeLogRep.AsQueryable()
            .Where(r => barIds.Contains(r.BarcodeId) && r.OpType != BarOpType.BarAdjust2) //排除条码调整记录，避免影响判断
            .OrderBy(r => r.BarcodeId)
            .OrderBy(r => r.CreateTime);

        //已调整条码记录
        var adjusts = await BarcodeLogRep.AsQueryable()
            .InnerJoin<BarAdjustLog>((u, v) => u.Id == v.BarcodeLogId)
            .Where((u, v) => barIds.Contains(u.BarcodeId) && u.OpType != BarOpType.BarAdjust2) //排除条码调整记录，避免影响判断
            .OrderBy((u, v) => u.BarcodeId)
            .Select((u, v) => u.Id)
            .ToListAsync();

        var lastLogs = await allLogsQueryable.ToListAsync();
        // Logs are grouped by barcode id so each barcode's history can be checked on its own.
        var checkDic = new Dictionary<long, List<BarBarcodeLog>>();
        foreach (var log in lastLogs)
        {
            if (!checkDic.ContainsKey(log.BarcodeId))
            {
                checkDic.Add(log.BarcodeId, new List<BarBarcodeLog>());
            }

            checkDic[log.BarcodeId].Add(log);
        }

        List<string> errors = new List<string>();
        var updateLogs = new List<BarBarcodeLog>();
        foreach (var bid in barIds)
        {
            // A barcode whose only logs are BarAdjust2 reversals has no entry and is reported with
            // BarAdjust1000.
            if (!checkDic.ContainsKey(bid))
            {
                errors.Add(Oops.Bah(BarErrorCode.BarAdjust1000, bid).Message);
                continue;
            }

            //按创建时间倒序寻找未调整条码记录
            var barcodelog = checkDic[bid]
                .Where(r => !adjusts.Contains(r.Id))
                .OrderByDescending(r => r.CreateTime)
                .FirstOrDefault();
            // Every log of this barcode is already linked to an adjustment, so nothing is left to
            // undo (BarAdjust1002).
            if (barcodelog == null)
            {
                errors.Add(Oops.Bah(BarErrorCode.BarAdjust1002, checkDic[bid][0].Barcode).Message);
                continue;
            }

            // Movements must be undone newest first: if a barcode went to bill X at 9:00 and bill
            // Y at 10:00, reversing X fails with BarAdjust1003 until Y's log has been reversed.
            if (!barcodelog.TargetBillNo.Equals(barcode))
            {
                errors.Add(Oops.Bah(BarErrorCode.BarAdjust1003, barcodelog.Barcode, barcodelog.TargetBillNo).Message);
                continue;
            }

            updateLogs.Add(barcodelog);
        }

        // Errors for all barcodes are gathered first and thrown as one message, one per line, so
        // the caller sees every blocking barcode at once.
        if (errors.Count > 0)
        {
            throw Oops.Bah(string.Join(Environment.NewLine, errors));
        }

        //获取条码主记录
        var barcodeIds = updateLogs.Select(r => r.BarcodeId);
        // Barcode rows are loaded only for barcodes that passed, which after the error check means
        // all of them.
        var barcodes = await BarcodeRep.AsQueryable()
            .Where(r => barcodeIds.Contains(r.Id))
            .ToListAsync();

        return new BarAdjustInfo
        {
            BarBarcodes = barcodes,
            BarBarCcodeLogs = updateLogs,
        };
    }
}
