/*
 * Holds the per-transaction state of the barcode query screen. It keeps the scanned barcode as a
 * flat QueryBarCode row and a map of field name to display text for that row. Its display object
 * starts as a ProjPdaQueryBarcodeShow.
 */
using Lanvirex.Core.Entity;
using System;
using Lanvirex.Application.Pda.Base;

namespace Lanvirex.Application.Proj.ProjQueryBarcode
{
    public class ProjPdaQueryBarcodeData : IPdaData
    {
        /// <summary>
        /// Has no initializer, so it stays null until a scan assigns the matched row.
        /// </summary>
        public ProjPdaQueryBarcodeData.QueryBarCode CurBarcode { get; set; }

        public string ModelKey { get; set; }

        public long TranId { get; set; }

        public long UserId { get; set; }

        public bool IsEmptyData() => true;

        public PdaShow DataShow { get; set; } = new ProjPdaQueryBarcodeShow();

        /// <summary>
        /// Keyed by schema field name, with every value a string and a null property stored as "".
        /// The property has no setter, so the dictionary object never changes, and RefreshShow
        /// hands this same instance to the show.
        /// </summary>
        public Dictionary<string, string> BarcodeCells { get; } = new Dictionary<string, string>() ;
        
        /// <summary>
        /// One row projected from a barcode joined to its material, warehouse area and location.
        /// Qty is text formatted with "G29", so a quantity of 12.500 reads "12.5". The area and
        /// location fields come from left joins and can be null.
        /// </summary>
        public class QueryBarCode
        {
            /// <summary>
            /// 主键
            /// </summary>
            public  Int64 Id { get; set; }

            /// <summary>
            /// 条码字符
            /// </summary>
            public  String Barcode { get; set; }

            /// <summary>
            /// 数量
            /// </summary>
            public  String Qty { get; set; }

            /// <summary>
            /// 物料主表内码
            /// </summary>
            public  Int64? MaterialId { get; set; }

            /// <summary>
            /// 物料名称
            /// </summary>
            public  String MaterialName { get; set; }

            /// <summary>
            /// 物料编码
            /// </summary>
            public  String MaterialNumber { get; set; }

            /// <summary>
            /// 规格型号
            /// </summary>
            public  String MaterialSpec { get; set; }

            /// <summary>
            /// 批号
            /// </summary>
            public  String BatchNo { get; set; }

            /// <summary>
            /// 箱号
            /// </summary>
            public  String PackageNo { get; set; }

            /// <summary>
            /// 仓库主表内码
            /// </summary>
            public  Int64? StockId { get; set; }

            /// <summary>
            /// 仓库名称
            /// </summary>
            public  String StockName { get; set; }

            /// <summary>
            /// 仓库编码
            /// </summary>
            public  String StockNumber { get; set; }

            /// <summary>
            /// 仓位主表内码
            /// </summary>
            public  Int64? StockLocId { get; set; }

            /// <summary>
            /// 仓位名称
            /// </summary>
            public  String StockLocName { get; set; }

            /// <summary>
            /// 仓位编码
            /// </summary>
            public  String StockLocNumber { get; set; }
        }
    }
}
