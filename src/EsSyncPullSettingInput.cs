using Admin.NET.Core;

namespace Lanvirex.Application
{
    /// <summary>
    /// 拉取同步配置表输入参数
    /// </summary>
    public class EsSyncPullSettingInput : BasePageInput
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
        /// 最后拉取时间开始
        /// </summary>
        public DateTime? LastPullTimeBegin { get; set; }

        /// <summary>
        /// 最后拉取时间截止
        /// </summary>
        public DateTime? LastPullTimeEnd { get; set; }
    }
}
