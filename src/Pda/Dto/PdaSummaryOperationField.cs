/*
 * Holds just a field name, with no validation attribute.
 */
namespace Lanvirex.Application.Pda.Dto;

public class PdaSummaryOperationField
{
    public string FieldName { get; set; }
}
