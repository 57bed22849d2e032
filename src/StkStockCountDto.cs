/*
 * Data shapes for stock-count requests and responses. They carry scanned barcode quantities
 * grouped by count document, area and location; counted quantities keyed by entry id, plus new
 * entries; spreadsheet rows holding a material code; and the materials returned after an import.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Admin.NET.Core;
using Microsoft.AspNetCore.Mvc;
using Furion.DataEncryption;
using Mapster;
using Yitter.IdGenerator;
using Magicodes.ExporterAndImporter.Core;

namespace Lanvirex.Application
{
    public class StkStockCountSubmitDetail
    {
        /// <summary>
        /// 盘点单id
        /// </summary>
        public long StockCountEntryId { get; set; }
        /// <summary>
        /// 货区id
        /// </summary>
        public long WhAreaId { get; set; }
        /// <summary>
        /// 货位id
        /// </summary>
        public long WhLocId { get; set; }
        /// <summary>
        /// 明细
        /// </summary>
        public List<StkStockCountSubmitDetailInfo> DetailInfos { get; set; }
    }

    /// <summary>
    /// One scanned barcode and its quantity; decimal allows fractional amounts.
    /// </summary>
    public class StkStockCountSubmitDetailInfo
    {
        /// <summary>
        /// 条码
        /// </summary>
        public long BarcodeId { get; set; }
        /// <summary>
        /// 数量
        /// </summary>
        public decimal Qty { get; set; }

    }

    /// <summary>
    /// Details holds counted quantities for existing entries by id, while AddEntries carries whole
    /// entry entities instead of ids.
    /// </summary>
    public class StkStockCountCountSaveInput: IdInput
    {
        public List<StkStockCountCountSaveDetail> Details { get; set; }
        public List<Core.Entity.StkStockCountEntry> AddEntries { get; set; }
    }

    public class StkStockCountCountSaveDetail
    {
        public long EntryId { get; set; }
        public decimal CountQty { get; set; }
    }

    /// <summary>
    /// Spreadsheet rows map to this class by the 物料编码 column header, and Required makes the code
    /// mandatory.
    /// </summary>
    public class StkStockCountMaterialImportDto
    {
        /// <summary>
        /// 物料编码
        /// </summary>
        [ImporterHeader(Name = "物料编码")]
        [Required]
        public string MaterialNumber { get; set; }
    }

    public class StkStockCountMaterialImportOutput
    {
        [CustomSerializeFields(true)]
        public List<Core.Entity.BdMaterial> Materials { get; set; }
    }
}
