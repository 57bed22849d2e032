/*
 * Holds the shared history-report base class and the paged stock-count report.
 * OpcReportHistoryBase adds NewPageAsync, which re-pages a report snapshot stored as JSON in a
 * history row, and QueryByTypes, which fetches a tank's newest reading for one point type. The
 * stock-count PageAsync builds its tank list like the inventory report but without a tank-number
 * restriction. Before paging, it records each matching tank's latest ID timestamp. Each row on the
 * page then gets its newest readings plus the stock-count user and time saved at exactly that
 * timestamp.
 */
using Admin.NET.Core;
using Admin.NET.Core.Service;
using Admin.NET.Core.Service.Plc;
using Magicodes.ExporterAndImporter.Core;
using Mapster;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Entity.Plc;
using Lanvirex.Core.Enum.Plc;
using OpcDemo.Report;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Lanvirex.Application;

public class OpcTankStockCountDataInfo : OpcData
{
    public DataPointType DataPointType { get; set; }
}

/// <summary>
/// Uses the same filter set as the inventory report: each is a substring match applied only when
/// not null, and the liquor filters run in memory after the order join.
/// </summary>
public class OpcTankStockCountReportInput : OpcBasePageInput
{
    /// <summary>
    /// 罐编码
    /// </summary>
    public string TankNumber { get; set; }

    /// <summary>
    /// 罐名称
    /// </summary>
    public string TankName { get; set; }

    /// <summary>
    /// 酒品编码
    /// </summary>
    public string LiquorNumber { get; set; }

    /// <summary>
    /// 酒品名称
    /// </summary>
    public string LiquorName { get; set; }

    /// <summary>
    /// 库区名称
    /// </summary>
    public string WhLocName { get; set; }
}


/// <summary>
/// Carries the inventory columns plus the stock-count person and time, both copied as raw history
/// strings, and an Operation column that PageAsync always sets to the same fixed text.
/// </summary>
public class OpcTankStockCountReportOutput
{
    [ExporterHeader(DisplayName = "库区")]
    public string WhLocName { get; set; }

    [ExporterHeader(DisplayName = "酒罐")]
    public string TankNumber { get; set; }

    [ExporterHeader(DisplayName = "酒罐")]
    public string TankName { get; set; }

    [ExporterHeader(DisplayName = "酒品")]
    public string LiquorName { get; set; }

    [ExporterHeader(DisplayName = "生产年份")]
    public string ProductionYear { get; set; }

    [ExporterHeader(DisplayName = "标准容量")]
    public decimal? StandardCapacity { get; set; }

    [ExporterHeader(DisplayName = "当前容量")]
    public string CurrentCapacity { get; set; }

    [ExporterHeader(DisplayName = "当前液位")]
    public string CurrentLevel { get; set; }

    [ExporterHeader(DisplayName = "当前酒度")]
    public string CurrentAlcoholDegree { get; set; }

    [ExporterHeader(DisplayName = "当前温度")]
    public string CurrentTemperature { get; set; }

    [ExporterHeader(DisplayName = "最后更新时间")]
    public DateTime? LastUpdateTime { get; set; }


    [ExporterHeader(DisplayName = "盘点员")]
    public string StockCountUser { get; set; }

    [ExporterHeader(DisplayName = "盘点时间")]
    public string StockCountTime { get; set; }

    [ExporterHeader(DisplayName = "操作")]
    public string Operation { get; set; }
}

