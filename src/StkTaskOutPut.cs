/*
 * Defines the data shapes that a stock-task and transfer service layer passes in and out.
 * StkTaskOutPut is a flat result row that holds detail-line fields, document-header fields and
 * audit fields together. Its ExporterHeader attributes set the spreadsheet column titles, and they
 * hide, format or size some columns when rows are exported. The remaining classes are request
 * bodies: the query filters derive from BasePageInput, the push request derives from IdsInput, and
 * the barcode push request carries one document Id with its entries. None of the types has methods
 * or shared state; they only carry values between callers and whatever code reads them.
 */
using System;
using System.Collections.Generic;
using Admin.NET.Core;
using Magicodes.ExporterAndImporter.Core;
using Mapster;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;

namespace Lanvirex.Application
{
    /// <summary>
    /// Carries detail-line fields (Entry region) and header fields (Master region) side by side, so
    /// one instance describes a single detail line together with its document. Several lines of the
    /// same document would therefore repeat the same header values. Id and EntryId are kept apart
    /// because the first refers to the document and the second to the line. IsIgnore = true keeps
    /// Id, EntryId and Seq out of exported columns, though they stay readable in code.
    /// </summary>
    public class StkTaskOutPut
    {
        /// <summary>
        /// Leaves every property at its default. Strings and nullable properties start as null,
        /// decimals and ints as zero, and bools as false. EntryStatus, TaskType and Status start at
        /// their enums' zero value, and the non-nullable Date starts at DateTime.MinValue. Any
        /// caller that fills only some fields gets these defaults in the output for the rest, not
        /// blanks.
        /// </summary>
        public StkTaskOutPut()
        {
        }

        #region Entry

        /// <summary>
        /// 主键Id
        /// </summary>
        [ExporterHeader(DisplayName = "主键Id", IsIgnore = true)]
        public long Id { get; set; }

        /// <summary>
        /// 明细Id
        /// </summary>
        [ExporterHeader(DisplayName = "明细Id", IsIgnore = true)]
        public long EntryId { get; set; }

        /// <summary>
        /// 单据编号
        /// </summary>
        [ExporterHeader(DisplayName = "单据编号")]
        public string BillNo { get; set; }

        /// <summary>
        /// 单据状态
        /// </summary>
        [ExporterHeader(DisplayName = "单据状态")]
        public DocumentStatus? DocumentStatus { get; set; }

        /// <summary>
        /// 明细业务状态
        /// </summary>
        [ExporterHeader(DisplayName = "明细业务状态")]
        public StkTaskEntryStatus EntryStatus { get; set; }

        /// <summary>
        /// 批号
        /// </summary>
        [ExporterHeader(DisplayName = "批号")]
        public string BatchNo { get; set; }

        /// <summary>
        /// 生产日期
        /// </summary>
        [ExporterHeader(DisplayName = "生产日期")]
        public DateTime? ProduceDate { get; set; }

        /// <summary>
        /// 有效期至
        /// </summary>
        [ExporterHeader(DisplayName = "有效期至")]
        public DateTime? ExpiryDate { get; set; }

        /// <summary>
        /// 数量
        /// </summary>
        [ExporterHeader(DisplayName = "数量")]
        public decimal Qty { get; set; }

        /// <summary>
        /// 已执行数量
        /// </summary>
        [ExporterHeader(DisplayName = "已执行数量")]
        public decimal ExecQty { get; set; }

        /// <summary>
        /// 剩余执行数量
        /// </summary>
        [ExporterHeader(DisplayName = "剩余执行数量")]
        public decimal RemainExecQty { get; set; }

        /// <summary>
        /// 毛重
        /// </summary>
        [ExporterHeader(DisplayName = "毛重")]
        public decimal GrossWeight { get; set; }

        /// <summary>
        /// 包装体积
        /// </summary>
        [ExporterHeader(DisplayName = "包装体积")]
        public decimal PackingVolume { get; set; }

        /// <summary>
        /// 箱数
        /// </summary>
        [ExporterHeader(DisplayName = "箱数")]
        public decimal PackingQty { get; set; }

