using Lanvirex.Application.Pda.Bill.Model.Bill;

namespace Lanvirex.Application.Pda.Contract;

/// <summary>
/// 单据显示数据
/// </summary>
public class PdaBillDataShow : PdaShow
{
    /// <summary>当前仓库</summary>
    public string Stock { get; set; }

    /// <summary>源单编号</summary>
    public List<string> SourceBill { get; set; } = new();

    /// <summary>单据头和明细</summary>
    public PdaBillDataDest DestData { get; set; } = new();

    /// <summary>已扫描条码</summary>
    public List<PdaBarcodeShowInfo> Barcodes { get; set; } = new();

    /// <summary>单元格属性</summary>
    public List<PdaCellAttributes> CellAttributes { get; set; } = new();

    /// <summary>序列号</summary>
    public List<ShowSerialNumbers> SerialNumbers { get; set; } = new();
}
