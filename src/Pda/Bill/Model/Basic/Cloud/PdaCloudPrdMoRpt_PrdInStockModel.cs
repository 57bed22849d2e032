using Lanvirex.Application.Adapter.K3Cloud;
using System;
using System.Collections.Generic;

namespace Lanvirex.Application.Pda.Bill.Model.Basic.Cloud
{
    /// <summary>
    /// PDA 云ERP_生产入库模型
    /// </summary>
    public class PdaCloudPrdMoRpt_PrdInStockModel : PdaCloudSourceBillModel
    {
        /// <summary>
        /// 源单单头字段
        /// </summary>
        public override List<string> HeadSelect { get; } = new()
        {
            /* long */
            $"FID AS SourceBillId",
            /* string */
            $"FBillNo AS SourceBillNo",
            $"FDate",
            $"FStockInOrgId AS OrgId",
            $"FStockInOrgId.FNumber AS OrgNumber",
            $"FStockInOrgId.FName AS OrgName"
        };

        /// <summary>
        /// 源单单身字段
        /// </summary>
        public override List<string> DetailSelect { get; } = new()
        {
            /* long */
            $"FID AS SourceBillId",
            $"FEntity_FEntryID AS SourceBillEntryId",
            $"FEntity_FSeq AS SourceBillEntrySeq",
            /* string */
            $"FBillNo AS SourceBillNo",
            $"FStockId AS StockId",
            $"FStockId.FNumber AS StockNumber",
            $"FStockId.FName AS StockName",
            $"FStockLocId AS StockLocId",
            $"FStockLocId.FNumber AS StockLocNumber",
            $"FStockLocId.FName AS StockLocName",
            $"FMaterialId.FMasterId AS MaterialId",
            $"FMaterialId.FNumber AS MaterialNumber",
            $"FMaterialId.FName AS MaterialName",
            $"FMaterialId.FSpecification AS MaterialSpec",
            $"FLot.FNumber AS BatchNo",
            $"FUnitID AS UnitId",
            $"FUnitID.FNumber AS UnitNumber",
            $"FUnitID.FName AS UnitName",
            $"_Qty_ AS Qty"
        };

        /// <summary>
        /// 构造函数
        /// </summary>
        public PdaCloudPrdMoRpt_PrdInStockModel(IServiceProvider serviceProvider, K3CloudInterface k3CloudInterface) : base(serviceProvider, k3CloudInterface) { }

        /// <summary>
        /// 源单FormId
        /// </summary>
        protected override string SourceFormId => "PRD_MORPT";

        /// <summary>
        /// 目标单FormId
        /// </summary>
        protected override string TargetFormId => "PRD_INSTOCK";

        /// <summary>
        /// 转换规则Id
        /// </summary>
        protected override string RuleId => "PRD_MORPT2INSTOCK";

        /// <summary>
        /// 源单组织机构属性KEY（用于过滤）
        /// </summary>
        protected override string SourceFormOrgIdFieldKey => "FStockInOrgId";
    }
}
