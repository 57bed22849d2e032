/*
 * Serves two paged spot-check queries over one tenant database connection: one over daily records
 * and one over per-step log records. Each endpoint builds a SqlSugar query from the shared input
 * type, adds a filter only for each criterion the caller set, and projects selected columns. It
 * then wraps that projection so that sorting and paging run over it.
 */
#region

using Admin.NET.Core;

using Magicodes.ExporterAndImporter.Core;
using Magicodes.ExporterAndImporter.Excel;

using Mapster;

using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;

using Lanvirex.Application.Proj.ZfReport;
using Lanvirex.Application.Proj.ZfReport.Dto;
using Lanvirex.Core.Entity.Lannolia;
using System.IO.Compression;
#endregion
namespace Lanvirex.Application.Proj.ZfReport;


[ApiDescriptionSettings("示例客户设备点检记录", Name = "ProjZfSpotCheckReport", Order = 100)]
public class ProjZfSpotCheckReportService : IDynamicApiController
{
    /// <summary>
    /// 导入器服务
    /// </summary>
    private IServiceProvider ServiceProvider { get; set; }

    /// <summary>
    /// 依赖注入
    /// </summary>
    /// <param name="serviceProvider"></param>
    public ProjZfSpotCheckReportService(IServiceProvider serviceProvider)
    {
        // The stored provider is what both endpoints pass to App.GetService to resolve the
        // SqlSugar client on each call.
        this.ServiceProvider = serviceProvider;
    }


    /// <summary>
    /// 点检记录（每天点检记录）
    /// </summary>
    /// <param name="input"></param>
    /// <returns></returns>
    [HttpPost("zfReportPage")]
    public async Task<SqlSugarPagedList<dynamic>> ZfReportPage(ZfSpotCheckReportPageInput input)
    {
      var connectionTableName = App.GetConfig<string>("MesDeviceConnectionTableName");
        // GetConnectionScope picks the tenant connection by this fixed id, so this query reads
        // that database rather than the default one.
        var db = App.GetService<ISqlSugarClient>(ServiceProvider).AsTenant().GetConnectionScope("1300000000003");
        // Each WhereIF is skipped when its input is null or empty, so an empty input returns every
        // record. Date, Equipment and Status match exactly. PartNumber and Barcodes match as
        // substrings through Contains. The CreateTime range is inclusive at both ends: a begin of
        // 08:00 and an end of 17:00 keep a row created at exactly 17:00.
        ISugarQueryable<dynamic> queryable = db
          .Queryable<Lanvirex.Core.Entity.Zf.SpotCheckRecord>()
          .WhereIF(input.Date.HasValue, t1 => t1.Date==input.Date)
          .WhereIF(input.Equipment.HasValue, t1 => t1.Equipment==input.Equipment)
          .WhereIF(input.Status.HasValue, t1 => t1.Status==input.Status)
          .WhereIF(!string.IsNullOrEmpty(input.PartNumber), t1 => t1.PartNumber.Contains(input.PartNumber))
          .WhereIF(!string.IsNullOrEmpty(input.Barcode), t1 => t1.Barcodes.Contains(input.Barcode))
          .WhereIF(input.CreateTimeBegin.HasValue, t1 => t1.CreateTime >= input.CreateTimeBegin)
          .WhereIF(input.CreateTimeEnd.HasValue, t1 => t1.CreateTime <= input.CreateTimeEnd)
          .Select<dynamic>(t1 => new
          {
              Id = t1.Id,
              Equipment = t1.Equipment,
              Date = t1.Date,
              IsSuccess = t1.IsSuccess,
              PartNumber = t1.PartNumber,
              Status = t1.Status,
              Barcodes = t1.Barcodes,
              CreateTime = t1.CreateTime,
          });
        
       // Wrapping the projection in db.Queryable makes it a subquery, so OrderBuilder applies the
       // input's ordering to the projected columns before ToPagedListAsync takes page input.Page
       // of input.PageSize rows.
       return await db.Queryable(queryable).OrderBuilder(input)
            .ToPagedListAsync<dynamic>(input.Page, input.PageSize);
    }

    /// <summary>
    /// 点检记录（每个工步点检记录）
    /// </summary>
    /// <param name="input"></param>
    /// <returns></returns>
    [HttpPost("zfReportLogPage")]
    public async Task<SqlSugarPagedList<dynamic>> ZfReportLogPage(ZfSpotCheckReportPageInput input)
    {
        var connectionTableName = App.GetConfig<string>("MesDeviceConnectionTableName");
        var db = App.GetService<ISqlSugarClient>(ServiceProvider).AsTenant().GetConnectionScope("1300000000003");
        // The filters match the daily query except that Barcode is matched against the single
        // Barcode column, and ErrorMsg is added to the projection.
        ISugarQueryable<dynamic> queryable = db
            .Queryable<Core.Entity.Zf.SpotCheckRecordLog>()
            .WhereIF(input.Date.HasValue, t1 => t1.Date==input.Date)
            .WhereIF(input.Equipment.HasValue, t1 => t1.Equipment==input.Equipment)
            .WhereIF(input.Status.HasValue, t1 => t1.Status==input.Status)
            .WhereIF(!string.IsNullOrEmpty(input.PartNumber), t1 => t1.PartNumber.Contains(input.PartNumber))
            .WhereIF(!string.IsNullOrEmpty(input.Barcode), t1 => t1.Barcode.Contains(input.Barcode))
            .WhereIF(input.CreateTimeBegin.HasValue, t1 => t1.CreateTime >= input.CreateTimeBegin)
            .WhereIF(input.CreateTimeEnd.HasValue, t1 => t1.CreateTime <= input.CreateTimeEnd)
            .Select<dynamic>(t1 => new
            {
                Id = t1.Id,
                Equipment = t1.Equipment,
                Date = t1.Date,
                IsSuccess = t1.IsSuccess,
                PartNumber = t1.PartNumber,
                Status = t1.Status,
                Barcode = t1.Barcode,
                CreateTime = t1.CreateTime,
                ErrorMsg = t1.ErrorMsg
            });
        
        // Paging and ordering work as in ZfReportPage, over the log projection including ErrorMsg.
        return await db.Queryable(queryable).OrderBuilder(input)
            .ToPagedListAsync<dynamic>(input.Page, input.PageSize);
    }

}
