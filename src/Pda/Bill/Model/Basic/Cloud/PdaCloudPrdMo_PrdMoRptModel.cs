using Lanvirex.Application.Adapter.K3Cloud;
using System;
using System.Collections.Generic;

namespace Lanvirex.Application.Pda.Bill.Model.Basic.Cloud
{
    /// <summary>
    /// PDA 云ERP_生产汇报模型
    /// </summary>
    public class PdaCloudPrdMo_PrdMoRptModel : PdaCloudSourceBillModel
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
            $"FTreeEntity_FEntryId AS SourceBillEntryId",
            $"FTreeEntity_FSeq AS SourceBillEntrySeq",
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
            $"FUnitId AS UnitId",
            $"FUnitId.FNumber AS UnitNumber",
            $"FUnitId.FName AS UnitName",
            $"FCheckProduct",
            $"_Qty_ AS Qty"
        };

        /// <summary>
        /// 构造函数
        /// </summary>
        public PdaCloudPrdMo_PrdMoRptModel(IServiceProvider serviceProvider, K3CloudInterface k3CloudInterface) : base(serviceProvider, k3CloudInterface) { }

        /// <summary>
        /// 源单FormId
        /// </summary>
        protected override string SourceFormId => "PRD_MO";

        /// <summary>
        /// 目标单FormId
        /// </summary>
        protected override string TargetFormId => "PRD_MORPT";

        /// <summary>
        /// 转换规则Id
        /// </summary>
        protected override string RuleId => "PRD_MO2MORPT";

        /// <summary>
        /// 源单组织机构属性KEY（用于过滤）
        /// </summary>
        protected override string SourceFormOrgIdFieldKey => "FStockInOrgId";
    }
}
