using System.ComponentModel.DataAnnotations;
using Magicodes.ExporterAndImporter.Core;
using Lanvirex.Core.Entity.Plc;
using Lanvirex.Core.Enum.Plc;
using OpcDemo.Report;

namespace OpcDemo.Dto
{
    /// <summary>
    /// 点位处理记录分页查询导入参数
    /// </summary>
    public class OpcFeedRecordPageInput : OpcBasePageInput
    {
        /// <summary>
        /// 位号
        /// </summary>
        public string Number { get; set; }
        /// <summary>
        /// 点位名称
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 是否完成
        /// </summary>
        public bool? IsFinished { get; set; }
        /// <summary>
        /// 是否手动处理
        /// </summary>
        public bool? IsManual { get; set; }
    }

    /// <summary>
    /// 点位处理记录分页查询记录日志导出参数
    /// </summary>
    public class OpcFeedRecordPageLogInput : OpcBasePageInput
    {
        /// <summary>
        /// 点位处理记录Id
        /// </summary>
        public long RecordId { get; set; }
    }

    /// <summary>
    /// 点位处理配置通用模型
    /// </summary>
    public class OpcPointProcessConfigModel
    {
        /// <summary>
        /// 源数据开始位号
        /// </summary>
        public string StartNumber { get; set; }
        /// <summary>
        /// 源数据结束位号
        /// </summary>
        public string EndNumber { get; set; }

        /// <summary>
        /// 当前单个点位处理配置
        /// </summary>
        public OpcProcessConfig CurrentConfig { get; set; }

        /// <summary>
        /// 源历史存储配置
        /// </summary>
        public OpcDataSetting SourceSetting { get; set; }
        /// <summary>
        /// 目标历史存储配置
        /// </summary>
        public OpcDataSetting TargetSetting { get; set; }
    }

    /// <summary>
    /// 查询条件
    /// </summary>
    public class PlcHistoryDataPageInput : OpcBasePageInput
    {
        /// <summary>
        /// 数据类型 
        /// 温度
        /// 体积分数
        /// </summary>
        [Required(ErrorMessage = "数据类型不能为空")]
        public string DataType { get; set; }
    }

    /// <summary>
    /// Same DataType rule as the page query, with no paging or time range.
    /// </summary>
    public class PlcHistoryDataAddInput
    {
        /// <summary>
        /// 数据类型 
        /// 温度
        /// 体积分数
        /// </summary>
        [Required(ErrorMessage = "数据类型不能为空")]
        public string DataType { get; set; }
    }
}
