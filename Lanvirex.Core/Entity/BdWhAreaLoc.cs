/*
 * Carries one combined area and location row; WhLocId is nullable, so a row can carry an area with
 * no location.
 */
namespace Lanvirex.Core.Entity;

/// <summary>
/// 库区与库位的组合（查询视图行，非表）
/// </summary>
public class BdWhAreaLoc
{
    public long WhAreaId { get; set; }
    public string WhAreaNumber { get; set; }
    public string WhAreaName { get; set; }
    public long? WhLocId { get; set; }
    public string WhLocNumber { get; set; }
    public string WhLocName { get; set; }
    public string WhAreaLoc { get; set; }
}
