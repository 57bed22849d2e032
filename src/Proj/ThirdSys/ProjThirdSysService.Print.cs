/*
 * Automatically prints barcodes after pushed data has produced them. It reads the production
 * orders and, from the ERP material form, each material's template name. It matches report
 * templates under one function key and print mappings by device number, then groups barcode ids by
 * template, printer and material. One report per group goes to the server print service, and the
 * printed barcodes' counters are updated. Any exception, including a missing material, template or
 * mapping, goes to onError when one is given and is rethrown otherwise.
 */
using Admin.NET.Core.Service;
using Lanvirex.Application.Pda.Barcode;
using Lanvirex.Application.Pda.Barcode.Dto;

namespace Lanvirex.Application.Proj.ThirdSys;

public partial class ProjThirdSysService
{
    /// <summary>
    /// 推送数据生成条码后的自动打印: 按生产订单的机台（F_SBRV_Base）找打印映射，按物料的条码模板名（F_asdf_Text_ca9）找模板，
    /// 同模板、打印机、物料的条码一起打印，再记已打印数。出错时交给 onError（没有则抛出）。
    /// </summary>
    private async Task AfterPrint(List<string> moBillNos, List<string> materialNumbers, List<BarBarcode> barcodes, Action<Exception> onError)
    {
        try
        {
            // No barcodes means a return before any ERP or database query.
            if (barcodes.Count == 0) return;
            var moBills = await GetMoBills(moBillNos);
            var mData = await App.GetService<K3CloudInterface>(ServiceProvider).GetK3CloudClient().QueryBillData(new QueryBillParam
            {
                FormId = "BD_MATERIAL",
                FieldKeys = ["FNumber", "F_asdf_Text_ca9"],
                Filters =
                [
                    new QueryFilter("FDocumentStatus", QueryType.Equals, "C"),
                    new QueryFilter("FMATERIALID", QueryType.Equals, "#FMasterId"),
                    new QueryFilter("FNumber", QueryType.StdIn, materialNumbers),
                ]
            });
            // Materials with no template name contribute an empty string.
            var templateNames = mData.Select(r => r["F_asdf_Text_ca9"]?.ToString() ?? "").ToList();
            // Templates are limited to this function key and to the names returned by the ERP.
            var templates = await Rep.Change<SysReportTemplate>().AsQueryable()
                .Where(r => r.FuncKey == "K3CloudPrdMoService~barcode" && templateNames.Contains(r.Name)).ToListAsync();
            // All print mappings are loaded and matched in memory by device number.
            var mappings = await Rep.Change<ProjBarPrintMapping>().AsQueryable().ToListAsync();

            var groups = new Dictionary<string, List<long>>();
            foreach (var bill in moBills)
            {
                var moBillNo = bill["FBillNo"]?.ToString() ?? "";
                // Barcodes belong to an order through SourceBillNo, and orders with no barcodes
                // are skipped.
                var barcodeIds = barcodes.Where(r => r.SourceBillNo == moBillNo).Select(r => r.Id).ToList();
                if (barcodeIds.Count == 0) continue;
                var materialNumber = bill["FMaterialIdNumber"]?.ToString() ?? "";
                var deviceNo = bill["F_SBRV_BaseNumber"]?.ToString() ?? "";
                // A throw for any order stops the whole run before anything is printed.
                var m = mData.FirstOrDefault(r => (r["FNumber"]?.ToString() ?? "") == materialNumber)
                        ?? throw Oops.Bah($"ERP找不到物料[{materialNumber}]");
                var templateName = m["F_asdf_Text_ca9"]?.ToString() ?? "";
                var template = templates.FirstOrDefault(r => r.Name == templateName)
                               ?? throw Oops.Bah($"没有找到物料[{materialNumber}]的条码模板[{templateName}]");
                var mapping = mappings.FirstOrDefault(r => r.Number == deviceNo)
                              ?? throw Oops.Bah($"没有找到打印映射[{deviceNo}]");
                // Example key: "12|||P1|||M01". The same template and printer with a different
                // material make a separate group, and so a separate report.
                var key = $"{template.Id}|||{mapping.PrintName}|||{materialNumber}";
                if (!groups.ContainsKey(key)) groups.Add(key, new List<long>());
                groups[key].AddRange(barcodeIds);
            }

            var sysReportTemplateService = App.GetService<SysReportTemplateService>(ServiceProvider);
            var reportPrintInfos = new List<PdaReportPrintInfo>();
            foreach (var pair in groups)
            {
                // Splitting on "|||" gives keys[0] as the template id and keys[1] as the printer
                // name.
                var keys = pair.Key.Split("|||", StringSplitOptions.None);
                var report = await sysReportTemplateService.GetReport(long.Parse(keys[0]), "Lanvirex.Application.BarBarcodeService, Lanvirex.Application",
                    pair.Value.Select(r => r.ToString()).ToList());
                // One copy per report.
                reportPrintInfos.Add(new PdaReportPrintInfo { Report = report, PrintName = keys[1], Count = 1 });
            }
            App.GetService<PdaServerPrintService>(ServiceProvider).Prints(reportPrintInfos);

            // Only barcodes placed in a group count as printed; barcodes whose order was not
            // returned keep their counters.
            var printedIds = groups.SelectMany(r => r.Value).ToList();
            var printed = barcodes.Where(r => printedIds.Contains(r.Id)).ToList();
            printed.ForEach(r =>
            {
                r.PrintedQty += 1;
                r.LastPrintTime = DateTime.Now;
                r.LastPrintUserName = "System";
            });
            await Rep.Change<BarBarcode>().UpdateRangeAsync(printed);
        }
        catch (Exception ex)
        {
            // "throw;" rethrows the original exception with its stack trace when there is no
            // handler.
            if (onError == null) throw;
            onError(ex);
        }
    }
}
