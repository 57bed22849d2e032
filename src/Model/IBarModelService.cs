using Admin.NET.Core;
using Lanvirex.Application;
using Lanvirex.Application.Erp.Barcode.Dto;
using Lanvirex.Core.Entity;

namespace Lanvirex.Application.Model;

public interface IBarModelService
{
    Task<SqlSugarPagedList<Dictionary<string, object>>> BillPage(string modelKey, BarModelBillPageInput input);
    Task<SqlSugarPagedList<Dictionary<string, object>>> BarcodePage(string modelKey, BarModelBarcodePageInput input);
    Task<List<BarBarcode>> NewBarcode(string modelKey, ErpNewBarcodeInput input);
    Task<long> Build(string modelKey, BarModelBuildInput input);
    Task UpdatePrintedQty(BarModelUpdatePrintedQtyInput input);
    Task Disuse(BarModelDisuseInput input);
}
