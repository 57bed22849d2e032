/*
 * OK 0 is the default; NG is 1.
 */
namespace Lanvirex.Core.Enum;

/// <summary>复检结果</summary>
public enum InspectionResult
{
    OK,
    NG,
}
