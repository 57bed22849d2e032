/*
 * Request body for submitting a bill: a transaction id, a required Key, a repeat flag that
 * defaults to false, and extra properties.
 */
using Lanvirex.Application.Pda.Contract;
using System.ComponentModel.DataAnnotations;

namespace Lanvirex.Application.Pda.Dto;

public class PdaBillSubmitInput
{
    public long TranId { get; set; }

    [Required(ErrorMessage = "Key字段值不能为空")]
    public string Key { get; set; }

    public bool IsRepeat { get; set; } = false;

    public ExtensionObject Properties { get; set; }
}
