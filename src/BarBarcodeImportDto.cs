/*
 * Describes one spreadsheet row for importing barcode records. Each property binds to the column
 * whose header text its ImporterHeader names, and Required marks the columns a row must fill in.
 */
using Admin.NET.Core;
using Admin.NET.Core.Service;
using Magicodes.ExporterAndImporter.Core;
using NewLife.Data;
using Newtonsoft.Json.Linq;
using System.ComponentModel.DataAnnotations;

namespace Lanvirex.Application
{
    public class BarBarcodeImportDto
    {
        [ImporterHeader(Name = "条码")]
        [Required]
        public string Barcode { get; set; }

        [ImporterHeader(Name = "来源单据编号")]
        public string SourceBillNo { get; set; }

        [ImporterHeader(Name = "条码类型")]
        [Required]
        public string BarcodeType { get; set; }

        [ImporterHeader(Name = "条码状态")]
        [Required]
        public string Status { get; set; }

        [ImporterHeader(Name = "物料编码")]
        [Required]
        public string MaterialNumber { get; set; }

        [ImporterHeader(Name = "批号")]
        [Required]
        public string BatchNo { get; set; }

        /// <summary>
        /// Bound as a decimal, so this cell has to hold a number rather than free text.
        /// </summary>
        [ImporterHeader(Name = "数量")]
        [Required]
        public decimal Qty { get; set; }

        [ImporterHeader(Name = "扩展字符01")]
        public string ExStr1 { get; set; }

        [ImporterHeader(Name = "扩展字符03")]
        public string ExStr3 { get; set; }

        [ImporterHeader(Name = "扩展字符04")]
        public string ExStr4 { get; set; }

        [ImporterHeader(Name = "扩展字符05")]
        public string ExStr5 { get; set; }

        /// <summary>
        /// The three date columns are bound as plain strings, so a cell is taken as written and not
        /// parsed as a date at this point.
        /// </summary>
        [ImporterHeader(Name = "生产日期")]
        public string ProduceDate { get; set; }

        [ImporterHeader(Name = "有效期至")]
        public string ExpiryDate { get; set; }

        [ImporterHeader(Name = "条码有效期至")]
        public string BarcodeExpiryDate { get; set; }
    }
}
