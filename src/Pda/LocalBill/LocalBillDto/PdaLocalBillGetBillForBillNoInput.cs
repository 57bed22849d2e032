using Lanvirex.Application.Pda.Contract;

namespace Lanvirex.Application.Pda.LocalBill.LocalBillDto;

/// <summary>
/// Input for loading a bill by its number. Key defaults to empty rather than null.
/// </summary>
public class PdaLocalBillGetBillForBillNoInput: ExtensionObject
{
    /// <summary>
    /// 单据分录标识
    /// </summary>
    public long TranId { get; set; }

    /// <summary>
    /// 单据BillNo
    /// </summary>
    public string BillNo { get; set; }

    /// <summary>
    /// 主键
    /// </summary>
    public string Key { get; set; }=@"";
}
