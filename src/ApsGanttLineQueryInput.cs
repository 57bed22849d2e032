/*
 * Paged query for the lines a material can use, optionally filtered by Number and Name.
 */
namespace Lanvirex.Application;

/// <summary>甘特图-物料可用产线查询</summary>
public class ApsGanttLineQueryInput : BasePageInput
{
    public long MaterialId { get; set; }
    public string? Number { get; set; }
    public string? Name { get; set; }
}
