/*
 * Holds two process-wide settable strings, BillParams and BillSchema.
 */
namespace Lanvirex.Application.Pda.Contract;

public static class Config
{
    public static string BillParams { get; set; }
    public static string BillSchema { get; set; }
}
