/*
 * Request to delete bill data: a TranId plus DetailId and Key, which are both required, so null or
 * blank strings fail validation.
 */
using System.ComponentModel.DataAnnotations;

namespace Lanvirex.Application.Pda.Dto;

public class PdaDelPdaBillDataInput
{
    public long TranId { get; set; }

    [Required(ErrorMessage="明细主键不能为空")]
    public string DetailId { get; set; }

    [Required(ErrorMessage="Key不能为空")]
    public string Key { get; set; }
}
