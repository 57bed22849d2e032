/*
 * Sets up the PDA local-bill module that turns other-outbound-request tasks into stock transfers.
 * It reuses the base task-transfer model under its own key. Initialization runs the base setup and
 * then leaves exactly three scan barcode handlers, in this order: warehouse area, task barcode,
 * source bill.
 */
using Admin.NET.Core;
using Furion.Localization;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Application.Pda.Scan.LocalBill;
using Lanvirex.Application.Pda.Scan.Proj;

namespace Lanvirex.Application.Pda.LocalBill.Bill.StkTask_StkTransfer_QTCKSQ
{
    /// <summary>
    /// 其他出库申请任务调拨
    /// </summary>
    public class PdaLocalBillStkTask_StkTransfer_QTCKSQModel: Lanvirex.Application.Pda.LocalBill.Bill.StkTask_StkTransfer.PdaLocalBillStkTask_StkTransferModel
    {
        /// <summary>
        /// 模组键
        /// </summary>
        public override string Key { get; } = "StkTask_StkTransfer_QTCKSQ";
        
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="serviceProvider"></param>
        public PdaLocalBillStkTask_StkTransfer_QTCKSQModel(IServiceProvider serviceProvider) : base(serviceProvider)
        { }
        
        /// <summary>
        /// 模组初始化
        /// 子类如有需要模组初始化的操作可继承重写该方法
        /// </summary>
        public override void Initialization()
        {
            // The base call runs first so that the Clear below removes any scan handlers it may
            // have registered; reversing the order would let those handlers survive beside the
            // three added here.
            base.Initialization();
            
            // 清空扫码处理执行器
            Config.BillParams.ScanBarcodeOperations.Clear();
            // 3. 库区扫描处理
            Config.BillParams.ScanBarcodeOperations.Add(new ProjPdaScanLocalBillWhAreaOperation(ServiceProvider));
            // 4. 任务条码处理
            Config.BillParams.ScanBarcodeOperations.Add(new ProjPdaLocalBillTaskBarcodeOperation(ServiceProvider));
            // 5. 来源单据条码处理
            Config.BillParams.ScanBarcodeOperations.Add(new PdaLocalBillScanSourceBillOperation(ServiceProvider));
        }
    }
}
