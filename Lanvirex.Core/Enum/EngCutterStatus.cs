/*
 * InStock 0, OutStock 1, Scrap 2; InStock is the default.
 */
namespace Lanvirex.Core.Enum;

/// <summary>刀具状态</summary>
public enum EngCutterStatus
{
    InStock,
    OutStock,
    Scrap,
}
