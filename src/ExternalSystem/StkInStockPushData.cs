/*
 * Carries the data for one stock bill push: the bill header, a single entry, the upstream notice
 * and receipt records with one entry each, and the master records they reference. The class has no
 * logic, so callers set every property and any of them can be left null.
 */
using Lanvirex.Core.Entity;

namespace Lanvirex.Application.ExternalSystem
{
    public class StkInStockPushData : Dto.EsBasePush
    {
        #region 上游
        /// <summary>
        /// Upstream records: each header is paired with a single entry object rather than a list.
        /// </summary>
        public StkInNotice InNotice { get; set; }
        public StkInNoticeEntry InNoticeEntry { get; set; }
        public StkReceive Receive { get; set; }
        public StkReceiveEntry ReceiveEntry { get; set; }
        #endregion 上游
        #region 当前
        /// <summary>
        /// Bill_Department and Bill_NewDepartment are two separate department slots of the same
        /// type.
        /// </summary>
        public StkInStock Bill { get; set; }
        public BdWarehouse Bill_Warehouse { get; set; }
        public BdDepartment Bill_Department { get; set; }
        public BdDepartment Bill_NewDepartment { get; set; }
        public BdSupplier Bill_Supplier { get; set; }
        public BdCustomer Bill_Customer { get; set; }
        public BdEmployee Bill_Employee { get; set; }
        /// <summary>
        /// Only one entry per instance, so a bill with several lines needs several objects.
        /// </summary>
        public StkInStockEntry Entry { get; set; }
        public BdMaterial Entry_Material { get; set; }

        public BdBatchFile Entry_BatchFile { get; set; }
        public BdWhArea Entry_SrcWhArea { get; set; }
        public BdWhLoc Entry_SrcWhLoc { get; set; }
        public BdWhArea Entry_DestWhArea { get; set; }
        /// <summary>
        /// Although it sits among the current entry's fields, this area belongs to InNoticeEntry,
        /// not Entry.
        /// </summary>
        public BdWhArea InNoticeEntry_WhArea { get; set; }
        public BdWhLoc Entry_DestWhLoc { get; set; }
        public BdUnit Entry_Unit { get; set; }
        public BdContainer Entry_Container { get; set; }
        public BdOwner Entry_Owner { get; set; }
        public BdAuxPropValue Entry_AuxPropValue { get; set; }
        #endregion 当前
    }
}
