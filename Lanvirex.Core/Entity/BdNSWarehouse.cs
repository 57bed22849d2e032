/*
 * Stores a warehouse row with the NS-side key and code, both optional strings of up to 64
 * characters; the table name is left to SqlSugar's default mapping.
 */
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>NS 仓库：NS 拉取时按编码或 NS 编码匹配，找不到时新建</summary>
[SugarTable(null, "NS仓库")]
public class BdNSWarehouse : EsBdEntityBase
{
    [SugarColumn(ColumnDescription = "NS主键Id", Length = 64, IsNullable = true)]
    public string NsId { get; set; }

    [SugarColumn(ColumnDescription = "NS编码", Length = 64, IsNullable = true)]
    public string NsNumber { get; set; }
}
