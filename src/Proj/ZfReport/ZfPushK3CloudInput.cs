/*
 * Carries optional request values: a record id, a hand-typed serial number, a process name and a
 * begin date.
 */
namespace Lanvirex.Application.Proj.ZfReport; 

public class ZfPushK3CloudInput
{
    public long? RecordId  { get; set; }
     
    /// <summary>
    /// 显示序列号【这个是手输的】
    /// </summary>
    public string? Barcode { get; set; }

    /// <summary>
    /// 工序名
    /// </summary>
    public string? ProcessName { get; set; }
    
    public DateTime? BeginDate { get; set; }
}
