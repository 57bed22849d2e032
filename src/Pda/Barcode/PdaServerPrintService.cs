/*
 * Renders each report on the server and saves every copy as a PDF in a subfolder named after its
 * printer, under the configured print folder.
 */
using Lanvirex.Application.Pda.Barcode.Dto;
using Stimulsoft.Report;

namespace Lanvirex.Application.Pda.Barcode;

/// <summary>
/// 服务器打印: 手持端选"服务器打印"时, 报表在服务器上生成并交给指定的打印机。
/// 打印机是设备, 这里不重建: 每一份打印成 PDF 放在打印目录(配置 PdaPrintFolder, 默认 print)下以打印机名命名的子目录里。
/// </summary>
public class PdaServerPrintService : ITransient
{
    public void Prints(List<PdaReportPrintInfo> reportPrintInfos)
    {
        var folder = App.Configuration["PdaPrintFolder"] ?? "print";
        foreach (var info in reportPrintInfos)
        {
            info.Report.Render();
            // An empty printer name goes to the "default" subfolder.
            var printerFolder = Path.Combine(folder, string.IsNullOrEmpty(info.PrintName) ? "default" : info.PrintName);
            Directory.CreateDirectory(printerFolder);
            // A count of zero or less still writes one copy.
            for (var i = 0; i < Math.Max(info.Count, 1); i++)
            {
                // The id generator's value after the millisecond timestamp keeps copies written in
                // the same millisecond from sharing a name.
                using var stream = File.Create(Path.Combine(printerFolder, $"{DateTime.Now:yyyyMMddHHmmssfff}_{YitIdHelper.NextId()}.pdf"));
                info.Report.ExportDocument(StiExportFormat.Pdf, stream);
            }
        }
    }
}
