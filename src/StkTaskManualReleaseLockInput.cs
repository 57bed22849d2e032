/*
 * Requests a manual release of a locked quantity on one task entry.
 */
namespace Lanvirex.Application
{
    public class StkTaskManualReleaseLockInput : EntryIdInput
    {

        public decimal ReleaseQty { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        public string Memo { get; set; }
    }
}
