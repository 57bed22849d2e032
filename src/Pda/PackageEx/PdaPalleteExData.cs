using Lanvirex.Core.Entity;
using Lanvirex.Application.Pda.PackageEx.Dto;

namespace Lanvirex.Application.Pda.PackageEx;

/// <summary>
/// PDA拆箱托盘界面数据
/// </summary>
public class PdaPalleteExData: IPdaData
{
    public string ModelKey { get; set; }
    public long TranId { get; set; }
    public long UserId { get; set; }
    /// <summary>
    /// Emptiness depends only on Packages; a pallet set with no boxes still counts as empty.
    /// </summary>
    public bool IsEmptyData() =>  Packages.Count <= 0;

    /// <summary>
    /// 是否是新单
    /// </summary>
    public bool IsNew { get; set; } = false;
    
    /// <summary>
    /// 界面数据
    /// </summary>
    public PdaShow DataShow { get; set; } = new PalletEx.PdaPalleteExShow();
    
    /// <summary>
    /// 托盘码信息
    /// </summary>
    public BarPackage? Package { get; set; }
    
    /// <summary>
    /// 需要处理的箱码
    /// </summary>
    public List<BarPackage> Packages { get; set; } = new();

    /// <summary>
    /// 当前操作状态
    /// </summary>
    public PdaPackageExStatus Status { get; set; } = PdaPackageExStatus.In;
    
    /// <summary>
    /// 条码数量
    /// </summary>
    public decimal BarcodeCount { get; set; }
    /// <summary>
    /// 条码数量和箱数
    /// </summary>
    public decimal BarcodeCountQty { get; set; }

    /// <summary>
    /// 托盘总数量
    /// </summary>
    public decimal PalleteSumCount { get; set; }


    /// <summary>
    /// 单据单元格
    /// </summary>
    public Dictionary<string, string> BillCells { get; } = new ();

    /// <summary>
    /// 是否已经提交
    /// </summary>
    public bool IsSubmit { get; set; } = false;
}
