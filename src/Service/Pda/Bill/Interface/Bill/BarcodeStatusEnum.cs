/*
 * Enumeration with members 已作废 and Closed, valued 0 and 1.
 */
namespace Lanvirex.Application.Service.Pda.Bill.Interface.Bill;

public enum BarcodeStatusEnum
{
    已作废,
    Closed,
}
