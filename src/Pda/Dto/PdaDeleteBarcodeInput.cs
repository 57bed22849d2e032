/*
 * Request to delete one barcode entry, named by a required DetailId within TranId.
 */
using System.ComponentModel.DataAnnotations;

namespace Lanvirex.Application.Pda.Dto;

public class PdaDeleteBarcodeInput
{
    public long TranId { get; set; }

    [Required(ErrorMessage="请选择要删除的条码主键值")]
    public string DetailId { get; set; }
}
