/*
 * Kitting result for one production order: complete or not, with its bill number.
 */
namespace Lanvirex.Application;

/// <summary>制令单的齐套结果</summary>
public class ApsInventoryRiskCompleteInfo
{
    public bool IsComplete { get; set; }
    public string MiBillNo { get; set; }
}
