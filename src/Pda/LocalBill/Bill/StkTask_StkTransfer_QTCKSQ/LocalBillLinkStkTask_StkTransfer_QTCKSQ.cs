using Lanvirex.Application.Pda.LocalBill.Bill.StkInNotice_StkReceive;

namespace Lanvirex.Application.Pda.LocalBill.Bill.StkTask_StkTransfer_QTCKSQ
{
    /// <summary>
    /// 其他出库申请 => 库存调拨单
    /// </summary>
    public class LocalBillLinkStkTask_StkTransfer_QTCKSQ : LocalBillLinkStkTask_StkTransfer
    {
        /// <summary>
        /// 模块键
        /// </summary>
        public override string Key { get; set; } = "StkTask_StkTransfer_QTCKSQ";

        /// <summary>
        /// 源单据类型列表：其他出库申请
        /// </summary>
        /// <returns></returns>
        public override List<string> SourceBillTypes { get; set; } = new List<string> { "QTCKSQ" };
    }
}
