using Lanvirex.Core.Entity;

namespace Lanvirex.Application.Pda.Pallet.Dto
{
    /// <summary>
    /// One carton row in the scanner list. The palletizing screen fills only PackageId, Title and
    /// Qty = 1.
    /// </summary>
    public class PdaPalletDataPackageInfo 
    {
        /// <summary>
        /// 箱id 
        /// </summary>
        public long PackageId { get; set; }
        /// <summary>
        /// 箱号
        /// </summary>
        public string? Title { get; set; }
        /// <summary>
        /// 物料(列表编码)
        /// </summary>
        public string? Label { get; set; }

        /// <summary>
        /// 物料描述
        /// </summary>
        public string? Value { get; set; }

        /// <summary>
        /// 输入的数量
        /// </summary>
        public decimal Qty { get; set; }
    }
}