        /// <summary>
        /// 来源单据分录序号
        /// </summary>
        [ExporterHeader(DisplayName = "来源单据分录序号")]
        public int SrcBillEntrySeq { get; set; }

        /// <summary>
        /// 是否允许更换库位
        /// </summary>
        [ExporterHeader(DisplayName = "是否允许更换库位")]
        public bool IsAllowLocReplace { get; set; }

        /// <summary>
        /// 是否允许更换批号
        /// </summary>
        [ExporterHeader(DisplayName = "是否允许更换批号")]
        public bool IsAllowBatchNoReplace { get; set; }

        /// <summary>
        /// 手动关闭时间
        /// </summary>
        [ExporterHeader(DisplayName = "手动关闭时间")]
        public DateTime? ManualCloseTime { get; set; }

        /// <summary>
        /// 手动关闭操作人姓名
        /// </summary>
        [ExporterHeader(DisplayName = "手动关闭操作人姓名")]
        public string? ManualCloseUserName { get; set; }

        /// <summary>
        /// 明细备注
        /// </summary>
        [ExporterHeader(DisplayName = "明细备注")]
        public string? EntryMemo { get; set; }

        /// <summary>
        /// 使用的分配规则编码
        /// </summary>
        [ExporterHeader(DisplayName = "使用的分配规则编码")]
        public string? UsedRuleNumber { get; set; }

        /// <summary>
        /// 使用的分配规则名称
        /// </summary>
        [ExporterHeader(DisplayName = "使用的分配规则名称")]
        public string? UsedRuleName { get; set; }

        /// <summary>
        /// 锁定数量
        /// </summary>
        [ExporterHeader(DisplayName = "锁定数量")]
        public decimal LockQty { get; set; }

        /// <summary>
        /// 被释放锁定数量
        /// </summary>
        [ExporterHeader(DisplayName = "被释放锁定数量")]
        public decimal ReleaseLockQty { get; set; }

        /// <summary>
        /// 来源单据分录数量
        /// </summary>
        [ExporterHeader(DisplayName = "来源单据分录数量")]
        public decimal? SrcBillEntryQty { get; set; }

        /// <summary>
        /// 物料名称
        /// </summary>
        [ExporterHeader(DisplayName = "物料名称")]
        public string MaterialName { get; set; }

        /// <summary>
        /// 物料编码
        /// </summary>
        [ExporterHeader(DisplayName = "物料编码")]
        public string MaterialNumber { get; set; }

        /// <summary>
        /// 来源库区编码
        /// </summary>
        [ExporterHeader(DisplayName = "来源库区编码")]
        public string SrcWhAreaNumber { get; set; }

        /// <summary>
        /// 来源库区名称
        /// </summary>
        [ExporterHeader(DisplayName = "来源库区名称")]
        public string SrcWhAreaName { get; set; }

        /// <summary>
        /// 来源库位编码
        /// </summary>
        [ExporterHeader(DisplayName = "来源库位编码")]
        public string SrcWhLocNumber { get; set; }

        /// <summary>
        /// 来源库位名称
        /// </summary>
        [ExporterHeader(DisplayName = "来源库位名称")]
        public string SrcWhLocName { get; set; }

        /// <summary>
        /// 来源库容器编码
        /// </summary>
        [ExporterHeader(DisplayName = "来源库容器编码")]
        public string SrcContainerNumber { get; set; }

        /// <summary>
        /// 目标库区编码
        /// </summary>
        [ExporterHeader(DisplayName = "目标库区编码")]
        public string DestWhAreaNumber { get; set; }

        /// <summary>
        /// 目标库区名称
        /// </summary>
        [ExporterHeader(DisplayName = "目标库区名称")]
        public string DestWhAreaName { get; set; }

        /// <summary>
        /// 目标库位编码
        /// </summary>
        [ExporterHeader(DisplayName = "目标库位编码")]
        public string DestWhLocNumber { get; set; }

        /// <summary>
        /// 目标库位名称
        /// </summary>
        [ExporterHeader(DisplayName = "目标库位名称")]
        public string DestWhLocName { get; set; }

        /// <summary>
        /// 目标容器编码
        /// </summary>
        [ExporterHeader(DisplayName = "目标容器编码")]
        public string DestContainerNumber { get; set; }

