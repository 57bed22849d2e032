/*
 * Enumeration with members In and Out, valued 0 and 1.
 */
namespace Lanvirex.Application.Service.Pda.Bill.Interface.Bill;

public enum BdContainerExStatus
{
    In,
    Out,
}
