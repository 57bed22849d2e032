/*
 * Builds a paged air compressor report that joins compressor master rows with each compressor's
 * latest point readings. PageAsync first pages the compressors by optional exact number and name.
 * It then finds those compressors' running status, alarm status and running time points through a
 * join of equipment changes, subscriptions and points. For those point numbers it takes the latest
 * reading time per point across all split tables, loads the readings at those times, and writes
 * them onto the paged items in place. GetValueAsString turns a reading into text according to its
 * stored data type.
 */
using Mapster;
using Admin.NET.Core;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Entity.Plc;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using OpcDemo.Report;
using Magicodes.ExporterAndImporter.Core;
using Microsoft.AspNetCore.Mvc;
using NewLife.Caching;
using Microsoft.Extensions.Primitives;
using Lanvirex.Core.Enum;
using Lanvirex.Core.Enum.Plc;


namespace Lanvirex.Application
{
    /// <summary>
    /// OpcBdAirCompressorReport输入参数
    /// </summary> 
    public class OpcBdAirCompressorReportInput : OpcBasePageInput
    {
        /// <summary>
        /// Optional exact-match filter on the compressor number; null or empty means no filter.
        /// </summary>
        public string AirCompressorNumber { get; set; }
        
        /// <summary>
        /// Optional exact-match filter on the compressor name; null or empty means no filter.
        /// </summary>
        public string AirCompressorName { get; set; }
        
    }

    /// <summary>
    /// OpcBdAirCompressorReport输出参数
    /// </summary>
    public class OpcBdAirCompressorReportOutput 
    {
        /// <summary>
        /// 库区
        /// </summary>
        [ExporterHeader(DisplayName = "库区")]
        public string? WhLocName { get; set; }

        /// <summary>
        /// 空压机名称
        /// </summary>
        [ExporterHeader(DisplayName = "空压机名称")]
        public string? AirCompressorName { get; set; }

        /// <summary>
        /// 空压机编码
        /// </summary>
        [ExporterHeader(DisplayName = "空压机编码")]
        public string AirCompressorNumber { get; set; } = null!;

        /// <summary>
        /// 运行状态
        /// </summary>
        [ExporterHeader(DisplayName = "运行状态")]
        public string RunningStatus { get; set; }

        /// <summary>
        /// 报警状态
        /// </summary>
        [ExporterHeader(DisplayName = "报警状态")]
        public string AlarmStatus { get; set; } = null!;
        
        /// <summary>
        /// 运行时间
        /// </summary>
        [ExporterHeader(DisplayName = "运行时间")]
        public int RunningTime { get; set; }

        /// <summary>
        /// 维修时间设定
        /// </summary>
        [ExporterHeader(DisplayName = "维修时间设定")]
        public string RepairTimeSetting { get; set; } = null!;

        /// <summary>
        /// 维护提醒状态
        /// </summary>
        [ExporterHeader(DisplayName = "维护提醒")]
        public string RepairInfo { get; set; }

        /// <summary>
        /// 维护提醒时间
        /// </summary>
        [ExporterHeader(DisplayName = "维护提醒时间")]
        public DateTime? BeginRepairTime { get; set; }

    }

    /// <summary>
    /// OpcBdAirCompressorReport服务
    /// </summary>
    [ApiDescriptionSettings("OPCUA报表", Name = "OpcBdAirCompressorReport", Order = 100)]
    public class OpcBdAirCompressorReportService : OpcReportBase<OpcBdAirCompressorReportInput, OpcBdAirCompressorReportOutput>
    {
        public OpcBdAirCompressorReportService(IServiceProvider serviceProvider, SqlSugarRepository<OpcChangeEvent> rep) : base(serviceProvider, rep)
        {
        }

