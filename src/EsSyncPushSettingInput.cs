using Admin.NET.Core;

namespace Lanvirex.Application
{
    /// <summary>
    /// 推送同步配置表输入参数
    /// </summary>
    public class EsSyncPushSettingInput : BasePageInput
    {
        /// <summary>
        /// 编号
        /// </summary>
        public string Number { get; set; }

        /// <summary>
        /// 名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 业务类型
        /// </summary>
        public string EsType { get; set; }

        /// <summary>
        /// 最后推送时间开始
        /// </summary>
        public DateTime? LastPushTimeBegin { get; set; }

        /// <summary>
        /// 最后推送时间截止
        /// </summary>
        public DateTime? LastPushTimeEnd { get; set; }
    }
}
