/*
 * Static class with no extension methods declared.
 */
namespace Lanvirex.Application.Entity;

public static class LanvirexExtension
{
}
