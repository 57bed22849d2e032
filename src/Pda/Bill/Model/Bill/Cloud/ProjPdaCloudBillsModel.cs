/*
 * Defines the PDA model that turns a delivery notice into a sales outbound bill submitted to K3
 * Cloud, extended with a forwarder and a tracking number on the head. Initialization appends the
 * stock-replacement, package and source-bill scan operations. BillDataInitialization presets
 * today's date. At submit time, CreateSubmitTable and SetSubmitRowValue build one row per summary
 * line from the scan head and the summary values. After saving, WriteBarcodeLog stamps a bind time
 * on any packages stored under the bill data's "UpdatePackage" argument, then hands over to the
 * base log writing. The nested Schema describes the head fields, the barcode grid and the bill
 * link.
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
/// 发货通知单-销售出库单
/// </summary>
public class
    PdaCloudSalDeliveryNotice_SalOutStockGalvorioBillModel : PdaCloudBillModelBase
{
    /// <summary>
    /// Built once per instance; every Schema property is expression-bodied, so each read builds a
    /// new list or link object.
    /// </summary>
    public override IPdaBillSchema BillSchema { get; } = new Schema();

    public PdaCloudSalDeliveryNotice_SalOutStockGalvorioBillModel(IServiceProvider serviceProvider,
        K3CloudInterface k3CloudInterface) : base(
        serviceProvider, k3CloudInterface)
    {
    }

    /// <summary>
    /// The text in parentheses matches RuleId, followed by a suffix.
    /// </summary>
    public override string Key => "SAL_DELIVERYNOTICE_SAL_OUTSTOCK(DeliveryNotice-OutStock)Galvorio";
    public override string RuleId => "DeliveryNotice-OutStock";
    public override BarOpType OpType => BarOpType.出库;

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
        // 发货部门
        newRow["FDeliveryDeptID.FNumber"] = scanHead.DepartmentNumber;
        // 货代
        newRow["F_SBRV_Assistant.FNumber"] = scanHead["ForwardNumber"];
        // 发运单号
        newRow["F_SBRV_Text1"] = scanHead["TrackingNumber"];

        // 物料编码
        newRow["[FENTITY].FMaterialID.FNumber"] = summaryInfo.Values.MaterialNumber;
        // 仓库编码
        newRow["[FENTITY].FStockID.FNumber"] = summaryInfo.Values.StockNumber;
        // 仓位编码
        newRow["[FENTITY].FStockLocID.{stockLoc}.FNumber"] = summaryInfo.Values.StockLocId;
        // 实发数量
        newRow["[FENTITY].FRealQty"] = summaryInfo.ScanQty;
        // 批号
        newRow["[FENTITY].FLot.FNumber"] = summaryInfo.Values.BatchNo;
        // 生产日期
        newRow["[FENTITY].FProduceDate"] = summaryInfo.Values.ProduceDate is null
            ? DBNull.Value
            : summaryInfo.Values.ProduceDate.Value;
        // 有效期至
        newRow["[FENTITY].FExpiryDate"] = summaryInfo.Values.ExpiryDate is null
            ? DBNull.Value
            : summaryInfo.Values.ExpiryDate.Value;

        // 序列号
        newRow["[FENTITY].<FSerialSubEntity>.FSerialNo"] = GetToCloudSerialNo(summaryInfo);

        // 源单ID
        newRow["[FENTITY]._SourceBillId_"] = summaryInfo.Values.SourceBillId;
        // 源单行ID
        newRow["[FENTITY]._SourceBillEntryId_"] = summaryInfo.Values.SourceBillEntryId;
        // 单行序列关联数据
        newRow["[FENTITY]._RelateData_"] = GetRelateBarcodeIds(summaryInfo);
    }

    /// <summary>
    /// Holds the same entity columns as a plain outbound bill, plus three head columns: delivery
    /// department, forwarder number and tracking number. SetSubmitRowValue fills these from
    /// scanHead.DepartmentNumber and the "ForwardNumber" and "TrackingNumber" scan-head entries.
    /// Every name written there must exist here, because the DataRow indexer throws for an unknown
    /// column. Only the date and quantity columns are typed; the rest store strings, and the typed
    /// date columns accept the DBNull.Value written for missing dates.
    /// </summary>
    public override DataTable CreateSubmitTable()
    {
        // 定义数据表
        var table = new DataTable();
        // 添加列
        table.Columns.AddRange(new[]
        {
            new DataColumn("FDate", typeof(DateTime)),
            new DataColumn("FDeliveryDeptID.FNumber"),
            new DataColumn("[FENTITY].FMaterialID.FNumber"),
            new DataColumn("[FENTITY].FStockID.FNumber"),
            new DataColumn("[FENTITY].FStockLocID.{stockLoc}.FNumber"),
            new DataColumn("[FENTITY].FRealQty", typeof(decimal)),
            new DataColumn("[FENTITY].FLot.FNumber"),
            new DataColumn("[FENTITY].FProduceDate", typeof(DateTime)),
            new DataColumn("[FENTITY].FExpiryDate", typeof(DateTime)),
            new DataColumn("[FENTITY].<FSerialSubEntity>.FSerialNo"),
            new DataColumn("[FENTITY]._SourceBillId_"),
            new DataColumn("[FENTITY]._SourceBillEntryId_"),
            new DataColumn("[FENTITY]._RelateData_"),
            new DataColumn("F_SBRV_Assistant.FNumber"),
            new DataColumn("F_SBRV_Text1")
        });
        // 返回数据表
        return table;
    }

    /// <summary>
    /// The base runs first, so the date set afterwards is the last value this initialization
    /// writes.
    /// </summary>
    public override void BillDataInitialization(PdaBillData billData)
    {
        // 手动执行父类方法
        base.BillDataInitialization(billData);
        // Drops the time part: a bill opened at 09:15 gets that day at 00:00.
        SetScanHeadValue(billData.TranId, "date", DateTime.Now.Date);
    }

    /// <summary>
    /// Updates packages before the base log is written. If the cast or the update throws,
    /// base.WriteBarcodeLog is not reached.
    /// </summary>
    protected override void WriteBarcodeLog(long tranId,
        Dictionary<string, List<PdaIncludeBarcode>> detailIncludeBarcodes,
        PdaSubmitMessage saveResult,
        Dictionary<string, PdaSummaryInfo> summaryDetails)
    {
        // 获取单据数据
        var billData = PdaCacheService.GetBillData(tranId);
        // When the bill data has no "UpdatePackage" entry, the package step is skipped and only
        // the base logging runs.
        if (billData.ExtendArgs.TryGetValue("UpdatePackage", out var updatePackages))
        {
            // Resolved from the injected service provider on each call that has packages to
            // update.
            BarPackageService barPackageService = App.GetService<BarPackageService>(_serviceProvider);
            // 更新包装箱出库时间
            var packages = (List<BarPackage>)updatePackages;
            // DateTime.Now is read separately for each package, so the stamped times can differ
            // slightly within one call. The value is local time, not UTC.
            packages.ForEach(r => { r.GalvorioPackageNoBindDate = DateTime.Now; });
            // Sends the whole list through the service's repository in one UpdateRange call.
            barPackageService.Rep.UpdateRange(packages);
        }

        // 继续执行上级流程
        base.WriteBarcodeLog(tranId, detailIncludeBarcodes, saveResult, summaryDetails);
    }

    /// <summary>
    /// Appends three operations to the end of ScanBarcodeOperations in this order: stock
    /// replacement, package handling, then source-bill auto-fill. Only the first and third results
    /// carry the null-forgiving operator.
    /// </summary>
    public override void Initialization()
    {
        // 添加仓库替换的处理
        ScanBarcodeOperations.Add(App.GetService<PdaCloudScanStockOperation>(_serviceProvider)!);

        // 添加子单位条码的处理
        ScanBarcodeOperations.Add(App.GetService<ProjPdaScanGalvorioPackageOperation>(_serviceProvider));

        // 单据自动带入相关逻辑
        ScanBarcodeOperations.Add(App.GetService<PdaCloudScanSourceBillOperation>(_serviceProvider)!);
    }

    /// <summary>
    /// 表单架构
    /// </summary>
    private class Schema : IPdaBillSchema
    {
        /// <summary>
        /// Unlike the lookup version in the outbound-application model, the organization here is a
        /// plain read-only string bound to ScanHead.OrgName. The customer name has no FieldDataKey.
        /// Department and forwarder are editable lookups that map FID, FNumber and FName into their
        /// own Id, Number and Name fields. The tracking number is free text, bound to
        /// ScanHead.TrackingNumber.
        /// </summary>
        public List<PdaColumn> DestHead
            => new()
            {
                // 组织
                new()
                {
                    Fieldname = "orgName", Caption = "组织", Type = "string",
                    Readonly = true, IsShow = true, Lookup = null, FieldDataKey = "ScanHead.OrgName"
                },
                // 日期
                new()
                {
                    Fieldname = "date",
                    Caption = "日期", Type = "date",
                    Readonly = false, IsShow = true, Lookup = null, FieldDataKey = "ScanHead.Date"
                },
                // 客户
                new()
                {
                    Fieldname = "customerName",
                    Caption = "客户", Type = "string",
                    Readonly = true, IsShow = true
                },
                // 发货部门代码
                new()
                {
                    Fieldname = "departmentName",
                    Caption = "发货部门", Type = "lookup",
                    Readonly = false, IsShow = true, Lookup = new PdaLookup
                    {
                        LookupKey = "BD_Department", LookupDataKey = "ScanHead.DepartmentName",
                        LookupMappings = new List<PdaLookupMapping>
                        {
                            new("DepartmentId", "FID"),
                            new("DepartmentNumber", "FNumber"),
                            new("DepartmentName", "FName")
                        }
                    }
                },
                // 货代
                new()
                {
                    Fieldname = "forwardName",
                    Caption = "货代", Type = "lookup",
                    Readonly = false, IsShow = true, Lookup = new PdaLookup
                    {
                        LookupKey = "_AssData_SBRV", LookupDataKey = "ScanHead.ForwardName",
                        LookupMappings = new List<PdaLookupMapping>
                        {
                            new("ForwardId", "FID"),
                            new("ForwardNumber", "FNumber"),
                            new("ForwardName", "FName")
                        }
                    }
                },
                // 发运单号
                new()
                {
                    Fieldname = "trackingNumber",
                    Caption = "发运单号", Type = "string",
                    Readonly = false, IsShow = true, FieldDataKey = "ScanHead.TrackingNumber"
                }
            };

        /// <summary>
        /// Stock name is read-only here and the grid has no location column. Only ScanQty can be
        /// edited per barcode, next to the barcode's own qty.
        /// </summary>
        public List<PdaColumn> Barcode => new()
        {
            // 条码内码
            new()
            {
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
                Fieldname = "stockName", Caption = "仓库名称", Type = "string", Readonly = true, IsShow = true,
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
        /// Pairs the source key SAL_DELIVERYNOTICE with the destination key SAL_OUTSTOCK; the
        /// titles are display text only.
        /// </summary>
        public PdaBillLink BillLink => new()
        {
            // 指定关联的单据互相之间关联
            SourceKey = "SAL_DELIVERYNOTICE",
            SourceTitle = "发货通知单",
            DestKey = "SAL_OUTSTOCK",
            DestTitle = "销售出库单",
            Rob = 1,
        };

        public List<PdaColumn> BillDetail { get; }
    }
}
