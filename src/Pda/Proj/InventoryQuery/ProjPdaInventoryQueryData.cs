/*
 * Carries a PDA data payload: ids, a display object defaulting to ProjPdaInventoryQueryShow, and
 * two row lists of string-keyed dictionaries, each paired with its own pagination object.
 */
using Lanvirex.Application.Pda.Base;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Application.Pda.Proxy.Dto;

namespace Lanvirex.Application.Pda.Proj.InventoryQuery;

public class ProjPdaInventoryQueryData : IPdaData
{
    public string ModelKey { get; set; }

    public long TranId { get; set; }

    public long UserId { get; set; }

    /// <summary>
    /// Returns true whatever the fields hold, even when Sources or Locals have rows.
    /// </summary>
    public bool IsEmptyData() { return true; }

    public PdaShow DataShow { get; set; } = new ProjPdaInventoryQueryShow();

    public List<string> SrcList { get; set; } = new List<string>();

    public ExtensionObject SourceCells = new();

    public PdaApiPagination SourcePage = new();

    public List<Dictionary<string, object>> Sources = new();

    public PdaApiPagination LocalPage = new();

    public List<Dictionary<string, object>> Locals = new();

}
