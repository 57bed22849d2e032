namespace Lanvirex.Core.Entity;

public class PrdLine : BdEntityBase
{
    public static string Number { get; set; }
    public static string Name { get; set; }
    public static bool IsEmergencyStop { get; set; }
    public static string Description { get; set; }
    public static bool IsForbid { get; set; }
    public static string Capacity { get; set; }
    public static string ShiftDuration { get; set; }
    public static decimal SwitchLineQty { get; set; }
    public static DateTime? EmergencyStopTime { get; set; }
    public static string EmergencyStopUserName { get; set; }
    public static DateTime? StartTime { get; set; }
    public static string StartUserName { get; set; }
    public bool IsDelete { get; set; }
    public long Id { get; set; }
    public long EmergencyStopUserId { get; set; }
}
