/*
 * Head 0 is the default; Detail is 1.
 */
namespace Lanvirex.Core.Enum;

public enum LocalBillLinkMappingScanType
{
    Head,
    Detail,
}
