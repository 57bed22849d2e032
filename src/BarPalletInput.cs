/*
 * Filter for paging pallet records, adding package barcode, creation time range, creator name and
 * build transaction ID to the base paging fields.
 */
using Admin.NET.Core;

namespace Lanvirex.Application
{
    public class BarPalletInput : BasePageInput
    {
        /// <summary>
        ///     标签包条码
        /// </summary>
        public string PackageBarcode { get; set; }
        /// <summary>
        /// Nullable, so either end of the time range can be left unset.
        /// </summary>
        public virtual DateTime? CreateTimeBegin { get; set; }
        public virtual DateTime? CreateTimeEnd { get; set; }
        /// <summary>
        /// 创建人
        /// </summary>
        public virtual string CreateUserName { get; set; }
        /// <summary>
        ///     事务ID
        /// </summary>
        public long BuildTranId { get; set; }

    }
   
}
