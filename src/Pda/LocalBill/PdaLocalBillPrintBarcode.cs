namespace Lanvirex.Application.Pda.LocalBill;

/// <summary>
/// 本地单据中可打印的条码(带源单的外部单号)
/// </summary>
public class PdaLocalBillPrintBarcode : BdBarcode
{
    /// <summary>源单的外部单号</summary>
    public string EsSrcBillNo { get; set; }
}
