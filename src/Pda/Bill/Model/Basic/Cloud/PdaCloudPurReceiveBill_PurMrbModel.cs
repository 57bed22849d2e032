using Lanvirex.Application.Adapter.K3Cloud;
using Lanvirex.Application.Entity;
using Lanvirex.Application.Pda.Contract;
using System;
using System.Collections.Generic;

namespace Lanvirex.Application.Pda.Bill.Model.Basic.Cloud
{
    /// <summary>
    /// 云采购-采购收料通知单-采购不良品处理单数据模型
    /// </summary>
    public class PdaCloudPurReceiveBill_PurMrbModel : PdaCloudSourceBillModel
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
            "FStockOrgId AS OrgId", 
            "FStockOrgId.FNumber AS OrgNumber",
            "FStockOrgId.FName AS OrgName" 
        };
        
        /// <summary>
        /// 详情查询
        /// </summary>
        public override List<string> DetailSelect { get; } = new List<string>()
        {
            "FID AS SourceBillId", 
            "FDetailEntity_FEntryID AS SourceBillEntryId",
            "FDetailEntity_FSeq AS SourceBillEntrySeq", 
            "FBillNo AS SourceBillNo",
            "FStockID AS StockId", 
            "FStockID.FNumber AS StockNumber",
            "FStockID.FName AS StockName", 
            "FStockLocId AS StockLocId",
            "FStockLocId.FNumber AS StockLocNumber",
            "FStockLocId.FName AS StockLocName",
            "FMaterialId.FMasterId AS MaterialId", 
            "FMaterialId.FNumber AS MaterialNumber",
            "FMaterialId.FName AS MaterialName", 
            "FMaterialId.FSpecification AS MaterialSpec",
            "FLot.FNumber AS BatchNo",
            "FUnitId AS UnitId", 
            "FUnitId.FNumber AS UnitNumber",
            "FUnitId.FName AS UnitName", 
            "_Qty_ AS Qty"
        };

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="serviceProvider"></param>
        /// <param name="k3CloudInterface"></param>
        public PdaCloudPurReceiveBill_PurMrbModel(IServiceProvider serviceProvider, K3CloudInterface k3CloudInterface) : base(serviceProvider, k3CloudInterface)
        {
        }

        /// <summary>
        /// 原始单据
        /// </summary>
        protected override string SourceFormId => "PUR_ReceiveBill";

        /// <summary>
        /// 目标单据
        /// </summary>
        protected override string TargetFormId => "PUR_MRB";

        /// <summary>
        /// 规则ID
        /// </summary>
        protected override string RuleId => "PUR_ReceiveBill-PUR_MRB";

        /// <summary>
        /// 原始单据的组织Key
        /// </summary>
        protected override string SourceFormOrgIdFieldKey => "FStockOrgId";
    }
}
