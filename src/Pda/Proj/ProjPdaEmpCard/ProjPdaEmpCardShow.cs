/*
 * Holds what the employee material binding screen displays: the chosen employee cells, the current
 * page of binding rows as display cells, and the paging state, all rewritten by RefreshShow.
 */
using Lanvirex.Application.Pda.Base;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Application.Pda.Proxy.Dto;

namespace Lanvirex.Application.Pda.Proj.ProjPdaEmpCard;

public class ProjPdaEmpCardShow : PdaShow
{
    public ExtensionObject SourceCells = new ExtensionObject();

    public List<PdaApiVanCell> Sources = new List<PdaApiVanCell>();

    public PdaApiPagination SourcePage = new PdaApiPagination();
}
