/*
 * Defines the PDA scanning model that turns an outbound-stock application into a miscellaneous
 * delivery bill submitted to K3 Cloud. BillDataInitialization stamps today's date on the scan
 * head, and BeforeScanBarcode rejects barcodes before they are accepted. At submit time,
 * CreateSubmitTable supplies the column layout and SetSubmitRowValue fills one row per summary
 * line: the head date, then material, stock, location, quantity, lot, dates, serial numbers and
 * source-bill links. The nested Schema describes the head fields and barcode grid the PDA shows,
 * and the source/destination bill keys this model links.
 */
using System.Collections.Immutable;
using System.Data;
using Admin.NET.Core;
using Furion;
using Furion.FriendlyException;
using Mapster;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Lanvirex.Application.Adapter.K3Cloud;
using Lanvirex.Application.Pda.Bill.Interface.Bill;
using Lanvirex.Application.Pda.Bill.Interface.Bill.Cloud;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Application.Pda.Enum;
using Lanvirex.Application.Pda.Scan;
using Lanvirex.Core;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;
using Newtonsoft.Json;
using SqlSugar;

namespace Lanvirex.Application.Pda.Bill.Model.Bill.Cloud;

/// <summary>
/// 云星空-单据-其他出库单
/// </summary>
public class PdaCloudSTK_OutStockApply_STK_MisDeliveryBillModel : PdaCloudBillModelBase
{
    /// <summary>
    /// Created once per model instance, but every Schema property is expression-bodied, so each
    /// read builds a new list or link object; changing what a caller gets back does not affect
    /// later reads.
    /// </summary>
    public override IPdaBillSchema BillSchema { get; } = new Schema();

    public PdaCloudSTK_OutStockApply_STK_MisDeliveryBillModel(IServiceProvider serviceProvider,
        K3CloudInterface k3CloudInterface) : base(
        serviceProvider, k3CloudInterface)
    {
    }


    /// <summary>
    /// The text in parentheses repeats RuleId exactly.
    /// </summary>
    public override string Key => "STK_OutStockApply_STK_MisDelivery(STK_OutStockApplyToSTK_MisDelivery)";
    public override string RuleId => "STK_OutStockApplyToSTK_MisDelivery";
    public override BarOpType OpType => BarOpType.Out;
    public override FirstStockType FirstStockType => FirstStockType.Barcode;

    /// <summary>
    /// 
    /// </summary>
    /// <param name="billData"></param>
    /// <param name="newRow">新行</param>
    /// <param name="scanHead"></param>
    /// <param name="summaryInfo">汇总行</param>
    public override void SetSubmitRowValue(PdaBillData billData, DataRow newRow, PdaScanHead scanHead,
        PdaSummaryInfo summaryInfo)
    {
        // 单据日期
        newRow["FDate"] = scanHead.Date is null ? DBNull.Value : scanHead.Date.Value;

        // 物料编码
        newRow["[FEntity].FMaterialId.FNumber"] = summaryInfo.Values.MaterialNumber;
        // 仓库编码
        newRow["[FEntity].FStockId.FNumber"] = summaryInfo.Values.StockNumber;
        // 仓位编码
        newRow["[FEntity].FStockLocId.{stockLoc}.FNumber"] = summaryInfo.Values.StockLocId;
        // 实发数量
        newRow["[FEntity].FQty"] = summaryInfo.ScanQty;
        // 批号
        newRow["[FEntity].FLot.FNumber"] = summaryInfo.Values.BatchNo;
        // 生产日期
        newRow["[FEntity].FProduceDate"] = summaryInfo.Values.ProduceDate is null
            ? DBNull.Value
            : summaryInfo.Values.ProduceDate.Value;
        // 有效期至
        newRow["[FEntity].FExpiryDate"] = summaryInfo.Values.ExpiryDate is null
            ? DBNull.Value
            : summaryInfo.Values.ExpiryDate.Value;

        // 序列号
        newRow["[FEntity].<FSerialSubEntity>.FSerialNo"] = GetToCloudSerialNo(summaryInfo);

        // 源单ID
        newRow["[FEntity]._SourceBillId_"] = summaryInfo.Values.SourceBillId;
        // 源单行ID
        newRow["[FEntity]._SourceBillEntryId_"] = summaryInfo.Values.SourceBillEntryId;
        // 单行序列关联数据
        newRow["[FEntity]._RelateData_"] = GetRelateBarcodeIds(summaryInfo);
    }

