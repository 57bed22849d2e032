using Microsoft.Extensions.Localization;

namespace Lanvirex.Application.Pda.Contract;

public class PdaColumn
{
    public string Fieldname { get; set; }
    public LocalizedString Caption { get; set; }
    public string Type { get; set; }
    public bool Readonly { get; set; }
    public bool IsShow { get; set; }
    public string FieldDataKey { get; set; }
    public List<PdaColumnOption> Options { get; set; }
    public PdaLookup Lookup { get; set; }
    public bool IsRequired { get; set; }
    public string Range { get; set; }
}
