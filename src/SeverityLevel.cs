/*
 * Defines three severity levels, which take the implicit values 0, 1 and 2.
 */
namespace Lanvirex.Application;

/// <summary>不合格的严重程度</summary>
public enum SeverityLevel
{
    Minor,
    Major,
    Critical,
}
