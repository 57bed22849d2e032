/*
 * Carries one report with its printer name and copy count.
 */
using Stimulsoft.Report;

namespace Lanvirex.Application.Pda.Barcode.Dto;

public class PdaReportPrintInfo
{
    public StiReport Report { get; set; }
    public string PrintName { get; set; }
    public int Count { get; set; }
}
