/*
 * Holds a list of detail ids and one target supplier id; Ids stays null unless set.
 */
using System.Collections.Generic;

namespace Lanvirex.Application
{
    public  class UpdateSupplierInput
    {
        /// <summary>
        /// 明细ID
        /// </summary>
        public List<long> Ids { get; set; }

        /// <summary>
        /// 供应商Id
        /// </summary>
        public long ToSupplierId { get; set; }
    }
}
