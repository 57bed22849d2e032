/*
 * Declares an empty static extension class in the localization namespace.
 */
namespace Lanvirex.Application.Pda.Localization;

public static class LanvirexExtension
{
}
