/*
 * Holds one PDA transaction's working state: header choices (supplier, operation, fetch date),
 * free-form head cells, a list of detail input rows, a submit message and a display object.
 */
using Lanvirex.Application.Pda.Base;
using Lanvirex.Application.Pda.Prd;
using Lanvirex.Core.Entity;
using SqlSugar;
using static Lanvirex.Application.Pda.Prd.PdaPrdOutSrcDisModel;
namespace Lanvirex.Application.Pda.Prd
{
    public class PdaPrdOutSrcDisData : IPdaData
    {
        public string ModelKey { get; set; }
        public long TranId { get; set; }
        public long UserId { get; set; }
        public bool IsEmptyData()
        {
            // Emptiness depends on Details alone, so header values set without any rows still
            // count as empty.
            return Details.Count <= 0;
        }
        public Lanvirex.Core.Entity.BdSupplier Supplier { get; set; }
        public Lanvirex.Core.Entity.EngOper Oper { get; set; }
        public DateTime? FetchDate { get; set; }
        public string SubmitMessage { get; set; }
        public PdaShow DataShow { get; set; } = new PdaPrdOutSrcDisShow();
        public Dictionary<string, string> HeadCells = new Dictionary<string, string>();
        public List<PrdDispatchSaveOutSrcDetailExInput> Details = new List<PrdDispatchSaveOutSrcDetailExInput>();
    }
}
