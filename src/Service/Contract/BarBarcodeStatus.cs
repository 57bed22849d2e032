/*
 * Enumeration with members 出库 and 报废, valued 0 and 1 by default.
 */
namespace Lanvirex.Application.Service.Contract;

public enum BarBarcodeStatus
{
    出库,
    报废,
}
