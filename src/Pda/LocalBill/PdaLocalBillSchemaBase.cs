using System.Collections.Generic;
using Lanvirex.Application.Pda.Contract;

namespace Lanvirex.Application.Pda.LocalBill;

/// <summary>
/// 单据结构基类
/// </summary>
public class PdaLocalBillSchemaBase: IPdaLocalBillSchema
{
    /// <summary>
    /// 单据头
    /// </summary>
    public virtual List<PdaLocalBillColumn> DestHead { get; set; }

    /// <summary>
    /// 条码
    /// </summary>
    public virtual List<PdaLocalBillColumn> Barcode { get; set; }

    /// <summary>
    /// 源单单据链接
    /// </summary>
    public virtual PdaBillLink BillLink { get; set; }

    /// <summary>
    /// 单据明细
    /// </summary>
    public virtual List<PdaLocalBillColumn> BillDetail { get; set; }
}
