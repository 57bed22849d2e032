using Furion.DataValidation;
using System.ComponentModel.DataAnnotations;

namespace Lanvirex.Application
{
    /// <summary>
    /// 主键Id输入参数
    /// </summary>
    public class IdInput
    {
        /// <summary>
        /// Id主键
        /// </summary>
        [Required(ErrorMessage = "Id主键不能为空"), DataValidation(ValidationTypes.Numeric)]
        public long? Id { get; set; }
    }
}
