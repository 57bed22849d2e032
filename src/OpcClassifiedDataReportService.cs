/*
 * Builds a paged tank report that pairs each tank's master data with the latest readings of its
 * level and temperature points. PageAsync pages the tanks not flagged deleted. It joins equipment
 * changes, subscriptions and points to find each tank's points of the listed types, takes the
 * latest reading time per point across all split tables, and loads the readings at those times. A
 * new output list is built from these pieces and wrapped with the paging values of the tank query.
 */
using Microsoft.AspNetCore.Mvc;
using NewLife.Caching;
using Mapster;
using Admin.NET.Core;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Entity.Plc;
using System.ComponentModel.DataAnnotations;
using System.Collections.Generic;
using System.Linq;
using OpcDemo.Report;
using Lanvirex.Core.Enum.Plc;
using Newtonsoft.Json;
using static Lanvirex.Application.OpcClassifiedDataReportService;
using System.Linq.Dynamic.Core;
using Magicodes.ExporterAndImporter.Core;

namespace Lanvirex.Application
{
    /// <summary>
    /// OpcClassifiedDataReport服务
    /// </summary>
    [ApiDescriptionSettings("OPCUA报表", Name = "OpcClassifiedDataReportReport", Order = 100)]
    public class OpcClassifiedDataReportService: OpcReportBase<OpcTankInventoryReportInput, OpcTankInventoryReportOutput>
    {
        public OpcClassifiedDataReportService(IServiceProvider serviceProvider, SqlSugarRepository<OpcChangeEvent> rep) : base(serviceProvider, rep)
        {
        }

        /// <summary>
        /// 分页查询Opc各个分类值报表
        /// </summary>
        [HttpPost("page")]
        public override async Task<SqlSugarPagedList<OpcTankInventoryReportOutput>> PageAsync(OpcTankInventoryReportInput input)
        {
            // The point types read for each tank; both reading queries are also limited to these
            // types.
            DataPointType[] pointTypes = [ DataPointType.TankLevel, DataPointType.TankLevelHeight, DataPointType.TankLiquidTemp, DataPointType.TankInnerTemp, DataPointType.TankOuterTemp ];
            
            // The projection keeps only the tank fields the output needs, and the paging counts
            // tanks rather than readings.
            var result = await Rep.Change<BdTankInventory>().AsQueryable()
                    .Where(r => r.IsDeleted == false)
                    .Select(r => new { r.TankNumber, r.TankName, r.WhLocNumber, r.WhLocName, r.HighLevelAlertValue, r.HighHighLevelAlertValue }).ToPagedListAsync(input.Page, input.PageSize);

            var tanks = result.Items;
            // Tank numbers of this page only, so the point lookup stays limited to the returned
            // tanks.
            var equipments = tanks.Select(r => r.TankNumber).ToList();

            // Each row links a point number to its tank number and point type, which the loop
            // below uses to gather readings per tank.
            var oe = await Rep.GetDB().Queryable<OpcEquipmentChangeOutput, OpcEquipmentSubscription, OpcPoint>((e, s, p) => new JoinQueryInfos(JoinType.Inner, e.EquipmentNumber == s.EquipmentNumber, JoinType.Inner, p.EquipmentNumber == s.EquipmentNumber))
                .Where((l, s, p) => pointTypes.Contains(p.Point) && equipments.Contains(l.EquipmentNumber))
                .Select((l, s, p) => new { p.Number, CurEquipmentNumber = l.EquipmentNumber, p.Point, l.EquipmentName }).ToListAsync();
            
            // Point numbers found for this page's tanks; the latest-time query is limited to them.
            var points = oe.Select(r => r.Number).ToList();
            // Runs on a copied connection; takes the latest time per point from all split tables,
            // so readings stored in older tables are found too.
            var maxTimes = await Rep.GetDB().CopyNew().Queryable<OpcData>().SplitTable(tabs => tabs)
                .Where(r => pointTypes.Contains((DataPointType)r.DataPointType))
                .Where(r => points.Contains(r.Number))
                .GroupBy(r => r.Number).Select(r => new { r.Number, MaxTime = SqlFunc.AggregateMax(r.CreateTime) }).ToListAsync();
        
            // Readings are matched on both number and latest time, so each point yields its newest
            // reading.
            var opcResult1 = await Rep.GetDB().Queryable<OpcData>().SplitTable(tabs => tabs)
                .Where(r => pointTypes.Contains((DataPointType)r.DataPointType))
                .Where(r => maxTimes.Any(m => m.Number == r.Number && m.MaxTime == r.CreateTime))
                .ToListAsync();

            var ret = new List<OpcTankInventoryReportOutput>();
            foreach (var tank in tanks)
            {
                var infos = new List<OpcTankInventoryDataInfo>();
                // Goes through this tank's points. A point with no reading gets a null value.
                foreach (var p in oe.Where(r => r.CurEquipmentNumber == tank.TankNumber))
                {
                    // FirstOrDefault takes the first match, so if two readings share a point's
                    // latest time, only one of them is used.
                    var data = opcResult1.FirstOrDefault(r => r.Number == p.Number);
                    infos.Add(new OpcTankInventoryDataInfo()
                    {
                        DataPointType = p.Point,
                        Value = data?.NumericValue,
                    });
                }

                // Each level and temperature field takes the first info of its point type, or null
                // when the tank has no such point or reading.
                ret.Add(new OpcTankInventoryReportOutput()
                {
                    TankName = tank.TankName,
                    TankNumber = tank.TankNumber,
                    WhLocName = tank.WhLocName,
                    WhLocNumber = tank.WhLocNumber,
                    HighAlert = tank.HighLevelAlertValue,
                    HighHighAlert = tank.HighHighLevelAlertValue,
                    TankOuterTemp = infos.FirstOrDefault(r => r.DataPointType == DataPointType.TankOuterTemp)?.Value,
                    TankInnerTemp = infos.FirstOrDefault(r => r.DataPointType == DataPointType.TankInnerTemp)?.Value,
                    TankLevelHeight = infos.FirstOrDefault(r => r.DataPointType == DataPointType.TankLevelHeight)?.Value,
                    TankLiquidTemp = infos.FirstOrDefault(r => r.DataPointType == DataPointType.TankLiquidTemp)?.Value,
                });
            }

            // Paging values come from the tank query, so totals count tanks, while Items holds the
            // newly built outputs.
            return new SqlSugarPagedList<OpcTankInventoryReportOutput>
            {
                Page = result.Page,
                PageSize = result.PageSize,
                Total = result.Total,
                TotalPages = result.TotalPages,
                Items = ret,
                HasPrevPage = result.HasPrevPage,
                HasNextPage = result.HasNextPage
            };
        }
    }
}
