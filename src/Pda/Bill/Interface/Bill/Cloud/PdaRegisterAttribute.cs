namespace Lanvirex.Application.Pda.Bill.Interface.Bill.Cloud;

public class PdaRegisterAttribute : Attribute
{
    public PdaRegisterAttribute(string arg1, object arg2, string arg3) { }
}
