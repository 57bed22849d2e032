/*
 * Builds the tank weight report and defines its input, output and three lookup input types. The
 * service pages the tanks, then finds WeightPV change events for data point VAL002 on those tanks
 * within the default time range. It takes the latest event time per tank and point, then loads
 * OpcData for the points found. The newest record per point number supplies the weight, which is
 * written onto each row.
 */
using Lanvirex.Core.Enum.Plc;
using OpcDemo.Report;
using Lanvirex.Core.Entity.Plc;
using Microsoft.AspNetCore.Mvc;
using Admin.NET.Core;
using System.Threading.Tasks;
using System.ComponentModel.DataAnnotations;
using System;
using System.Linq;
using SqlSugar;
using System.Collections.Generic;
using Mapster;
using Magicodes.ExporterAndImporter.Core;

namespace Lanvirex.Application;

/// <summary>
/// Adds tank code and name fields to the shared paging input.
/// </summary>
public class OpcWeightReportInput: OpcBasePageInput
{
    /// <summary>
    /// 罐编码
    /// </summary>
    public string TankNumber { get; set; }

    /// <summary>
    /// 罐名称
    /// </summary>
    public string TankName { get; set; }
}

/// <summary>
/// The ExporterHeader display names become the column titles when rows are exported.
/// </summary>
public class OpcWeightReportOutput
{
    /// <summary>
    /// 库区
    /// </summary>
    [ExporterHeader(DisplayName = "库区")]
    public string WhLocName { get; set; }

    /// <summary>
    /// 罐编码
    /// </summary>
    [ExporterHeader( DisplayName = "罐编码")]
    public string TankNumber { get; set; }

    /// <summary>
    /// 罐名称
    /// </summary>
    [ExporterHeader(DisplayName = "罐名称")]
    public string TankName { get; set; }

    /// <summary>
    /// 重量
    /// </summary>
    [ExporterHeader(DisplayName = "重量(T)")]
    public decimal Weight { get; set; }
}


    /// <summary>
    /// OPCUA罐重量报表服务
    /// </summary>
    [ApiDescriptionSettings("OPCUA报表", Name = "OpcWeightReport", Order = 100)]
    public partial class OpcWeightReportService : OpcReportBase<OpcWeightReportInput, OpcWeightReportOutput>
    {
        public OpcWeightReportService(IServiceProvider serviceProvider, SqlSugarRepository<OpcChangeEvent> rep)
            : base(serviceProvider, rep)
        {
        }

        /// <summary>
        /// 获取罐重量报表
        /// </summary>
        public override async Task<SqlSugarPagedList<OpcWeightReportOutput>> PageAsync(OpcWeightReportInput input)
        {
            // 1. 获取当前页的罐列表
            var pagedTanks = await _tablePageEXport(input);

            // 转换为报表输出类型
            var result = pagedTanks.Adapt<SqlSugarPagedList<OpcWeightReportOutput>>();
            // The rows are filled in place below: keep one list of them.
            result.Items = result.Items.ToList();

            // With no rows, both follow-up queries are skipped. A nonzero Total on a page past the
            // end still runs them, with empty lists.
            if (result.Total == 0)
                return result;

            // 2. 批量查询所有罐的重量PV值（实时数据）
            var tankNumbers = result.Items.Select(r => r.TankNumber).ToList();

            // 批量查询所有罐的PV值变化事件
            const string dataPointNumber = "VAL002";
            // The query is narrowed to one point number, the WeightPV type and this page's tanks.
            // The time window is the one the helper uses by default.
            var allOpcEvents = await QueryChangeEventByCodesWithDefaultTimeRangeAsync(
                new List<string> { dataPointNumber },
                DataPointType.WeightPV,
                tankNumbers);

            // 按罐编码和数据点编号分组，取最大Timestamp
            var maxTimesList = allOpcEvents
                .GroupBy(r => new { r.TankNumber, r.DataPointNumber })
                .Select(g => new { g.Key.TankNumber, g.Key.DataPointNumber, MaxTime = g.Max(r => r.Timestamp) })
                .ToList();

            // 3. 根据数据点编号查询OpcData数据
            var pointNumbers = maxTimesList.Select(r => r.DataPointNumber).Distinct().ToList();

            // OpcData is matched on Number against the data point number, not the tank number.
            // Tanks whose newest event names the same point therefore read the same record.
            var opcDatas = await Rep.Change<OpcData>().AsQueryable()
                .SplitTable(tabs => tabs.Take(1))
                .Where(r => pointNumbers.Contains(r.Number))
                .ToListAsync();

            // 按数据点编号分组，只取最新的数据
            var latestDataDict = opcDatas
                .GroupBy(r => r.Number)
                .ToDictionary(g => g.Key, g => g.OrderByDescending(r => r.Timestamp).First());

            // 4. 在内存中映射数据点到罐
            foreach (var row in result.Items)
            {
                // Picks the point whose latest event is newest for this tank. For example, tank T1
                // with VAL002 events at 10:00 and 10:05 gets MaxTime 10:05 and point VAL002.
                var tankPoint = maxTimesList
                    .Where(r => r.TankNumber == row.TankNumber)
                    .OrderByDescending(r => r.MaxTime)
                    .FirstOrDefault();

                // A tank with no event in range, or a point with no OpcData record, keeps Weight
                // at 0.
                if (tankPoint?.DataPointNumber != null && latestDataDict.TryGetValue(tankPoint.DataPointNumber, out var record))
                {
                    // Only NumericValue is read, whatever the record's DataType, and null becomes
                    // 0.
                    row.Weight = record.NumericValue ?? 0;
                }
            }

            return result;         
        }
    }

/// <summary>
/// Adds a reason ID to the shared lookup fields.
/// </summary>
public class ReasonProcessLookupInput : LookupInput
{
    /// <summary>
    /// 原因ID
    /// </summary>
    public long ReasonId { get; set; }
}

/// <summary>
/// Adds a reason ID to the shared lookup fields, just like the process lookup input.
/// </summary>
public class ReasonTypeLookupInput : LookupInput
{
    /// <summary>
    /// 原因ID
    /// </summary>
    public long ReasonId { get; set; }
}

/// <summary>
/// Adds an inspection item ID and a child item string to the shared lookup fields.
/// </summary>
public class InspectItemEntryReasonLookupInput : LookupInput
{
    public long InspectItemId { get; set; }
    public string InspectChildItem { get; set; }
}
