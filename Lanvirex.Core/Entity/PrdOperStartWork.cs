/*
 * Start of work on one dispatch, with operator, optional equipment and start time. OperReportId
 * later ties it to a report, and scanned barcodes link to it through PrdOperStartWorkBarcode rows.
 */
using Admin.NET.Core;
using Lanvirex.Core.Enum;
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>工序开工记录</summary>
[SugarTable(null, "工序开工记录")]
public class PrdOperStartWork : EntityTenant
{
    public long MiId { get; set; }
    public long MiEntryId { get; set; }
    public long DispatchId { get; set; }
    public long? OperEmpId { get; set; }
    [Navigate(NavigateType.OneToOne, nameof(OperEmpId))]
    public BdEmployee OperEmp { get; set; }
    public long? EquipmentId { get; set; }
    [Navigate(NavigateType.OneToOne, nameof(EquipmentId))]
    public EngEquipment Equipment { get; set; }
    public DateTime? StartTime { get; set; }
    /// <summary>完工后填入的汇报单</summary>
    public long? OperReportId { get; set; }
}
