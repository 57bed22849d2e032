/*
 * Its only member, Create, holds 0, which is also the type's default value.
 */
namespace Lanvirex.Core.Enum.XKingdee;

public enum BarStatusType
{
    Create,
}
