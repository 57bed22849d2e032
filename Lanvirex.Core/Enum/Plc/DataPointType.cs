/*
 * Explicit values 0 to 33 cover alarms, medium consumption, valves, pumps, tank readings, water
 * treatment readings, filter lifetimes, tank properties, weight and air compressor points. Every
 * value is fixed, so adding members never shifts existing ones.
 */
namespace Lanvirex.Core.Enum.Plc;

/// <summary>
/// 点位类型（OPC数据配置 OpcDataSetting.DataPointType，PLC点位 PlcPoints.DataType；罐属性点位 TankProp_* 的名称也用作 PlcHistoryData.PointNumber）
/// </summary>
public enum DataPointType
{
    报警 = 0,
    介质消耗 = 1,
    Valve = 2,
    Piece = 3,
    /// <summary>泵的开关点位（泵报表按整数 4 关联）</summary>
    Pump = 4,
    TankLevel = 5,
    TankLevelHeight = 6,
    TankLiquidTemp = 7,
    TankInnerTemp = 8,
    TankOuterTemp = 9,
    RawWaterConductivity = 10,
    Level1Conductivity = 11,
    Level2Conductivity = 12,
    Level2PH = 13,
    RawWaterTankLevel = 14,
    UltrafiltrationTankLevel = 15,
    Level1WaterTankLevel = 16,
    PureWaterTankLevel = 17,
    FilterBagUsedDays = 18,
    FilterBagExpireTime = 19,
    FilterElementUsedDays = 20,
    FilterElementExpireTime = 21,
    CarbonFilterUsedDays = 22,
    CarbonFilterExpireTime = 23,
    /// <summary>
    /// The names of these six members are matched as text, so renaming one changes which history
    /// rows it finds.
    /// </summary>
    TankProp_StockCountTime = 24,
    TankProp_StockCountUser = 25,
    TankProp_Capacity = 26,
    TankProp_Level = 27,
    TankProp_Wine = 28,
    TankProp_Air = 29,
    WeightPV = 30,
    BdAirCompressorRunningStatus = 31,
    AirCompressorAlarmStatus = 32,
    BdAirCompressorRunningTime = 33,
}
