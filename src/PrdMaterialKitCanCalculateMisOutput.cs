namespace Lanvirex.Application;
/// <summary>
/// 可计算 MIS 的物料齐套分页查询出参
/// </summary>
public class PrdMaterialKitCanCalculateMisOutput
{
    /// <summary>
    /// 分录 ID
    /// </summary>
    public long Id { get; set; }

    /// <summary>
    /// 外发申请单
    /// </summary>
    public string BillNo { get; set; }

    /// <summary>
    /// 库存单表编号/号码
    /// </summary>
    public string EsBillNo { get; set; }

    /// <summary>
    /// 物料编码
    /// </summary>
    public string MaterialNumber { get; set; }

    /// <summary>
    /// 物料名称
    /// </summary>
    public string MaterialName { get; set; }

    /// <summary>
    /// 齐套件数量
    /// </summary>
    public decimal Qty { get; set; }

    /// <summary>
    /// 交货时间
    /// </summary>
    public DateTime? DeliveryTime { get; set; }

    /// <summary>
    /// 计划完工日期
    /// </summary>
    public DateTime? PlanFinishDate { get; set; }
}
