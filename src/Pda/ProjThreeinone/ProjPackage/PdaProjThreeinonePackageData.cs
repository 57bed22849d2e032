/*
 * Per-transaction state for a three-in-one packing scan: the order head, the outer and inner box
 * being scanned, the list of inner boxes, an outer barcode, the scanned barcodes and the UI show
 * object. Every list and object property that has an initializer starts non-null, and DataShow
 * starts as a PdaProjThreeinonePackageShow. Emptiness is judged from Barcodes alone, so a
 * transaction holding head or box info but no barcodes still counts as empty.
 */
using Furion.UnifyResult;
using Lanvirex.Application.Pda.Base;
using Lanvirex.Application.Pda.Proxy.Dto;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;
using System;

namespace Lanvirex.Application.Pda.ProjThreeinone.ProjPackage;
public class PdaProjThreeinonePackageData : IPdaData
{
    public string ModelKey { get; set; }
    public long TranId { get; set; }
    public long UserId { get; set; }
    /// <summary>
    /// Reads only Barcodes.Count. Barcodes starts as an empty list, so this returns true until a
    /// barcode is added, unless the list is replaced with null.
    /// </summary>
    public bool IsEmptyData()
    {
        return Barcodes.Count <= 0;
    }
    
    /// <summary>
    /// 客户简称
    /// </summary>
    public string CustShortName { get; set; }
    
    /// <summary>
    /// 订单信息
    /// </summary>
    public PdaProjThreeinonePackageHeadInfo HeadInfo { get; set; }
    
    /// <summary>
    /// 正在外箱(大箱)扫描信息
    /// </summary>
    public PdaProjThreeinonePackageCurInfo CurOuterBoxInfo { get; set; }
    
    /// <summary>
    /// 正在内箱(小箱)扫描信息
    /// </summary>
    public PdaProjThreeinonePackageCurInfo CurInnerBoxInfo { get; set; }
    
    /// <summary>
    /// 正在扫描第几个内箱(小箱)信息
    /// </summary>
    public int CurInnerBoxInfoIndex { get; set; }
    
    /// <summary>
    /// UI 显示的数据
    /// </summary>
    public PdaShow DataShow { get; set; } = new PdaProjThreeinonePackageShow();

    /// <summary>
    /// 小箱子信息
    /// </summary>
    public List<PdaProjThreeinonePackageCurInfo> InnerBoxes { get; set; } = new List<PdaProjThreeinonePackageCurInfo>();
    
    /// <summary>
    /// Starts as a new, empty BarBarcode rather than null, so reading its members before an outer
    /// box is scanned does not throw.
    /// </summary>
    public BarBarcode outerBarcode { get; set; }= new BarBarcode();
    
    /// <summary>
    /// 条码集合
    /// </summary>
    public List<BarBarcode> Barcodes { get; set; } = new List<BarBarcode>();
}

/// <summary>
/// Declares no members.
/// </summary>
public class PdaProjThreeinonePackageInfo
{
    
}

public class PdaProjThreeinonePackageHeadInfo
{
    public string FInterId { get; set; }
    
    public string FBillNo { get; set; }
    
    public string FDate { get; set; }
    
    public string FCustId { get; set; }
    
    public string FCustNumber { get; set; }
    
    public string FCustName { get; set; }
    
    public string FCustShortName { get; set; }
    
    public string FMaterialGroup { get; set; }
    
    public bool IsMaterialGroupAllNull { get; set; }
}

/// <summary>
/// The same shape serves both CurOuterBoxInfo and CurInnerBoxInfo, and each entry of InnerBoxes.
/// </summary>
public class PdaProjThreeinonePackageCurInfo
{
    //物料ID 用来判断是否需要更新单据
    public string MaterialId { get; set; } 

    public string MaterialNumber { get; set; } // 物料号

    public string MaterialName { get; set; } // 物料名
    
    public string FMapNumber { get; set; } //客户料号

    public decimal BoxQty { get; set; } // 装箱数量

    public string PackageNo { get; set; }

    /// <summary>
    /// Barcode and Package hold the scanned barcode and package entities for the box this entry
    /// describes.
    /// </summary>
    public BarBarcode Barcode { get; set; }

    public BarPackage Package { get; set; }
    
    public decimal BillQty { get; set; } // 需求数量
}
