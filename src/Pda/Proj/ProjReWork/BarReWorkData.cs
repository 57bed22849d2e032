using Lanvirex.Application.Pda.Base;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Core.Entity;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Lanvirex.Application.Pda.Proj.ProjReWork
{
    /// <summary>
    /// PDA 共线返工数据
    /// </summary>
    public class PdaProjReWorkData : IPdaData
    {

        /// <summary>
        /// 类型
        /// </summary>
        public string ModelKey { get; set; }

        /// <summary>
        /// 交易记录Id
        /// </summary>
        public long TranId { get; set; } = 0;

        /// <summary>
        /// 用户ID
        /// </summary>
        public long UserId { get; set; } = 0;

        /// <summary>
        /// 条码列表
        /// </summary>
        public List<BarBarcode> Barcodes { get; set; } = new List<BarBarcode>();

        /// <summary>
        /// This is a field, not a property like the other members, and is created with its own
        /// instance per session.
        /// </summary>
        public ExtensionObject SourceCells = new ExtensionObject();

        /// <summary>
        /// 计划列表
        /// </summary>
        public List<PdaReWorkScanDetail> SourceDetails { get; set; } = new List<PdaReWorkScanDetail>();

        /// <summary>
        /// 显示数据
        /// </summary>
        public PdaShow DataShow { get; set; } = new PdaProjReWorkShow();

        /// <summary>
        /// 是否为空数据
        /// </summary>
        /// <returns></returns>
        public bool IsEmptyData()
        {
            // Only the session-level Barcodes list decides emptiness; codes held in each source
            // detail's own Barcodes list, or in SourceCells, do not count, so a session with
            // source rows but no scans still reports empty.
            return Barcodes.Count <= 0;
        }
    }

    /// <summary>
    /// PDA 共线返工扫描明细
    /// </summary>
    public class PdaReWorkScanDetail : PdaScanDetail
    {
        /// <summary>
        /// 条码列表
        /// </summary>
        public List<BarBarcode> Barcodes { get; set; } = new List<BarBarcode>();

    }
}
