/*
 * Defines one more stock-transfer link and three standalone link parameter sets. The ZJDBD link
 * inherits the SCRKDBD link's Mappings and changes only its key, its source bill type and its
 * SubmitMappings. PdaConfirmDelivery, PdaReturnLineSide and PdaUnlockStockQty each implement
 * ILocalBillLinkParam directly, with empty mapping lists and a single Qty detail item. They differ
 * only in their registration attribute, their Key and the label of that item, and since they are
 * separate copies a change to one does not reach the others.
 */
using Furion.Localization;
using Lanvirex.Application.Pda.LocalBill.Link;
using System;
using System.Collections.Generic;

namespace Lanvirex.Application.Pda.LocalBill.Bill._StkTransfer_ZJDBD
{
    /// <summary>
    /// 作废转寄单-锁库转寄单
    /// </summary>
    public class LocalBillLinkStkTransfer_ZJDBD : _StkTransfer_SCRKDBD.LocalBillLinkStkTransfer_SCRKDBD
    {
        /// <summary>
        /// Gives this link its own identifier while it keeps reusing the field mappings inherited
        /// from the SCRKDBD link.
        /// </summary>
        public override string Key { get; set; } = "_StkTransfer_ZJDBD";

        /// <summary>
        /// Replaces the inherited list rather than extending it, so SCRKDBD is not among this
        /// link's source bill types.
        /// </summary>
        public override List<string> SourceBillTypes { get; set; } = new() { "ZJDBD" };

        /// <summary>
        /// Fully replaces the inherited SubmitMappings by repeating all 21 pairs, so later edits to
        /// the parent's submit list do not reach this class and must be repeated here. Only two
        /// pairs differ from the parent: Entries.SrcWhAreaId and Entries.SrcWhLocId are read from
        /// WhAreaId and WhLocId instead of SrcWhAreaId and SrcWhLocId. The inherited Mappings fill
        /// only SrcWhAreaId and SrcWhLocId, so with this link those scanned values do not reach the
        /// submitted source area and location.
        /// </summary>
        public override List<LocalBillLinkMapping> SubmitMappings { get; set; } = new()
        {
            new()
            {
                // Date, BillType and WarehouseId come from the same Head scan fields as in the
                // parent. BillType still comes from DestBillType, which the inherited Mappings
                // fills from the local SrcBillType.
                LocalBillFiledName = "Date",
                ScanFiledName = "Date",
                ScanType = LocalBillLinkMappingScanType.Head
            },
            new()
            {
                LocalBillFiledName = "BillType",
                ScanFiledName = "DestBillType",
                ScanType = LocalBillLinkMappingScanType.Head
            },
            new()
            {
                LocalBillFiledName = "WarehouseId",
                ScanFiledName = "WareHouseId",
                ScanType = LocalBillLinkMappingScanType.Head
            },
            new()
            {
                LocalBillFiledName = "Entries.MaterialId",
                ScanFiledName = "MaterialId",
                ScanType = LocalBillLinkMappingScanType.Detail
            },
            new()
            {
                LocalBillFiledName = "Entries.SrcWhAreaId",
                ScanFiledName = "WhAreaId",
                ScanType = LocalBillLinkMappingScanType.Detail
            },
            new()
            {
                LocalBillFiledName = "Entries.SrcWhLocId",
                ScanFiledName = "WhLocId",
                ScanType = LocalBillLinkMappingScanType.Detail
            },
            new()
            {
                LocalBillFiledName = "Entries.DestWhAreaId",
                ScanFiledName = "DestWhAreaId",
                ScanType = LocalBillLinkMappingScanType.Detail
            },
            new()
            {
                LocalBillFiledName = "Entries.DestWhLocId",
                ScanFiledName = "DestWhLocId",
                ScanType = LocalBillLinkMappingScanType.Detail
            },
            new()
            {
                LocalBillFiledName = "Entries.BatchNo",
                ScanFiledName = "BatchNo",
                ScanType = LocalBillLinkMappingScanType.Detail
            },
            new()
            {
                LocalBillFiledName = "Entries.ProduceDate",
                ScanFiledName = "ProduceDate",
                ScanType = LocalBillLinkMappingScanType.Detail
            },
            new()
            {
                LocalBillFiledName = "Entries.ExpiryDate",
                ScanFiledName = "ExpiryDate",
                ScanType = LocalBillLinkMappingScanType.Detail
            },
            new()
            {
                LocalBillFiledName = "Entries.Qty",
                ScanFiledName = "ScanQty",
                ScanType = LocalBillLinkMappingScanType.Detail
            },
            new()
            {
                LocalBillFiledName = "Entries.UnitId",
                ScanFiledName = "UnitId",
                ScanType = LocalBillLinkMappingScanType.Detail
            },
            new()
            {
                LocalBillFiledName = "Entries.SrcBillKey",
                ScanFiledName = "SrcBillKey",
                ScanType = LocalBillLinkMappingScanType.Detail
            },
            new()
            {
                LocalBillFiledName = "Entries.SrcBillNo",
                ScanFiledName = "SrcBillNo",
                ScanType = LocalBillLinkMappingScanType.Detail
            },
            new()
            {
                LocalBillFiledName = "Entries.SrcBillEntrySeq",
                ScanFiledName = "SrcBillEntrySeq",
                ScanType = LocalBillLinkMappingScanType.Detail
            },
            new()
            {
                LocalBillFiledName = "Entries.SrcBillId",
                ScanFiledName = "SrcBillId",
                ScanType = LocalBillLinkMappingScanType.Detail
            },
            new()
            {
                LocalBillFiledName = "Entries.SrcBillEntryId",
                ScanFiledName = "SrcBillEntryId",
                ScanType = LocalBillLinkMappingScanType.Detail
            },
            new()
            {
                LocalBillFiledName = "Entries.SrcTaskId",
                ScanFiledName = "SrcTaskId",
                ScanType = LocalBillLinkMappingScanType.Detail
            },
            new()
            {
                LocalBillFiledName = "Entries.SrcTaskEntryId",
                ScanFiledName = "SrcTaskEntryId",
                ScanType = LocalBillLinkMappingScanType.Detail
            },
            new()
            {
                LocalBillFiledName = "Entries.OwnerId",
                ScanFiledName = "OwnerId",
                ScanType = LocalBillLinkMappingScanType.Detail
            }
        };
    }

