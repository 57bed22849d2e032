using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Lanvirex.Application
{
    /// <summary>
    /// 主键Id集合输入参数
    /// </summary>
    public class IdsInput
    {
        /// <summary>
        /// Id主键集合
        /// </summary>
        [Required(ErrorMessage = "Id主键集合不能为空")]
        public List<long> Ids { get; set; }
    }
}
