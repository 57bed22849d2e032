/*
 * Adapts the generic stock-count model to the K3 Wise ERP. Lookups named "StockCount" are
 * redirected to the "WiseStockCount" key. Submission builds a DataTable from CreateSubmitTable,
 * fills one row per summary through SetSubmitRowValue, and SaveBill then checks that every row
 * belongs to one count bill before calling the ERP interface. GetSubmitWriteBackBillInfo links
 * each scanned barcode to the target bill entry it was summarised into.
 */
using Admin.NET.Core;
using Furion;
using Furion.FriendlyException;
using Furion.Localization;
using Mapster;
using Lanvirex.Application.Adapter.K3Wise;
using Lanvirex.Application.Pda.StockCount;
using Lanvirex.Application.Pda.Bill.Interface.Bill;
using Lanvirex.Application.Pda.Bill.Model.Bill;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Application.Pda.Enum;
using Lanvirex.Application.Pda.StockCount.Data;
using Lanvirex.Core.Entity;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Lanvirex.Application.Pda.StockCount.Wise.Bill
{
    public class PdaWiseStockCountBillModel : PdaStockCountModel
    {
        /// <summary>
        /// Resolved from the service provider on every access, not cached.
        /// </summary>
        private ErpInterface ErpInterface => App.GetService<ErpInterface>(_serviceProvider);

        public override string ErpKey => "K3Wise";

        public override List<PdaLookupOutput> QueryLookupData(long tranId, string lookupKey, string lookupValue)
        {
            var useLookupKey = lookupKey;
            // Only the exact key "StockCount" is remapped; every other key passes through
            // unchanged, as in SelectLookupData below.
            if (lookupKey == "StockCount")
                useLookupKey = "WiseStockCount";
            return base.QueryLookupData(tranId, useLookupKey, lookupValue);
        }

        public override bool SelectLookupData(long tranId, string key, string lookupKey, string valueKey, string lookupDataKey,
            QueryType queryType = QueryType.Id)
        {
            var chooseKey = lookupKey;
            if (lookupKey == "StockCount")
                chooseKey = "WiseStockCount";
            return base.SelectLookupData(tranId, key, chooseKey, valueKey, lookupDataKey, queryType);
        }

        /// <summary>
        /// The bill field list adds FMTONo, AuxPropId and FSupplyId to the seven operation fields.
        /// </summary>
        public override List<string> SummaryBillFields => new() { "MaterialId", "UnitId", "BatchNo", "FMTONo", "ProduceDate", "ExpPeriod", "AuxPropId", "FSupplyId", "StockId", "StockLocId" };

        public override List<string> SummaryOperationFields => new() { "MaterialId", "UnitId", "BatchNo", "ProduceDate", "ExpPeriod", "StockId", "StockLocId" };

        protected override Dictionary<long, PdaBarcodeInfo> GetSubmitWriteBackBillInfo(long tranId,
            PdaSubmitMessage pdaSubmitMessage,
            Dictionary<string, PdaSummaryInfo> summaryDetails)
        {
            var barcodeBillInfos = new Dictionary<long, PdaBarcodeInfo>();
            // The counter rises once per summary row, even when that row has no barcodes, so entry
            // ids are the 1-based positions in summaryDetails.Values: the third summary gets "3".
            var entrySeq = 0;
            foreach (var summaryInfo in summaryDetails.Values)
            {
                entrySeq++;
                foreach (var barcode in summaryInfo.PdaBarcodes)
                {
                    // A barcode found in several summaries keeps the entry of the first summary it
                    // appears in, and later occurrences only add their ScanQty to that first
                    // record. For example, scans of 2 and 3 give one record with 5.
                    if (!barcodeBillInfos.ContainsKey(barcode.Barcode.Id))
                    {
                        barcodeBillInfos.Add(barcode.Barcode.Id, new PdaBarcodeInfo()
                        {
                            PdaBarcode = barcode,
                            TargetBillKey = BillSchema.BillLink.DestKey,
                            TargetBillId = pdaSubmitMessage.InterId,
                            TargetBillEntryId = entrySeq.ToString() ?? "",
                            TargetBillNo = pdaSubmitMessage.BillNo,
                            TargetBillEntrySeq = null
                        });
                    }
                    else
                    {
                        barcodeBillInfos[barcode.Barcode.Id].PdaBarcode.CalcBarcode.ScanQty +=
                            barcode.CalcBarcode.ScanQty;
                    }
                }
            }

            return barcodeBillInfos;
        }

        public override PdaSubmitMessage SaveBill(long tranId, string billLinkSourceKey, string billLinkDestKey, int billLinkRob,
            DataTable submitTable)
        {
            // Rows with a null or empty FInterId are skipped, and the rest are reduced to distinct
            // string ids.
            var billInterIds =
                submitTable.AsEnumerable()
                    .Where(r => !String.IsNullOrEmpty(r["FInterId"]?.ToString() ?? ""))
                    .Select(r => $"{r["FInterId"]}")
                    .Distinct().ToList();
            // No usable id throws a friendly exception, and so do two or more ids, because one
            // submission may carry only one count bill.
            if (billInterIds.Count <= 0)
            {
                throw Oops.Bah(L.Text["没有明细行"]);
            }

            if (billInterIds.Count > 1)
            {
                throw Oops.Bah(L.Text["盘点只能提交一个盘点单"]);
            }

            var interId = billInterIds.First();
            // Finds the first barcode log for this bill with the stock-count operation type. The
            // ERP call receives true when no such log exists.
            var serverBillInfo = App.GetService<SqlSugarRepository<BarBarcodeLog>>(_serviceProvider)
                .GetFirst(r => r.TargetBillId == interId && r.OpType == OperateType.盘点单仓库盘点);

            return Mapster.TypeAdapter.Adapt<PdaSubmitMessage>(ErpInterface.SaveStockCount(serverBillInfo == null, submitTable));
        }

        public override PdaSubmitMessage ResetBill(string billId)
        {
            return Mapster.TypeAdapter.Adapt<PdaSubmitMessage>(ErpInterface.ResetStockCount(billId));
        }

        public override string Key { get; set; } = "WiseStockCount";

        public PdaWiseStockCountBillModel(IServiceProvider serviceProvider)
            : base(serviceProvider)
        {

        }

        /// <summary>
        /// Null values get defaults: "" for batch and MTO numbers, 0 for the secondary unit and
        /// supplier, and 1 for both coefficients. A missing FCoefficient is therefore written as 1.
        /// FAuxQty takes the summary's Qty and FAuxCheckQty takes the scanned quantity.
        /// </summary>
        public override void SetSubmitRowValue(PdaStockCountData stockCountData, DataRow newRow,
            PdaStockCountScanHead headData, PdaSummaryInfo summaryInfo)
        {
            newRow["FInterId"] = summaryInfo.Values.SourceBillId;
            newRow["FItemId"] = summaryInfo.Values.MaterialId;
            newRow["FBrNo"] = summaryInfo.Values["FBrNo"];
            newRow["FBatchNo"] = summaryInfo.Values.BatchNo ?? "";
            newRow["FMTONo"] = summaryInfo.Values["FMTONo"] ?? "";
            newRow["FStockId"] = summaryInfo.Values.StockId;
            newRow["FStockPlaceId"] = summaryInfo.Values.StockLocId;
            // A production date is reduced to its date part in yyyy-MM-dd format, and a missing
            // date is written as an empty string.
            newRow["FKFDate"] = summaryInfo.Values.ProduceDate == null
                ? ""
                : summaryInfo.Values.ProduceDate.Value.Date.ToString("yyyy-MM-dd");
            newRow["FKFPeriod"] = summaryInfo.Values.ExpPeriod;
            newRow["FUnitId"] = summaryInfo.Values.UnitId;
            newRow["FSecUnitId"] = summaryInfo.Values["FSecUnitId"] == null ? 0 : summaryInfo.Values["FSecUnitId"];
            newRow["FSupplyId"] = summaryInfo.Values["FSupplyId"] == null ? 0 : summaryInfo.Values["FSupplyId"];
            newRow["FAuxQty"] = summaryInfo.Values.Qty;
            newRow["FAuxCheckQty"] = summaryInfo.ScanQty;
            newRow["FTranType"] = summaryInfo.Values["FTranType"];
            newRow["FCoefficient"] = summaryInfo.Values["FCoefficient"] == null ? 1 : summaryInfo.Values["FCoefficient"];
            newRow["FSecCoefficient"] = summaryInfo.Values["FSecCoefficient"] == null ? 1 : summaryInfo.Values["FSecCoefficient"];
            newRow["FProcessID"] = summaryInfo.Values["SourceBillNo"];
        }

        public override DataTable CreateSubmitTable()
        {
            // The names must match those written in SetSubmitRowValue, because the DataRow indexer
            // throws for an unknown column. Columns added by name alone have the string type.
            return new DataTable()
            {
                Columns =
                {
                    "FInterId", "FItemId", "FBrNo", "FBatchNo", "FMTONo", "FStockId", "FStockPlaceId", "FKFPeriod", "FKFDate",
                    "FUnitId", "FSecUnitId", "FSupplyId", "FAuxQty", "FAuxCheckQty", "FTranType", "FCoefficient",
                    "FSecCoefficient","FProcessID"
                }
            };
        }

        /// <summary>
        /// A value counts as empty when it is null, an empty string, or text that parses as a
        /// decimal equal to zero. For example, "0.00" is empty, while "A01" is not because parsing
        /// fails.
        /// </summary>
        protected override bool GetIsCalcBarcodeFieldEmpty(string summaryBillField, object value)
        {
            var stringValue = value?.ToString() ?? "";
            var decimalValue = 0m;
            return String.IsNullOrEmpty(stringValue)
                   || (Decimal.TryParse(stringValue, out decimalValue)
                   && (decimalValue == 0));
        }
    }
}
