/*
 * Serves line-side return bills as a dynamic API on top of the shared bill service. Before a bill
 * is added, it fills in the creator from the current user when none is set. Paging joins each bill
 * to its entries, materials and barcodes, and adds only the filters the input supplies. Barcode
 * rows are also limited by warehouse, area and owner filters. The updatePrinted endpoint stamps
 * bills as printed. The after-add, before-delete and report hooks only call the base behavior.
 */
using System;
using System.Threading.Tasks;
using Admin.NET.Core;
using Admin.NET.Core.Service;
using Furion.DynamicApiController;
using Furion.DependencyInjection;
using Microsoft.AspNetCore.Authorization;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;
using Microsoft.AspNetCore.Mvc;
using System.Collections.Generic;
using SqlSugar;

namespace Lanvirex.Application;

/// <summary>
/// 线边退料单服务
/// </summary>
[ApiDescriptionSettings("默认业务分组", Name = "StkReturnLineSide", Order = 100)]
public class StkReturnLineSideService : StkBaseBillService<StkReturnLineSide,StkReturnLineSideInput,Dictionary<string,object>>, IDynamicApiController, ITransient
{
    /// <summary>
    /// Supplies the user id and real name used for creator and print stamps.
    /// </summary>
    private readonly UserManager _userManager;

    /// <summary>
    /// 初始化一个<see cref="StkReturnLineSideService"/>类型的新实例
    /// </summary>
    public StkReturnLineSideService(IServiceProvider serviceProvider,
        SqlSugarRepository<StkReturnLineSide> rep,
        UserManager userManager)
    : base(serviceProvider, rep)
    {
        _userManager = userManager;
    }

    /// <summary>
    /// 增加
    /// </summary>
    /// <param name="input"></param>
    /// <returns></returns>
    [NonAction]
    public override Task<long> AddAsync(StkReturnLineSide input)
    {
        // NonAction keeps this off the HTTP API; in-process callers still get the base add.
        return base.AddAsync(input);
    }

    protected override void OnBeforeAdd(StkReturnLineSide entity)
    {
        // The creator is filled only when CreateUserId is empty, so a creator set by the caller is
        // kept as given.
        if (!entity.CreateUserId.HasValue)
        {
            // 通过拦截增加用户信息
            entity.CreateUserId = _userManager.UserId;
            entity.CreateUserName = _userManager.RealName;
        }
        // The base hook runs after the creator fields are stamped.
        base.OnBeforeAdd(entity);
    }

    /// <summary>
    /// 查询
    /// </summary>
    /// <param name="input"></param>
    /// <returns></returns>
    [HttpPost("page")]
    public override async Task<SqlSugarPagedList<Dictionary<string, object>>> PageAsync(StkReturnLineSideInput input)
    {
        // The warehouse, area and owner filters are registered on BdBarcode through this context.
        // The query below is run through it, so barcode rows are restricted by those filters.
        var db = Rep.Context
            .AddWarehouseFilter<BdBarcode>(ServiceProvider, u => u.WarehouseId)
            .AddWhAreaFilter<BdBarcode>(ServiceProvider, u => u.WhAreaId)
            .AddOwnerFilter<BdBarcode>(ServiceProvider, u => u.OwnerId);
        // Text filters do substring matches with Contains, and each one applies only when its
        // input is non-empty. Both date bounds are inclusive on CreateTime. Asking for 未打印 also
        // matches bills whose IsPrinted is null. Qty in the result is the barcode's quantity, not
        // the entry's.
        var query = Rep.AsQueryable()
      .LeftJoin<StkReturnLineSideEntry>((a, b) => b.Id == a.Id)
      .LeftJoin<BdMaterial>((a, b, c) => c.Id == b.MaterialId)
      .LeftJoin<BdBarcode>((a, b, c, d) => d.Id == b.BarcodeId)
      .WhereIF(!string.IsNullOrEmpty(input.MaterialNumber), (a, b, c, d) => c.Number.Contains(input.MaterialNumber))
      .WhereIF(input.DocumentStatus.HasValue, (a, b, c, d) => a.DocumentStatus == input.DocumentStatus)
      .WhereIF(!string.IsNullOrEmpty(input.Barcode), (a, b, c, d) => d.Barcode.Contains(input.Barcode))
      .WhereIF(!string.IsNullOrEmpty(input.BatchNo), (a, b, c, d) => b.BatchNo.Contains(input.BatchNo))
      .WhereIF(!string.IsNullOrEmpty(input.Memo), (a, b, c, d) => a.Memo.Contains(input.Memo))
      .WhereIF(!string.IsNullOrEmpty(input.EntryMemo), (a, b, c, d) => b.EntryMemo.Contains(input.EntryMemo))
      .WhereIF(input.IsPrinted != null, (a, b, c, d) => a.IsPrinted == input.IsPrinted || (a.IsPrinted == null && input.IsPrinted == PrintStatus.未打印))
      .WhereIF(input.DateBegin != null, (a, b, c, d) => a.CreateTime >= input.DateBegin)
      .WhereIF(input.DateEnd != null, (a, b, c, d) => a.CreateTime <= input.DateEnd)
      .Select<object>((a, b, c, d) => new
      {
          a.Id,
          a.BillNo,
          a.CreateTime,
          a.CreateUserName,
          a.Memo,
          MaterialNumber = c.Number,
          MaterialName = c.Name,
          Barcode = d.Barcode,
          a.DocumentStatus,
          d.Qty,
          a.IsPrinted,
          a.PrintTime,
          a.PrintUser,
          c.Specification,
          b.BatchNo,
          b.EntryMemo,
      });
        // OrderBuilder takes its sort from the paging input, and then Page and PageSize pick the
        // slice.
        var data = await db.Queryable(query)
       .OrderBuilder(input)
       .ToPagedListAsync(input.Page, input.PageSize);
        return data;
    }

    /// <summary>
    /// 增加后事件
    /// </summary>
    /// <param name="entity"></param>
    protected override void OnAfterAdd(StkReturnLineSide entity)
    {
        // Only delegates to the base after-add behavior.
        base.OnAfterAdd(entity);
    }

    /// <summary>
    /// 删除前事件
    /// </summary>
    /// <param name="entity"></param>
    protected override void OnBeforeDelete(StkReturnLineSide entity)
    {
        // Only delegates to the base before-delete behavior.
        base.OnBeforeDelete(entity);
    }

    /// <summary>
    /// 查询报表数据后
    /// </summary>
    /// <param name="result"></param>
    protected override void OnAfterQueryReportData(List<StkReturnLineSide> result)
    {
        // Only delegates to the base report post-processing.
        base.OnAfterQueryReportData(result);
    }

    /// <summary>
    /// 打印标识
    /// <param name="input"></param>
    /// </summary>
    [HttpPost("updatePrinted")]
    public async Task UpdatePrinted(IdsInput input)
    {
        // Runs one update statement on every bill whose Id is in input.Ids. It sets the printed
        // flag, the local server time and the current user's real name. Ids with no match change
        // nothing, and reprinting overwrites the earlier time and user.
        await Rep.AsUpdateable()
                        .SetColumns(u => new StkReturnLineSide()
                        {
                            IsPrinted = PrintStatus.已打印,
                            PrintTime = DateTime.Now,
                            PrintUser = _userManager.RealName
                        })
                        .Where(u => input.Ids.Contains(u.Id))
                        .ExecuteCommandAsync();
    }

}
