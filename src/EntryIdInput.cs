using Furion.DataValidation;
using System.ComponentModel.DataAnnotations;

namespace Lanvirex.Application
{
    /// <summary>
    /// 子表主键Id输入参数
    /// </summary>
    public class EntryIdInput
    {
        /// <summary>
        /// 分录主键Id
        /// </summary>
        [Required(ErrorMessage = "分录主键Id不能为空"), DataValidation(ValidationTypes.Numeric)]
        public long? EntryId { get; set; }
    }
}
