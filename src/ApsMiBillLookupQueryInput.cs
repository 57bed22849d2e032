/*
 * Paged lookup of production orders by bill number.
 */
namespace Lanvirex.Application;

/// <summary>排程-制令单选择查询</summary>
public class ApsMiBillLookupQueryInput : BasePageInput
{
    public string MiBillNo { get; set; }
    public BasePageInput PageObject() => this;
}