    /// <summary>
    /// Registered under the name PdaConfirmDelivery, while its Key property is
    /// PdaConfirmDeliveryModel, so the two identifiers differ by the Model suffix. All three
    /// mapping lists start empty, and SubmitBillType and SubmitMappings have no initializer, so
    /// both are null until something assigns them.
    /// </summary>
    [LocalBillLinkMetadata("PdaConfirmDelivery", "确认到货")]
    public class PdaConfirmDelivery : ILocalBillLinkParam
    {
        /// <summary>
        /// 本体映射
        /// </summary>
        public List<LocalBillLinkMapping> Mappings { get; set; } = new();

        /// <summary>
        /// 数量计算
        /// </summary>
        public List<LocalBillQtyCalcMapping> CalcMappings { get; set; } = new();

        /// <summary>
        /// 条码映射
        /// </summary>
        public List<LocalBillLinkBarcodeMapping> BarcodeMappings { get; set; } = new();

        /// <summary>
        /// 提交单据类型
        /// </summary>
        public Type SubmitBillType { get; set; }

        /// <summary>
        /// 提交映射
        /// </summary>
        public List<LocalBillLinkMapping> SubmitMappings { get; set; }

        /// <summary>
        /// Has no doc comment and no initializer, so, like BarcodeEntryName, it stays null until
        /// assigned; nothing in this class sets it.
        /// </summary>
        public string TargetEntryName { get; set; }

        /// <summary>
        ///条码映射目标行集合
        /// </summary>
        public string BarcodeEntryName { get; set; }

        /// <summary>
        /// 关联类型
        /// </summary>
        public string Key { get; set; } = "PdaConfirmDeliveryModel";

        /// <summary>
        /// 源单单据类型集合
        /// </summary>
        public List<string> SourceBillTypes { get; set; } = new();

        /// <summary>
        /// 条码页面关键单元格数据映射
        /// </summary>
        /// <remarks>Key-条码页面与列表映射控件Ref的ScanFiledName属性值，Value-0+22格式</remarks>
        public Dictionary<string, string> BarcodeCells { get; } = new()
        {
        };

        /// <summary>
        /// 详情页面内容集
        /// </summary>
        public List<LocalBillContentInfo> DetailContents { get; set; } = new()
        {
            new()
            {
                // The one detail item binds the scan field Qty, and its title is looked up through
                // the Furion L.Text localizer with 通知数量 as the key. The two classes below use 库存数量
                // as the key for the same field.
                ScanFiledName = "Qty",
                Title = L.Text["通知数量"],
                Col = 2
            }
        };

        /// <summary>
        /// 来源字段对应的名称
        /// </summary>
        /// <remarks>扫入后给SourceFiledVal赋值，覆盖提交时SourceFiledVal的值</remarks>
        public string SourceEntryName { get; set; } = "";
    }

    /// <summary>
    /// Has the same shape as PdaConfirmDelivery: it is registered as PdaReturnLineSide, its Key
    /// ends in Model, its lists start empty, and SubmitBillType and SubmitMappings are null by
    /// default. SourceBillTypes is an empty list, so no source bill type is named here.
    /// </summary>
    [LocalBillLinkMetadata("PdaReturnLineSide", "退回制单线边仓")]
    public class PdaReturnLineSide : ILocalBillLinkParam
    {
        /// <summary>
        /// 本体映射
        /// </summary>
        public List<LocalBillLinkMapping> Mappings { get; set; } = new();

