using Admin.NET.Core;
using Magicodes.ExporterAndImporter.Core;
using Magicodes.ExporterAndImporter.Excel;
using Magicodes.IE.Core;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using SqlSugar;
using System;
using System.Collections.Generic;

namespace Lanvirex.Application
{
    //--------------2D1物料库位--------------

    public class Proj2D1MaterialLocationReportInput : BasePageInput
    {
        /// <summary>
        /// 工单号
        /// </summary>
        public string WorkBillNo { get; set; }
        /// <summary>
        /// 单据编号
        /// </summary>
        public string BillNo { get; set; }
        /// <summary>
        /// 成品物料编码
        /// </summary>
        public string ProductMaterialNumber { get; set; }
        /// <summary>
        /// 班组
        /// </summary>
        public List<string> WorkGroup { get; set; }
        /// <summary>
        /// Bin位置
        /// </summary>
        public string Bin2D1 { get; set; }
        /// <summary>
        /// 批次号
        /// </summary>
        public string BatchNo { get; set; }
        /// <summary>
        /// 仓库编码
        /// </summary>
        public string WarehouseNumber { get; set; }
        /// <summary>
        /// 物料编码
        /// </summary>
        public string MaterialNumber { get; set; }

        /// <summary>
        /// 开始时间
        /// </summary>
        public virtual DateTime? DateBegin { get; set; }

        /// <summary>
        /// 结束时间
        /// </summary>
        public virtual DateTime? DateEnd { get; set; }

        /// <summary>
        /// 操作人名称
        /// </summary>
        public virtual string CreateUserName { get; set; }
    }

    public class Proj2D1MaterialLocationReportOutput
    {
        /// <summary>
        /// 调拨单Id
        /// </summary>
        [ExporterHeader(DisplayName = "调拨单Id", IsIgnore = true)]
        public long Id { get; set; }

        /// <summary>
        /// 调拨单明细Id
        /// </summary>
        [ExporterHeader(DisplayName = "调拨单明细Id", IsIgnore = true)]
        public long EntryId { get; set; }

        /// <summary>
        /// Bin位置
        /// </summary>
        [ExporterHeader(DisplayName = "Bin2D1")]
        public string Bin2D1 { get; set; }

        /// <summary>
        /// 仓库Id
        /// </summary>
        [ExporterHeader(DisplayName = "仓库Id", IsIgnore = true)]
        public long WarehouseId { get; set; }

        /// <summary>
        /// 仓库编码
        /// </summary>
        [ExporterHeader(DisplayName = "仓库编码")]
        public string? WarehouseNumber { get; set; }

        /// <summary>
        /// 仓库名称
        /// </summary>
        [ExporterHeader(DisplayName = "仓库名称", IsIgnore = true)]
        public string WarehouseName { get; set; }

        /// <summary>
        /// 单据编号
        /// </summary>
        [ExporterHeader(DisplayName = "单据编号")]
        public string? Bill { get; set; }

        /// <summary>
        /// 工单号
        /// </summary>
        [ExporterHeader(DisplayName = "工单号")]
        public string? WorkBillNo { get; set; }

        /// <summary>
        /// 班组
        /// </summary>
        [ExporterHeader(DisplayName = "班组")]
        public string? WorkGroup { get; set; }

        /// <summary>
        /// 单据日期
        /// </summary>
        [ExporterHeader(DisplayName = "单据日期")]
        public DateTime? Date { get; set; }

        /// <summary>
        /// 序号
        /// </summary>
        [ExporterHeader(DisplayName = "序号")]
        public int Seq { get; set; }

        /// <summary>
        /// 成品物料Id
        /// </summary>
        [ExporterHeader(DisplayName = "成品物料Id", IsIgnore = true)]
        public long ProductMaterialId { get; set; }

        /// <summary>
        /// 成品物料编码
        /// </summary>
        [ExporterHeader(DisplayName = "成品物料编码")]
        public string? ProductMaterialNumber { get; set; }

        /// <summary>
        /// 物料Id
        /// </summary>
        [ExporterHeader(DisplayName = "物料Id", IsIgnore = true)]
        public long MaterialId { get; set; }

        /// <summary>
        /// 物料编码
        /// </summary>
        [ExporterHeader(DisplayName = "物料编码")]
        public string? MaterialNumber { get; set; }

        /// <summary>
        /// 批号
        /// </summary>
        [ExporterHeader(DisplayName = "批号")]
        public string? BatchNo { get; set; }

        /// <summary>
        /// 数量
        /// </summary>
        [ExporterHeader(DisplayName = "数量")]
        public decimal Qty { get; set; }

        /// <summary>
        /// 单位编码
        /// </summary>
        [ExporterHeader(DisplayName = "单位编码")]
        public string? UnitNumber { get; set; }

        /// <summary>
        /// 单位名称
        /// </summary>
        [ExporterHeader(DisplayName = "单位名称", IsIgnore = true)]
        public string UnitName { get; set; }

        /// <summary>
        /// 单位Id
        /// </summary>
        [ExporterHeader(DisplayName = "单位Id", IsIgnore = true)]
        public long UnitId { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        [ExporterHeader(DisplayName = "创建时间")]
        public DateTime? CreateTime { get; set; }

        /// <summary>
        /// 创建者名字
        /// </summary>
        [ExporterHeader(DisplayName = "创建人")]
        public string? CreateUserName { get; set; }
    }
}
