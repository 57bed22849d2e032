using Lanvirex.Application.Pda.Package.Data;

namespace Lanvirex.Application.Pda.PackageAlnedor;

/// <summary>
/// Screen data for the box scan view; Barcodes and BillCells start empty rather than null.
/// </summary>
public class PdaPackageAlnedorShow: PdaShow
{
    /// <summary>
    /// 状态
    /// </summary>
    public string Status { get; set; }

    /// <summary>
    /// 是否新增
    /// </summary>
    public bool IsNew { get; set; }
    
    /// <summary>
    /// 箱码
    /// </summary>
    public string PackageNo { get; set; }

    /// <summary>
    /// 条码数量
    /// </summary>
    public int BarcodeCount { get; set; }

    /// <summary>
    /// 物料重量
    /// </summary>
    public decimal MaterialWeight { get; set; }

    /// <summary>
    /// Not filled or read by any code shown here.
    /// </summary>
    public string Password { get; set; }
    
    /// <summary>
    /// 箱码明细值
    /// </summary>
    public List<PdaPackageData.PdaPackageDataBarcodeInfo> Barcodes { get; set; } = new ();
    
    /// <summary>
    /// 单据单元格
    /// </summary>
    public Dictionary<string, string> BillCells { get; } = new ();
}
