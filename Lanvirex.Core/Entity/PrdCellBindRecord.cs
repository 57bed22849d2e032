/*
 * Record of one cell barcode (Sn) with its grade, result and test readings. Every field is a
 * string, including dates, voltages and resistances, so sorting or comparing them works on text.
 * LFResistancee keeps its spelling because it is the mapped property name.
 */
using Admin.NET.Core;
using Lanvirex.Core.Enum;
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>电芯绑定记录：电芯条码与其分容/测试数据</summary>
[SugarTable(null, "电芯绑定记录")]
public class PrdCellBindRecord : EntityTenant
{
    public string Sn { get; set; }
    public string BatchCode { get; set; }
    public string Result { get; set; }
    public string Grade { get; set; }
    public string KValue { get; set; }
    public string TestDate { get; set; }
    public string TestVoltage { get; set; }
    public string TestResistance { get; set; }
    public string LFDate { get; set; }
    public string LFVoltage { get; set; }
    public string LFResistancee { get; set; }
    public string LFCapacitance { get; set; }
    public string Description { get; set; }
}
