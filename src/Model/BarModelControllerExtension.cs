/*
 * Typed in-process wrappers over BarModelController: a JSON input becomes an ErpNewBarcodeInput,
 * and a build goes either through the model's Build or straight to BarBarcodeService.
 */
using Lanvirex.Application.Erp.Barcode.Dto;
using Lanvirex.Application.Model.Dto;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Lanvirex.Application.Model;

/// <summary>
/// 程序内调用条码模型的两个入口: 取新条码（入参为 JSON）与生成条码
/// </summary>
public static class BarModelControllerExtension
{
    /// <summary>按模型取来源单据行的新条码；入参是 ErpNewBarcodeInput 的 JSON</summary>
    public static Task<List<BarBarcode>> NewBarcodeAsync(this BarModelController controller, string modelKey, JObject input)
        => controller.NewBarcode(modelKey, input.ToObject<ErpNewBarcodeInput>());

    /// <summary>生成条码，返回生成事务Id；没有模型 Key 时直接按条码生成（不做模型的数量控制）</summary>
    public static Task<long> BuildAsync(this BarModelController controller, BarModelControllerBuildInput input)
    {
        // The model's Build takes the barcodes as a JSON string, so the list is serialized here.
        if (!string.IsNullOrEmpty(input.Key))
            return controller.Build(input.Key, new BarModelBuildInput { Barcodes = JsonConvert.SerializeObject(input.Barcodes) });
        // With a null or empty Key, the list goes unchanged to BarBarcodeService, resolved from
        // the app container.
        return App.GetService<BarBarcodeService>().BuildAsync(new BarBarcodeBuildInput { Barcodes = input.Barcodes });
    }
}
