namespace Lanvirex.Application.Pda.Contract;

public class PdaCellAttributes
{
    public PdaCellAttributes(string arg1, bool arg2, bool arg3) { }
    public PdaCellAttributes(string arg1, bool arg2) { }
}
