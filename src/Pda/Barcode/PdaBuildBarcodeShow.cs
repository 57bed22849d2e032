using System.Collections.Generic;
using Lanvirex.Application.Pda.Proxy.Dto;
using Lanvirex.Core.Entity;

namespace Lanvirex.Application.Pda.Barcode
{
    /// <summary>
    /// Screen state for building item barcodes. Source rows and generated codes are paged
    /// separately, each with its own pagination object. Collections and pagination start as empty
    /// instances rather than null, so a fresh screen can be read before anything loads. BuildCount
    /// has no lower bound here, so zero or negative values pass through.
    /// </summary>
    public class PdaBuildBarcodeShow : Pda.Base.PdaShow
    {
        /// <summary>
        /// 当前所选打印模板
        /// </summary>
        public string TemplateId { get; set; }

        /// <summary>
        /// 当前所选打印机名称
        /// </summary>
        public string PcPrintName { get; set; }

        /// <summary>
        /// 生成数量
        /// </summary>
        public int BuildCount { get; set; }

        /// <summary>
        /// 子表格字段以及列头
        /// </summary>
        public Dictionary<string, string> SourceCells = new Dictionary<string, string>();

        /// <summary>
        /// 子表格已加载数据
        /// </summary>
        public List<PdaApiVanCell> Sources = new List<PdaApiVanCell>();

        /// <summary>
        /// 子表格加载分页
        /// </summary>
        public PdaApiPagination SourcePage = new PdaApiPagination();

        /// <summary>
        /// 构建时专用
        /// </summary>
        public BarBarcode BuildCells = new BarBarcode();

        /// <summary>
        /// 生成条码
        /// </summary>
        public List<PdaApiVanCell> Barcodes = new List<PdaApiVanCell>();

        /// <summary>
        /// 条码加载分页
        /// </summary>
        public PdaApiPagination BarcodePage = new PdaApiPagination();

        /// <summary>
        /// 条码显示专属
        /// </summary>
        public BarBarcode ShowBarcode = new BarBarcode();
    }
}
