/*
 * Builds a two-sheet packing workbook for the selected packages. Each package's serial is the part
 * of PackageBarcode before the first '|'. Packages whose SerialNumber equals one of those serials
 * supply a number, a name and weights, and a material query through the client from
 * K3CloudInterface supplies box specs. Sheet one gets one row per distinct barcode attribute
 * combination and sheet two one row per barcode. Each DTO list is exported to its own workbook,
 * each first sheet is copied into one combined package, and EPPlusAddHeads then inserts heading
 * rows, fills and text formatting before the bytes are returned.
 */
using Mapster;
using Magicodes.ExporterAndImporter.Core;
using Magicodes.ExporterAndImporter.Excel;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Lanvirex.Application.Adapter.K3Cloud;
using Lanvirex.Application.Adapter.K3Cloud.ApiClient;
using Lanvirex.Application.ErrorCodes;
using Lanvirex.Application.Proj.Dto;
using Lanvirex.Core.Entity;
using OfficeOpenXml;
using OfficeOpenXml.Style;
using SixLabors.ImageSharp;

namespace Lanvirex.Application.Proj;

public partial class ProjBarBarcodeService : IDynamicApiController, ITransient
{
    /// <summary>
    /// 小米标签导出
    /// </summary>
    /// <returns></returns>
    [HttpPost("bratelixExport")]
    public virtual async Task<FileContentResult> BratelixExport([FromBody] IdsInput input)
    {
        // 查询当前三层箱
        List<BarPackage> packages = await Rep.GetListAsync(r => input.Ids.Contains(r.Id));
        List<long> packageIds = packages.Select(r => r.Id).ToList();
        // The serial is the text before the first '|', so "S1|A|B" gives "S1" and a barcode
        // without '|' is used whole; Distinct keeps the lookup query from repeating values.
        List<string> serials = packages.Select(r => r.PackageBarcode.Split('|')[0]).Distinct().ToList();
        // 客户
        List<BarPackage> customers = await Rep.Change<BarPackage>().AsQueryable().Where(r => serials.Contains(r.SerialNumber)).ToListAsync();
        // Keyed by SerialNumber with null mapped to an empty string; Add requires each key to
        // appear once among the matched packages.
        Dictionary<string, BratelixExportCustomer> cdic = new ();
        foreach (BarPackage package in customers)
        {
            cdic.Add(package.SerialNumber ?? "", new BratelixExportCustomer()
            {
                Number = package.FMapNumber,
                Name = package.FMapName,
                NetWeight = package.NetWeight,
                GrossWeight = package.GrossWeight
            }); 
        }
        // 当前所有条码
        List<BarBarcode> barcodes = await Rep.Change<BarBarcode>().AsQueryable().Where(r => r.ParentPackageId != null && packageIds.Contains(r.ParentPackageId.Value)).OrderBy(r=>r.ParentPackageId).ToListAsync();
        #region 导出Excel
        IList<ProjBratelixExport1Dto> export1Dtos = new List<ProjBratelixExport1Dto>();
        // Anonymous types compare by value over every listed field, so barcodes that agree on all
        // of these collapse into one sheet-one row even if other fields such as Ex3 differ.
        var distinctBarcodes = barcodes.Select(r => new
        { 
            r.MaterialNumber,
            r.ParentPackageId,
            r.MaterialSpec,
            r.FMapNumber,
            r.FMapName,
            r.FHelpCode,
            r.GrossWeight,
            r.NetWeight,
            r.UnitName,
            r.Qty
        }).Distinct().ToList();
        // Material numbers feed the StdIn filter so the single query covers every material in the
        // export.
        var materialNumbers = barcodes.Select(r => r.MaterialNumber).Distinct().ToList();
        
        // The client is resolved from the service provider on each call.
        var k3Client = Furion.App.GetService<K3CloudInterface>(ServiceProvider).GetK3CloudClient();
        QueryBillParam queryBillParam = new QueryBillParam()
        {
            FormId = "BD_MATERIAL",
            FieldKeys = new List<string>
            {
                "FMATERIALID AS FID", "FNumber", "FName", "F_asdf_Integer1"
            },
            Filters = new ()
            {
                new ("FDocumentStatus", QueryType.Equals, "C"),
                new ("FMATERIALID", QueryType.Equals, "#FMasterId"),
                new ("FNumber", QueryType.StdIn, materialNumbers),
            },
        };
        // K3查询物料数据
        var materialDatas = await k3Client.QueryBillData(queryBillParam);

        // Running 1-based counter written to both DT7Index and RowId.
        int index = 0;
        foreach (var barcode in distinctBarcodes)
        {
            // Matches the query row whose FNumber text equals the material number with ordinal,
            // case-sensitive comparison; when none matches, BoxSpec carries a message naming the
            // missing number instead of a value.
            var materialInfo = materialDatas.FirstOrDefault(r => (r["FNumber"]?.ToString() ?? "").Equals(barcode.MaterialNumber));
            index++;
            // First cannot miss here, because barcodes were selected by packageIds and so every
            // ParentPackageId belongs to a loaded package.
            var package = packages.First(r => r.Id == barcode.ParentPackageId);
            var serialNumber = package.PackageBarcode.Split('|')[0];
            // A null customer means no package had this serial as its SerialNumber; number and
            // name fall back to empty text and weights fall back to the barcode's.
            var customer = cdic.ContainsKey(serialNumber) ? cdic[serialNumber] : null;
            // Quantity formats PackageBarQty with "0.###", so 12.5 gives "12.5", 3 gives "3" and
            // 1.23456 gives "1.235"; DateCode and BatchId are both the export day as yyyyMMdd.
            export1Dtos.Add(new ProjBratelixExport1Dto()
            {
                DT7Index = index.ToString() ?? "",
                RowId = index.ToString() ?? "",
                CartonId = serialNumber,
                PPModels = "",
                XMMaterialNumber = barcode.MaterialSpec,
                SupplierMaterialNumber = customer == null ? "" : customer.Number,
                MaterialDescription = customer == null ? "" : customer.Name,
                ModelNumber = barcode.FHelpCode,
                Brand = "Contoso",
                Place = "CN",
                BoxSize = default(string),
                BoxSpec = materialInfo != null ? (materialInfo["F_asdf_Integer1"]?.ToString() ?? "") : "K3没找到物料编码[" + barcode.MaterialNumber + "]",
                GrossWeight = customer == null ? barcode.GrossWeight : customer.GrossWeight,
                NetWeight = customer == null ? barcode.NetWeight : customer.NetWeight,
                Quantity = (package.PackageBarQty ?? 0).ToString("0.###"),
                DateCode = DateTime.Now.ToString("yyyyMMdd"),
                BatchId = DateTime.Now.ToString("yyyyMMdd"),
                SerialItemNo = "",  
            });
        }  
        
        // Sheet two is not deduplicated: every barcode produces exactly one row.
        IList<ProjBratelixExport2Dto> export2Dtos = new List<ProjBratelixExport2Dto>();
        foreach (var barcode in barcodes)
        {
            var package = packages.First(r => barcode.ParentPackageId == r.Id);
            var serialNumber = package.PackageBarcode.Split('|')[0];
            var customer = cdic.ContainsKey(serialNumber) ? cdic[serialNumber] : null;
            // Ex3 is split on ';' and the second part is used when present, so "a;b;c" gives "b";
            // with no ';' the whole Ex3 is kept.
            var exdict = (barcode.Ex3 ?? "").Split(";");
            export2Dtos.Add(new ProjBratelixExport2Dto()
            {
                ReelIdSn = exdict.Length > 1 ? exdict[1] : barcode.Ex3,
                BratelixMaterialCode = barcode.MaterialSpec,
                MaterialDescription = customer == null ? "" : customer.Name,
                ShippingQuantity = (barcode.UnitName.Equals("PCS",StringComparison.OrdinalIgnoreCase) ? (int)barcode.Qty : (int)(barcode.Qty * 1000)).ToString("0.###"),
                CartonId = serialNumber,
                DateCode = DateTime.Now.ToString("yyyyMMdd"),
                BatchNumber = DateTime.Now.ToString("yyyyMMdd"),
                SupplierPartNumber = customer == null ? "" : customer.Number,
                ManufacturerBarcode = "",
                Brand = "Contoso",               
                CountryOfOriginCode = "CN",
                Model = barcode.FHelpCode,
            });
        }


        IExporter exporter = new ExcelExporter();
        
        // This stream backs the combined package, and Save writes the finished workbook into it.
        using var memoryStream = new MemoryStream();
        
        using (var package = new ExcelPackage(memoryStream))
        {
            // The exporter returns a complete workbook as bytes, so it is reopened with EPPlus to
            // copy its first sheet into the combined package.
            var castObject = await exporter.ExportAsByteArray(export1Dtos);
            using var memoryStream1 = new MemoryStream(castObject);
            using (var package1 = new ExcelPackage(memoryStream1))
            {
                var worksheet1 = package1.Workbook.Worksheets[0];
                var targetPackage1 = package.Workbook.Worksheets.Add("小米装箱信息1");
                // Copies the used range, from A1 to the last filled cell, onto the new sheet
                // starting at A1.
                worksheet1.Cells[worksheet1.Dimension.Address].Copy(targetPackage1.Cells[1, 1]);
        
                var castObject2 = await exporter.ExportAsByteArray(export2Dtos);
                using var memoryStream2 = new MemoryStream(castObject2);
                using (var package2 = new ExcelPackage(memoryStream2))
                {
                    var worksheet2 = package2.Workbook.Worksheets[0];
                    var targetPackage2 = package.Workbook.Worksheets.Add("小米装箱信息2");
                    worksheet2.Cells[worksheet2.Dimension.Address].Copy(targetPackage2.Cells[1, 1]);
        
                    // 保存更改
                    package.Save();
                    
                    var bytes = EPPlusAddHeads(memoryStream);
                    var filename = $"小米箱单_{DateTime.Now:yyyyMMddHHmmss}.xlsx";
                    var fileContentResult = new FileContentResult(bytes,
                        "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet")
                        { FileDownloadName = filename };
                    return await Task.FromResult(fileContentResult);
                }
            }
        }
        #endregion
    }

