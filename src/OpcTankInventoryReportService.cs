/*
 * Builds a paged inventory-monitoring report of liquor tanks. PageAsync first loads candidate
 * tanks from equipment data. It then attaches at most one order-and-pallet record per tank to get
 * liquor, production year and standard capacity, and applies the liquor filters in memory.
 * Identical rows are grouped and the requested page is taken. For each row on that page, the
 * inherited QueryByTypes supplies the tank's newest capacity, level, alcohol-degree and
 * temperature readings.
 */
using Admin.NET.Core;
using Admin.NET.Core.Service;
using Admin.NET.Core.Service.Plc;
using Magicodes.ExporterAndImporter.Core;
using Mapster;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Entity.Plc;
using Lanvirex.Core.Enum.Plc;
using OpcDemo.Report;
using System;
using System.Collections.Concurrent;
using System.Data;
using System.Linq;
using System.Threading.Tasks;

namespace Lanvirex.Application;

public class OpcTankInventoryDataInfo : OpcData
{
    public DataPointType DataPointType { get; set; }
}

/// <summary>
/// Every filter is a substring match that PageAsync applies only when the value is not null. The
/// three tank and location filters run in the database, while the two liquor filters run in memory
/// after the order join.
/// </summary>
public class OpcTankInventoryReportInput : OpcBasePageInput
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
/// Exported report row, with ExporterHeader giving each column title. PageAsync fills only the
/// inventory group, so the classification-value fields in the second group stay null in every row
/// it returns.
/// </summary>
public class OpcTankInventoryReportOutput
{
    #region 库存特有字段
    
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

    #endregion

    #region 分类值报表字段
    [ExporterHeader(DisplayName = "库区编码")]
    public string WhLocNumber { get; set; }

    [ExporterHeader(DisplayName = "高液位报警值")]
    public decimal? HighAlert { get; set; }

    [ExporterHeader(DisplayName = "高高液位报警值")]
    public decimal? HighHighAlert { get; set; }

    [ExporterHeader(DisplayName = "罐外温度")]
    public decimal? TankOuterTemp { get; set; }

    [ExporterHeader(DisplayName = "罐内温度")]
    public decimal? TankInnerTemp { get; set; }

    [ExporterHeader(DisplayName = "液位高度")]
    public decimal? TankLevelHeight { get; set; }

    [ExporterHeader(DisplayName = "酒液温度")]
    public decimal? TankLiquidTemp { get; set; }
    #endregion
}

/// <summary>
/// OPC报表 -> 库存监控报表
/// </summary>
[ApiDescriptionSettings("OPCUA报表", Name = "OpcTankInventoryReport", Order = 100)]
public class OpcTankInventoryReportService : OpcReportHistoryBase<OpcTankInventoryReportInput, OpcTankInventoryReportOutput>
{
    public OpcTankInventoryReportService(IServiceProvider serviceProvider, SqlSugarRepository<OpcChangeEvent> rep)
           : base(serviceProvider, rep)
    {
    }

