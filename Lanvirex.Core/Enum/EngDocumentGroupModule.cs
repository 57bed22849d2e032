/*
 * Values start at 1, so the default 0 matches no named module.
 */
namespace Lanvirex.Core.Enum;

/// <summary>工程资料组所属模块</summary>
public enum EngDocumentGroupModule
{
    分解层级工艺 = 1,
    质检标准 = 2,
}
