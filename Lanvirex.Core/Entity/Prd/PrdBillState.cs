/*
 * Enum for PrdMi.State. An unset value defaults to 正常, the first member (0).
 */
namespace Lanvirex.Core.Entity.Prd;

/// <summary>制令单业务状态</summary>
public enum PrdBillState
{
    正常,
    已关闭,
}
