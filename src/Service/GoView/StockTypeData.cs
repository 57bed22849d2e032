/*
 * Pairs a string Number with an OpcBusinessType and an OpcInOutBiz value, both types from the
 * Lanvirex.Core.Enum.Plc namespace.
 */
using Lanvirex.Core.Enum.Plc;

namespace Lanvirex.Application.Service.GoView
{
    public class StockTypeData
    {
        public string Number { get; set; }
        public OpcBusinessType BusinessType { get; set; }
        public OpcInOutBiz InOutBiz { get; set; }
        
    }
}
