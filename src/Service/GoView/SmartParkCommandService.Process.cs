using Lanvirex.Core.Entity.Plc;
using Lanvirex.Core.Enum.Plc;

namespace Lanvirex.Application.Service.GoView
{
    /// <summary>
    /// The daily in/out figures of the weekly boards: the reading kept for a point of the day is added to the
    /// day's inbound or outbound quantity by the point's in/out direction (BdStockTypeMaintenance.InOutBiz).
    /// </summary>
    public partial class SmartParkCommandService
    {
        private static decimal Qty(OpcData data) => data?.Value ?? 0;

        private static bool IsOut(StockTypeData stock) => stock.InOutBiz == OpcInOutBiz.出库;

        private static void ProcessInboundData(StockTypeData stock, OpcData data, DailyInOutData output)
        {
            if (IsOut(stock)) output.PackageOutQty += Qty(data); else output.PackageInQty += Qty(data);
        }

        private static void ProcessOutboundData(StockTypeData stock, OpcData data, DailyInOutData output) => ProcessInboundData(stock, data, output);

        private static void ProcessBlendInboundData(StockTypeData stock, OpcData data, DailyBlendInOutData output)
        {
            if (IsOut(stock)) output.BlendOutQty += Qty(data); else output.BlendInQty += Qty(data);
        }

        private static void ProcessBlendOutboundData(StockTypeData stock, OpcData data, DailyBlendInOutData output) => ProcessBlendInboundData(stock, data, output);

        private static void ProcessTotalInboundData(StockTypeData stock, OpcData data, DailyTotalInOutData output)
        {
            if (IsOut(stock)) output.TotalOutQty += Qty(data); else output.TotalInQty += Qty(data);
        }

        private static void ProcessTotalOutboundData(StockTypeData stock, OpcData data, DailyTotalInOutData output) => ProcessTotalInboundData(stock, data, output);
    }
}