        public override async Task<SqlSugarPagedList<OpcBdAirCompressorReportOutput>> PageAsync(OpcBdAirCompressorReportInput input)
        {
            // 先分页获取符合条件的空压机
            var page = await Rep.GetDB().Queryable<BdAirCompressor>()
                .WhereIF(!string.IsNullOrEmpty(input.AirCompressorNumber), r => r.AirCompressorNumber == input.AirCompressorNumber)
                .WhereIF(!string.IsNullOrEmpty(input.AirCompressorName), r => r.AirCompressorName == input.AirCompressorName)
                .Select(r => new OpcBdAirCompressorReportOutput()
                {
                    AirCompressorName = r.AirCompressorName,
                    AirCompressorNumber = r.AirCompressorNumber,
                })
                .ToPagedListAsync(input.Page, input.PageSize);

            // Only the current page's compressor numbers go on, so readings are fetched only for
            // the rows being returned.
            var airCompressorNumbers = page.Items.Select(r => r.AirCompressorNumber).ToList();

            // 空压机相关点位
            DataPointType[] ds = [DataPointType.BdAirCompressorRunningStatus, DataPointType.AirCompressorAlarmStatus, DataPointType.BdAirCompressorRunningTime];

            // Each result row ties a compressor number to one point's number and type. The type
            // later decides which output field that point's reading fills.
            var oe = await Rep.GetDB().Queryable<OpcEquipmentChangeOutput, OpcEquipmentSubscription, OpcPoint>((e, s, p) => new JoinQueryInfos(JoinType.Inner, e.EquipmentNumber == s.EquipmentNumber, JoinType.Inner, p.EquipmentNumber == s.EquipmentNumber))
                .Where((e, s, p) => airCompressorNumbers.Contains(e.EquipmentNumber) && ds.Contains(p.Point))
                .Select((e, s, p) => new { e.EquipmentNumber, OpcNumber = p.Number, p.Point })
                .ToListAsync();

            // With no matching points, the items keep only name and number and the page is
            // returned as first queried.
            if (oe.Count > 0)
            {
                // Point numbers are the keys that readings are stored under, used by both reading
                // queries below.
                var opcNumbers = oe.Select(s => s.OpcNumber).ToList();

                // Takes the latest create time per point number; all split tables are searched,
                // so readings stored in older tables are found too.
                var maxTimes = await Rep.GetDB().Queryable<OpcData>().SplitTable(tabs => tabs)
                    .Where(r => opcNumbers.Contains(r.Number))
                    .GroupBy(r => r.Number)
                    .Select(r => new { r.Number, MaxTime = SqlFunc.AggregateMax(r.CreateTime) })
                    .ToListAsync();

                // Keeps only readings whose create time equals the latest time found for their own
                // number, so each point yields its newest reading.
                var opcResult1 = await Rep.GetDB().Queryable<OpcData>().SplitTable(tabs => tabs)
                    .Where(r => opcNumbers.Contains(r.Number))
                    .Where(r => maxTimes.Any(m => m.Number == r.Number && m.MaxTime == r.CreateTime))
                    .ToListAsync();

                // Keyed by point number so each point finds its reading directly; two readings of
                // one number at the same latest time would make ToDictionary throw on the
                // duplicate key.
                var dataDict = opcResult1.ToDictionary(r => r.Number, r => r);
                // Groups point rows per compressor number so each page item finds all its points
                // in one lookup.
                var pointDict = oe.GroupBy(s => s.EquipmentNumber).ToDictionary(g => g.Key, g => g.ToList());

                foreach (var item in page.Items)
                {
                    // A compressor with no configured points keeps its status fields unset.
                    if (!pointDict.TryGetValue(item.AirCompressorNumber, out var points))
                        continue;

                    foreach (var point in points)
                    {
                        // A point with no reading leaves data null, which later yields an empty
                        // string or a running time of 0.
                        dataDict.TryGetValue(point.OpcNumber, out var data);
                        switch (point.Point)
                        {
                            case DataPointType.BdAirCompressorRunningStatus:
                                item.RunningStatus = GetValueAsString(data);
                                break;
                            case DataPointType.AirCompressorAlarmStatus:
                                item.AlarmStatus = GetValueAsString(data);
                                break;
                            case DataPointType.BdAirCompressorRunningTime:
                                // Running time is read from the integer column whatever the
                                // record's data type; for example, a null IntegerValue or a
                                // missing record gives 0.
                                item.RunningTime = data?.IntegerValue ?? 0;
                                break;
                        }
                    }
                }
            }

            // Items were filled in place, so the page keeps the totals and paging values of the
            // first compressor query.
            return page;
        }

        /// <summary>
        /// 根据opc表中的值类型获取对应的字符串
        /// </summary>
        private string GetValueAsString(OpcData record)
        {
            // A missing reading yields an empty string rather than null.
            if (record == null) return "";
            
            // Picks the column matching the stored type; for example, a Bool reading with
            // BooleanValue true gives "True". A type outside the four listed, or a null in the
            // chosen column, gives an empty string.
            return record.DataType switch
            {
                Lanvirex.Core.Enum.Plc.OpcDataType.String => record.StringValue ?? "",
                Lanvirex.Core.Enum.Plc.OpcDataType.Real => record.NumericValue?.ToString() ?? "",
                Lanvirex.Core.Enum.Plc.OpcDataType.Bool => record.BooleanValue?.ToString() ?? "",
                Lanvirex.Core.Enum.Plc.OpcDataType.Integer => record.IntegerValue?.ToString() ?? "",
                _ => ""
            };
        }
    }
}
