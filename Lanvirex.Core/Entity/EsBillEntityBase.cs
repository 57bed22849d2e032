/*
 * Gives bill types virtual local and external bill numbers that subclasses can override.
 */
namespace Lanvirex.Core.Entity;

/// <summary>外部系统单据的单号字段（拉取服务按其名称匹配本地对象）</summary>
public abstract class EsBillEntityBase
{
    public virtual string BillNo { get; set; }
    public virtual string EsBillNo { get; set; }
}
