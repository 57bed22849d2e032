/*
 * Pairs a summary field name with an IsSummaryNull flag, with no validation attributes.
 */
namespace Lanvirex.Application.Pda.Dto;

public class PdaSummaryBillField
{
    public string FieldName { get; set; }
    public bool IsSummaryNull { get; set; }
}
