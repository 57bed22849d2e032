using Admin.NET.Core;
using System;

namespace Lanvirex.Application
{
    /// <summary>
    /// Filter for PageAsync. Blank strings are skipped and other strings match as substrings. The
    /// two dates are inclusive bounds on the parsed InspectDate text.
    /// </summary>
    public class QmReInspectionLogInput : BasePageInput
    {
        /// <summary>
        /// 批次号
        /// </summary>
        public string BatchNo { get; set; }

        /// <summary>
        /// 物料编码
        /// </summary>
        public string MaterialNumber { get; set; }

        /// <summary>
        /// 物料名称
        /// </summary>
        public string MaterialName { get; set; }
        /// <summary>
        /// 库位编码
        /// </summary>
        public string WhLocNumber { get; set; }

        /// <summary>
        /// 检验人名字
        /// </summary>
        public string InspectorUserName { get; set; }
        /// <summary>
        /// 检验时间起始
        /// </summary>
        public DateTime? InspectDateBegin { get; set; }
        /// <summary>
        /// 检验时间结束
        /// </summary>
        public DateTime? InspectDateEnd { get; set; }
    }
}
