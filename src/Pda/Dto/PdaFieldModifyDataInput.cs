/*
 * Request to change one field: FieldDataKey is required, while Value has no validation and may be
 * null.
 */
using System.ComponentModel.DataAnnotations;

namespace Lanvirex.Application.Pda.Dto;

public class PdaFieldModifyDataInput
{
    public long TranId { get; set; }

    public string Value { get; set; }

    [Required(ErrorMessage="FieldDataKey")]
    public string FieldDataKey { get; set; }
}