    /// <summary>
    /// Every name written by SetSubmitRowValue has a matching column here, and it must stay that
    /// way: the DataRow string indexer throws an ArgumentException for an unknown column name. Only
    /// the date and quantity columns are typed; the rest default to string, so values assigned to
    /// them are stored as strings. The typed date columns still accept DBNull.Value, which
    /// SetSubmitRowValue writes when a date is null. Rows are filled by column name, so the order
    /// here only fixes the table layout.
    /// </summary>
    public override DataTable CreateSubmitTable()
    {
        // 定义数据表
        var table = new DataTable();
        // 添加列
        table.Columns.AddRange(new[]
        {
            new DataColumn("FDate", typeof(DateTime)),
            new DataColumn("[FEntity].FMaterialId.FNumber"),
            new DataColumn("[FEntity].FStockId.FNumber"),
            new DataColumn("[FEntity].FStockLocId.{stockLoc}.FNumber"),
            new DataColumn("[FEntity].FQty", typeof(decimal)),
            new DataColumn("[FEntity].FLot.FNumber"),
            new DataColumn("[FEntity].FProduceDate", typeof(DateTime)),
            new DataColumn("[FEntity].FExpiryDate", typeof(DateTime)),
            new DataColumn("[FEntity].<FSerialSubEntity>.FSerialNo"),
            new DataColumn("[FEntity]._SourceBillId_"),
            new DataColumn("[FEntity]._SourceBillEntryId_"),
            new DataColumn("[FEntity]._RelateData_")
        });
        // 返回数据表
        return table;
    }

    /// <summary>
    /// Calls the base method first, so the date set below is written after whatever the base
    /// initialization does to the scan head.
    /// </summary>
    public override void BillDataInitialization(PdaBillData billData)
    {
        // 手动执行父类方法
        base.BillDataInitialization(billData);
        // DateTime.Now.Date keeps the local day and drops the time, so a bill opened at 15:42 gets
        // that day at 00:00 as its date.
        SetScanHeadValue(billData.TranId, "date", DateTime.Now.Date);
    }

    public override void BeforeScanBarcode(long tranId,
        BarBarcode barcode,
        PdaScanHead scanHead,
        List<PdaScanDetail> scanDetails,
        PdaBillStockInfo stockInfo,
        List<PdaBarcode> barcodeList)
    {
        // The base checks run before the stock checks below, so a barcode the base rejects never
        // reaches them.
        base.BeforeScanBarcode(tranId, barcode, scanHead, scanDetails, stockInfo, barcodeList);

        // 验证条码的仓库信息
        if (string.IsNullOrEmpty(barcode.StockId) || barcode.StockId == "0")
        {
            // Oops.Bah throws, so the scan stops here when the barcode's StockId is null, empty or
            // the text "0".
            throw Oops.Bah($"[{barcode.Barcode}]条码没有仓库信息!");
        }

        // Unlike the barcode check above, this accepts "0" and rejects only a null or empty
        // StockId on the selected stock info.
        if (string.IsNullOrEmpty(stockInfo.StockId))
        {
            throw Oops.Bah("请先选择调入仓库!");
        }
    }