/// <summary>
/// Base for reports read from PlcHistoryData; subclasses inherit NewPageAsync and QueryByTypes and
/// override PageAsync.
/// </summary>
public abstract class OpcReportHistoryBase<InputT, OutT> : OpcReportBase<InputT, OutT>
where InputT : BasePageInput
where OutT : class, new()
{
    public OpcReportHistoryBase(IServiceProvider serviceProvider, SqlSugarRepository<OpcChangeEvent> rep)
        : base(serviceProvider, rep)
    {
    }

    /// <summary>
    /// 通过历史数据Id分页查询
    /// </summary>
    /// <param name="input"></param>
    /// <param name="id"></param>
    /// <returns></returns>
    [HttpPost("newPage")]
    public async Task<SqlSugarPagedList<OutT>> NewPageAsync([FromBody] InputT input, [FromQuery] long id)
    {
        // The id must name an existing history row whose Data holds a serialized SqlSugarPagedList
        // of OutT, and only its Items are used.
        var result = await Rep.Change<PlcHistoryData>().AsQueryable().FirstAsync(r => r.Id == id);
        var items = JsonConvert.DeserializeObject<SqlSugarPagedList<OutT>>(result.Data).Items.ToList();
        // The saved list is paged again in memory, and Total is the count of saved items, not the
        // saved Total. With 25 saved items, Page 3 and PageSize 10 return items 21 to 25 with
        // Total 25.
        var itemsPage = items.Skip((input.Page - 1) * input.PageSize).Take(input.PageSize);
        return new SqlSugarPagedList<OutT>()
        {
            Items = itemsPage,
            Total = items.Count,
            Page = input.Page,
            PageSize = input.PageSize
        };
    }

    /// <summary>
    /// 某罐某类罐属性点位的最新历史值（历史数据的设备编码即罐编码，点位编码即点位类型名）；没有时为 null
    /// </summary>
    protected PlcHistoryData QueryByTypes(string tankNumber, DataPointType type)
    {
        // The point number is the enum member's name, so DataPointType.TankProp_Level looks up
        // rows whose PointNumber is TankProp_Level. Sorting by UpdationTime descending and taking
        // the first row gives the newest reading.
        var pointNumber = type.ToString();
        return Rep.Change<PlcHistoryData>().AsQueryable().Where(r => r.EquipmentNumber == tankNumber && r.PointNumber == pointNumber).OrderBy(r => r.UpdationTime, OrderByType.Desc).First();
    }
}


/// <summary>
/// OPC报表 -> 库存盘点报表
/// </summary>
[ApiDescriptionSettings("OPCUA报表", Name = "OpcTankStockCountReport", Order = 100)]
public class OpcTankStockCountReportService : OpcReportHistoryBase<OpcTankStockCountReportInput, OpcTankStockCountReportOutput>
{
    public OpcTankStockCountReportService(IServiceProvider serviceProvider, SqlSugarRepository<OpcChangeEvent> rep)
        : base(serviceProvider, rep)
    {
    }

