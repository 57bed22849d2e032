using Admin.NET.Core;
using Lanvirex.Core.Enum;
using System;

namespace Lanvirex.Application
{
    /// <summary>
    /// Page filter for stock adjustments, with paging from BasePageInput. DateBegin and DateEnd
    /// both describe the creation date and form a range. DocumentStatus and PushFlag are nullable,
    /// so either can be left unset, like the dates.
    /// </summary>
    public class StkAdjustmentInput : BasePageInput
    {
        /// <summary>
        /// 单据编号
        /// </summary>
        public string BillNo { get; set; }

        /// <summary>
        /// 文档状态
        /// </summary>
        public DocumentStatus? DocumentStatus { get; set; }
        /// <summary>
        /// 创建日期
        /// </summary>
        public DateTime? DateBegin { get; set; }
        /// <summary>
        /// 创建日期
        /// </summary>
        public DateTime? DateEnd { get; set; }


        /// <summary>
        /// 业务类型
        /// </summary>
        public string BillType { get; set; }

        /// <summary>
        /// 仓库编码
        /// </summary>
        public string WarehouseNumber { get; set; }

        /// <summary>
        /// 仓库名称
        /// </summary>
        public string WarehouseName { get; set; }

        /// <summary>
        /// 部门编码
        /// </summary>
        public string DepartmentNumber { get; set; }

        /// <summary>
        /// 部门名称
        /// </summary>
        public string DepartmentName { get; set; }

        /// <summary>
        /// 外部单号/ 库存事务处理单号
        /// </summary>
        public string EsBillNo { get; set; }

        /// <summary>
        /// 物料编码
        /// </summary>
        public string MaterialNumber { get; set; }

        /// <summary>
        /// 物料名称
        /// </summary>
        public string MaterialName { get; set; }

        /// <summary>
        /// 物料批次号
        /// </summary>
        public string BatchNo { get; set; }




        /// <summary>
        /// 库区
        /// </summary>

        public string WhAreaNumber { get; set; }

        /// <summary>
        /// 库区
        /// </summary>

        public string WhAreaName { get; set; }

        /// <summary>
        /// 容器
        /// </summary>
        public string ContainerNumber { get; set; }

        /// <summary>
        /// 物权人编码
        /// </summary>
        public string OwnerNumber { get; set; }

        /// <summary>
        /// 物权人名称
        /// </summary>
        public string OwnerName { get; set; }

        /// <summary>
        /// 上游单号
        /// </summary>
        public string SrcBillNo { get; set; }

        /// <summary>
        /// 下推标识
        /// </summary>
        public PushFlag? PushFlag { get; set; }
    }
}
