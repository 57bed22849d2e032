/*
 * Builds the paged water-treatment device report by enriching each row on the current page with
 * the newest sensor readings. The page comes from `_tablePageEXport` and is mapped to output rows.
 * One OpcData query then covers the page's device numbers and a fixed list of data point types,
 * and only the newest record for each (number, type) pair is kept. `MapDataPointToOutput` writes
 * each record onto the matching property, using the `GetValueAs` helpers to convert by the stored
 * DataType. `SetRepairInfo` runs last because it reads the expiry flags that the mapping step
 * sets.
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
using Mapster;

namespace Lanvirex.Application;

/// <summary>
/// OPCUA设备运行状态报表服务
/// </summary>
[ApiDescriptionSettings("OPCUA报表", Name = "OpcWaterTreatmentReport", Order = 100)]
public partial class OpcWaterTreatmentReportService : OpcReportBase<OpcWaterTreatmentReportInput, OpcWaterTreatmentReportOutput>
{
    /// <summary>
    /// Adds no state of its own; both arguments go straight to the base constructor.
    /// </summary>
    public OpcWaterTreatmentReportService(IServiceProvider serviceProvider, SqlSugarRepository<OpcChangeEvent> rep)
        : base(serviceProvider, rep)
    {
    }

    /// <summary>
    /// 获取水处理设备运行状态
    /// </summary>
    public override async Task<SqlSugarPagedList<OpcWaterTreatmentReportOutput>> PageAsync(OpcWaterTreatmentReportInput input)
    {
        // 1. 获取当前页的水处理编号列表
        var pagedResult = await _tablePageEXport(input);

        // 转换为输出类型
        var result = pagedResult.Adapt<SqlSugarPagedList<OpcWaterTreatmentReportOutput>>();
        // The rows are filled in place below: keep one list of them.
        result.Items = result.Items.ToList();

        // The query below is limited to the device numbers on this page. An empty page yields an
        // empty list, so no row is filled.
        var waterTreatmentNumbers = result.Items.Select(r => r.WaterTreatmentNumber).ToList();

        // 3. 定义需要批量查询的数据点类型
        var dataPointTypes = new[]
        {
            DataPointType.RawWaterConductivity,
            DataPointType.Level1Conductivity,
            DataPointType.Level2Conductivity,
            DataPointType.Level2PH,
            DataPointType.RawWaterTankLevel,
            DataPointType.UltrafiltrationTankLevel,
            DataPointType.Level1WaterTankLevel,
            DataPointType.PureWaterTankLevel,
            DataPointType.FilterBagUsedDays,
            DataPointType.FilterBagExpireTime,
            DataPointType.FilterElementUsedDays,
            DataPointType.FilterElementExpireTime,
            DataPointType.CarbonFilterUsedDays,
            DataPointType.CarbonFilterExpireTime
        };

        // 4. 批量查询所有设备的最新数据
        var allOpcData = await Rep.Change<OpcData>().AsQueryable()
            .SplitTable(tabs => tabs.Take(1))
            .Where(r => waterTreatmentNumbers.Contains(r.Number) && dataPointTypes.Contains(r.DataPointType))
            .ToListAsync();

        // 按水处理编号和数据点类型分组，只取最新的数据
        var latestDataDict = allOpcData
            .GroupBy(r => (r.Number, r.DataPointType))
            .ToDictionary(g => g.Key, g => g.OrderByDescending(r => r.Timestamp).First());

        // 5. 在内存中映射数据点到设备（无需额外查询）
        foreach (var device in result.Items)
        {
            // Looping over the fixed type list rather than over the dictionary means that a type
            // with no stored record leaves its property at the default, 0 or false.
            foreach (var dataPointType in dataPointTypes)
            {
                // The tuple key holds only the newest record per pair. For example, device W01
                // with Level2PH records at 10:00 and 10:05 gets the 10:05 value.
                if (latestDataDict.TryGetValue((device.WaterTreatmentNumber, dataPointType), out var record))
                    MapDataPointToOutput(device, dataPointType, record);
            }

            // This must follow the mapping loop. A device with no expiry records keeps all three
            // flags false and is marked "不更换" for each part.
            SetRepairInfo(device);
        }

        // Paging totals come from the first page query; only the row values were added here.
        return result;
    }

    /// <summary>
    /// 映射数据点值到输出对象
    /// </summary>
    private void MapDataPointToOutput(
        OpcWaterTreatmentReportOutput output,
        DataPointType dataPointType,
        OpcData record)
    {
        // All three conversions run for every record, even though each case uses just one of them.
        // Each conversion returns a default rather than throwing on a mismatched DataType.
        decimal value = GetValueAsDecimal(record);
        int valueInt = GetValueAsInt(record);
        bool valueBool = GetValueAsBool(record);

        // Conductivity, pH and tank levels take the decimal value, used-days take the int value,
        // and expire flags take the bool value. A type outside these cases leaves the output
        // untouched.
        switch (dataPointType)
        {
            case DataPointType.RawWaterConductivity:
                output.RawWaterConductivity = value;
                break;

            case DataPointType.Level1Conductivity:
                output.Level1Conductivity = value;
                break;

            case DataPointType.Level2Conductivity:
                output.Level2Conductivity = value;
                break;

            case DataPointType.Level2PH:
                output.Level2PH = value;
                break;

            case DataPointType.RawWaterTankLevel:
                output.RawWaterTankLevel = value;
                break;

            case DataPointType.UltrafiltrationTankLevel:
                output.UltrafiltrationTankLevel = value;
                break;

            case DataPointType.Level1WaterTankLevel:
                output.Level1WaterTankLevel = value;
                break;

            case DataPointType.PureWaterTankLevel:
                output.PureWaterTankLevel = value;
                break;

            case DataPointType.FilterBagUsedDays:
                output.FilterBagUsedDays = valueInt;
                break;

            case DataPointType.FilterBagExpireTime:
                output.FilterBagExpireTime = valueBool;
                break;

            case DataPointType.FilterElementUsedDays:
                output.FilterElementUsedDays = valueInt;
                break;

            case DataPointType.FilterElementExpireTime:
                output.FilterElementExpireTime = valueBool;
                break;

            case DataPointType.CarbonFilterUsedDays:
                output.CarbonFilterUsedDays = valueInt;
                break;

            case DataPointType.CarbonFilterExpireTime:
                output.CarbonFilterExpireTime = valueBool;
                break;
        }
    }

    /// <summary>
    /// 从OpcData实体中获取decimal类型的值（兼容IntegerValue字段）
    /// </summary>
    private decimal GetValueAsDecimal(OpcData? record)
    {
        // A null record reads as 0, the same as a missing value.
        if (record == null)
            return 0;

        // Int 35 gives 35, String "7.2" gives 7.2, and String "abc", a null value or any other
        // DataType such as Boolean gives 0.
        return record.DataType switch
        {
            OpcDataType.Float => record.NumericValue ?? 0,
            OpcDataType.Int => record.IntegerValue ?? 0,
            OpcDataType.String => decimal.TryParse(record.StringValue, out var val) ? val : 0,
            _ => 0
        };
    }

    /// <summary>
    /// 从OpcData实体中获取int类型的值（兼容IntegerValue字段）
    /// </summary>
    private int GetValueAsInt(OpcData? record)
    {
        if (record == null)
            return 0;

        // A Float is truncated toward zero, so 12.9 gives 12 and -1.5 gives -1. A value outside
        // the int range makes the decimal-to-int cast throw OverflowException.
        return record.DataType switch
        {
            OpcDataType.Int => record.IntegerValue ?? 0,
            OpcDataType.Float => (int)(record.NumericValue ?? 0),
            OpcDataType.String => int.TryParse(record.StringValue, out var val) ? val : 0,
            _ => 0
        };
    }

    /// <summary>
    /// 从OpcData实体中获取bool类型的值
    /// </summary>
    private bool GetValueAsBool(OpcData? record)
    {
        if (record == null)
            return false;

        // Any nonzero Int or Float is true. A String is first tried with bool.TryParse, which
        // accepts "True" or "false" in any case. Failing that, only "1" gives true, while "0",
        // other text or null give false.
        return record.DataType switch
        {
            OpcDataType.Boolean => record.BooleanValue ?? false,
            OpcDataType.Int => (record.IntegerValue ?? 0) != 0,
            OpcDataType.Float => (record.NumericValue ?? 0) != 0,
            OpcDataType.String => bool.TryParse(record.StringValue, out var val) ? val : record.StringValue == "1" || record.StringValue?.ToLower() == "true",
            _ => false
        };
    }

    /// <summary>
    /// Turns each of the three expiry flags into replacement text: true becomes "需更换" and false
    /// becomes "不更换".
    /// </summary>
    private void SetRepairInfo(OpcWaterTreatmentReportOutput output)
    {
        // bool 转 string（0/1 对应更换状态）
        if (output.FilterBagExpireTime)
        {
            output.FilterBagRepairInfo = "需更换";
        }
        else 
        {
            output.FilterBagRepairInfo = "不更换";
        }

        if (output.FilterElementExpireTime)
        {
            output.FilterElementRepairInfo = "需更换";
        }
        else
        {
            output.FilterElementRepairInfo = "不更换";
        }
        if (output.CarbonFilterExpireTime)
        {
            output.CarbonFilterRepairInfo = "需更换";
        }
        else
        {
            output.CarbonFilterRepairInfo = "不更换";
        }
    }
}