        /// <summary>
        /// 单位编码
        /// </summary>
        [ExporterHeader(DisplayName = "单位编码")]
        public string UnitNumber { get; set; }

        /// <summary>
        /// 单位名称
        /// </summary>
        [ExporterHeader(DisplayName = "单位名称")]
        public string UnitName { get; set; }

        /// <summary>
        /// 货主编码
        /// </summary>
        [ExporterHeader(DisplayName = "货主编码")]
        public string OwnerNumber { get; set; }

        /// <summary>
        /// 货主名称
        /// </summary>
        [ExporterHeader(DisplayName = "货主名称")]
        public string OwnerName { get; set; }

        #endregion Entry

        #region Master

        /// <summary>
        /// 单据日期
        /// </summary>
        [ExporterHeader(DisplayName = "单据日期")]
        public DateTime Date { get; set; }

        /// <summary>
        /// 任务类型
        /// </summary>
        [ExporterHeader(DisplayName = "任务类型")]
        public StkTaskType TaskType { get; set; }

        /// <summary>
        /// 业务状态
        /// </summary>
        [ExporterHeader(DisplayName = "业务状态")]
        public StkTaskStatus Status { get; set; }

        /// <summary>
        /// 来源单据类型
        /// </summary>
        [ExporterHeader(DisplayName = "来源单据类型")]
        public string SrcBillType { get; set; }

        /// <summary>
        /// 来源单据标识
        /// </summary>
        [ExporterHeader(DisplayName = "来源单据标识")]
        public string SrcBillKey { get; set; }

        /// <summary>
        /// 来源单据编号
        /// </summary>
        [ExporterHeader(DisplayName = "来源单据编号")]
        public string SrcBillNo { get; set; }

        /// <summary>
        /// 仓库编码
        /// </summary>
        [ExporterHeader(DisplayName = "仓库编码")]
        public string WarehouseNumber { get; set; }

        /// <summary>
        /// 仓库名称
        /// </summary>
        [ExporterHeader(DisplayName = "仓库名称")]
        public string WarehouseName { get; set; }

        /// <summary>
        /// 工单号
        /// </summary>
        [ExporterHeader(DisplayName = "工单号")]
        public string WorkBillNo { get; set; }

        /// <summary>
        /// 班组
        /// </summary>
        [ExporterHeader(DisplayName = "班组")]
        public string WorkGroup { get; set; }

        /// <summary>
        /// 配料人
        /// </summary>
        [ExporterHeader(DisplayName = "配料人")]
        public string? IngredientUserName { get; set; }

        #endregion Master

        #region Base

        /// <summary>
        /// 序号
        /// </summary>
        [ExporterHeader(DisplayName = "序号", IsIgnore = true)]
        public int? Seq { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        [ExporterHeader(DisplayName = "创建时间", Format = "yyyy-MM-dd HH:mm:ss", Width = 20)]
        public DateTime? CreateTime { get; set; }

        /// <summary>
        /// 创建者姓名
        /// </summary>
        [ExporterHeader(DisplayName = "创建者姓名")]
        public string? CreateUserName { get; set; }

        /// <summary>
        /// 更新时间
        /// </summary>
        [ExporterHeader(DisplayName = "更新时间", Format = "yyyy-MM-dd HH:mm:ss", Width = 20)]
        public DateTime? UpdateTime { get; set; }

        /// <summary>
        /// 修改者姓名
        /// </summary>
        [ExporterHeader(DisplayName = "修改者姓名")]
        public string? UpdateUserName { get; set; }

        /// <summary>
        /// 需求日期
        /// </summary>
        [ExporterHeader(DisplayName = "需求日期", Format = "yyyy-MM-dd HH:mm:ss", Width = 20)]
        public DateTime? DemandDate { get; set; }

        #endregion Base
    }

