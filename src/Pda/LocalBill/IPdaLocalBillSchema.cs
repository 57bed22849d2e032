/*
 * Columns that RefreshShow uses to format head (DestHead) and barcode values, plus the detail
 * columns and the bill link.
 */
using Lanvirex.Application.Service.Pda.Bill.Interface.Bill;

namespace Lanvirex.Application.Pda.LocalBill;

/// <summary>
/// 本地单据的手持端结构: 单据头, 条码和明细的列, 源单与目标单的链接
/// </summary>
public interface IPdaLocalBillSchema : IPdaSchema
{
    List<PdaLocalBillColumn> DestHead { get; }
    List<PdaLocalBillColumn> Barcode { get; }
    List<PdaLocalBillColumn> BillDetail { get; }
    PdaBillLink BillLink { get; }
}
