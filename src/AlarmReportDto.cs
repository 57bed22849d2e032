using System;
using Magicodes.ExporterAndImporter.Core;
using Lanvirex.Core.Enum.Plc;
using OpcDemo.Report;

namespace Lanvirex.Application
{
    /// <summary>
    /// Every filter is optional; the time range comes from the base input.
    /// </summary>
    public class OpcAlarmReportInput : OpcBasePageInput
    {
        /// <summary>
        /// 位号
        /// </summary>
        public string Number { get; set; }

        /// <summary>
        /// 酒罐编码
        /// </summary>
        public string TankNumber { get; set; }
        /// <summary>
        /// 酒罐名称
        /// </summary>
        public string TankName { get; set; }
        /// <summary>
        /// 库区名称
        /// </summary>
        public string WhLocName { get; set; }
        /// <summary>
        /// 点位名称
        /// </summary>
        public string Name { get; set; }
    }

    /// <summary>
    /// Column titles come from the ExporterHeader names, used both for the Excel export and the
    /// report field list. Some titles differ from the property names.
    /// </summary>
    public class OpcAlarmReportOutput
    {
        /// <summary>
        /// 位号
        /// </summary>
        [ExporterHeader(DisplayName = "位号")]
        public string Number { get; set; }

        /// <summary>
        /// 库区名称
        /// </summary>
        [ExporterHeader(DisplayName = "库区")]
        public string WhLocName { get; set; }
        /// <summary>
        /// 酒罐编码
        /// </summary>
        [ExporterHeader(DisplayName = "酒罐编码")]
        public string TankNumber { get; set; }
        /// <summary>
        /// 酒罐名称
        /// </summary>
        [ExporterHeader(DisplayName = "酒罐名称")]
        public string TankName { get; set; }
        /// <summary>
        /// 点位名称
        /// </summary>
        [ExporterHeader(DisplayName = "报警名称")]
        public string Name { get; set; }

        /// <summary>
        /// 开始时间
        /// </summary>
        [ExporterHeader(DisplayName = "开始时间")]
        public DateTime? CreateTimeBegin { get; set; }
        /// <summary>
        /// 结束时间
        /// </summary>
        [ExporterHeader(DisplayName = "结束时间")]
        public DateTime? CreateTimeEnd { get; set; }
        /// <summary>
        /// 报警时长
        /// </summary>
        [ExporterHeader(DisplayName = "报警时长")]
        public string AlarmDuration { get; set; }
        /// <summary>
        /// 累计报警次数
        /// </summary>
        [ExporterHeader(DisplayName = "累计报警次数")]
        public int? TotalAlarmCount { get; set; }

        /// <summary>
        /// 数据处理状态
        /// </summary>
        [ExporterHeader(DisplayName = "处理状态")]
        public OpcDataHandleStatus HandleStatus { get; set; }
        /// <summary>
        /// 处理人
        /// </summary>
        [ExporterHeader(DisplayName = "处理人")]
        public string Handler { get; set; }
        /// <summary>
        /// 处理时间
        /// </summary>
        [ExporterHeader(DisplayName = "处理时间")]
        public DateTime? HandleTime { get; set; }
    }
}
