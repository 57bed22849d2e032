/*
 * Changes the production in-stock bill model it inherits in two ways: it swaps the default
 * barcode-scan operation for the project's ProjDcPdaScanBarcodeOperation, and it uses a schema
 * whose bill link carries a different destination title.
 */
using Furion;
using Lanvirex.Application.Pda.Bill.Interface.Bill;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Application.Pda.Scan;

namespace Lanvirex.Application.Pda.Bill.Model.Bill.Cloud;

/// <summary>
/// 预处理-单据-生产入库单
/// </summary>
public class
    ProjDcPdaCloudPrdMo_PrdInStockBillModel : PdaCloudPrdMo_PrdInStockBillModel
{
    public override IPdaBillSchema BillSchema { get; } = new DcBillSchema();

    public ProjDcPdaCloudPrdMo_PrdInStockBillModel(IServiceProvider serviceProvider,
        Adapter.K3Cloud.K3CloudInterface k3CloudInterface) : base(serviceProvider,
        k3CloudInterface)
    {
    }

    public override string Key => "ProjDcPRD_MO_PRD_INSTOCK(PRD_MO2INSTOCK)";

    public override void Initialization()
    {
        // 执行父类的初始化
        base.Initialization();

        // 移除默认的扫描处理
        var defaultPdaScanBarcodeOperation = ScanBarcodeOperations
            .FirstOrDefault(r => r.Key == "PdaScanBarcodeOperation");
        if (defaultPdaScanBarcodeOperation is not null)
        {
            ScanBarcodeOperations.Remove(defaultPdaScanBarcodeOperation);
        }

        // 替换为项目的扫描处理
        ScanBarcodeOperations.Insert(1, App.GetService<ProjDcPdaScanBarcodeOperation>(_serviceProvider)!);
    }

    public class DcBillSchema : Schema
    {
        public override PdaBillLink BillLink => new()
        {
            // 指定关联的单据互相之间关联
            SourceKey = "PRD_MO",
            SourceTitle = "生产订单",
            DestKey = "PRD_INSTOCK",
            DestTitle = "生产入库单(电测)",
            Rob = 1,
        };
    }
}