    [HttpPost("page")]
    public override async Task<SqlSugarPagedList<OpcTankInventoryReportOutput>> PageAsync(OpcTankInventoryReportInput input)
    {
        #region 获取筛选设备
        // Pulls candidate tanks from area equipment data, applying each text filter only when
        // given and keeping only numbers that contain QGT01 or QGT02. ToList runs the query here,
        // so every later join, filter and page step works in memory.
        var tanks = Rep.Change<Plc_Area_EquipmentData>().AsQueryable()
                       .Where(r => (input.WhLocName == null || r.WhLocName.Contains(input.WhLocName))
                                && (input.TankNumber == null || r.Number.Contains(input.TankNumber))
                                && (input.TankName == null || r.Name.Contains(input.TankName))
                                && (r.Number.Contains("QGT01") || r.Number.Contains("QGT02")))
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
        // Orders for those tanks are inner-joined to their static pallet row, so an order with no
        // matching pallet row is dropped. Grouping by tank and keeping the first row leaves at
        // most one order per tank, which stops the left join below from repeating a tank. No
        // ordering is applied, so the kept order is whichever row the query returns first.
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

        // This is a left join, so tanks with no order stay in the list with null liquor fields.
        // When a liquor filter is given, tanks with a null LiquorNumber or LiquorName are left out.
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

        // With no matching rows, an empty page with Total 0 and the caller's page settings is
        // returned before any history lookup runs.
        if (inventories == null || !inventories.Any())
            return new SqlSugarPagedList<OpcTankInventoryReportOutput>()
            {
                Items = [],
                Total = 0,
                Page = input.Page,
                PageSize = input.PageSize
            };
        #endregion

        #region 各类点位数据
        var equipments  = inventories.Select(i => i.TankNumber).ToList();
        var pointTypes = (DataPointType[])Enum.GetValues(typeof(DataPointType));
        #endregion

        // 获取库存列表
        var groupInventories = inventories
        .GroupBy(r => new
        {
            r.WhLocName,
            r.TankNumber,
            r.TankName,
            r.LiquorNumber,
            r.LiquorName,
            r.ProductionYear,
            r.StandardCapacity
        })
        .ToList();

        // Total counts every grouped row, and items holds only the requested page. A caller
        // asking for page 2 of size 10 with 35 tanks gets rows 11 to 20 and Total 35.
        var totalCount = groupInventories.Count();
        // Grouping on all seven columns merges rows that are identical in every field, such as one
        // tank listed twice in the equipment data with the same order. Paging is one-based and in
        // memory, so Page 1 skips nothing and only rows on the page trigger history queries.
        var items = groupInventories.Skip((input.Page - 1) * input.PageSize).Take(input.PageSize).Select(g =>
{
// Each row takes the latest live values of its own tank for each point type.
var capData = QueryByTypes(g.Key.TankNumber, DataPointType.TankProp_Capacity);
// Each QueryByTypes call is its own database query, so every row costs four queries and a page of
// 10 rows runs 40.
var levelData = QueryByTypes(g.Key.TankNumber, DataPointType.TankProp_Level);
var wineData = QueryByTypes(g.Key.TankNumber, DataPointType.TankProp_Wine);
var airData = QueryByTypes(g.Key.TankNumber, DataPointType.TankProp_Air);
// A missing reading becomes an empty string, and a present one goes through RetainNumbers and is
// formatted with the 0.0 pattern. A ProductionYear that is null or 0 also shows as blank, while
// 2019 shows as 2019. LastUpdateTime follows only the alcohol-degree reading, so it is null when
// that point has no history even if the other points do.
return new OpcTankInventoryReportOutput
{
    WhLocName = g.Key.WhLocName,
    TankNumber = g.Key.TankNumber,
    TankName = g.Key.TankName,
    LiquorName = g.Key.LiquorName,
    ProductionYear = g.Key.ProductionYear.HasValue && g.Key.ProductionYear != 0 ? g.Key.ProductionYear.ToString() : "",
    StandardCapacity = g.Key.StandardCapacity,
    CurrentCapacity = capData == null ? "" : $"{AdminStringHelper.RetainNumbers(capData.Data):0.0}",
    CurrentLevel = levelData == null ? "" : $"{AdminStringHelper.RetainNumbers(levelData.Data):0.0}",
    CurrentAlcoholDegree = wineData == null ? "" : $"{AdminStringHelper.RetainNumbers(wineData.Data):0.0}",
    CurrentTemperature = airData == null ? "" : $"{AdminStringHelper.RetainNumbers(airData.Data):0.0}",
    LastUpdateTime = wineData?.UpdationTime,
};
}).ToList();

        // Items holds the requested page of grouped rows, while Page and PageSize echo the input.
        return new SqlSugarPagedList<OpcTankInventoryReportOutput>()
        {
            Items = items,
            Total = totalCount,
            Page = input.Page,
            PageSize = input.PageSize
        };
    }
}
