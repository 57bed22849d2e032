/*
 * Screen model for the pallet box check, holding the pallet and one cell per scanned box as
 * rebuilt by RefreshShow.
 */
using Lanvirex.Application.Pda.Base;
using Lanvirex.Application.Pda.Proxy.Dto;
using Lanvirex.Core.Entity;

namespace Lanvirex.Application.Pda.Proj.ProjZfPackage
{
    public class PdaProjZfPackageShow : PdaShow
    {
		public BarPackage Package { get; set; }

		/// <summary>
		/// 最近一笔提交的消息
		/// </summary>
		public string SubmitMessage { get; set; }

        /// <summary>
        /// A public field rather than a property; RefreshShow clears and refills it.
        /// </summary>
        public List<PdaApiVanCell> Barcodes = new List<PdaApiVanCell>();
    }
}
