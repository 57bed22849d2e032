/*
 * Show payload for three-in-one packing: barcode rows, source cells keyed by name, and a submit
 * message, extending the common PdaShow.
 */
using Furion.UnifyResult;
using Lanvirex.Application.Pda.Base;
using Lanvirex.Application.Pda.Proxy.Dto;
using Lanvirex.Core.Entity;

namespace Lanvirex.Application.Pda.ProjThreeinone.ProjPackage;
public class PdaProjThreeinonePackageShow : PdaShow
{
    /// <summary>
    /// 条码集合
    /// </summary>
    public List<PdaApiVanCell> Barcodes = new List<PdaApiVanCell>();
    public Dictionary<string, string> SourceCells = new Dictionary<string, string>();
    public string SubmitMessage { get; set; }
}
