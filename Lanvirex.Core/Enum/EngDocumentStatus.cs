/*
 * Added 0 is the default; Auditted is 1 and UnAuditted 2.
 */
namespace Lanvirex.Core.Enum;

/// <summary>工程资料状态</summary>
public enum EngDocumentStatus
{
    Added,
    Auditted,
    UnAuditted,
}
