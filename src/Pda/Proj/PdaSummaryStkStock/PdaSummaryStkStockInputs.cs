using Microsoft.AspNetCore.Mvc;
using Lanvirex.Application.Pda.Enum;

namespace Lanvirex.Application.Pda.Proj.PdaSummaryStkStock;

/// <summary>
/// Paging request for the detail list; SearchValue narrows it to the selected category.
/// </summary>
public class PdaSummaryStkStockPaginationInput
{
    /// <summary>
    /// 页码
    /// </summary>
    public int PageIndex { get; set; }

    /// <summary>
    /// 选中类别
    /// </summary>
    public string SearchValue { get; set; }
}

public class PdaSummaryStkStockScanBarcodeInput
{
    /// <summary>
    /// 条码
    /// </summary>
    public string Barcode { get; set; }

    /// <summary>
    /// 方式
    /// </summary>
    public FirstStockType FirstStockType { get; set; }

    /// <summary>
    /// 类型
    /// </summary>
    public ScanBarcodeType ScanBarcodeType { get; set; }

    /// <summary>
    /// 是否重复扫描，如果没有重复扫描则弹出确认框
    /// </summary>
    public bool IsRepeat { get; set; }

    /// <summary>
    /// 校正数量
    /// </summary>
    public decimal? ModifyQty { get; set; }

    /// <summary>
    /// 从等待列表中去除,此项目只能用于ConfirmScanBbarcode
    /// </summary>
    public bool RemoveFromWaitingList { get; set; }
}

/// <summary>
/// Asks for the barcodes counted into one detail entry, found by DetailId and narrowed by
/// SearchValue.
/// </summary>
public class PdaSummaryStkStockShowBarcodeInput
{
    /// <summary>
    /// 分录
    /// </summary>
    public string DetailId { get; set; }

    /// <summary>
    /// 搜索字符
    /// </summary>
    public string SearchValue { get; set; }
}
