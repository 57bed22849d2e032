using Admin.NET.Core;

namespace Lanvirex.Application
{
    /// <summary>
    /// 容器输入参数
    /// </summary>
    public class BdContainerInput : BasePageInput
    {
        /// <summary>
        /// 容器编号
        /// </summary>
        public string Number { get; set; }

        /// <summary>
        /// 创建时间开始
        /// </summary>
        public virtual DateTime? CreateTimeBegin { get; set; }

        /// <summary>
        /// 创建时间截止
        /// </summary>
        public virtual DateTime? CreateTimeEnd { get; set; }

        /// <summary>
        /// 创建人姓名
        /// </summary>
        public virtual string CreateUserName { get; set; }
    }
}
