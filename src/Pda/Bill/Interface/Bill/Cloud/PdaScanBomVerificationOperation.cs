namespace Lanvirex.Application.Pda.Bill.Interface.Bill.Cloud;

public class PdaScanBomVerificationOperation
{
}
