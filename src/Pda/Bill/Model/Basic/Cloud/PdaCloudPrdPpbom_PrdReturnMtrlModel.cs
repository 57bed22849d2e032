/*
 * Configures the conversion from PRD_PPBOM source bills to PRD_ReturnMtrl bills under rule
 * PRD_PPBOM2RETURNMTRL. HeadSelect and DetailSelect alias the source field keys to shared column
 * names. The organization comes from FSupplyOrg, and material and unit come from FMaterialID2 and
 * FUnitID2. Both FBillNo and FMoBillNo are filter fields, and FilterFieldKeys builds a new list on
 * each read. GetLookupOutput turns the head rows of a query into lookup entries. It reads only the
 * SourceBillId, SourceBillNo and MoBillNo aliases, so those three must stay in HeadSelect.
 */
using Lanvirex.Application.Adapter.K3Cloud;
using Lanvirex.Application.Entity;
using Lanvirex.Application.Pda.Contract;
using System;
using System.Collections.Generic;

namespace Lanvirex.Application.Pda.Bill.Model.Basic.Cloud
{
    /// <summary>
    /// 云生产-PPBOM-生产退料单数据模型
    /// </summary>
    public class PdaCloudPrdPpbom_PrdReturnMtrlModel : PdaCloudSourceBillModel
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
            "FSupplyOrg.FName AS OrgName" 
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
        public PdaCloudPrdPpbom_PrdReturnMtrlModel(IServiceProvider serviceProvider, K3CloudInterface k3CloudInterface) : base(serviceProvider, k3CloudInterface)
        {
        }

        /// <summary>
        /// 原始单据
        /// </summary>
        protected override string SourceFormId => "PRD_PPBOM";

        /// <summary>
        /// 目标单据
        /// </summary>
        protected override string TargetFormId => "PRD_ReturnMtrl";

        /// <summary>
        /// 规则ID
        /// </summary>
        protected override string RuleId => "PRD_PPBOM2RETURNMTRL";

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
            // The result list is created per call. A table with zero rows returns it empty.
            var sourceOutputs = new List<PdaLookupOutput>();
            // Each row of the table maps to one entry, in the table's own order.
            foreach (System.Data.DataRow row in table.Rows)
            {
                // Interpolation turns each cell into text, and DBNull becomes "". For example, a
                // bill with no MoBillNo shows an empty SubTitle. Key holds the source bill id as
                // text, not as a number.
                var sourceOutput = new PdaLookupOutput
                {
                    Key = $"{row["SourceBillId"]}",
                    Title = $"{row["SourceBillNo"]}",
                    SubTitle = $"{row["MoBillNo"]}",
                };
                // Rows with the same SourceBillId each add their own entry. No merging is done
                // here.
                sourceOutputs.Add(sourceOutput);
            }

            // The returned entries line up one to one with the input rows.
            return sourceOutputs;
        }
    }
}
