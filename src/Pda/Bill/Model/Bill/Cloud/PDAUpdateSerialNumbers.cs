using System.Collections.Generic;
using Lanvirex.Application.Pda.Bill.Interface.Bill.Cloud;

namespace Lanvirex.Application.Pda.Bill.Model.Bill.Cloud
{
    /// <summary>
    /// 提交模型
    /// </summary>
    public class PDAUpdateSerialNumbers
    {
        /// <summary>
        /// 分録主鍵ID
        /// </summary>
        public string DetailId { get; set; }

        /// <summary>
        /// Title and SubTitle carry no rules here; any string, including null, is accepted, since
        /// this model only transports values from the scanner.
        /// </summary>
        public string Title { get; set; }
        public string SubTitle { get; set; }
        /// <summary>
        /// 扫描数量
        /// </summary>
        public decimal ScanQty { get; set; }

        /// <summary>
        /// 单据总数量
        /// </summary>

        public decimal Qty { get; set; }

        /// <summary>
        /// 序列号
        /// </summary>
        public List<SubmitSerialNumberDto> SerialNumbers { get; set; }
    }
}
