/*
 * Values follow declaration order: Const 0, Date 1, Field 2, Serial 3.
 */
namespace Lanvirex.Core.Enum;

/// <summary>编码规则元素类型：常量、日期、实体字段、流水号</summary>
public enum ElementType
{
    Const,
    Date,
    Field,
    Serial,
}