        /// <summary>
        /// 数量计算
        /// </summary>
        public List<LocalBillQtyCalcMapping> CalcMappings { get; set; } = new();

        /// <summary>
        /// 条码映射
        /// </summary>
        public List<LocalBillLinkBarcodeMapping> BarcodeMappings { get; set; } = new();

        /// <summary>
        /// 提交单据类型
        /// </summary>
        public Type SubmitBillType { get; set; }

        /// <summary>
        /// 提交映射
        /// </summary>
        public List<LocalBillLinkMapping> SubmitMappings { get; set; }

        /// <summary>
        /// Null by default. BarcodeCells, by contrast, is get-only and starts as an empty
        /// dictionary, so callers can add cells to it but can never replace the dictionary itself.
        /// </summary>
        public string TargetEntryName { get; set; }

        /// <summary>
        ///条码映射目标行集合
        /// </summary>
        public string BarcodeEntryName { get; set; }

        /// <summary>
        /// 关联类型
        /// </summary>
        public string Key { get; set; } = "PdaReturnLineSideModel";

        /// <summary>
        /// 源单单据类型集合
        /// </summary>
        public List<string> SourceBillTypes { get; set; } = new();

        /// <summary>
        /// 条码页面关键单元格数据映射
        /// </summary>
        /// <remarks>Key-条码页面与列表映射控件Ref的ScanFiledName属性值，Value-0+22格式</remarks>
        public Dictionary<string, string> BarcodeCells { get; } = new()
        {
        };

        /// <summary>
        /// 详情页面内容集
        /// </summary>
        public List<LocalBillContentInfo> DetailContents { get; set; } = new()
        {
            new()
            {
                // This detail item for Qty, titled with the localized 库存数量 text, is identical to
                // the one in PdaUnlockStockQty, but it is a separate list, so changing one label
                // leaves the other unchanged.
                ScanFiledName = "Qty",
                Title = L.Text["库存数量"],
                Col = 2
            }
        };

        /// <summary>
        /// 来源字段对应的名称
        /// </summary>
        /// <remarks>扫入后给SourceFiledVal赋值，覆盖提交时SourceFiledVal的值</remarks>
        public string SourceEntryName { get; set; } = "";
    }

    /// <summary>
    /// The third copy of the same parameter set, registered as PdaUnlockStockQty with Key
    /// PdaUnlockStockQtyModel. It implements the interface directly rather than sharing a base
    /// class with the other two, so every member is declared again here.
    /// </summary>
    [LocalBillLinkMetadata("PdaUnlockStockQty", "解锁库存数量")]
    public class PdaUnlockStockQty:ILocalBillLinkParam
    {
        /// <summary>
        /// 本体映射
        /// </summary>
        public List<LocalBillLinkMapping> Mappings { get; set; } = new();

        /// <summary>
        /// 数量计算
        /// </summary>
        public List<LocalBillQtyCalcMapping> CalcMappings { get; set; } = new();

        /// <summary>
        /// 条码映射
        /// </summary>
        public List<LocalBillLinkBarcodeMapping> BarcodeMappings { get; set; } = new();

        /// <summary>
        /// 提交单据类型
        /// </summary>
        public Type SubmitBillType { get; set; }

        /// <summary>
        /// 提交映射
        /// </summary>
        public List<LocalBillLinkMapping> SubmitMappings { get; set; }

        /// <summary>
        /// Left null, as in the other two classes. SourceEntryName, in contrast, defaults to an
        /// empty string rather than null, so code that reads it before any assignment sees a
        /// non-null value.
        /// </summary>
        public string TargetEntryName { get; set; }

        /// <summary>
        ///条码映射目标行集合
        /// </summary>
        public string BarcodeEntryName { get; set; }

        /// <summary>
        /// 关联类型
        /// </summary>
        public string Key { get; set; } = "PdaUnlockStockQtyModel";

        /// <summary>
        /// 源单单据类型集合
        /// </summary>
        public List<string> SourceBillTypes { get; set; } = new();

        /// <summary>
        /// 条码页面关键单元格数据映射
        /// </summary>
        /// <remarks>Key-条码页面与列表映射控件Ref的ScanFiledName属性值，Value-0+22格式</remarks>
        public Dictionary<string, string> BarcodeCells { get; } = new()
        {
        };

        /// <summary>
        /// 详情页面内容集
        /// </summary>
        public List<LocalBillContentInfo> DetailContents { get; set; } = new()
        {
            new()
            {
                // The single detail item shows the Qty scan field under the localized 库存数量 text.
                // DetailContents has a setter, so unlike BarcodeCells the whole list can be
                // replaced after construction.
                ScanFiledName = "Qty",
                Title = L.Text["库存数量"],
                Col = 2
            }
        };

        /// <summary>
        /// 来源字段对应的名称
        /// </summary>
        /// <remarks>扫入后给SourceFiledVal赋值，覆盖提交时SourceFiledVal的值</remarks>
        public string SourceEntryName { get; set; } = "";
    }
}
