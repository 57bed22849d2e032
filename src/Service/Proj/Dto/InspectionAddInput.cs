/// <summary>
/// 检验入参
/// </summary>
namespace Lanvirex.Application.Service.Proj.Dto;

/// <summary>
/// Inspection results for one inspection sheet. Details may cover several delivery notices.
/// </summary>
public class InspectionAddInput
{
    /// <summary>
    /// 检验单号
    /// </summary>
    public string BillNo { get; set; }
    /// <summary>
    /// 检验信息
    /// </summary>
    public List<Detail> Details { get; set; }
}

/// <summary>
/// A detail is matched to a notice entry by EsBillNo, MaterialNumber and Seq.
/// </summary>
public class Detail
{
    /// <summary>
    /// 购货单号
    /// </summary>
    public string EsBillNo { get; set; }
    /// <summary>
    /// 序号
    /// </summary>
    public int Seq { get; set; }
    /// <summary>
    /// 物料编码
    /// </summary>
    public string MaterialNumber { get; set; }
    /// <summary>
    /// 合格数量
    /// </summary>
    public decimal Qty { get; set; }
    /// <summary>
    /// 不合格数量
    /// </summary>
    public decimal RefuseQty { get; set; }
}
