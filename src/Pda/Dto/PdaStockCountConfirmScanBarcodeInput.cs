/*
 * Stock-count variant of the confirm-scan request: it adds a required Key and a FirstStockType
 * string, and has no Properties object.
 */
using Newtonsoft.Json.Linq;
using System.ComponentModel.DataAnnotations;

namespace Lanvirex.Application.Pda.Dto;

public class PdaStockCountConfirmScanBarcodeInput
{
    public long TranId { get; set; }

    [Required(ErrorMessage = "明细条码数据Key不能为空")]
    public string Key { get; set; }

    public decimal ModifyQty { get; set; }

    public string FirstStockType { get; set; }

    public JObject Data { get; set; }
}
