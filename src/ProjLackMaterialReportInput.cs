using Admin.NET.Core;
using System;
using System.Collections.Generic;

namespace Lanvirex.Application
{
    /// <summary>
    /// Query inputs for the lack-material report; every filter is optional, and null or empty
    /// values are expected to mean no filter.
    /// </summary>
    public class ProjLackMaterialReportInput : BasePageInput
    {
        /// <summary>
        /// 单据号
        /// </summary>
        public string BillNo { get; set; }

        /// <summary>
        /// 开始日期
        /// </summary>
        public DateTime? DateBegin { get; set; }

        /// <summary>
        /// 结束日期
        /// </summary>
        public DateTime? DateEnd { get; set; }

        /// <summary>
        /// ERP单号
        /// </summary>
        public string EsBillNo { get; set; }

        ///<summary>
        /// 物料编码
        /// </summary>
        public string MaterialNumber { get; set; }

        /// <summary>
        /// 物料名称
        /// </summary>
        public string MaterialName { get; set; }

        /// <summary>
        /// 批次编码
        /// </summary>
        public string BatchNo { get; set; }

        /// <summary>
        /// 来源单据编号
        /// </summary>
        public string SrcBillNo { get; set; }

        /// <summary>
        /// 工单编号
        /// </summary>
        public string WorkBillNo { get; set; }

        /// <summary>
        /// 工作组
        /// </summary>
        public List<string> WorkGroup { get; set; }
    }
}
