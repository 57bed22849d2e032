/*
 * Confirm-scan request: a transaction id, a decimal quantity change, and free-form JSON Data and
 * Properties objects.
 */
using Newtonsoft.Json.Linq;
using System.ComponentModel.DataAnnotations;

namespace Lanvirex.Application.Pda.Dto;

public class PdaConfirmScanBarcodeInput
{
    public long TranId { get; set; }

    public decimal ModifyQty { get; set; }

    public JObject Data { get; set; }

    public JObject Properties { get; set; }
}
