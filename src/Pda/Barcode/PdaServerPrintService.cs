using Lanvirex.Application.Pda.Barcode.Dto;

namespace Lanvirex.Application.Pda.Barcode;

public class PdaServerPrintService
{
    public void Prints(List<PdaReportPrintInfo> reportPrintInfos) => throw new NotImplementedException();
}
