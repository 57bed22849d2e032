namespace Lanvirex.Application.Pda.Barcode.Dto;

public class PdaReportTemplate
{
}
