/*
 * Shape of a bill model: column lists for head, barcodes and details, plus the source-to-target
 * link.
 */
using Lanvirex.Application.Pda.Contract;

namespace Lanvirex.Application.Pda.Bill.Interface.Bill;

/// <summary>
/// 单据模型的结构: 单据头列, 条码列, 明细列和源单关联
/// </summary>
public interface IPdaBillSchema
{
    List<PdaColumn> DestHead { get; }
    List<PdaColumn> Barcode { get; }
    List<PdaColumn> BillDetail { get; }
    PdaBillLink BillLink { get; }
}
