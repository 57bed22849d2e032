using Admin.NET.Core;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;
using System;
using System.ComponentModel.DataAnnotations;

namespace Lanvirex.Application
{
    /// <summary>
    /// Query filter for inspection reports; every filter is nullable or a string so an unset value
    /// can mean no filtering, with paging inherited from BasePageInput.
    /// </summary>
    public class QmInspectionReportInput : BasePageInput
    {
        /// <summary>
        /// 单号
        /// </summary>
        public string BillNo { get; set; }

        /// <summary>
        /// 物料编码
        /// </summary>
        public string MaterialNumber { get; set; }
        /// <summary>
        /// 物料名称
        /// </summary>
        public string MaterialName { get; set; }
        /// <summary>
        /// 仓库编码
        /// </summary>
        public string WarehouseNumber { get; set; }
        /// <summary>
        /// 仓库名称
        /// </summary>
        public string WarehouseName { get; set; }
        /// <summary>
        /// 检验物料分类编码
        /// </summary>
        public string InspectMaterialCategoryNumber { get; set; }

        /// <summary>
        /// 检验物料分类名称
        /// </summary>
        public string InspectMaterialCategoryName { get; set; }

        /// <summary>
        /// 开始日期
        /// </summary>
        public DateTime? DateBegin { get; set; }
        /// <summary>
        /// 结束日期
        /// </summary>
        public DateTime? DateEnd { get; set; }

        /// <summary>
        /// 规格型号
        /// </summary>
        public string Standard { get; set; }     
        /// <summary>
        /// 检验依据
        /// </summary>
        public string InspectionBasis { get; set; }

        /// <summary>
        /// 供应商编码
        /// </summary>
        public string SupplierNumber { get; set; }

        /// <summary>
        /// 供应商名称
        /// </summary>
        public string SupplierName { get; set; }

        /// <summary>
        /// 检验方案
        /// </summary>
        public string QmInspectPlan { get; set; }
        /// <summary>
        /// 采购订单单号
        /// </summary>
        public string PurchaseOrderBillNo { get; set; }
        /// <summary>
        /// 收货通知单单号
        /// </summary>
        public string ReceiveBillNo { get; set; }

        /// <summary>
        /// MRB单号
        /// </summary>
        public string MRBBillNo { get; set; }
        /// <summary>
        /// 是否开启MRB
        /// </summary>
        public bool? IsEnableMRB { get; set; }
        /// <summary>
        /// 是否新建作业
        /// </summary>
        public bool? IsNew { get; set; }
        /// <summary>
        /// 检验人姓名
        /// </summary>
        public string InspectorUserName { get; set; }

        /// <summary>
        /// 检验时间开始日期
        /// </summary>
        public DateTime? InspectionTimeBegin { get; set; }

        /// <summary>
        /// 检验时间结束日期
        /// </summary>
        public DateTime? InspectionTimeEnd { get; set; }

        /// <summary>
        /// 检验结果
        /// </summary>
        public IQCResult? IQCResult { get; set; }

        /// <summary>
        /// 生产日期
        /// </summary>
        public string ProductionDate { get; set; }

        /// <summary>
        /// 说明（备注）
        /// </summary>
        public string Memo { get; set; }
        /// <summary>
        /// 单据状态
        /// </summary>
        public DocumentStatus? DocumentStatus { get; set; }
        /// <summary>
        /// 送货日期
        /// </summary>
        public string ReceiveDate { get; set; }
        /// <summary>
        /// 供应商批次
        /// </summary>
        public string SupplierPartNumber { get; set; }

        /// <summary>
        /// 创建人姓名
        /// </summary>
        public string CreateUserName { get; set; }

        /// <summary>
        /// MRB结果
        /// </summary>
        public MRBAdjudicationResult? MRBAdjudicationResult { get; set; }
        /// <summary>
        /// 单据业务类型
        /// </summary>
        public QmInspectionReportBusinessType? BusinessType { get; set; }
    }
}
