using Microsoft.Extensions.Localization;

namespace Lanvirex.Application.Pda.Contract;

public class PdaColumnOption
{
    public PdaColumnOption(string arg1, string arg2) { }
    public PdaColumnOption(object value, object label) { }
    public PdaColumnOption(string arg1, LocalizedString arg2) { }
}
