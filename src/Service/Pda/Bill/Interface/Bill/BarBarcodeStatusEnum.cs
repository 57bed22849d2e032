/*
 * Enumeration with the single member 已出库, valued 0 by default.
 */
namespace Lanvirex.Application.Service.Pda.Bill.Interface.Bill;

public enum BarBarcodeStatusEnum
{
    已出库,
}
