/*
 * Records one stock re-inspection at a material, warehouse, area and location, with on-hand and
 * inspected quantities, a result and a comment. Every material and location link is nullable, so a
 * log row may record only part of the position.
 */
using Admin.NET.Core;
using Lanvirex.Core.Enum;
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>库存复检记录</summary>
[SugarTable(null, "复检记录")]
public class QmReInspectionLog : EntityTenant
{
    public long? MaterialId { get; set; }
    [Navigate(NavigateType.OneToOne, nameof(MaterialId))]
    public BdMaterial Material { get; set; }
    public long? WarehouseId { get; set; }
    [Navigate(NavigateType.OneToOne, nameof(WarehouseId))]
    public BdWarehouse Warehouse { get; set; }
    public long? WhAreaId { get; set; }
    [Navigate(NavigateType.OneToOne, nameof(WhAreaId))]
    public BdWhArea WhArea { get; set; }
    public long? WhLocId { get; set; }
    [Navigate(NavigateType.OneToOne, nameof(WhLocId))]
    public BdWhLoc WhLoc { get; set; }
    public string LotNo { get; set; }
    public string Org { get; set; }
    public decimal? OhdQty { get; set; }
    public decimal? InspectQty { get; set; }
    public InspectionResult? InspectResult { get; set; }
    public string InspectComment { get; set; }
    /// <summary>
    /// InspectDate is text while InspectionTime is a required DateTime, and the two are not tied
    /// together here.
    /// </summary>
    public string InspectDate { get; set; }
    public long InspectorId { get; set; }
    public string InspectorUserName { get; set; }
    public DateTime InspectionTime { get; set; }
}
