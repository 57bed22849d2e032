using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Lanvirex.Application
{
    /// <summary>
    /// 子表主键Id集合输入参数
    /// </summary>
    public class EntryIdsInput
    {
        /// <summary>
        /// 分录主键Id集合
        /// </summary>
        [Required(ErrorMessage = "分录主键Id集合不能为空")]
        public List<long> EntryIds { get; set; }
    }
}
