/*
 * Request to pick a lookup value for a transaction; Key, LookupKey, ValueKey and LookupDataKey are
 * each required, so a null, empty or whitespace-only string fails validation.
 */
using System.ComponentModel.DataAnnotations;

namespace Lanvirex.Application.Pda.Dto;

public class PdaSelectLookupDataInput
{
    public long TranId { get; set; }

    [Required(ErrorMessage = "Key参数没有填写")]
    public string Key { get; set; }

    [Required(ErrorMessage = "LookupKey参数没有填写")]
    public string LookupKey { get; set; }

    [Required(ErrorMessage = "ValueKey参数没有填写")]
    public string ValueKey { get; set; }

    [Required(ErrorMessage = "LookupDataKey参数没有填写")]
    public string LookupDataKey { get; set; }
}