    /// <summary>
    /// Paged filter for transfer documents, combining BasePageInput's members with the conditions
    /// below. Every property is a string or a nullable type, so each one can be left unset. A null
    /// enum is distinguishable from the enum's zero value, which a plain enum field could not
    /// express. How an unset or empty filter is applied is left to the code that reads this object.
    /// </summary>
    public class StkTransferInput : BasePageInput
    {
        /// <summary>
        /// Document number to match; the class applies no trimming or length rule.
        /// </summary>
        public string BillNo { get; set; }
        /// <summary>
        /// Nullable so that "no status condition" differs from the first DocumentStatus value.
        /// </summary>
        public DocumentStatus? DocumentStatus { get; set; }
        /// <summary>
        /// Start of a date range. DateBegin and DateEnd are independent, so a caller may send
        /// either one alone.
        /// </summary>
        public DateTime? DateBegin { get; set; }
        /// <summary>
        /// End of the date range. Nothing here checks that it is not earlier than DateBegin. If it
        /// carries a time of 00:00, any comparison against it ends at midnight unless the reader
        /// extends it.
        /// </summary>
        public DateTime? DateEnd { get; set; }
        /// <summary>
        /// Document type as free text rather than an enum, so any value is accepted at this level.
        /// </summary>
        public string BillType { get; set; }
        /// <summary>
        /// The warehouse can be given by code, by name or by both; the class does not require them
        /// to agree.
        /// </summary>
        public string WarehouseNumber { get; set; }
        /// <summary>
        /// Warehouse name, paired with WarehouseNumber above and subject to the same lack of
        /// consistency check.
        /// </summary>
        public string WarehouseName { get; set; }

        /// <summary>
        /// 外部单据号
        /// </summary>
        public string EsBillNo { get; set; }

        /// <summary>
        /// 物料编码
        /// </summary>
        public string MaterialNumber { get; set; }

        /// <summary>
        /// 物料名称
        /// </summary>
        public string MaterialName { get; set; }

        /// <summary>
        /// 批号
        /// </summary>
        public string BatchNo { get; set; }

        /// <summary>
        /// 来源库区编码
        /// </summary>
        public string SrcWhAreaNumber { get; set; }

        /// <summary>
        /// 来源库区名称
        /// </summary>
        public string SrcWhAreaName { get; set; }

        /// <summary>
        /// 来源库容器编码
        /// </summary>
        public string SrcContainerNumber { get; set; }

        /// <summary>
        /// 目标库区编码
        /// </summary>
        public string DestWhAreaNumber { get; set; }

        /// <summary>
        /// 目标库区名称
        /// </summary>
        public string DestWhAreaName { get; set; }

        /// <summary>
        /// 目标库容器编码
        /// </summary>
        public string DestContainerNumber { get; set; }

        /// <summary>
        /// 货主编码
        /// </summary>
        public string OwnerNumber { get; set; }

        /// <summary>
        /// 货主名称
        /// </summary>
        public string OwnerName { get; set; }

        /// <summary>
        /// 来源单据编号
        /// </summary>
        public string SrcBillNo { get; set; }

        /// <summary>
        /// 下推标志
        /// </summary>
        public PushFlag? PushFlag { get; set; }

        /// <summary>
        /// 创建人姓名
        /// </summary>
        public string CreateUserName { get; set; }
    }

    /// <summary>
    /// Push request that adds one optional flag to the Ids inherited from IdsInput. Because the
    /// flag is bool?, it has three states (true, false and null), and a reader must decide what an
    /// omitted value means.
    /// </summary>
    public class StkTransferPushInput : IdsInput
    {
        /// <summary>
        /// Null when the caller omits it, which differs from an explicit false.
        /// </summary>
        public bool? IsPushSalReturnNotice { get; set; }
    }

    /// <summary>
    /// Push request for one transfer document plus its barcode lines. Unlike the filter classes, it
    /// has no paging base. Entries has no initializer, so it is null until set. Code reading it
    /// must handle a null list as well as an empty one, and the class does not stop the same
    /// barcode entry from appearing twice.
    /// </summary>
    public class StkTransferPushMrappInput
    {
        /// <summary>
        /// 移库单Id
        /// </summary>
        public long Id { get; set; }

        /// <summary>
        /// 分录（单据条码）
        /// </summary>
        public List<StkTransferBarcodeEntry> Entries { get; set; }
    }

