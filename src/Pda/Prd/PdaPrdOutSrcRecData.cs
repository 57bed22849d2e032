/*
 * Data holder implementing IPdaData that names its model, transaction and user, keeps string
 * header cells and detail rows, and starts with a PdaPrdOutSrcRecShow as its display object.
 */
using Furion.JsonSerialization;
using Lanvirex.Application.Pda.Base;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Lanvirex.Application.Pda.Prd
{
    public class PdaPrdOutSrcRecData: IPdaData
    {
        public string ModelKey { get; set; }
        public long TranId { get; set; }
        public long UserId { get; set; }

        /// <summary>
        /// Only the detail rows decide emptiness, so data with header cells but no details still
        /// counts as empty.
        /// </summary>
        public bool IsEmptyData()
        {
            return Details.Count <= 0;
        }

        
        public string SubmitMessage { get; set; }
        public PdaShow DataShow { get; set; } = new PdaPrdOutSrcRecShow();

        public Dictionary<string, string> HeadCells= new Dictionary<string,string>();
        public List<PdaPrdOutSrcRecModel.PrdDispatchSaveOutSrcRecDetailExInput> Details =new List<PdaPrdOutSrcRecModel.PrdDispatchSaveOutSrcRecDetailExInput>();
    }
}
