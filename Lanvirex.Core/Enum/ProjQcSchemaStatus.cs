/*
 * Yes is 0 and No is 1, so an unset value reads as Yes.
 */
namespace Lanvirex.Core.Enum;

public enum ProjQcSchemaStatus
{
    Yes,
    No,
}
