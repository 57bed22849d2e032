/*
 * Screen model for outsourced-receipt entry: a submit message, a default title, string-keyed
 * header cells, and detail rows.
 */
using Lanvirex.Application.Pda.Base;
using Lanvirex.Core.Entity;
using Yitter.IdGenerator;

namespace Lanvirex.Application.Pda.Prd;

public class PdaPrdOutSrcRecShow : PdaShow
{

    public string SubmitMessage { get; set; }

    public string Title { get; set; } = "外协回收";

    public Dictionary<string, string> HeadCells = new Dictionary<string, string>();

    /// <summary>
    /// The rows reuse the save input type nested in PdaPrdOutSrcRecModel, so they have the same
    /// shape as that input.
    /// </summary>
    public List<PdaPrdOutSrcRecModel.PrdDispatchSaveOutSrcRecDetailExInput> Details = new List<PdaPrdOutSrcRecModel.PrdDispatchSaveOutSrcRecDetailExInput>();


}
