using Lanvirex.Application.Adapter.K3Cloud;
using Lanvirex.Application.Entity;
using Lanvirex.Application.Pda.Contract;
using System;
using System.Collections.Generic;

namespace Lanvirex.Application.Pda.Bill.Model.Basic.Cloud
{
    /// <summary>
    /// 云采购-采购订单-采购不良品处理单数据模型
    /// </summary>
    public class PdaCloudPurPurchaseOrder_PurMrbModel : PdaCloudSourceBillModel
    {
        /// <summary>
        /// 头部查询
        /// </summary>
        public override List<string> HeadSelect { get; } = new List<string>()
        {
            "FID AS SourceBillId",
            "FBillNo AS SourceBillNo", 
            "FDate",
            "FSupplierId AS SupplierId",
            "FSupplierId.FNumber AS SupplierNumber",
            "FSupplierId.FName AS SupplierName",
            "FReceiveOrgId AS OrgId", 
            "FReceiveOrgId.FNumber AS OrgNumber",
            "FReceiveOrgId.FName AS OrgName" 
        };
        
        /// <summary>
        /// 详情查询
        /// </summary>
        public override List<string> DetailSelect { get; } = new List<string>()
        {
            "FID AS SourceBillId", 
            "FPOOrderEntry_FEntryID AS SourceBillEntryId",
            "FPOOrderEntry_FSeq AS SourceBillEntrySeq", 
            "FBillNo AS SourceBillNo",
            "FMaterialId.FMasterId AS MaterialId", 
            "FMaterialId.FNumber AS MaterialNumber",
            "FMaterialId.FName AS MaterialName", 
            "FMaterialId.FSpecification AS MaterialSpec",
            "FLot.FNumber AS BatchNo",
            "FStockUnitID AS UnitId", 
            "FStockUnitID.FNumber AS UnitNumber",
            "FStockUnitID.FName AS UnitName", 
            "_Qty_ AS Qty"
        };

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="serviceProvider"></param>
        /// <param name="k3CloudInterface"></param>
        public PdaCloudPurPurchaseOrder_PurMrbModel(IServiceProvider serviceProvider, K3CloudInterface k3CloudInterface) : base(serviceProvider, k3CloudInterface)
        {
        }

        /// <summary>
        /// 原始单据
        /// </summary>
        protected override string SourceFormId => "PUR_PurchaseOrder";

        /// <summary>
        /// 目标单据
        /// </summary>
        protected override string TargetFormId => "PUR_MRB";

        /// <summary>
        /// 规则ID
        /// </summary>
        protected override string RuleId => "PUR_PurchaseOrder-PUR_MRB";

        /// <summary>
        /// 原始单据的组织Key
        /// </summary>
        protected override string SourceFormOrgIdFieldKey => "FReceiveOrgId";
    }
}
