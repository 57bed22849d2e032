/*
 * Builds a re-inspection report for stock on hand by joining inventory rows with material,
 * warehouse, area, location and material-group data, keeping only rows with positive quantity
 * where the material or its group has a positive inspection cycle. For each row it finds the last
 * inspection date and derives the next one. The last date comes from the newest matching
 * re-inspection log (same material, lot and area), or from a date read out of the batch number
 * when no log exists. The paged list, both Excel exports, the report data and the scheduled mail
 * each run their own copy of this query and date logic, so a change to one must be repeated in the
 * others. AddInspectionLog writes the logs these readers consume, storing the date as yyyyMMdd.
 */
using Yitter.IdGenerator;
using Admin.NET.Application;
using Admin.NET.Core;
using Admin.NET.Core.Service;
using Furion.DynamicApiController;
using Furion.FriendlyException;
using Furion.Localization;
using Magicodes.ExporterAndImporter.Core;
using Magicodes.ExporterAndImporter.Excel;
using MailKit;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Lanvirex.Application.Service.Proj;
using Lanvirex.Application.Service.Proj.ProjSysEmail;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Extension;
using Newtonsoft.Json.Linq;
using SqlSugar;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using IResult = Microsoft.AspNetCore.Http.IResult;

namespace Lanvirex.Application;

/// <summary>
/// 重检报告
/// </summary>
[ApiDescriptionSettings(ApplicationConst.GroupName, Name = "QmReInspection", Order = 100)]
public partial class QmReInspectionService : LanvirexBaseService<StkInventory, QmReInspectionInput, QmReInspectionOutput>, IDynamicApiController, ITransient, IReportData
{
    /// <summary>
    /// Used only by PushReInspectionEmail; it is resolved with GetService, so it is null if the
    /// service is not registered.
    /// </summary>
    private readonly ProjSendEmailService _emailService;
    /// <summary>
    /// Kept so the methods can resolve a logger on every logging call instead of injecting one.
    /// </summary>
    private readonly IServiceProvider _serviceProvider;

    /// <summary>
    /// Passes the provider and the inventory repository to the base service, which exposes the
    /// repository as Rep.
    /// </summary>
    public QmReInspectionService(IServiceProvider serviceProvider, SqlSugarRepository<StkInventory> rep) : base(serviceProvider, rep)
    {
        // GetService returns null rather than throwing when the type is not registered, so a
        // missing registration only shows up when the mail is sent.
        _emailService = serviceProvider.GetService<ProjSendEmailService>();
        _serviceProvider = serviceProvider;
    }

