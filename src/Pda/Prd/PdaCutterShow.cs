/*
 * Screen model for cutter entry: a title, string-keyed header cells, and a list of cutter cells.
 */
using Lanvirex.Application.Pda.Base;
using Lanvirex.Application.Pda.Proxy.Dto;

namespace Lanvirex.Application.Pda.Prd;

public class PdaCutterShow : PdaShow
{

    public string Title { get; set; }

    public Dictionary<string, string> HeadCells = new Dictionary<string, string>();

    public List<PdaApiVanCell> Cutters = new List<PdaApiVanCell>();
}
