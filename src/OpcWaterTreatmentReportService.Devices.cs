/*
 * Lists the equipment that owns at least one point of a water-treatment type, one page at a time.
 * The point types covered are conductivity, pH, tank level, and filter bag, filter element and
 * carbon filter usage. A first query collects equipment ids from the point settings. A second
 * query pages that equipment by number, optionally narrowed by number and name substrings.
 */
using Lanvirex.Core.Entity.Plc;
using Lanvirex.Core.Enum.Plc;

namespace Lanvirex.Application;

/// <summary>
/// The water treatment devices of the report: equipment that has points of the water treatment types.
/// </summary>
public partial class OpcWaterTreatmentReportService
{
    /// <summary>
    /// Point types that mark equipment as water treatment; adding a type here makes equipment with
    /// that kind of point appear in the report.
    /// </summary>
    private static readonly DataPointType[] WaterTreatmentPointTypes =
    [
        DataPointType.RawWaterConductivity, DataPointType.Level1Conductivity, DataPointType.Level2Conductivity, DataPointType.Level2PH,
        DataPointType.RawWaterTankLevel, DataPointType.UltrafiltrationTankLevel, DataPointType.Level1WaterTankLevel, DataPointType.PureWaterTankLevel,
        DataPointType.FilterBagUsedDays, DataPointType.FilterBagExpireTime, DataPointType.FilterElementUsedDays,
        DataPointType.FilterElementExpireTime, DataPointType.CarbonFilterUsedDays, DataPointType.CarbonFilterExpireTime,
    ];

    /// <summary>当前页的水处理设备（按编号、名称过滤）</summary>
    private async Task<SqlSugarPagedList<OpcWaterTreatmentReportOutput>> _tablePageEXport(OpcWaterTreatmentReportInput input)
    {
        // An id repeats when one equipment has several such points, which the Contains test below
        // absorbs; settings without equipment are filtered first so Value is read only on non-null
        // ids.
        var equipmentIds = await Rep.Change<OpcDataSetting>().AsQueryable()
            .Where(s => WaterTreatmentPointTypes.Contains(s.DataPointType) && s.EquipmentId != null)
            .Select(s => s.EquipmentId.Value).ToListAsync();

        // Each name filter applies only when its input is non-empty and matches a substring, so
        // number "A1" also finds "A12".
        return await Rep.Change<EngEquipment>().AsQueryable()
            .Where(e => equipmentIds.Contains(e.Id))
            .WhereIF(!string.IsNullOrEmpty(input.WaterTreatmentNumber), e => e.Number.Contains(input.WaterTreatmentNumber))
            .WhereIF(!string.IsNullOrEmpty(input.WaterTreatmentName), e => e.Name.Contains(input.WaterTreatmentName))
            .OrderBy(e => e.Number)
            .Select(e => new OpcWaterTreatmentReportOutput { WaterTreatmentNumber = e.Number, WaterTreatmentName = e.Name })
            .ToPagedListAsync(input.Page, input.PageSize);
    }
}
