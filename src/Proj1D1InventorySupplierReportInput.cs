/*
 * Paging query filter for the inventory-by-supplier report, adding nine string filters on
 * supplier, material, warehouse, area, location, source order and batch to BasePageInput's paging
 * fields.
 */
using Admin.NET.Core;

namespace Lanvirex.Application
{
    public class Proj1D1InventorySupplierReportInput : BasePageInput
    {
        public string SupplierName { get; set; }

        public string SupplierNumber { get; set; }

        public string MaterialNumber { get; set; }

        public string MaterialName { get; set; }

        public string WarehouseNumber { get; set; }

        public string WhAreaNumber { get; set; }

        public string WhLocNumber { get; set; }

        public string SourceBillNo { get; set; }

        public string BatchNo { get; set; }
    }
}
