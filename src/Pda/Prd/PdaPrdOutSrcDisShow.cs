/*
 * Display model for a PDA screen, derived from PdaShow, holding a preset title, a submit message,
 * string header cells and detail rows typed as save-input records.
 */
using System.Collections.Generic;
using Furion.DynamicApiController;
using Lanvirex.Core.Extension;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SqlSugar;

namespace Lanvirex.Application.Pda.Prd
{
    public class PdaPrdOutSrcDisShow : Lanvirex.Application.Pda.Base.PdaShow
    {
        public string Title { get; set; } = "外协发出";
        public string SubmitMessage { get; set; }

        /// <summary>
        /// Both collections start empty rather than null, so callers can add to them directly.
        /// </summary>
        public Dictionary<string, string> HeadCells = new Dictionary<string, string>();
        public List<PdaPrdOutSrcDisModel.PrdDispatchSaveOutSrcDetailExInput> Details = new List<PdaPrdOutSrcDisModel.PrdDispatchSaveOutSrcDetailExInput>();
    }
}
