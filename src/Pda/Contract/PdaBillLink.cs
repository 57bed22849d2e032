using Microsoft.Extensions.Localization;

namespace Lanvirex.Application.Pda.Contract;

public class PdaBillLink
{
    public string SourceKey { get; set; }
    public string SourceTitle { get; set; }
    public string DestKey { get; set; }
    public LocalizedString DestTitle { get; set; }
    public int Rob { get; set; }
}
