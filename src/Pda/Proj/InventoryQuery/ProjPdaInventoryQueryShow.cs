/*
 * Display state for the project inventory query screen. It holds two separately paged sets of
 * rows, source and local, each row a field-name-to-value dictionary. Several members are public
 * fields, which Newtonsoft.Json serializes like properties.
 */
using Lanvirex.Application.Pda.Base;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Application.Pda.Proxy.Dto;
using Newtonsoft.Json;

namespace Lanvirex.Application.Pda.Proj.InventoryQuery
{
    public class ProjPdaInventoryQueryShow : PdaShow
    {
        public ExtensionObject SourceCells = new();
        public List<string> SrcList { get; set; } = new();

        public PdaApiPagination SourcePage = new();
        public List<Dictionary<string, object>> Sources = new();

        public PdaApiPagination LocalPage = new();
        public List<Dictionary<string, object>> Locals = new();
    }
}
