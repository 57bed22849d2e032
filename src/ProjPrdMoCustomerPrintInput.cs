/*
 * Paging input derived from BasePageInput that declares its own integer Page and PageSize.
 */
using Admin.NET.Core;

namespace Lanvirex.Application;

public class ProjPrdMoCustomerPrintInput : BasePageInput
{
    public int Page { get; set; }
    public int PageSize { get; set; }
}
