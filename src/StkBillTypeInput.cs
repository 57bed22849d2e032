/*
 * Carries the number, name and entity-name filters for paging bill types.
 */
using Admin.NET.Core;

namespace Lanvirex.Application;

public class StkBillTypeInput : BasePageInput
{
    public string? Number { get; set; }

    public string? Name { get; set; }

    public string? EntityName { get; set; }
}