    /// <summary>
    /// 表单架构
    /// </summary>
    private class Schema : IPdaBillSchema
    {
        /// <summary>
        /// The organization field is read-only but uses the ORG_Organizations lookup, pairing
        /// OrgId, OrgNumber and OrgName with FID, FNumber and FName. The date field is the only
        /// editable head field, bound to ScanHead.Date, the value BillDataInitialization presets.
        /// </summary>
        public List<PdaColumn> DestHead
            => new()
            {
                // 组织
                new()
                {
                    Fieldname = "orgName", Caption = "组织", Type = "lookup",
                    Readonly = true, IsShow = true, Lookup = new PdaLookup
                    {
                        LookupKey = "ORG_Organizations", LookupDataKey = "ScanHead.OrgName",
                        LookupMappings = new List<PdaLookupMapping>
                        {
                            new("OrgId", "FID"),
                            new("OrgNumber", "FNumber"),
                            new("OrgName", "FName")
                        }
                    }
                },
                // 日期
                new()
                {
                    Fieldname = "date",
                    Caption = "日期", Type = "date",
                    Readonly = false, IsShow = true, Lookup = null, FieldDataKey = "ScanHead.Date"
                }
            };

        /// <summary>
        /// The stock name is the only editable lookup in the grid. Its six mappings cover both
        /// stock and location fields, so one pick fills the read-only location name column as well.
        /// ScanQty is the other editable value, while qty shows the barcode's own quantity.
        /// </summary>
        public List<PdaColumn> Barcode => new()
        {
            // 条码内码
            new()
            {
                // Hidden, but keeps the barcode's internal id in each grid row.
                Fieldname = "id", Caption = "条形码内码", Type = "string", Readonly = true, IsShow = false, Lookup = null
            },
            // 条码
            new()
            {
                Fieldname = "barcode", Caption = "条形码", Type = "string", Readonly = true, IsShow = true,
                Lookup = null
            },
            // 物料代码
            new()
            {
                Fieldname = "materialNumber", Caption = "物料代码", Type = "string", Readonly = true, IsShow = true,
                Lookup = null
            },
            // 物料名称
            new()
            {
                Fieldname = "materialName", Caption = "物料名称", Type = "string", Readonly = true, IsShow = true,
                Lookup = null
            },
            // 仓库名称
            new()
            {
                Fieldname = "stockName", Caption = "仓库名称", Type = "lookup", Readonly = false, IsShow = true,
                Lookup = new PdaLookup
                {
                    LookupKey = "BD_StockStockLoc", LookupDataKey = "BarcodeList.StockName",
                    LookupMappings = new List<PdaLookupMapping>
                    {
                        new("StockId", "StockId"),
                        new("StockNumber", "StockNumber"),
                        new("StockName", "StockName"),
                        new("StockLocId", "StockLocId"),
                        new("StockLocNumber", "StockLocNumber"),
                        new("StockLocName", "StockLocName")
                    }
                }
            },
            // 仓位名称
            new()
            {
                Fieldname = "stockLocName", Caption = "仓位名称", Type = "string", Readonly = true, IsShow = true,
                Lookup = null
            },
            // 数量
            new()
            {
                Fieldname = "scanQty", Caption = "数量", Type = "number", Readonly = false, IsShow = true,
                Lookup = null, FieldDataKey = "BarcodeList.ScanQty"
            },
            // 条码数量
            new()
            {
                Fieldname = "qty", Caption = "条码数量", Type = "number", Readonly = true, IsShow = true, Lookup = null
            }
        };

        /// <summary>
        /// Pairs the source key STK_OutStockApply with the destination key STK_MisDelivery; the
        /// titles are only display text.
        /// </summary>
        public PdaBillLink BillLink => new()
        {
            // 指定关联的单据互相之间关联
            SourceKey = "STK_OutStockApply",
            SourceTitle = "出库申请单列表",
            DestKey = "STK_MisDelivery",
            DestTitle = "其它出库单",
            Rob = 1,
        };

        public List<PdaColumn> BillDetail { get; }
    }
}
