/*
 * Inserts a production order onto a given line from a given date on.
 */
namespace Lanvirex.Application;

/// <summary>插单：把制令单从某日起插到某产线</summary>
public class ApsIndexInsertScheduleInput
{
    public long MiId { get; set; }
    public DateTime InsertDate { get; set; }
    public long LineId { get; set; }
}
