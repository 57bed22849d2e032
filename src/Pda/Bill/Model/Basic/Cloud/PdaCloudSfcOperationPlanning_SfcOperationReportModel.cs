using Lanvirex.Application.Adapter.K3Cloud;
using System;
using System.Collections.Generic;

namespace Lanvirex.Application.Pda.Bill.Model.Basic.Cloud
{
    /// <summary>
    /// PDA 云ERP_工序计划生成工序汇报的源单模型(明细为工序计划的工序)
    /// </summary>
    public class PdaCloudSfcOperationPlanning_SfcOperationReportModel : PdaCloudSourceBillModel
    {
        /// <summary>
        /// 源单单头字段
        /// </summary>
        public override List<string> HeadSelect { get; } = new()
        {
            $"FID AS SourceBillId",
            $"FBillNo AS SourceBillNo",
            $"FDate",
            $"FProOrgId AS OrgId",
            $"FProOrgId.FNumber AS OrgNumber",
            $"FProOrgId.FName AS OrgName"
        };

        /// <summary>
        /// 源单单身字段
        /// </summary>
        public override List<string> DetailSelect { get; } = new()
        {
            $"FID AS SourceBillId",
            $"FSubEntity_FDetailID AS SourceBillEntryId",
            $"FSubEntity_FSeq AS SourceBillEntrySeq",
            $"FBillNo AS SourceBillNo",
            $"FOperNumber",
            $"FProductId.FMasterId AS MaterialId",
            $"FProductId.FNumber AS MaterialNumber",
            $"FProductId.FName AS MaterialName",
            $"FProductId.FSpecification AS MaterialSpec",
            $"FMOUnitId AS UnitId",
            $"FMOUnitId.FNumber AS UnitNumber",
            $"FMOUnitId.FName AS UnitName",
            $"_Qty_ AS Qty"
        };

        /// <summary>
        /// 构造函数
        /// </summary>
        public PdaCloudSfcOperationPlanning_SfcOperationReportModel(IServiceProvider serviceProvider, K3CloudInterface k3CloudInterface) : base(serviceProvider, k3CloudInterface) { }

        /// <summary>
        /// 源单FormId
        /// </summary>
        protected override string SourceFormId => "SFC_OperationPlanning";

        /// <summary>
        /// 目标单FormId
        /// </summary>
        protected override string TargetFormId => "SFC_OperationReport";

        /// <summary>
        /// 转换规则Id
        /// </summary>
        protected override string RuleId => "SFC_OPRTPLAN2OPTRRPT";

        /// <summary>
        /// 源单组织机构属性KEY（用于过滤）
        /// </summary>
        protected override string SourceFormOrgIdFieldKey => "FProOrgId";
    }
}
