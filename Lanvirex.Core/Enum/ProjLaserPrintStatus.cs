/*
 * Two print outcomes: PRINT_FINISH is 0 and PRINT_NG is 1.
 */
namespace Lanvirex.Core.Enum;

public enum ProjLaserPrintStatus
{
    PRINT_FINISH,
    PRINT_NG,
}
