using System.ComponentModel.DataAnnotations;
using Admin.NET.Core;

namespace Lanvirex.Application
{
    /// <summary>
    /// 数据组参数
    /// </summary>
    public class BdDataGroupInput : BasePageInput
    {
        /// <summary>
        /// 数据组编码
        /// </summary>
        public string Number { get; set; }

        /// <summary>
        /// 数据组名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 组织Key
        /// </summary>
        [Required]
        public string GroupKey { get; set; }
    }
}
