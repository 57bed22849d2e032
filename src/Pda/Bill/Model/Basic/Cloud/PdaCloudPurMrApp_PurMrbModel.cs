using Lanvirex.Application.Adapter.K3Cloud;
using Lanvirex.Application.Entity;
using Lanvirex.Application.Pda.Contract;
using System;
using System.Collections.Generic;

namespace Lanvirex.Application.Pda.Bill.Model.Basic.Cloud
{
    /// <summary>
    /// 云采购-不良品报告单-采购不良品处理单数据模型
    /// </summary>
    public class PdaCloudPurMrApp_PurMrbModel : PdaCloudSourceBillModel
    {
        /// <summary>
        /// 头部查询
        /// </summary>
        public override List<string> HeadSelect { get; } = new List<string>()
        {
            "FID AS SourceBillId",
            "FBillNo AS SourceBillNo", 
            "FDate",
            "FSUPPLIERID AS SupplierId",
            "FSUPPLIERID.FNumber AS SupplierNumber",
            "FSUPPLIERID.FName AS SupplierName",
            "FAPPORGID AS OrgId", 
            "FAPPORGID.FNumber AS OrgNumber",
            "FAPPORGID.FName AS OrgName" 
        };
        
        /// <summary>
        /// 详情查询
        /// </summary>
        public override List<string> DetailSelect { get; } = new List<string>()
        {
            "FID AS SourceBillId", 
            "FEntity_FEntryID AS SourceBillEntryId",
            "FEntity_FSEQ AS SourceBillEntrySeq", 
            "FBillNo AS SourceBillNo",
            "FStockId AS StockId", 
            "FStockId.FNumber AS StockNumber",
            "FStockId.FName AS StockName", 
            "FSTOCKLOCID AS StockLocId",
            "FSTOCKLOCID.FNumber AS StockLocNumber",
            "FSTOCKLOCID.FName AS StockLocName",
            "FMATERIALID.FMasterId AS MaterialId", 
            "FMATERIALID.FNumber AS MaterialNumber",
            "FMATERIALID.FName AS MaterialName",
            "FMATERIALID.FSpecification AS MaterialSpec",
            "FLot.FNumber AS BatchNo",
            "FUNITID AS UnitId", 
            "FUNITID.FNumber AS UnitNumber",
            "FUNITID.FName AS UnitName", 
            "_Qty_ AS Qty"
        };

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="serviceProvider"></param>
        /// <param name="k3CloudInterface"></param>
        public PdaCloudPurMrApp_PurMrbModel(IServiceProvider serviceProvider, K3CloudInterface k3CloudInterface) : base(serviceProvider, k3CloudInterface)
        {
        }

        /// <summary>
        /// 原始单据
        /// </summary>
        protected override string SourceFormId => "PUR_MRAPP";

        /// <summary>
        /// 目标单据
        /// </summary>
        protected override string TargetFormId => "PUR_MRB";

        /// <summary>
        /// 规则ID
        /// </summary>
        protected override string RuleId => "PUR_MRAPP-PUR_MRB";

        /// <summary>
        /// 原始单据的组织Key
        /// </summary>
        protected override string SourceFormOrgIdFieldKey => "FAPPORGID";
    }
}
