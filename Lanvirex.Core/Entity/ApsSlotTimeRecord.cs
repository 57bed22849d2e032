/*
 * Links a changeover time by ApsSlotTimeId to a pair of schedule orders, each named by the
 * ApsMiOrgId string stored on ApsMi.
 */
using Admin.NET.Core;
using Lanvirex.Core.Enum;
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>两张排程单之间用到的作业切换时间</summary>
[SugarTable(null, "作业切换记录")]
public class ApsSlotTimeRecord : EntityTenant
{
    public long ApsSlotTimeId { get; set; }
    public string ApsMiOrgIdA { get; set; }
    public string ApsMiOrgIdB { get; set; }
}
