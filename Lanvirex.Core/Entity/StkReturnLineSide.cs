/*
 * Maps the header of a return-to-line-side bill, keeping print status, time and user, and loads
 * its lines by matching their Id to this bill's key.
 */
using Admin.NET.Core;
using Lanvirex.Core.Enum;
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>退线边单</summary>
[SugarTable(null, "退线边单")]
public class StkReturnLineSide : BillEntityBase
{
    /// <summary>
    /// All three print columns are nullable, so a bill can be stored with no print record.
    /// </summary>
    [SugarColumn(IsNullable = true)]
    public PrintStatus? IsPrinted { get; set; }
    [SugarColumn(IsNullable = true)]
    public DateTime? PrintTime { get; set; }
    [SugarColumn(Length = 100, IsNullable = true)]
    public string PrintUser { get; set; }
    [Navigate(NavigateType.OneToMany, nameof(StkReturnLineSideEntry.Id))]
    public List<StkReturnLineSideEntry> Entries { get; set; }
}