    /// <summary>
    /// Paged filter for transfer notices. It follows the same pattern as StkTransferInput and adds
    /// two notice-specific states: Status and AllocateStatus. It has no CreateUserName filter, so
    /// the two classes cannot be swapped for each other without losing that field.
    /// </summary>
    public class StkTransferNoticeInput : BasePageInput
    {
        /// <summary>
        /// Same free-text document number filter as in StkTransferInput.
        /// </summary>
        public string BillNo { get; set; }
        /// <summary>
        /// Nullable document status; null leaves the status unconstrained, which differs from the
        /// enum's first value.
        /// </summary>
        public DocumentStatus? DocumentStatus { get; set; }
        /// <summary>
        /// Business status of the notice. It is separate from DocumentStatus, so a request can
        /// constrain one, both or neither.
        /// </summary>
        public StkTransferNoticeStatus? Status { get; set; }
        /// <summary>
        /// Allocation progress of the notice. It is nullable for the same reason as Status and can
        /// be combined with it.
        /// </summary>
        public StkTransferNoticeAllocateStatus? AllocateStatus { get; set; }
        /// <summary>
        /// Range start, independent of DateEnd; either bound may be sent alone.
        /// </summary>
        public DateTime? DateBegin { get; set; }
        /// <summary>
        /// Range end. Its ordering against DateBegin is not validated here.
        /// </summary>
        public DateTime? DateEnd { get; set; }
        /// <summary>
        /// Free-text document type, not restricted to an enum.
        /// </summary>
        public string BillType { get; set; }
        /// <summary>
        /// Warehouse code; it may be sent with or without WarehouseName.
        /// </summary>
        public string WarehouseNumber { get; set; }
        /// <summary>
        /// Warehouse name; no consistency with WarehouseNumber is enforced.
        /// </summary>
        public string WarehouseName { get; set; }

        /// <summary>
        /// 外部单据号
        /// </summary>
        public string EsBillNo { get; set; }

        /// <summary>
        /// 物料编码
        /// </summary>
        public string MaterialNumber { get; set; }

        /// <summary>
        /// 物料名称
        /// </summary>
        public string MaterialName { get; set; }

        /// <summary>
        /// 批号
        /// </summary>
        public string BatchNo { get; set; }

        /// <summary>
        /// 来源库区编码
        /// </summary>
        public string SrcWhAreaNumber { get; set; }

        /// <summary>
        /// 来源库区名称
        /// </summary>
        public string SrcWhAreaName { get; set; }

        /// <summary>
        /// 来源库容器编码
        /// </summary>
        public string SrcContainerNumber { get; set; }

        /// <summary>
        /// 目标库区编码
        /// </summary>
        public string DestWhAreaNumber { get; set; }

        /// <summary>
        /// 目标库区名称
        /// </summary>
        public string DestWhAreaName { get; set; }

        /// <summary>
        /// 目标库容器编码
        /// </summary>
        public string DestContainerNumber { get; set; }

        /// <summary>
        /// 货主编码
        /// </summary>
        public string OwnerNumber { get; set; }

        /// <summary>
        /// 货主名称
        /// </summary>
        public string OwnerName { get; set; }

        /// <summary>
        /// 来源单据编号
        /// </summary>
        public string SrcBillNo { get; set; }

        /// <summary>
        /// 下推标志
        /// </summary>
        public PushFlag? PushFlag { get; set; }
    }

    /// <summary>
    /// Small paged filter for unlock records: a document number, a date range and a work order
    /// number, on top of BasePageInput.
    /// </summary>
    public class StkUnlockRecordInput : BasePageInput
    {
        /// <summary>
        /// Document number to match, as free text.
        /// </summary>
        public string BillNo { get; set; }
        /// <summary>
        /// Optional lower date bound, independent of DateEnd.
        /// </summary>
        public DateTime? DateBegin { get; set; }
        /// <summary>
        /// Optional upper date bound; nothing here checks that it is not earlier than DateBegin.
        /// </summary>
        public DateTime? DateEnd { get; set; }
        /// <summary>
        /// Work order number, matching the WorkBillNo carried on StkTaskOutPut rows.
        /// </summary>
        public string WorkBillNo { get; set; }
    }
}
