using Admin.NET.Core;
using Lanvirex.Core.Enum;

namespace Lanvirex.Application
{
    /// <summary>
    /// 批次档案输入参数
    /// </summary>
    public class BdBatchFileInput : BasePageInput
    {
        /// <summary>
        /// 批号
        /// </summary>
        public string BatchNo { get; set; }

        /// <summary>
        /// 物料编号
        /// </summary>
        public string MaterialNumber { get; set; }

        /// <summary>
        /// 物料名称
        /// </summary>
        public string MaterialName { get; set; }

        /// <summary>
        /// 批次状态
        /// </summary>
        public BdBatchStatus? BatchStatus { get; set; }

        /// <summary>
        /// 生产日期开始
        /// </summary>
        public DateTime? ProduceDateBegin { get; set; }

        /// <summary>
        /// 生产日期截止
        /// </summary>
        public DateTime? ProduceDateEnd { get; set; }

        /// <summary>
        /// 有效期至开始
        /// </summary>
        public DateTime? ExpiryDateBegin { get; set; }

        /// <summary>
        /// 有效期至截止
        /// </summary>
        public DateTime? ExpiryDateEnd { get; set; }

        /// <summary>
        /// 创建时间开始
        /// </summary>
        public DateTime? CreateTimeBegin { get; set; }

        /// <summary>
        /// 创建时间截止
        /// </summary>
        public DateTime? CreateTimeEnd { get; set; }

        /// <summary>
        /// 创建人姓名
        /// </summary>
        public string CreateUserName { get; set; }
    }
}
