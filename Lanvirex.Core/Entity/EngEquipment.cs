/*
 * Describes equipment with its type, status, make, start date and department, an optional parent
 * equipment group, a dispatch id and an access token.
 */
using Admin.NET.Core;
using Lanvirex.Core.Enum;
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>设备</summary>
[SugarTable(null, "设备")]
public class EngEquipment : BdEntityBase
{
    public EngEquipmentType Type { get; set; }
    public EngEquipmentStatus Status { get; set; }
    public string Specification { get; set; }
    public string Brand { get; set; }
    public string Manufacturer { get; set; }
    public DateTime? BeginUseDate { get; set; }
    public long? DepartmentId { get; set; }
    [Navigate(NavigateType.OneToOne, nameof(DepartmentId))]
    public BdDepartment Department { get; set; }
    /// <summary>
    /// Self-reference to another EngEquipment row that acts as its group; null for equipment
    /// outside any group.
    /// </summary>
    public long? EquipmentGroupId { get; set; }
    [Navigate(NavigateType.OneToOne, nameof(EquipmentGroupId))]
    public EngEquipment EquipmentGroup { get; set; }
    /// <summary>
    /// DispatchId has no navigation, so whatever it refers to is not loaded through this entity.
    /// </summary>
    public long? DispatchId { get; set; }
    /// <summary>生产机台接口的访问令牌</summary>
    public string AccessToken { get; set; }
}
