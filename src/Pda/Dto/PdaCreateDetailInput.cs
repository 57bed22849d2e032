/*
 * Carries only the TranId of the transaction to create a detail for.
 */
using System.ComponentModel.DataAnnotations;

namespace Lanvirex.Application.Pda.Dto;

public class PdaCreateDetailInput
{
    public long TranId { get; set; }
}