    /// <summary>
    /// Reloads the saved workbook into a fresh package after rewinding the stream, because Save
    /// leaves the position at the end. It inserts heading and note rows, colours the heading rows
    /// and applies SheetCalculate to both sheets before returning the new bytes.
    /// </summary>
    private byte[] EPPlusAddHeads(Stream stream)
    {
        using var excelPackage = new ExcelPackage();
        stream.Position = 0;
        excelPackage.Load(stream);

        var sheetOne = excelPackage.Workbook.Worksheets[0];
        // Inserting at row 2 shifts the data down and keeps the exporter's header in row 1; labels
        // are placed by fixed column number, so a change in the exported column order moves them
        // off their columns.
        sheetOne.InsertRow(2, 1);
        sheetOne.Cells[2, 1].Value = "序号";
        sheetOne.Cells[2, 2].Value = "箱号";
        sheetOne.Cells[2, 3].Value = "C7rton ID";
        sheetOne.Cells[2, 4].Value = "项目代码";
        sheetOne.Cells[2, 5].Value = "小米物料编码";
        sheetOne.Cells[2, 6].Value = "供应商料号";
        sheetOne.Cells[2, 7].Value = "物料描述";
        sheetOne.Cells[2, 8].Value = "型号";
        sheetOne.Cells[2, 9].Value = "品牌";
        sheetOne.Cells[2, 10].Value = "原产国代码";
        sheetOne.Cells[2, 11].Value = "单箱尺寸CM";
        sheetOne.Cells[2, 12].Value = "箱规(PCS/箱)";
        sheetOne.Cells[2, 13].Value = "毛重(KG/箱)";
        sheetOne.Cells[2, 14].Value = "净重(G/PCS)";
        sheetOne.Cells[2, 15].Value = "发货数量(PC)";
        sheetOne.Cells[2, 16].Value = "总毛重(KG)";
        sheetOne.Cells[2, 17].Value = "托盘数";
        sheetOne.Cells[2, 18].Value = "托盘尺寸M";
        sheetOne.Cells[2, 19].Value = "含托盘总体积(CBM)";
        sheetOne.Cells[2, 20].Value = "托盘号";
        sheetOne.Cells[2, 21].Value = "D7TE_CODE";
        sheetOne.Cells[2, 22].Value = "批次号码";
        sheetOne.Cells[2, 23].Value = "Col: 7SN_ITEM_NO";

        // A second inserted row of notes, so sheet-one data starts at row 4.
        sheetOne.InsertRow(3, 1);
        sheetOne.Cells[3, 1].Value = "必填，整数";
        sheetOne.Cells[3, 2].Value = "必填，整数";
        sheetOne.Cells[3, 3].Value = "外箱箱码(流水号)";
        sheetOne.Cells[3, 4].Value = "非必填";
        sheetOne.Cells[3, 5].Value = "MPNID（必填）";
        sheetOne.Cells[3, 6].Value = "MPN（必填）";
        sheetOne.Cells[3, 7].Value = "非必填";
        sheetOne.Cells[3, 8].Value = "必填";
        sheetOne.Cells[3, 9].Value = "必填";
        sheetOne.Cells[3, 10].Value = "必填";
        sheetOne.Cells[3, 11].Value = "非必填，格式示例：50*50*50";
        sheetOne.Cells[3, 12].Value = "非必填";
        sheetOne.Cells[3, 13].Value = "非必填";
        sheetOne.Cells[3, 14].Value = "非必填";
        sheetOne.Cells[3, 15].Value = "必填，整数";
        sheetOne.Cells[3, 16].Value = "非必填";
        sheetOne.Cells[3, 17].Value = "非必填，整数";
        sheetOne.Cells[3, 18].Value = "非必填";
        sheetOne.Cells[3, 19].Value = "非必填";
        sheetOne.Cells[3, 20].Value = "非必填";
        sheetOne.Cells[3, 21].Value = "生产日期（必填）";
        sheetOne.Cells[3, 22].Value = "生产批次LOT（必填）";
        sheetOne.Cells[3, 23].Value = "非必填";

        // Rows 1 and 2 are filled grey; the note row 3 keeps its default fill.
        var worksheet1Row1 = sheetOne.Row(1);
        worksheet1Row1.Style.Fill.PatternType = ExcelFillStyle.Solid;
        worksheet1Row1.Style.Fill.BackgroundColor.SetColor(System.Drawing.Color.Gray);
        var worksheet1Row2 = sheetOne.Row(2);
        worksheet1Row2.Style.Fill.PatternType = ExcelFillStyle.Solid;
        worksheet1Row2.Style.Fill.BackgroundColor.SetColor(System.Drawing.Color.Gray);

        SheetCalculate(sheetOne);



        // Index 1 is the second sheet added above, holding the per-barcode rows.
        var sheetTwo = excelPackage.Workbook.Worksheets[1];
        // Sheet two gets a single note row, so its data starts at row 3.
        sheetTwo.InsertRow(2, 1);
        sheetTwo.Cells[2, 1].Value = "必填（内箱流水号）";
        sheetTwo.Cells[2, 2].Value = "MPNID（必填）";
        sheetTwo.Cells[2, 3].Value = "非必填";
        sheetTwo.Cells[2, 4].Value = "必填，整数";
        sheetTwo.Cells[2, 5].Value = "外箱箱码(必填)";
        sheetTwo.Cells[2, 6].Value = "生产日期（必填）";
        sheetTwo.Cells[2, 7].Value = "生产批次LOT（必填）";
        sheetTwo.Cells[2, 8].Value = "MPN（必填）";
        sheetTwo.Cells[2, 9].Value = "非必填";
        sheetTwo.Cells[2, 10].Value = "必填";
        sheetTwo.Cells[2, 11].Value = "必填";
        sheetTwo.Cells[2, 12].Value = "必填";
        
        // Only the header row of sheet two is filled grey.
        var worksheet1Row3 = sheetTwo.Row(1);
        worksheet1Row3.Style.Fill.PatternType = ExcelFillStyle.Solid;
        worksheet1Row3.Style.Fill.BackgroundColor.SetColor(System.Drawing.Color.Gray);
        SheetCalculate(sheetTwo);

        using var newMemoryStream = new MemoryStream();
        excelPackage.SaveAs(newMemoryStream);
        newMemoryStream.Position = 0;
        // ToArray copies the whole buffer regardless of Position.
        return newMemoryStream.ToArray();
    }

    // 设置工作表每个单元格的数字格式并自适应列宽
    private void SheetCalculate(ExcelWorksheet worksheet)
    {
        // Sets the text format "@" on each enumerated cell, so values such as codes and dates are
        // shown as text rather than reformatted as numbers.
        foreach (var cell in worksheet.Cells)
        {
            cell.Style.Numberformat.Format = "@";
        }
        worksheet.Calculate();
        // Column widths fit the used range; this runs after the formats are set so the widths
        // match the text display.
        worksheet.Cells[worksheet.Dimension.Address].AutoFitColumns();
    }
}
