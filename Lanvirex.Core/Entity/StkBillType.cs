/*
 * Defines a bill type as base data tied to an entity name, with its allowed next steps listed in
 * NextEntries, loaded where the entry's Id equals this type's key.
 */
using Admin.NET.Core;
using Lanvirex.Core.Enum;
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>单据类型</summary>
[SugarTable(null, "单据类型")]
public class StkBillType : BdEntityBase
{
    [SugarColumn(Length = 100, IsNullable = true)]
    public string EntityName { get; set; }
    [Navigate(NavigateType.OneToMany, nameof(StkBillTypeNextEntry.Id))]
    public List<StkBillTypeNextEntry> NextEntries { get; set; }
}
