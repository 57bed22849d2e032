/*
 * Request to delete one detail row, named by a required DetailId within TranId.
 */
using System.ComponentModel.DataAnnotations;

namespace Lanvirex.Application.Pda.Dto;

public class PdaDeleteDetailInput
{
    public long TranId { get; set; }

    [Required(ErrorMessage="请选择要删除的明细主键值参数")]
    public string DetailId { get; set; }  
}
