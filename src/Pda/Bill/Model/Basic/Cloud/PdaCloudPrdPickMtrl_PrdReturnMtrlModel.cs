/*
 * Configures one bill conversion for the shared PdaCloudSourceBillModel base: PRD_PickMtrl source
 * bills become PRD_ReturnMtrl bills under rule PRD_PICKMTRL2RETURNMTRL. HeadSelect and
 * DetailSelect pair source field keys with AS aliases, so rows come back under shared column names
 * such as SourceBillId, OrgId and MaterialId. The organization is read from FStockOrgId, and entry
 * data from FMaterialId and FUnitID. FBillNo is the only filter field. GetLookupOutput reads the
 * SourceBillId, SourceBillNo and MoBillNo aliases from HeadSelect, so those aliases must stay in
 * place.
 */
using Lanvirex.Application.Adapter.K3Cloud;
using Lanvirex.Application.Entity;
using Lanvirex.Application.Pda.Contract;
using System;
using System.Collections.Generic;

namespace Lanvirex.Application.Pda.Bill.Model.Basic.Cloud
{
    /// <summary>
    /// 云生产-领料单-生产退料单数据模型
    /// </summary>
    public class PdaCloudPrdPickMtrl_PrdReturnMtrlModel : PdaCloudSourceBillModel
    {
        /// <summary>
        /// 头部查询
        /// </summary>
        public override List<string> HeadSelect { get; } = new List<string>()
        {
            "FID AS SourceBillId",
            "FBillNo AS SourceBillNo", 
            "FMoBillNo AS MoBillNo",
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
            "FEntity_FEntryID AS SourceBillEntryId",
            "FEntity_FSeq AS SourceBillEntrySeq", 
            "FBillNo AS SourceBillNo",
            "FStockId AS StockId", 
            "FStockId.FNumber AS StockNumber",
            "FStockId.FName AS StockName", 
            "FStockLocId AS StockLocId",
            "FStockLocId.FNumber AS StockLocNumber",
            "FStockLocId.FName AS StockLocName",
            "FMaterialId.FMasterId AS MaterialId", 
            "FMaterialId.FNumber AS MaterialNumber",
            "FMaterialId.FName AS MaterialName",
            "FMaterialId.FSpecification AS MaterialSpec",
            "FLot.FNumber AS BatchNo",
            "FUnitID AS UnitId", 
            "FUnitID.FNumber AS UnitNumber",
            "FUnitID.FName AS UnitName", 
            "_Qty_ AS Qty"
        };

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="serviceProvider"></param>
        /// <param name="k3CloudInterface"></param>
        public PdaCloudPrdPickMtrl_PrdReturnMtrlModel(IServiceProvider serviceProvider, K3CloudInterface k3CloudInterface) : base(serviceProvider, k3CloudInterface)
        {
        }

        /// <summary>
        /// 原始单据
        /// </summary>
        protected override string SourceFormId => "PRD_PickMtrl";

        /// <summary>
        /// 目标单据
        /// </summary>
        protected override string TargetFormId => "PRD_ReturnMtrl";

        /// <summary>
        /// 规则ID
        /// </summary>
        protected override string RuleId => "PRD_PICKMTRL2RETURNMTRL";

        /// <summary>
        /// 原始单据的组织Key
        /// </summary>
        protected override string SourceFormOrgIdFieldKey => "FStockOrgId";

        /// <summary>
        /// 查询过滤字段
        /// </summary>
        public override List<string> FilterFieldKeys => new List<string> { "FBillNo" };

        /// <summary>
        /// 获取选单输出
        /// </summary>
        public override List<PdaLookupOutput> GetLookupOutput(long tranId, System.Data.DataTable table)
        {
            // A new list is built on every call, so an empty table gives an empty list, not null.
            var sourceOutputs = new List<PdaLookupOutput>();
            // Each row gives exactly one entry, so the result has the same row count and order as
            // the table.
            foreach (System.Data.DataRow row in table.Rows)
            {
                // Columns are read by their HeadSelect alias names, and a renamed alias makes the
                // DataRow indexer throw. A DBNull value interpolates to an empty string, so a row
                // (1001, "PK001", DBNull) gives Key "1001", Title "PK001" and SubTitle "".
                var sourceOutput = new PdaLookupOutput
                {
                    Key = $"{row["SourceBillId"]}",
                    Title = $"{row["SourceBillNo"]}",
                    SubTitle = $"{row["MoBillNo"]}",
                };
                // Entries are added in row order. Nothing is removed for duplicate bill ids.
                sourceOutputs.Add(sourceOutput);
            }

            // The caller owns the returned list. It holds no reference back to the table.
            return sourceOutputs;
        }
    }
}
