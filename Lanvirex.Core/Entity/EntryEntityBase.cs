/*
 * Base type for detail lines; because EntryId is not an identity column, the database does not
 * generate it and callers have to assign it before insert.
 */
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>
/// 明细（分录）实体基类：EntryId 是明细的主键，Id 是所属单据（根记录）的主键，Seq 是行号
/// </summary>
public abstract class EntryEntityBase
{
    [SugarColumn(ColumnDescription = "明细Id", IsPrimaryKey = true, IsIdentity = false)]
    public virtual long EntryId { get; set; }

    [SugarColumn(ColumnDescription = "单据Id")]
    public virtual long Id { get; set; }

    [SugarColumn(ColumnDescription = "行号")]
    public virtual int Seq { get; set; }
}
