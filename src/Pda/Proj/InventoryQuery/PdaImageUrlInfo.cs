/*
 * Groups image URLs under a material number; Urls starts empty rather than null.
 */
namespace Lanvirex.Application.Pda.Proj.InventoryQuery
{
    public class PdaImageUrlInfo
    {
        public string MaterialNumber { get; set; }
        public List<string> Urls { get; set; } = new();
    }
}
