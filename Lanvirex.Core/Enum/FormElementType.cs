/*
 * Declares no members, so any value, including 0, has no name.
 */
namespace Lanvirex.Core.Enum;

public enum FormElementType
{
}
