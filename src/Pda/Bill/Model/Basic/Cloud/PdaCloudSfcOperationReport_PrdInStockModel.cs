using Lanvirex.Application.Adapter.K3Cloud;
using System;
using System.Collections.Generic;

namespace Lanvirex.Application.Pda.Bill.Model.Basic.Cloud
{
    /// <summary>
    /// PDA 云ERP_工序汇报生成生产入库的源单模型
    /// </summary>
    public class PdaCloudSfcOperationReport_PrdInStockModel : PdaCloudSourceBillModel
    {
        /// <summary>
        /// 源单单头字段
        /// </summary>
        public override List<string> HeadSelect { get; } = new()
        {
            $"FID AS SourceBillId",
            $"FBillNo AS SourceBillNo",
            $"FDate",
            $"FPrdOrgId AS OrgId",
            $"FPrdOrgId.FNumber AS OrgNumber",
            $"FPrdOrgId.FName AS OrgName"
        };

        /// <summary>
        /// 源单单身字段
        /// </summary>
        public override List<string> DetailSelect { get; } = new()
        {
            $"FID AS SourceBillId",
            $"FEntity_FEntryID AS SourceBillEntryId",
            $"FEntity_FSeq AS SourceBillEntrySeq",
            $"FBillNo AS SourceBillNo",
            $"FStockId AS StockId",
            $"FStockId.FNumber AS StockNumber",
            $"FStockId.FName AS StockName",
            $"FMaterialId.FMasterId AS MaterialId",
            $"FMaterialId.FNumber AS MaterialNumber",
            $"FMaterialId.FName AS MaterialName",
            $"FMaterialId.FSpecification AS MaterialSpec",
            $"FPrdUnitID AS UnitId",
            $"FPrdUnitID.FNumber AS UnitNumber",
            $"FPrdUnitID.FName AS UnitName",
            $"_Qty_ AS Qty"
        };

        /// <summary>
        /// 构造函数
        /// </summary>
        public PdaCloudSfcOperationReport_PrdInStockModel(IServiceProvider serviceProvider, K3CloudInterface k3CloudInterface) : base(serviceProvider, k3CloudInterface) { }

        /// <summary>
        /// 源单FormId
        /// </summary>
        protected override string SourceFormId => "SFC_OperationReport";

        /// <summary>
        /// 目标单FormId
        /// </summary>
        protected override string TargetFormId => "PRD_INSTOCK";

        /// <summary>
        /// 转换规则Id
        /// </summary>
        protected override string RuleId => "SFC_OPTRPT2INSTOCK";

        /// <summary>
        /// 源单组织机构属性KEY（用于过滤）
        /// </summary>
        protected override string SourceFormOrgIdFieldKey => "FPrdOrgId";
    }
}
