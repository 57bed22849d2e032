/*
 * Lists one push target for a bill type as an entity name and a bill type number, both free text.
 */
using Admin.NET.Core;
using Lanvirex.Core.Enum;
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>单据类型下推分录</summary>
[SugarTable(null, "单据类型下推分录")]
public class StkBillTypeNextEntry : EntryEntityBase
{
    [SugarColumn(Length = 100, IsNullable = true)]
    public string NextEntityName { get; set; }
    [SugarColumn(Length = 100, IsNullable = true)]
    public string NextBillTypeNumber { get; set; }
}
