/*
 * Flat list shape for parts checks. It carries no SqlSugar attributes, and its statuses, material
 * fields and unit fields are plain strings rather than ids or enums.
 */
namespace Lanvirex.Core.Entity.Prd;

/// <summary>配件核对列表的字段名</summary>
public class PrdPartsVerification
{
    public string BillNo { get; set; }
    public DateTime? Date { get; set; }
    public string DocumentStatus { get; set; }
    public string Status { get; set; }
    public string MaterialNumber { get; set; }
    public string MaterialName { get; set; }
    public string MaterialSpecification { get; set; }
    public string BatchNo { get; set; }
    public string UnitNumber { get; set; }
    public string UnitName { get; set; }
    public decimal Qty { get; set; }
    public DateTime? UpdateTime { get; set; }
}
