/*
 * Enumeration with members Number and Name, valued 0 and 1.
 */
namespace Lanvirex.Application.Service.Pda.Bill.Interface.Bill;

public enum BdBillType
{
    Number,
    Name,
}
