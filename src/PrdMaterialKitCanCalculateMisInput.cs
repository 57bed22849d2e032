namespace Lanvirex.Application;

/// <summary>
/// 可计算 MIS 的物料齐套分页查询入参
/// </summary>
public class PrdMaterialKitCanCalculateMisInput : BasePageInput
{
    /// <summary>
    /// 外发申请单号
    /// </summary>
    public string MiBillNo { get; set; }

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
}