    [HttpPost("page")]
    public override async Task<SqlSugarPagedList<OpcTankStockCountReportOutput>> PageAsync(OpcTankStockCountReportInput input)
    {
        #region 获取筛选设备
        // Unlike the inventory report, no tank-number restriction is added, so every equipment row
        // passing the optional filters becomes a candidate.
        var tanks = Rep.Change<Plc_Area_EquipmentData>().AsQueryable()
                       .Where(r => (input.WhLocName == null || r.WhLocName.Contains(input.WhLocName))
                                && (input.TankNumber == null || r.Number.Contains(input.TankNumber))
                                && (input.TankName == null || r.Name.Contains(input.TankName))
)
                       .Select(r => new
                       {
                           r.AreaNumber,
                           TankNumber = r.Number,
                           TankName = r.Name,
                           r.WhLocName
                       })
                       .ToList();

        // 查询酒罐
        var tankNumbers = tanks.Select(t => t.TankNumber);
        // Orders without a matching pallet row are dropped by the inner join. At most one order
        // per tank survives the grouping, taken in query order, so the left join below yields one
        // row per equipment row.
        var orderdata = Rep.Change<Plc_AddOrder_Modbus>().AsQueryable()
                           .Where(r => tankNumbers.Contains(r.TankNo))
                           .InnerJoin<Plc_WhLoc_Static_Modbus>((o, p) => o.PalletStaticId == p.Id)
                           .Select((o, p) => new
                           {
                               TankNumber = o.TankNo,
                               LiquorNumber = o.WineNo,
                               LiquorName = o.WineName,
                               ProductionYear = p.BoundYear,
                               StandardCapacity = p.WineCapacity
                           })
                           .ToList()
                           .GroupBy(r => r.TankNumber)
                           .Select(g => g.First())
                           .ToList();

        // Tanks without an order stay in the list with null liquor fields. A liquor filter then
        // excludes those tanks.
        var inventories = tanks.LeftJoin(orderdata, t => t.TankNumber, o => o.TankNumber, (t, o) => new
        {
            t.WhLocName,
            t.TankNumber,
            t.TankName,
            LiquorNumber = o?.LiquorNumber,
            LiquorName = o?.LiquorName,
            ProductionYear = o?.ProductionYear,
            StandardCapacity = o?.StandardCapacity
        })
                               .WhereIF(input.LiquorNumber != null, r => r.LiquorNumber != null && r.LiquorNumber.Contains(input.LiquorNumber))
                               .WhereIF(input.LiquorName != null, r => r.LiquorName != null && r.LiquorName.Contains(input.LiquorName))
                               .ToList();
        // When nothing matches, an empty page with Total 0 is returned before any history query
        // runs.
        if (inventories == null || !inventories.Any())
            return new SqlSugarPagedList<OpcTankStockCountReportOutput>()
            {
                Items = [],
                Total = 0,
                Page = input.Page,
                PageSize = input.PageSize
            };
        #endregion

        #region 各类点位数据
        var equipments = inventories.Select(i => i.TankNumber).ToList();
        var pointTypes = new DataPointType[]
        {
           DataPointType.TankProp_StockCountTime,
           DataPointType.TankProp_StockCountUser,
        };

        var points = Rep.Change<PlcPoints>().AsQueryable().Where(u => equipments.Contains(u.AreaNumber) && pointTypes.Contains((DataPointType)u.DataType)).Select(u => u.Number).ToList();

        List<ValueTuple<string, DateTime>> maxTimes = new();
        // Runs one query per matching tank, not just per row on the page, to find the newest
        // UpdationTime among history rows with point number ID. With 35 matching tanks that is 35
        // queries whatever the page size, and the stock-count lookups below depend on these times.
        foreach (var equipment in equipments)
        {
            var time = Rep.Change<PlcHistoryData>().AsQueryable().Where(r => r.EquipmentNumber == equipment && r.PointNumber == "ID").Max(r => r.UpdationTime);
            maxTimes.Add(new(equipment, time));
        }

        #endregion

        // 获取库存列表
        var totalCount = inventories.Count();

        // There is no grouping step here, so identical rows stay separate and each counts toward
        // Total. Paging is one-based and in memory.
        var items = inventories.Skip((input.Page - 1) * input.PageSize).Take(input.PageSize).Select(tank =>
        {
            // Each row takes its own tank's latest capacity, level, alcohol-degree and temperature.
            var capData = QueryByTypes(tank.TankNumber, DataPointType.TankProp_Capacity);
            // Together with the two stock-count queries below, each row costs six queries, so a
            // page of 10 rows runs 60.
            var levelData = QueryByTypes(tank.TankNumber, DataPointType.TankProp_Level);
            var wineData = QueryByTypes(tank.TankNumber, DataPointType.TankProp_Wine);
            var airData = QueryByTypes(tank.TankNumber, DataPointType.TankProp_Air);
            // The stock-count time is the TankProp_StockCountTime row stamped at exactly the
            // tank's newest ID time from maxTimes. A stock-count row saved at any other moment is
            // not matched and leaves the column null, and the user lookup on the next line follows
            // the same rule.
            var stockCountTimeData = Rep.Change<PlcHistoryData>().AsQueryable().Where(r => r.EquipmentNumber == tank.TankNumber && r.PointNumber == "TankProp_StockCountTime" && r.UpdationTime == maxTimes.FirstOrDefault(f => f.Item1 == tank.TankNumber).Item2).First();
            var stockCountUserData = Rep.Change<PlcHistoryData>().AsQueryable().Where(r => r.EquipmentNumber == tank.TankNumber && r.PointNumber == "TankProp_StockCountUser" && r.UpdationTime == maxTimes.FirstOrDefault(f => f.Item1 == tank.TankNumber).Item2).First();

            // Readings are formatted as in the inventory report: blank when missing, otherwise
            // RetainNumbers output in the 0.0 pattern, with LastUpdateTime taken from the
            // alcohol-degree reading. StockCountUser and StockCountTime are the stored Data
            // strings unchanged.
            return new OpcTankStockCountReportOutput
            {
                WhLocName = tank.WhLocName,
                TankNumber = tank.TankNumber,
                TankName = tank.TankName,
                LiquorName = tank.LiquorName,
                ProductionYear = tank.ProductionYear.HasValue && tank.ProductionYear != 0 ? tank.ProductionYear.ToString() : "",
                StandardCapacity = tank.StandardCapacity,
                CurrentCapacity = capData == null ? "" : $"{AdminStringHelper.RetainNumbers(capData.Data):0.0}",
                CurrentLevel = levelData == null ? "" : $"{AdminStringHelper.RetainNumbers(levelData.Data):0.0}",
                CurrentAlcoholDegree = wineData == null ? "" : $"{AdminStringHelper.RetainNumbers(wineData.Data):0.0}",
                CurrentTemperature = airData == null ? "" : $"{AdminStringHelper.RetainNumbers(airData.Data):0.0}",
                LastUpdateTime = wineData?.UpdationTime,

                StockCountUser = stockCountUserData?.Data,
                StockCountTime = stockCountTimeData?.Data,
                Operation = "详情"
            };
        }).ToList();

        // Items holds only the requested page; Total is the count of all matches.
        return new SqlSugarPagedList<OpcTankStockCountReportOutput>()
        {
            Items = items,
            Total = totalCount,
            Page = input.Page,
            PageSize = input.PageSize
        };
    }
}
