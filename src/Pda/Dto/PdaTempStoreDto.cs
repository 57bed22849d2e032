/*
 * Temporary-store types: an empty class with no members, a new-bill input with required Key and
 * Description, and an input carrying only an Id.
 */
using System.ComponentModel.DataAnnotations;

namespace Lanvirex.Application.Pda.Dto;

public class PdaTempStoreDto
{
}

public class PdaNewBillTempStoreInput
{
    public long TranId { get; set; }

    [Required(ErrorMessage = "key不能为空")]
    public string Key { get; set; }

    [Required(ErrorMessage = "描述不能为空")]
    public string Description { get; set; }
}

public class TempStoreInput
{
    public long Id { get; set; }
}
