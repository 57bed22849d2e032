using Admin.NET.Core;
using Admin.NET.Core.Service;
using Magicodes.ExporterAndImporter.Core;
using MapsterMapper;
using Microsoft.AspNetCore.Http;
using Lanvirex.Core.Enum;
using System;
using System.ComponentModel.DataAnnotations;

namespace Lanvirex.Application
{
    /// <summary>
    /// 条码档案日志输出参数
    /// </summary>
    public class BdBarcodeLogOutput
    {
        /// <summary>
        /// 条码档案日志Id
        /// </summary>
        [ExporterHeader(DisplayName = "条码档案日志Id", IsIgnore = true)]
        public long Id { get; set; }

        /// <summary>
        /// 操作事务Id
        /// </summary>
        [ExporterHeader(DisplayName = "操作事务Id", IsIgnore = true)]
        public long? OpTranId { get; set; }

        /// <summary>
        /// 条码档案Id
        /// </summary>
        [ExporterHeader(DisplayName = "条码档案Id", IsIgnore = true)]
        public long BarcodeId { get; set; }

        /// <summary>
        /// 条码
        /// </summary>
        [ExporterHeader(DisplayName = "条码")]
        public string Barcode { get; set; }

        /// <summary>
        /// 条码原数量
        /// </summary>
        [ExporterHeader(DisplayName = "条码原数量")]
        public decimal OriginQty { get; set; }

        /// <summary>
        /// 操作数量
        /// </summary>
        [ExporterHeader(DisplayName = "操作数量")]
        public decimal OpQty { get; set; }

        /// <summary>
        /// 单位Id
        /// </summary>
        [ExporterHeader(DisplayName = "单位Id")]
        public long UnitId { get; set; }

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
        /// 原状态
        /// </summary>
        [ExporterHeader(DisplayName = "原状态")]
        public BdBarcodeStatus OriginStatus { get; set; }

        /// <summary>
        /// 当前状态
        /// </summary>
        [ExporterHeader(DisplayName = "当前状态")]
        public BdBarcodeStatus CurStatus { get; set; }

        /// <summary>
        /// 物料Id
        /// </summary>
        [ExporterHeader(DisplayName = "物料Id", IsIgnore = true)]
        public long MaterialId { get; set; }

        /// <summary>
        /// 物料编码
        /// </summary>
        [ExporterHeader(DisplayName = "物料编码")]
        public string MaterialNumber { get; set; }

        /// <summary>
        /// 物料名称
        /// </summary>
        [ExporterHeader(DisplayName = "物料名称")]
        public string MaterialName { get; set; }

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
        /// 关联单据标识
        /// </summary>
        [ExporterHeader(DisplayName = "关联单据标识")]
        public string RelBillKey { get; set; }

        /// <summary>
        /// 关联单据Id
        /// </summary>
        [ExporterHeader(DisplayName = "关联单据Id", IsIgnore = true)]
        public long? RelBillId { get; set; }

        /// <summary>
        /// 关联单据分录Id
        /// </summary>
        [ExporterHeader(DisplayName = "关联单据分录Id", IsIgnore = true)]
        public long? RelBillEntryId { get; set; }

        /// <summary>
        /// 关联单据编号
        /// </summary>
        [ExporterHeader(DisplayName = "关联单据编号")]
        public string RelBillNo { get; set; }

        /// <summary>
        /// 关联单据类型
        /// </summary>
        [ExporterHeader(DisplayName = "关联单据类型")]
        public string RelBillType { get; set; }

        /// <summary>
        /// 关联单据分录行号
        /// </summary>
        [ExporterHeader(DisplayName = "关联单据分录行号")]
        public int? RelBillEntrySeq { get; set; }

        /// <summary>
        /// 来源库区Id
        /// </summary>
        [ExporterHeader(DisplayName = "来源库区Id", IsIgnore = true)]
        public long? SrcWhAreaId { get; set; }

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
        /// 来源库位Id
        /// </summary>
        [ExporterHeader(DisplayName = "来源库位Id", IsIgnore = true)]
        public long? SrcWhLocId { get; set; }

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
        /// 目标库区Id
        /// </summary>
        [ExporterHeader(DisplayName = "目标库区Id", IsIgnore = true)]
        public long? DestWhAreaId { get; set; }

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
        /// 目标库位Id
        /// </summary>
        [ExporterHeader(DisplayName = "目标库位Id", IsIgnore = true)]
        public long? DestWhLocId { get; set; }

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
        /// 创建者姓名
        /// </summary>
        [ExporterHeader(DisplayName = "创建者姓名")]
        public string CreateUserName { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        [ExporterHeader(DisplayName = "创建时间", Format = "yyyy-MM-dd HH:mm:ss")]
        public DateTime? CreateTime { get; set; }
    }
}
