/*
 * Holds the per-transaction state of the pallet box-check flow: the scanned pallet, the boxes
 * bound to it, and the boxes scanned so far. DataShow starts as a PdaProjZfPackageShow.
 * IsEmptyData returns true whatever has been scanned.
 */
using Lanvirex.Application.Pda.Base;
using Lanvirex.Core.Entity;

namespace Lanvirex.Application.Pda.Proj.ProjZfPackage
{
    public class PdaProjZfPackageData : IPdaData
    {
        /// <summary>
        /// 模型唯一标记
        /// </summary>
        public string ModelKey { get; set; }
        /// <summary>
        /// 事务ID
        /// </summary>
        public long TranId { get; set; }
        /// <summary>
        /// 用户ID
        /// </summary>
        public long UserId { get; set; }
        /// <summary>
        /// 是否为空数据
        /// </summary>
        public bool IsEmptyData()
        {
            return true;
        }

        public PdaShow DataShow { get; set; } = new PdaProjZfPackageShow();

		/// <summary>
		/// Stays null until a pallet scan succeeds. The model reads null here to treat the next
		/// scan as a pallet rather than a box.
		/// </summary>
		public BarPackage Package { get; set; }

		/// <summary>
		/// Boxes confirmed by scanning, in scan order. It starts empty and rejects duplicates by
		/// Id.
		/// </summary>
		public List<BarBarcode> Barcodes { get; set; } = new List<BarBarcode>();
        /// <summary>
        /// Set together with Package to the Normal boxes bound to that pallet at the time of the
        /// pallet scan.
        /// </summary>
        public List<BarBarcode> PackageBarcodes { get; set; }
    }
}
