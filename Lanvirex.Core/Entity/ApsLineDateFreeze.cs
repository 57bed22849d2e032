/*
 * Each row freezes one Date for one line, and Line is loaded from LineId through SqlSugar's
 * one-to-one navigation.
 */
using Admin.NET.Core;
using Lanvirex.Core.Enum;
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>产线冻结日期：冻结的日期不排程</summary>
[SugarTable(null, "产线冻结日期")]
public class ApsLineDateFreeze : BdEntityBase
{
    public long LineId { get; set; }
    [Navigate(NavigateType.OneToOne, nameof(LineId))]
    public PrdLine Line { get; set; }
    public DateTime Date { get; set; }
}
