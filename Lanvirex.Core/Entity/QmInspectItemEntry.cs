/*
 * One sub-item to inspect, with method, standard and float values as text; DataInputType and
 * IsSpecial are nullable, so either may be unset.
 */
using Admin.NET.Core;
using Lanvirex.Core.Enum;
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>检验子项</summary>
[SugarTable(null, "检验子项")]
public class QmInspectItemEntry : EntryEntityBase
{
    public string InspectChildItem { get; set; }
    public string InspectMethod { get; set; }
    public string InspectStdValue { get; set; }
    public QmInspectDataInputType? DataInputType { get; set; }
    public string InspectFloatValue { get; set; }
    public bool? IsSpecial { get; set; }
}
