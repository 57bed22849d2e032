using Lanvirex.Application.Pda.Base;
using Lanvirex.Application.Pda.Package.Data;
using Lanvirex.Core.Entity;

namespace Lanvirex.Application.Pda.PackageEx;

public class PdaPackageExShow : PdaShow
{
    /// <summary>
    /// 状态：1为装箱，2为拆箱，0为未设置
    /// </summary>
    public string Status { get; set; }
    
    /// <summary>
    /// 是否新建
    /// </summary>
    public bool IsNew { get; set; }
    
    /// <summary>
    /// 箱码
    /// </summary>
    public string? PackageNo { get; set; }
    
    /// <summary>
    /// 装箱数量
    /// </summary>
    public decimal? Qty { get; set; }

    /// <summary>
    /// 条码列表
    /// </summary>
    public List<PdaPackageData.PdaPackageDataBarcodeInfo> Barcodes { get; set; } = new(){};

    /// <summary>
    /// This is filled by copying from the data object on every refresh, and it is never replaced.
    /// </summary>
    public Dictionary<string, string> BillCells { get; } = new(){};
}
