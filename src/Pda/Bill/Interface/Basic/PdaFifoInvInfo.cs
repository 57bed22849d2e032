namespace Lanvirex.Application.Pda.Bill.Interface.Basic;

public class PdaFifoInvInfo
{
}
