/*
 * Defines the request and response shapes of an in/out stock report. The input adds optional
 * filters on location, equipment number and name, business type, in/out kind and point number to
 * the paging fields. The output is a flat row of equipment, location, business type, flow and
 * start and end readings, plus the last time. Its ExporterHeader attributes give the column titles
 * used when rows are exported. Both types only carry values and have no behavior of their own.
 */
using Microsoft.AspNetCore.Mvc;
using Mapster;
using Admin.NET.Core;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Entity.Plc;
using System.ComponentModel.DataAnnotations;
using OpcDemo.Report;
using Magicodes.ExporterAndImporter.Core;
using Lanvirex.Core.Enum;


namespace Lanvirex.Application
{
    /// <summary>
    /// OpcInOutStockReport输入参数
    /// </summary> 
    public class OpcInOutStockReportInput : OpcBasePageInput
    {
        /// <summary>
        /// Nullable, so a caller can leave the location id unset.
        /// </summary>
        public long? WhLocId { get; set; }

        /// <summary>
        /// 库区
        /// </summary>
        public string WhLocName { get;set; }
        
        /// <summary>
        /// 设计位号
        /// </summary>
        public string EquipmentNumber { get;set; }
        
        /// <summary>
        /// 图纸阀号
        /// </summary>
        public string EquipmentName { get;set; }
        
        /// <summary>
        /// Nullable integer code for the business type, while the output carries the business type
        /// as a string.
        /// </summary>
        public int? BusinessType { get; set; }
        
        /// <summary>
        /// Nullable integer for the in/out kind; it stays null when the caller leaves it out.
        /// </summary>
        public int? InOutBiz { get; set; }
        
        /// <summary>
        /// 位号
        /// </summary>
        public string Number { get;set; }
        
    }

    /// <summary>
    /// OpcInOutStockReport输出参数
    /// </summary>
    public class OpcInOutStockReportOutput 
    {
        /// <summary>
        /// 最后时间
        /// </summary>
        [ExporterHeader(DisplayName = "最后时间")]
        public DateTime? LastTime { get; set; }

        /// <summary>
        /// 设计位号
        /// </summary>
        [ExporterHeader(DisplayName = "设计位号")]
        public string? EquipmentNumber { get; set; }

        /// <summary>
        /// 图纸阀号
        /// </summary>
        [ExporterHeader(DisplayName = "图纸阀号")]
        public string? EquipmentName { get; set; }

        /// <summary>
        /// 作业类型
        /// </summary>
        [ExporterHeader(DisplayName = "作业类型")]
        public string? BusinessType { get; set; }

        /// <summary>
        /// 库区
        /// </summary>
        [ExporterHeader(DisplayName = "库区")]
        public string? WhLocName { get; set; }

        /// <summary>
        /// 瞬时流量KG/H
        /// </summary>
        [ExporterHeader(DisplayName = "瞬时流量KG/H")]
        public decimal? InstantFlow { get; set; }

        /// <summary>
        /// 累计流量KG
        /// </summary>
        [ExporterHeader(DisplayName = "累计流量KG")]
        public decimal? TotalFlow { get; set; }

        /// <summary>
        /// 起始读数
        /// </summary>
        [ExporterHeader(DisplayName = "起始读数")]
        public decimal? StartReading { get; set; }

        /// <summary>
        /// 结束读数
        /// </summary>
        [ExporterHeader(DisplayName = "结束读数")]
        public decimal? EndReading { get; set; }

        /// <summary>
        /// 位号
        /// </summary>
        [ExporterHeader(DisplayName = "位号")]
        public string? Number { get; set; }
    }
}
