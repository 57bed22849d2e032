/*
 * Declares a static class with no members in the Lanvirex.Core.Extensions namespace.
 */
namespace Lanvirex.Core.Extensions;

public static class LanvirexExtension
{
}
