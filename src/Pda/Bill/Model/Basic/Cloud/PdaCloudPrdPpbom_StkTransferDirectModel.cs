/*
 * Configures the conversion from PRD_PPBOM source bills to STK_TransferDirect bills under rule
 * PRD_PPBOM-STK_TransferDirect. HeadSelect aliases FSupplyOrg as the organization. It also aliases
 * FSrcTransOrgId as OutOrgId, OutOrgNumber and OutOrgName, which are the only head columns beyond
 * those of the other PRD_PPBOM models. Entry data comes from FMaterialID2 and FUnitID2, with
 * FBillNo and FMoBillNo as filter fields. GetLookupOutput reads only the SourceBillId,
 * SourceBillNo and MoBillNo aliases. The OutOrg columns pass through it untouched.
 */
using Lanvirex.Application.Adapter.K3Cloud;
using Lanvirex.Application.Entity;
using Lanvirex.Application.Pda.Contract;
using System;
using System.Collections.Generic;

namespace Lanvirex.Application.Pda.Bill.Model.Basic.Cloud
{
    /// <summary>
    /// 云生产-PPBOM-直接调拨单数据模型
    /// </summary>
    public class PdaCloudPrdPpbom_StkTransferDirectModel : PdaCloudSourceBillModel
    {
        /// <summary>
        /// 头部查询
        /// </summary>
        public override List<string> HeadSelect { get; } = new List<string>()
        {
            "FID AS SourceBillId",
            "FBillNo AS SourceBillNo", 
            "FMoBillNo AS MoBillNo",
            "FSupplyOrg AS OrgId", 
            "FSupplyOrg.FNumber AS OrgNumber",
            "FSupplyOrg.FName AS OrgName",
            "FSrcTransOrgId AS OutOrgId",
            "FSrcTransOrgId.FNumber AS OutOrgNumber",
            "FSrcTransOrgId.FName AS OutOrgName"
        };

        /// <summary>
        /// 详情查询
        /// </summary>
        public override List<string> DetailSelect { get; } = new List<string>()
        {
            "FID AS SourceBillId", 
            "FEntity_FEntryID AS SourceBillEntryId",
            "FEntity_FSeq AS SourceBillEntrySeq", 
            "FBillNo AS SourceBillNo",
            "FStockID AS StockId", 
            "FStockID.FNumber AS StockNumber",
            "FStockID.FName AS StockName", 
            "FStockLOCID AS StockLocId",
            "FStockLOCID.FNumber AS StockLocNumber",
            "FStockLOCID.FName AS StockLocName",
            "FMaterialID2.FMasterId AS MaterialId", 
            "FMaterialID2.FNumber AS MaterialNumber",
            "FMaterialID2.FName AS MaterialName", 
            "FMaterialID2.FSpecification AS MaterialSpec",
            "FLot.FNumber AS BatchNo",
            "FUnitID2 AS UnitId", 
            "FUnitID2.FNumber AS UnitNumber",
            "FUnitID2.FName AS UnitName", 
            "_Qty_ AS Qty"
        };

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="serviceProvider"></param>
        /// <param name="k3CloudInterface"></param>
        public PdaCloudPrdPpbom_StkTransferDirectModel(IServiceProvider serviceProvider, K3CloudInterface k3CloudInterface) : base(serviceProvider, k3CloudInterface)
        {
        }

        /// <summary>
        /// 原始单据
        /// </summary>
        protected override string SourceFormId => "PRD_PPBOM";

        /// <summary>
        /// 目标单据
        /// </summary>
        protected override string TargetFormId => "STK_TransferDirect";

        /// <summary>
        /// 规则ID
        /// </summary>
        protected override string RuleId => "PRD_PPBOM-STK_TransferDirect";

        /// <summary>
        /// 原始单据的组织Key
        /// </summary>
        protected override string SourceFormOrgIdFieldKey => "FSupplyOrg";

        /// <summary>
        /// 查询过滤字段
        /// </summary>
        public override List<string> FilterFieldKeys => new List<string> { "FBillNo", "FMoBillNo" };

        /// <summary>
        /// 获取选单输出
        /// </summary>
        public override List<PdaLookupOutput> GetLookupOutput(long tranId, System.Data.DataTable table)
        {
            // A new list is built on each call. An empty table yields an empty list, never null.
            var sourceOutputs = new List<PdaLookupOutput>();
            // Rows are processed in table order. Each row gives exactly one entry.
            foreach (System.Data.DataRow row in table.Rows)
            {
                // The indexer looks up columns by the aliases set in HeadSelect. A missing column
                // throws, and DBNull becomes "". For example, a row (3003, "PP003", "MO020") gives
                // Key "3003", Title "PP003" and SubTitle "MO020". The OutOrg columns are not shown
                // in the entry.
                var sourceOutput = new PdaLookupOutput
                {
                    Key = $"{row["SourceBillId"]}",
                    Title = $"{row["SourceBillNo"]}",
                    SubTitle = $"{row["MoBillNo"]}",
                };
                // Entries are appended as they are built, and duplicate keys are kept.
                sourceOutputs.Add(sourceOutput);
            }

            // The returned count and order match the table rows.
            return sourceOutputs;
        }
    }
}