    /// <summary>
    /// Returns every matching row in Items without applying Page or PageSize and without setting a
    /// total, so callers get the full filtered list in one page.
    /// </summary>
    public override async Task<SqlSugarPagedList<QmReInspectionOutput>> PageAsync(QmReInspectionInput input)
    {
        // Filters to inventory with Qty > 0 in area "1D1-100", whose material group key is
        // "BdMaterial" and whose material or group cycle is positive, limited to the materials in
        // input.MaterialsId. The negated clause drops a row only when both cycles are null or not
        // positive, so at least one of SpecShelfDays and StdShelfDays is above zero for every row
        // that survives.
        var query = Rep.Context.Queryable<StkInventory>()
        .LeftJoin<BdMaterial>((i, m) => i.MaterialId == m.Id)
        .LeftJoin<BdWarehouse>((i, m, w) => i.WarehouseId == w.Id)
        .LeftJoin<BdWhArea>((i, m, w, a) => i.WhAreaId == a.Id)
        .LeftJoin<BdWhLoc>((i, m, w, a, l) => i.WhLocId == l.Id)
        .LeftJoin<BdDataGroup>((i, m, w, a, l, g) => m.MaterialGroupId == g.Id)
        .Where((i, m, w, a, l, g) =>
            i.Qty > 0 &&
            g.GroupKey == "BdMaterial" &&
            a.Number == "1D1-100" &&
             !( (m.MaterialCycle ?? 0) <= 0 && (g.InspectionCycle ?? 0) <= 0) &&
            input.MaterialsId.Contains(m.Id)
        )
        .Select((i, m, w, a, l, g) => new QmReInspectionOutput
        {
            Id = i.Id,
            MaterialId = m.Id,
            MaterialNumber = m.Number,
            MaterialName = m.Name,
            BatchNo = i.BatchNo,
            WarehouseId = w.Id,
            WarehouseNumber = w.Number,
            WarehouseName = w.Name,
            WhAreaId = a.Id,
            WhAreaNumber = a.Number,
            WhAreaName = a.Name,
            WhLocId = l.Id,
            WhLocNumber = l.Number,
            WhLocName = l.Name,
            QTY_OnHand = i.Qty,
            Itemtype = m.IsPlated,
            ProdCategoryId = g.Id,
            ProdCategoryNumber = g.GroupKey,
            ProdCategoryName = g.GroupValue,
            StdShelfDays = g.InspectionCycle,
            SpecShelfDays = m.MaterialCycle,
            Org = "CN",
            Specification=m.Specification,
        });

        // Materializes the rows; all date work below runs in memory on this list.
        var data = await query.Clone().ToListAsync();

        // 记录查询到的所有结果
        _serviceProvider.GetService<ILogger<QmReInspectionService>>().LogInformation("查询到的重检结果: " + data);
        // Reduces the rows to distinct (material, batch, area) keys so that the log lookup fetches
        // each combination only once.
        var materialOrbatchNo = data.GroupBy(g => new
        {
            g.MaterialId,
            g.BatchNo,
            g.WhAreaId
        }).Select(s => new
        {
            s.Key.MaterialId,
            s.Key.BatchNo,
            s.Key.WhAreaId
        }).ToList();

        // Loads in a single query every log whose material, lot number and area match any of the
        // keys, so the loop below can match logs in memory instead of querying once per row.
        var logs = Rep.Change<QmReInspectionLog>().AsQueryable()
            .Where(log => materialOrbatchNo.Any(mb =>
            mb.MaterialId == log.MaterialId
            && mb.BatchNo == log.LotNo &&
            mb.WhAreaId == log.WhAreaId
            )).ToList();

        // 记录所有相关的重检日志
        _serviceProvider.GetService<ILogger<QmReInspectionService>>().LogInformation("相关的重检日志: " + logs);

        // 记录查询条件
        _serviceProvider.GetService<ILogger<QmReInspectionService>>().LogInformation("查询条件 - 物料和批号的组合: " + materialOrbatchNo);

        // Fills LastInspectionTime and NextInspectionTime on each row in place; the date filter
        // after the loop depends on both being set.
        foreach (var en in data)
        {
            // 记录正在处理的每个项
            _serviceProvider.GetService<ILogger<QmReInspectionService>>().LogInformation("正在处理的重检结果: "+ en);

            // 记录物料ID、批次号、仓库ID
            _serviceProvider.GetService<ILogger<QmReInspectionService>>().LogInformation($"物料ID: {en.MaterialId}, 批号: {en.BatchNo}, 仓库区ID: {en.WhAreaId}");

            // Takes the newest log for this row's key, ordering InspectDate as a string, which
            // matches date order for values written as yyyyMMdd by AddInspectionLog.
            var result = logs
               .Where(f => f.MaterialId == en.MaterialId && f.LotNo == en.BatchNo && f.WhAreaId == en.WhAreaId)
               .OrderByDescending(f => f.InspectDate)
               .FirstOrDefault();


            // 记录最新的质检结果
            _serviceProvider.GetService<ILogger<QmReInspectionService>>().LogInformation($"最新的质检结果: 日期:{(result!=null?result.InspectDate:"null")}");

            // A log with a blank InspectDate counts as no log, and the batch number is used
            // instead.
            if (result != null && !string.IsNullOrWhiteSpace(result.InspectDate))
            {
                // Accepts yyyy-MM-dd first and then yyyyMMdd. For example, "20240315" fails the
                // first format and parses as 15 March 2024 with the second.
                if(DateTime.TryParseExact(result.InspectDate, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime result1))
                {
                    // Only the date part is set, since neither format carries a time.
                    en.LastInspectionTime= result1;
                }
                else if (DateTime.TryParseExact(result.InspectDate, "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime result2))
                {
                    en.LastInspectionTime = result2;
                }
                else
                {
                    _serviceProvider.GetService<ILogger<QmReInspectionService>>().LogInformation($"无法解析的日期数据: {result.InspectDate}, 物料ID: {en.MaterialId}, 批号: {en.BatchNo}, 仓库区ID: {en.WhAreaId}");
                    // One unparseable log date aborts the whole request rather than skipping the
                    // row.
                    throw Oops.Oh("无法确定质检时间");
                }
            }
            else
            {
                // No usable log: derive the date from the batch number, and fail the whole request
                // if that is impossible as well.
                if (TryParseDateFromBatchNo(en.BatchNo, out DateTime date))
                    en.LastInspectionTime = date;
                else {
                    _serviceProvider.GetService<ILogger<QmReInspectionService>>().LogInformation($"使用批号确定质检时间失败, 物料ID: {en.MaterialId}, 批号: {en.BatchNo}, 仓库区ID: {en.WhAreaId}");
                    throw Oops.Oh("无法确定质检时间");
                }
            }

            // 记录根据批号得到的日期
            _serviceProvider.GetService<ILogger<QmReInspectionService>>().LogInformation($"根据批号得到的日期: {(en.LastInspectionTime.HasValue ? en.LastInspectionTime.Value.ToString("yyyy-MM-dd") : "Invalid DateTime")}");

            // 记录日期解析的结果及相关变量
            _serviceProvider.GetService<ILogger<QmReInspectionService>>().LogInformation($"日期解析结果: {(en.LastInspectionTime.HasValue ? en.LastInspectionTime.Value.ToString("yyyy-MM-dd") : "Invalid DateTime")}, 物料ID: {en.MaterialId}, 批号: {en.BatchNo}, 仓库区ID: {en.WhAreaId}");

            // A null SpecShelfDays compares false, so the group cycle is used. The cycle counts
            // the last inspection day as day one: with a last date of 15 March 2024 and
            // SpecShelfDays 30, the next date is 15 March + 29 days = 13 April 2024.
            if(en.SpecShelfDays>0) //如果有物料周期则用物料周期来算
                en.NextInspectionTime = en.LastInspectionTime.Value.AddDays((en.SpecShelfDays ?? 0)-1);
            else
                en.NextInspectionTime = en.LastInspectionTime.Value.AddDays((en.StdShelfDays ?? 0)-1);

            // 记录每个质检项下一次的检查日期
            _serviceProvider.GetService<ILogger<QmReInspectionService>>().LogInformation($"下次检查日期: {(en.NextInspectionTime.HasValue ? en.NextInspectionTime.Value.ToString("yyyy-MM-dd") : "Invalid DateTime")}, 最后检查时间: {(en.LastInspectionTime.HasValue ? en.LastInspectionTime.Value.ToString("yyyy-MM-dd") : "Invalid DateTime")}");

            // 记录最后得到的报告数据
            _serviceProvider.GetService<ILogger<QmReInspectionService>>().LogInformation("最终的重检报告数据: " + data);
        }

        // 根据 input 中的日期进行过滤
        if (input.InspectionDate.HasValue)
        {
            // When InspectionDate has a value, only its presence matters. Rows due today or
            // earlier are kept, and the date itself is not read.
            var today = DateTime.Today;
            // NextInspectionTime is set for every row by the loop, so the lifted comparison never
            // sees null here.
            data = data.Where(f => f.NextInspectionTime <= today).ToList();
        }
        else if (input.NextInspectionDate.HasValue)
        {
            // Used only when InspectionDate is absent; keeps rows due on or before the requested
            // date, and that date's time of day takes part in the comparison.
            data = data.Where(f => f.NextInspectionTime <= input.NextInspectionDate.Value).ToList();
        }

        // 记录分页前的物料数据
        _serviceProvider.GetService<ILogger<QmReInspectionService>>().LogInformation("物料数据分页前: " + data);

        // Only Items is filled; paging fields keep their defaults.
        return new SqlSugarPagedList<QmReInspectionOutput>()
        {
            Items = data,
        };
    }

    /// <summary>
    /// Reads a date from a batch number and returns false instead of throwing. With a dash, only
    /// the text before the first dash is parsed as yyyyMMdd. Without a dash, the whole value is
    /// tried against the listed formats. In both cases an eight-digit value has its first two
    /// characters replaced by "20", so "20240315-A" gives 15 March 2024 and "19240315" is read as
    /// "20240315".
    /// </summary>
    [NonAction]
    private bool TryParseDateFromBatchNo(string data, out DateTime date)
    {
        // MinValue is the out value on every false return; callers must check the result before
        // using it.
        date = DateTime.MinValue;
        if (string.IsNullOrWhiteSpace(data))
            return false;
        if (!data.Contains("-"))
        {
            // Only all-digit, eight-character values are rewritten, so a slash or time-stamped
            // value reaches the format list unchanged.
            if (data.Length == 8 && data.All(char.IsDigit))
            {
                data = "20" + data.Substring(2);
            }
            // Parsing is exact and culture-invariant, so any extra character or a different
            // separator makes the whole parse fail.
            string[] supportedFormats = { "yyyy/M/d H:mm:ss", "yyyy/M/d HH:mm:ss", "yyyy-MM-dd H:mm:ss", "yyyy-MM-dd HH:mm:ss", "yyyyMMdd", "yyyy-MM-dd", "yyyy/M/d" };
            return DateTime.TryParseExact(data, supportedFormats, CultureInfo.InvariantCulture, DateTimeStyles.None, out date);
        }
        else
        {
            // Text after the first dash is ignored; an empty prefix, as in "-123", simply fails to
            // parse.
            var beforeDash = data.Split('-')[0];
            if (beforeDash.Length == 8 && beforeDash.All(char.IsDigit))
            {
                beforeDash = "20" + beforeDash.Substring(2);
            }
            // Only yyyyMMdd is accepted on this branch.
            return DateTime.TryParseExact(beforeDash, "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out date);
        }
    }
    /// <summary>
    /// 按核查生产日志导出
    /// </summary>
    /// <param name="input"></param>
    /// <returns></returns>
    [HttpPost("exportByQuery")]
    public async Task<FileContentResult> ExportByQuery(QmReInspectionInput input)
    {
        // Sets a single large page on the input; the rows actually exported are whatever Items
        // PageAsync returns.
        input.Page = 1;
        input.PageSize = 50000;

        // Any row whose last inspection date cannot be found makes PageAsync throw, so no file is
        // produced.
        var ps = await this.PageAsync(input);
        // Writes the output rows to an xlsx workbook as a byte array using the exporter's column
        // mapping for QmReInspectionOutput.
        var res = await new ExcelExporter().ExportAsByteArray(ps.Items.ToList());
        // Task.FromResult only wraps the already-built result; the file name is localized and
        // stamped with the current local time to the second.
        return await Task.FromResult<FileContentResult>(new FileContentResult(res, "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet") 
        {
           FileDownloadName= L.Text["重检报告报表_{0}.xlsx", DateTimeOffset.Now.ToString("yyyyMMddHHmmss")]
        });
    }
    /// <summary>
    /// 导出
    /// </summary>
    /// <param name="input"></param>
    /// <returns></returns>
    [HttpPost]
    public override async Task<FileContentResult> Export([FromBody] IdsInput input)
    {
        ///导出前数据处理
        var data = await this.ExportHandleMethod(input);
        // Exports rows prepared by the base service's ExportHandleMethod, whose row type decides
        // which export overload is used.
        var excelImporter = new ExcelExporter();
        FileContentResult fileResult;
        // An empty list yields null here and takes the typed branch.
        var sampleData = data.FirstOrDefault();
        // Dictionary rows carry no properties to map, so a model type is derived to describe the
        // columns.
        if (sampleData?.GetType() == typeof(Dictionary<string, object>))
        {
            // data is passed by ref, so the helper may replace the list that is exported next.
            var modelType = HandleDynamicReportDataColAlias(ref data);
            var res = await excelImporter.ExportAsByteArray(data, modelType!);
            fileResult = new FileContentResult(res, "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet")
            {
                FileDownloadName = L.Text["重检报告_{0}.xlsx", DateTimeOffset.Now.ToString("yyyyMMddHHmmss")]
            };
        }
        else
        {
            // For typed rows the exporter maps columns from the rows' own type.
            var res = await excelImporter.ExportAsByteArray(data);
            fileResult = new FileContentResult(res, "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet")
            {
               FileDownloadName = L.Text["重检报告_{0}.xlsx", DateTimeOffset.Now.ToString("yyyyMMddHHmmss")]
            };
        }
        // Both branches use the same content type and file name pattern.
        return fileResult;
    }

    /// <summary>
    /// 获取报表用的数据(每次报表打开的时候，只会取第一行打印模板)
    /// </summary>
    /// <param name="input"></param>
    /// <returns></returns>
    public List<object> GetReportData(StringIdsInput input)
    {
        // long.Parse throws on any id that is not a plain integer, which fails the whole call.
        var ids = input.Ids.Select(long.Parse).ToList();
        // Uses the same filters as PageAsync, but selects by inventory ids instead of material
        // ids.
        var data = Rep.Context.Queryable<StkInventory>()
            .LeftJoin<BdMaterial>((i, m) => i.MaterialId == m.Id)
            .LeftJoin<BdWarehouse>((i, m, w) => i.WarehouseId == w.Id)
            .LeftJoin<BdWhArea>((i, m, w, a) => i.WhAreaId == a.Id)
            .LeftJoin<BdWhLoc>((i, m, w, a, l) => i.WhLocId == l.Id)
            .LeftJoin<BdDataGroup>((i, m, w, a, l, g) => m.MaterialGroupId == g.Id)
            .Where((i, m, w, a, l, g) => i.Qty > 0 && g.GroupKey == "BdMaterial" && a.Number == "1D1-100" && !((m.MaterialCycle ?? 0) <= 0 && (g.InspectionCycle ?? 0) <= 0) && ids.Contains(i.Id))
        .Select((i, m, w, a, l, g) => new QmReInspectionOutput
        {
            Id = i.Id,
            MaterialId = m.Id,
            MaterialNumber = m.Number,
            MaterialName = m.Name,
            BatchNo = i.BatchNo,
            WarehouseId = w.Id,
            WarehouseNumber = w.Number,
            WarehouseName = w.Name,
            WhAreaId = a.Id,
            WhAreaNumber = a.Number,
            WhAreaName = a.Name,
            WhLocId = l.Id,
            WhLocNumber = l.Number,
            WhLocName = l.Name,
            QTY_OnHand = i.Qty,
            Itemtype = m.IsPlated,
            ProdCategoryId = g.Id,
            ProdCategoryNumber = g.GroupKey,
            ProdCategoryName = g.GroupValue,
            StdShelfDays = g.InspectionCycle,
            SpecShelfDays = m.MaterialCycle,
            Org = "CN",
            Specification = m.Specification,
        }).Clone().ToList();

        // 批量查询质检时间
        var materialOrbatchNo = data.GroupBy(g => new
        {
            g.MaterialId,
            g.BatchNo,
            g.WhAreaId
        }).Select(s => new
        {
            s.Key.MaterialId,
            s.Key.BatchNo,
            s.Key.WhAreaId
        }).ToList();

        // Fetches the matching logs in one query, as PageAsync does, for in-memory matching per
        // row.
        var logs = Rep.Change<QmReInspectionLog>().AsQueryable()
            .Where(log => materialOrbatchNo.Any(mb => mb.MaterialId == log.MaterialId && mb.BatchNo == log.LotNo && mb.WhAreaId == log.WhAreaId))
            .ToList();

        foreach (var en in data)
        {
            // The newest log by string order of InspectDate wins.
            var result = logs
               .Where(f => f.MaterialId == en.MaterialId && f.LotNo == en.BatchNo && f.WhAreaId == en.WhAreaId)
               .OrderByDescending(f => f.InspectDate)
               .FirstOrDefault();

 
            // Tries both log formats in one call; an unparseable log date falls through to the
            // batch number here, whereas PageAsync throws in that case.
            if (result != null && !string.IsNullOrWhiteSpace(result.InspectDate) && DateTime.TryParseExact(result.InspectDate, new[] { "yyyy-MM-dd", "yyyyMMdd" }, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime date))
                en.LastInspectionTime = date;
            else if (TryParseDateFromBatchNo(en.BatchNo, out DateTime date1))
                en.LastInspectionTime = date1;
            else
                throw Oops.Oh("无法确定质检时间");

            // Same cycle rule as PageAsync: the material cycle when it is positive, otherwise the
            // group cycle, minus one day.
            if(en.SpecShelfDays>0)
                en.NextInspectionTime = en.LastInspectionTime.Value.AddDays((en.SpecShelfDays ?? 0) - 1);
            else
                en.NextInspectionTime = en.LastInspectionTime.Value.AddDays((en.StdShelfDays ?? 0) - 1);

        }
        // 将结果导出
        return data.Select(p => new
        {
            p.Id,
            p.MaterialId,
            p.MaterialNumber,
            p.MaterialName,
            p.BatchNo,
            p.WarehouseId,
            p.WarehouseNumber,
            p.WarehouseName,
            p.WhAreaId,
            p.WhAreaNumber,
            p.WhAreaName,
            p.WhLocId,
            p.WhLocNumber,
            p.WhLocName,
            p.QTY_OnHand,
            p.Itemtype,
            p.ProdCategoryId,
            p.ProdCategoryNumber,
            p.ProdCategoryName,
            p.StdShelfDays,
            p.SpecShelfDays,
            p.LastInspectionTime,
            p.NextInspectionTime,
            p.Org,
            p.Specification,
        }).ToList<object>();
    }
    /// <summary>
    /// 获取报表字段需要填充的数据 - 用于字段名翻译 未启用
    /// </summary>
    /// <returns></returns>
    public IDictionary<string, object> GetReportDataColAlias()
    {
        // The cache key is the runtime class name plus a fixed suffix, so a derived class would
        // get its own entry.
        var modelTypeName = GetType().Name + "_" + "GetReportDataColAlias";
        // GetOrCreate builds the dictionary once; later calls return the cached instance, so
        // callers must not change it.
        var cacheData = App.GetService<IMemoryCache>().GetOrCreate(modelTypeName, cacheEntry =>
        {
            // 若要禁用默认的 24 小时过期，请添加以下代码
            cacheEntry.Priority = CacheItemPriority.NeverRemove;
            // Keys are output property names and values are the column labels shown in the report.
            return new Dictionary<string, object>
            {
                {"Id","库存Id"},
                {"MaterialId","物料Id"},
                {"MaterialNumber","物料编码"},
                {"MaterialName","物料名称"},
                {"BatchNo","批号"},
                {"WarehouseId","仓库Id"},
                {"WarehouseNumber","仓库编码"},
                {"WarehouseName","仓库物料"},
                {"WhAreaId","库区Id"},
                {"WhAreaNumber","库区编码"},
                {"WhAreaName","库区名称"},
                {"WhLocId","仓位Id"},
                {"WhLocNumber","仓位编码"},
                {"WhLocName","仓位名称"},
                {"QTY_OnHand","在手数量"},
                {"Itemtype","是否镀银物料"},
                {"ProdCategoryId","分组Id"},
                {"ProdCategoryNumber","分组编码"},
                {"ProdCategoryName","分组名称"},
                {"StdShelfDays","分组周期"},
                {"SpecShelfDays","物料周期"},
                {"LastInspectionTime","最后质检日期"},
                {"NextInspectionTime","下次质检日期"},
                {"Org","Org"},
            };
        });
        // The entry is never evicted while the process runs, so edits to the labels apply only
        // after a restart.
        return cacheData;
    }

    /// <summary>
    /// 查询重检记录
    /// </summary>
    /// <param name="materialId"></param>
    /// <param name="batchNo"></param>
    /// <param name="whLocNumber"></param>
    /// <returns></returns>
    [HttpGet("getInspectionLog")]
    public async Task<List<QmReInspectionLog>> GetInspectionLogAsync([FromQuery] long materialId, string batchNo, string whLocNumber)
    {
        // Loads logs with navigation collections for one material and lot, excluding soft-deleted
        // ones, and narrows them to a location number only when one is supplied. The joins to
        // warehouse, area and location serve only that optional filter.
        var query = await Rep.Change<QmReInspectionLog>().AsQueryable().IncludeNavCol().LeftJoin<BdMaterial>((i, m) => i.MaterialId == m.Id)
        .LeftJoin<BdWarehouse>((i, m, w) => i.WarehouseId == w.Id)
        .LeftJoin<BdWhArea>((i, m, w, a) => i.WhAreaId == a.Id)
        .LeftJoin<BdWhLoc>((i, m, w, a, l) => i.WhLocId == l.Id)
        .Where((i, m, w, a, l) => i.MaterialId == materialId && i.LotNo == batchNo && i.IsDelete != true)
        .WhereIF(!string.IsNullOrEmpty(whLocNumber), (i, m, w, a, l) => l.Number == whLocNumber).ToListAsync();
        // Callers get null, not an empty list, when no log matches.
        if (query == null || query.Count() <= 0)
        {
            return null;
        }
        else
        {
            return query;
        }
    }

    /// <summary>
    /// 重检记录
    /// </summary>
    /// <param name="input"></param>
    /// <returns></returns>
    /// <exception cref="Exception"></exception>
    [HttpPost("addInspectionLog")]
    public async Task AddInspectionLog([FromBody] QmInspectionLogAddInput input)
    {
        // Only a null body is rejected here; InspectionTime.Value below throws if the time is
        // missing.
        if (input == null)
            throw new Exception("数据不正确");
        // Opens a separate context for this insert, which is committed and disposed below.
        var uow = Rep.RootContext.CreateContext(Rep.Context.Ado.IsNoTran());

        try
        {
            // Used only for the tenant id stamped on the new log.
            var userManager = ServiceProvider.GetService<UserManager>();
            // InspectDate is stored as yyyyMMdd, the second format the report readers accept, and
            // it becomes the last inspection date of that material, lot and area. InspectorId is
            // always 0, and the inspector is recorded only by user name.
            var reAdd = new QmReInspectionLog
            {
                Id = YitIdHelper.NextId(),
                MaterialId = input.MaterialId,
                WhLocId = input.WhLocId,
                LotNo = input.BatchNo,
                InspectQty = input.InspectQty,
                InspectResult = input.InspectResult,
                InspectComment = input.InspectComment,
                InspectDate = input.InspectionTime.Value.ToString("yyyyMMdd"),
                InspectorId = 0,
                InspectorUserName = input.InspectorUserName,
                InspectionTime = DateTime.Now,
                OhdQty = input.QTY_OnHand,
                Org = "CN",
                WhAreaId = input.WhAreaId,
                WarehouseId = input.WarehouseId,
                TenantId = userManager.TenantId,
                CreateTime = DateTime.Now,
                CreateUserId = CurUserId,
                CreateUserName = CurUserName
            };

            // Inserts through the service repository.
            await Rep.Change<QmReInspectionLog>().InsertAsync(reAdd);
            // Commit runs only after a successful insert; on failure the exception skips it.
            uow.Commit();
            return;

        }
        catch (Exception ex)
        {
            // Writes the exception to the console and rethrows it unchanged, so callers still see
            // the failure.
            Console.WriteLine(ex);
            throw;
        }
        finally
        {
            // Runs on success and on failure, so the context is released either way.
            uow.Dispose();
        }      
    }

    /// <summary>
    /// 到期定时任务邮件提醒
    /// </summary>
    /// <returns></returns>
    [HttpGet("pushReInspectionEmail")]
    [AllowAnonymous]
    public async Task<string> PushReInspectionEmail()
    {
        // Runs the report query without an input filter. It matches the material number against
        // "1D1-100" instead of the area number and leaves Org and Specification unset. It is
        // marked AllowAnonymous, so it can be called without a signed-in user.
        var query = Rep.Context.Queryable<StkInventory>()
            .LeftJoin<BdMaterial>((i, m) => i.MaterialId == m.Id).LeftJoin<BdWarehouse>((i, m, w) => i.WarehouseId == w.Id)
            .LeftJoin<BdWhArea>((i, m, w, a) => i.WhAreaId == a.Id)
            .LeftJoin<BdWhLoc>((i, m, w, a, l) => i.WhLocId == l.Id).LeftJoin<BdDataGroup>((i, m, w, a, l, g) => m.MaterialGroupId == g.Id)
            .Where((i, m, w, a, l, g) => i.Qty > 0 && g.GroupKey == "BdMaterial" && m.Number == "1D1-100" && !((m.MaterialCycle ?? 0) <= 0 && (g.InspectionCycle ?? 0) <= 0))
            .Select((i, m, w, a, l, g) => new QmReInspectionOutput
            {
                Id = i.Id,
                MaterialId = m.Id,
                MaterialNumber = m.Number,
                MaterialName = m.Name,
                BatchNo = i.BatchNo,
                WarehouseId = w.Id,
                WarehouseNumber = w.Number,
                WarehouseName = w.Name,
                WhAreaId = a.Id,
                WhAreaNumber = a.Number,
                WhAreaName = a.Name,
                WhLocId = l.Id,
                WhLocNumber = l.Number,
                WhLocName = l.Name,
                QTY_OnHand = i.Qty,
                Itemtype = m.IsPlated,
                ProdCategoryId = g.Id,
                ProdCategoryNumber = g.GroupKey,
                ProdCategoryName = g.GroupValue,
                StdShelfDays = g.InspectionCycle,
                SpecShelfDays = m.MaterialCycle,
                LastInspectionTime = null,
                NextInspectionTime = null
            });

        // Loads every matching inventory row; the mail has no paging.
        var data = await query.Clone().ToListAsync();

        // 记录查询到的所有结果
        _serviceProvider.GetService<ILogger<QmReInspectionService>>().LogInformation("邮件定时任务-查询到的重检结果: " + data);

        // Distinct (material, batch, area) keys for the batched log lookup below.
        var materialOrbatchNo = data.GroupBy(g => new
        {
            g.MaterialId,
            g.BatchNo,
            g.WhAreaId
        })
        .Select(s => new
        {
            s.Key.MaterialId,
            s.Key.BatchNo,
            s.Key.WhAreaId
        })
        .ToList();

        // One query for all logs that match any key; the loop matches them per row in memory.
        var logs = Rep.Change<QmReInspectionLog>().AsQueryable()
            .Where(log => materialOrbatchNo.Any(mb =>
            mb.MaterialId == log.MaterialId
            && mb.BatchNo == log.LotNo &&
            mb.WhAreaId == log.WhAreaId
            )).ToList();

        // 记录所有相关的重检日志
        _serviceProvider.GetService<ILogger<QmReInspectionService>>().LogInformation("邮件定时任务-相关的重检日志: " + logs);

        // 记录查询条件
        _serviceProvider.GetService<ILogger<QmReInspectionService>>().LogInformation("邮件定时任务-查询条件 - 物料和批号的组合: " + materialOrbatchNo);

        // Sets the last and next inspection dates on each row, as PageAsync does.
        foreach (var en in data)
        {
            // 记录正在处理的每个项
            _serviceProvider.GetService<ILogger<QmReInspectionService>>().LogInformation("邮件定时任务-正在处理的重检结果: " + en);

            // 记录物料ID、批次号、仓库ID
            _serviceProvider.GetService<ILogger<QmReInspectionService>>().LogInformation($"邮件定时任务-物料ID: {en.MaterialId}, 批号: {en.BatchNo}, 仓库区ID: {en.WhAreaId}");

            // The newest log per key by string order of InspectDate.
            var result = logs
               .Where(f => f.MaterialId == en.MaterialId && f.LotNo == en.BatchNo && f.WhAreaId == en.WhAreaId)
               .OrderByDescending(f => f.InspectDate)
               .FirstOrDefault();


            // 记录最新的质检结果
            _serviceProvider.GetService<ILogger<QmReInspectionService>>().LogInformation($"邮件定时任务-最新的质检结果: 日期:{(result != null ? result.InspectDate : "null")}");

            // Tries yyyy-MM-dd and then yyyyMMdd, and throws on any other format.
            if (result != null && !string.IsNullOrWhiteSpace(result.InspectDate))
            {
                if (DateTime.TryParseExact(result.InspectDate, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime result1))
                {
                    en.LastInspectionTime = result1;
                }
                else if (DateTime.TryParseExact(result.InspectDate, "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime result2))
                {
                    en.LastInspectionTime = result2;
                }
                else
                {
                    _serviceProvider.GetService<ILogger<QmReInspectionService>>().LogInformation($"邮件定时任务-无法解析的日期数据: {result.InspectDate}, 物料ID: {en.MaterialId}, 批号: {en.BatchNo}, 仓库区ID: {en.WhAreaId}");
                    // One unreadable log date stops the scheduled run before any mail is sent.
                    throw Oops.Oh("邮件定时任务-无法确定质检时间");
                }
            }
            else
            {
                // Without a log, the batch number supplies the date; if that fails too, the run
                // stops.
                if (TryParseDateFromBatchNo(en.BatchNo, out DateTime date))
                    en.LastInspectionTime = date;
                else
                {
                    _serviceProvider.GetService<ILogger<QmReInspectionService>>().LogInformation($"邮件定时任务-使用批号确定质检时间失败, 物料ID: {en.MaterialId}, 批号: {en.BatchNo}, 仓库区ID: {en.WhAreaId}");
                    throw Oops.Oh("邮件定时任务-无法确定质检时间");
                }
            }

            // 记录根据批号得到的日期
            _serviceProvider.GetService<ILogger<QmReInspectionService>>().LogInformation($"邮件定时任务-根据批号得到的日期: {(en.LastInspectionTime.HasValue ? en.LastInspectionTime.Value.ToString("yyyy-MM-dd") : "Invalid DateTime")}");

            // 记录日期解析的结果及相关变量
            _serviceProvider.GetService<ILogger<QmReInspectionService>>().LogInformation($"邮件定时任务-日期解析结果: {(en.LastInspectionTime.HasValue ? en.LastInspectionTime.Value.ToString("yyyy-MM-dd") : "Invalid DateTime")}, 物料ID: {en.MaterialId}, 批号: {en.BatchNo}, 仓库区ID: {en.WhAreaId}");

            // Material cycle when positive, otherwise group cycle, counting the last inspection
            // day as day one.
            if (en.SpecShelfDays > 0)
                en.NextInspectionTime = en.LastInspectionTime.Value.AddDays((en.SpecShelfDays ?? 0) - 1);
            else
                en.NextInspectionTime = en.LastInspectionTime.Value.AddDays((en.StdShelfDays ?? 0) - 1);

            // 记录每个质检项下一次的检查日期

            _serviceProvider.GetService<ILogger<QmReInspectionService>>().LogInformation($"邮件定时任务-下次检查日期: {(en.NextInspectionTime.HasValue ? en.NextInspectionTime.Value.ToString("yyyy-MM-dd") : "Invalid DateTime")}, 最后检查时间: {(en.LastInspectionTime.HasValue ? en.LastInspectionTime.Value.ToString("yyyy-MM-dd") : "Invalid DateTime")}");

            // 记录最后得到的报告数据
            _serviceProvider.GetService<ILogger<QmReInspectionService>>().LogInformation("邮件定时任务-最终的重检报告数据: " + data);
        }

        // 过滤已到期的数据
        var today = DateTime.Today;
        // Keeps only rows due today or earlier.
        data = data.Where(f => f.NextInspectionTime <= today).ToList();

        // 记录分页前的物料数据
        _serviceProvider.GetService<ILogger<QmReInspectionService>>().LogInformation("邮件定时任务-物料数据分页前: " + data);

        //准备数据
        DataTable table = new DataTable();
        // The mail body is built from this table, whose columns come in the same order as the
        // values passed to Rows.Add below.
        table.Columns.Add("物料编码", typeof(string));
        table.Columns.Add("物料名称", typeof(string));
        table.Columns.Add("批号", typeof(string));
        table.Columns.Add("仓位编码", typeof(string));
        table.Columns.Add("库存", typeof(string));
        table.Columns.Add("文件夹周期", typeof(string));
        table.Columns.Add("物料周期", typeof(string));
        table.Columns.Add("最后质检时间", typeof(DateTime));
        table.Columns.Add("下次质检时间", typeof(DateTime));


        // Rows that survive both checks become one table row each.
        foreach (var item in data)
        {
            // Skips a row whose cycles are both not positive, or whose location number is "KW". A
            // null cycle compares false, so a null value alone never triggers the skip.
            if ((item.StdShelfDays <= 0 && item.SpecShelfDays <= 0) || item.WhLocNumber == "KW")
                continue;
            // Repeats the due-date check already applied to data.
            if (item.NextInspectionTime <= DateTime.Today)
                table.Rows.Add(item.MaterialNumber, item.MaterialName, item.BatchNo, item.WhLocNumber, item.QTY_OnHand, item.StdShelfDays, item.SpecShelfDays, item.LastInspectionTime, item.NextInspectionTime);
        }
        //emailSubject: 邮件标题
        //emailBody: 邮件内容
        //sendAccount: 发件账号
        //sendPassword: 发件密码
        //receiver: 收件邮箱
        //sender: 发件人名字
        //emailOptions: Email配置项
        string emailSubject = $"重检报告（{DateTime.Now.ToString("yyyy年MM月dd hh:mm:ss")}）";
        string emailBody = "";
        // Sender credentials come from the ReInspectionEmail section of the configuration.
        string sendAccount = App.GetConfig<string>("ReInspectionEmail:Account");
        string sendPassword = App.GetConfig<string>("ReInspectionEmail:Password");
        // The recipient list is fixed in code, with a single address.
        List<string> recevice = new List<string>();
        recevice.Add("qm-specialist@company.example");
        // 将字符串列表转换为逗号分隔的字符串
        string recipients = string.Join(",", recevice);
        // Returns without sending when no recipient is listed.
        if(recipients == "")
        {
            return "ok";
        }

        // The display name shown as the sender of the mail.
        string sender = "金导云-质检模块";
        // The SMTP host and port are fixed in code rather than read from configuration.
        EmailOptions options = new EmailOptions();
        options.Host = "smtp.qiye.aliyun.com";
        options.Port = 25;
        // Sends the table even when it has no rows, so a mail goes out on every run that gets this
        // far.
        await _emailService.SenEmailMessage(emailSubject, table, emailBody, sendAccount, sendPassword, recipients, sender, options);

        // Returns "ok" once the send call completes; exceptions from the query, the date parsing
        // or the sending propagate to the caller.
        return "ok";
    }

}
