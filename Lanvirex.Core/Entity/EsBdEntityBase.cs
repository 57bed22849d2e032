/*
 * Adds an external system's record id and code to base data entities; both are virtual and
 * nullable, so subclasses can override them and rows can lack them.
 */
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>外部系统基础资料的基类：外部系统主键 Id 与编码（拉取服务按其名称匹配本地对象）</summary>
public abstract class EsBdEntityBase : BdEntityBase
{
    [SugarColumn(ColumnDescription = "外部系统主键Id", Length = 64, IsNullable = true)]
    public virtual string EsId { get; set; }

    [SugarColumn(ColumnDescription = "外部系统编码", Length = 64, IsNullable = true)]
    public virtual string EsNumber { get; set; }
}
