/*
 * Adds only a list of barcode entries to the bill base, joined where each entry's Id equals this
 * bill's primary key.
 */
using Admin.NET.Core;
using Lanvirex.Core.Enum;
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>条码批量放行单：把待处理的检验条码批量判为合格</summary>
[SugarTable(null, "条码批量放行单")]
public class QmBarcodeBatchRelease : BillEntityBase
{
    [Navigate(NavigateType.OneToMany, nameof(QmBarcodeBatchReleaseEntry.Id))]
    public List<QmBarcodeBatchReleaseEntry> Entries { get; set; }
}
