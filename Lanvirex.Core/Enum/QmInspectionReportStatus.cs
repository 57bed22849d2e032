/*
 * IQC report states 0 to 2, running from created to inventory confirmed.
 */
using System.ComponentModel;

namespace Lanvirex.Core.Enum;

/// <summary>IQC 报告状态</summary>
public enum QmInspectionReportStatus
{
    [Description("已建")] Create,
    [Description("库存未确认")] NoInventorConfirmed,
    [Description("库存已确认")] InventoryConfirmed,
}
