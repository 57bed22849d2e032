using System.Collections.Generic;
using Lanvirex.Application.Pda.Base;
using Lanvirex.Application.Pda.Proxy.Dto;

namespace Lanvirex.Application.Pda.Proj.ProjAlnedorPackageView
{
    /// <summary>
    /// 包装程序的页面数据
    /// </summary>
    public class ProjPdaAlnedorPackageViewShow : PdaShow
    {
        /// <summary>
        /// 即将要提交的货箱条码消息
        /// </summary>
        public string SubmitMessage { get; set; }

        /// <summary>
        /// 已扫码的条码列表
        /// </summary>
        public List<PdaApiVanCell> Barcodes = new();

        /// <summary>
        /// 源货位
        /// </summary>
        public Dictionary<string, string> SourceCells =  new();
    }
}
