/*
 * Enumeration with the single member 统一仓库, valued 0 by default.
 */
namespace Lanvirex.Application.Service.Contract;

public enum PdaStkStockType
{
    统一仓库,
}
