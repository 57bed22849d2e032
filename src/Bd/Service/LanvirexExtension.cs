/*
 * Declares an empty static class LanvirexExtension in this namespace.
 */
namespace Lanvirex.Application.Bd.Service;

public static class LanvirexExtension
{
}
