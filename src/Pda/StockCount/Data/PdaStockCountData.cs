/*
 * Holds the working state of one PDA stock-count transaction: the source count bill's heads and
 * details, the scanned head and details, the scanned barcodes, barcodes grouped under string keys,
 * and the data prepared for display. Most collections are get-only lists created with the object,
 * so callers fill them in place rather than replacing them. IsEmptyData looks only at
 * SourceDetails, so scans without source details still count as empty.
 */
using Lanvirex.Application.Pda.Base;
using Lanvirex.Application.Pda.Bill.Model.Bill;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Application.Pda.Enum;
using System;
using System.Collections.Generic;

namespace Lanvirex.Application.Pda.StockCount.Data
{
    public class PdaStockCountData : IPdaData
    {
        public string ModelKey { get; set; }

        public long TranId { get; set; }

        public long UserId { get; set; }

        /// <summary>
        /// Set once from the local clock when the object is constructed; there is no setter.
        /// </summary>
        public DateTime CreateDateTime { get; } = DateTime.Now;

        /// <summary>
        /// Only source details decide emptiness; ScanDetails and BarcodeList are ignored here.
        /// </summary>
        public bool IsEmptyData()
        {
            return SourceDetails.Count <= 0;
        }

        public PdaBillStockInfo StockInfo { get; set; } = new PdaBillStockInfo();

        public List<PdaStockCountSourceHead> SourceHeads { get; } = new List<PdaStockCountSourceHead>();

        public List<PdaStockCountSourceDetail> SourceDetails { get; } = new List<PdaStockCountSourceDetail>();

        public PdaStockCountScanHead ScanHead { get; set; } = new PdaStockCountScanHead();

        public List<PdaStockCountScanDetail> ScanDetails { get; } = new List<PdaStockCountScanDetail>();

        public List<PdaBarcode> BarcodeList { get; } = new List<PdaBarcode>();

        /// <summary>
        /// The indexer throws KeyNotFoundException for a key that was never added, so readers
        /// should use TryGetValue or add the key first.
        /// </summary>
        public Dictionary<string, List<PdaIncludeBarcode>> DetailIncludeBarcodes { get; } =
            new Dictionary<string, List<PdaIncludeBarcode>>();

        /// <summary>
        /// Declared as the base PdaShow but initialised with the stock-count subclass, so code that
        /// needs Stock, Summary or Barcodes must cast it.
        /// </summary>
        public PdaShow DataShow { get; set; } = new PdaStockCountDataShow();
    }

    public class PdaStockCountDataShow : PdaShow
    {
        public string Stock { get; set; }

        public List<string> SourceBill { get; set; } = new List<string>();

        public PdaBillDataDest DestData { get; set; } = new PdaBillDataDest();
        public List<PdaBarcodeShowInfo> Barcodes { get; set; } = new List<PdaBarcodeShowInfo>();
        /// <summary>
        /// Unlike the members above, these two are public fields, so any serializer set to handle
        /// only properties will leave them out.
        /// </summary>
        public List<PdaCellAttributes> CellAttributes = new List<PdaCellAttributes>();
        public PdaStockCountSummaryShow Summary = new PdaStockCountSummaryShow();
    }

    #region 明细行显示字段

    public class PdaStockCountSummaryShow
    {
        public Decimal Qty { get; set; }

        /// <summary>
        /// 已盘点数量
        /// </summary>
        public Decimal CheckQty { get; set; }

        /// <summary>
        /// 盘盈数量
        /// </summary>
        public Decimal ProfitQty { get; set; }

        /// <summary>
        /// 盘亏数量
        /// </summary>
        public Decimal LoseQty { get; set; }

        /// <summary>
        /// 扫码数量
        /// </summary>
        public Decimal ScanQty { get; set; }
    }

    public class PdaStockCountDetailShowInfo : PdaDetailShowInfo
    {
        public Decimal CheckQty { get; set; }

        public Decimal DiffQty { get; set; }
    }

    #endregion
}
