/*
 * Holds the data shapes for stock-count generation: an empty paged input and an empty output type.
 * It adds three row shapes for query results: per-material quantity totals, per-stock-row detail
 * with a standard price, and per-material amounts.
 */
using Admin.NET.Core;
using Magicodes.ExporterAndImporter.Core;
using Magicodes.ExporterAndImporter.Core.Models;
using System;

namespace Lanvirex.Application.Service.Proj.ProjStkStockCountGenerate.Dto
{
    public class ProjStkStockCountGenerateInput : BasePageInput
    {

    }

    public class ProjStkStockCountGenerateOutput
    {

    }

    public class GetInventoryQuantityOutput
    {
        public long MaterialId { get; set; }

        public decimal QtySum { get; set; }
    }

    /// <summary>
    /// One stock row, keyed by material, warehouse, batch, area, location, unit and owner. Produce
    /// and expiry dates may be null.
    /// </summary>
    public class GetInventoryAmountOutput
    {
        public long MaterialId { get; set; }

        public long WarehouseId { get; set; }

        public string BatchNo { get; set; }

        public DateTime? ProduceDate { get; set; }

        public DateTime? ExpiryDate { get; set; }

        public long WhAreaId { get; set; }

        public long WhLocId { get; set; }

        public decimal Qty { get; set; }

        public long UnitId { get; set; }

        public long OwnerId { get; set; }

        public decimal StdPrice { get; set; }
    }

    /// <summary>
    /// Pairs a material id with a single amount figure.
    /// </summary>
    public class GetInventoryAmountMaxOutput
    {
        public long MaterialId { get; set; }

        public decimal Amount { get; set; }
    }
}
