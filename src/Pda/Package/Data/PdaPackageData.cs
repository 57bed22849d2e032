/*
 * Holds one PDA session's packing state: the chosen package, the scanned barcodes, extra scan
 * properties and the packages loaded into it. DataShow defaults to a PdaDataShow, which carries a
 * package number and display rows describing barcodes. IsEmptyData looks only at Barcodes, so a
 * session with a chosen package but no barcodes still counts as empty.
 */
using Lanvirex.Application.Pda.Base;
using Lanvirex.Core.Entity;

namespace Lanvirex.Application.Pda.Package.Data;

/// <summary>
/// 装箱数据
/// </summary>
public class PdaPackageData : IPdaData
{
    public string ModelKey { get; set; }
    public long TranId { get; set; }
    public long UserId { get; set; }
    
    /// <summary>
    /// 箱子
    /// </summary>
    public BarPackage? Package { get; set; }

    /// <summary>
    /// 条码
    /// </summary>
    public List<BarBarcode> Barcodes { get; } = new();

    /// <summary>
    /// 扫描的附加信息(如托盘的面码、校验码)
    /// </summary>
    public Dictionary<string, object> Properties { get; } = new();

    /// <summary>
    /// 装入的箱
    /// </summary>
    public List<BarPackage> Packages { get; } = new();
    public bool IsEmptyData()
    {
        // Count is never negative, so this is true exactly when the list holds no barcodes.
        return Barcodes.Count <= 0;
    }

    //显示数据
    public PdaShow DataShow { get; set; } = new PdaDataShow();

    #region 显示数据
    
    public class PdaDataShow : PdaShow
    {
        public string? PackageNo { get; set; }
        public List<PdaPackageDataBarcodeInfo> Barcodes { get; } = new();
    }

    public class PdaPackageDataBarcodeInfo
    {
        public long BarcodeId { get; set; }
        public string? Title { get; set; }
        public string? Label { get; set; }
        public string? Value { get; set; }
        public decimal Qty { get; set; }
    }
    
    #endregion
}
