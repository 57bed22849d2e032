/*
 * Five members numbered 0 to 4 in declaration order, starting at 物料编码.
 */
namespace Lanvirex.Core.Enum;

public enum EngDocumentGroupRuleType
{
    物料编码,
    物料名称,
    工序编码,
    工序名称,
    文档版本号,
}
