using System;
using Admin.NET.Core;

namespace Lanvirex.Application.Erp.Barcode.K3Cloud.Dto
{

    /// <summary>
    /// 装配任务P04分页查询
    /// </summary>
    public class ZfPageInput : BasePageInput
    {

        /// <summary>
        /// 单据编码
        /// </summary>
        public string? BillNo { get; set; }

        /// <summary>
        /// ERP单号
        /// </summary>
        public string? ErpBillNo { get; set; }

        /// <summary>
        /// 物料编码
        /// </summary>
        public string? MaterialNumber { get; set; }

        /// <summary>
        /// 物料名称
        /// </summary>
        public string? MaterialName { get; set; }

        /// <summary>
        /// 规格
        /// </summary>
        public string? MaterialSpec { get; set; }

        /// <summary>
        /// 批号
        /// </summary>
        public string? BatchNo { get; set; }

        /// <summary>
        /// 产线编码
        /// </summary>
        public string? FMapNumber { get; set; }

        /// <summary>
        /// 产线名称
        /// </summary>
        public string? FMapName { get; set; }

        #region 附加查询项
        /// <summary>
        /// 创建时间开始
        /// </summary>
        public DateTime? CreateTimeBegin { get; set; }
        /// <summary>
        /// 创建时间结束
        /// </summary>
        public DateTime? CreateTimeEnd { get; set; }
        #endregion
    }
}
