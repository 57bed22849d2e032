/*
 * Paged query of the schedule list by schedule status and order number.
 */
namespace Lanvirex.Application;

/// <summary>排程列表查询</summary>
public class ApsIndexPageInput : BasePageInput
{
    public ApsStatus? ApsStatus { get; set; }
    public string MiBillNo { get; set; }
    public BasePageInput PageObject() => this;
}
