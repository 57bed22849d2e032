/*
 * Gives bill types a virtual external code that subclasses can override.
 */
namespace Lanvirex.Core.Entity;

/// <summary>外部系统单据的编码字段（拉取服务按其名称匹配本地对象）</summary>
public abstract class EsBillBase
{
    public virtual string EsNumber { get; set; }
}
