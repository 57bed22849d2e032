/*
 * Its single member 不考虑 is 0, so it is also the default value.
 */
namespace Lanvirex.Core.Enum;

/// <summary>排程时对库存齐套的要求</summary>
public enum ApsVerifiedLimit
{
    不考虑,
}
