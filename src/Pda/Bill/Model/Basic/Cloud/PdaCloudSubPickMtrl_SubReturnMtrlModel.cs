/*
 * Configures a source-bill model that reads SUB_PickMtrl bills for the target form SUB_RETURNMTRL
 * under the rule SUB_Pick_Return, and also shapes the lookup list shown for those bills.
 * HeadSelect adds the SubReqBillNo alias, and GetLookupOutput reads that alias back by name to
 * fill each entry's subtitle, so the two must keep the same column names.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Lanvirex.Application.Adapter.K3Cloud;
using Lanvirex.Application.Pda.Contract;

namespace Lanvirex.Application.Pda.Bill.Model.Basic.Cloud
{
    public class PdaCloudSubPickMtrl_SubReturnMtrlModel : PdaCloudSourceBillModel
    {
        /// <summary>
        /// No FDate here, unlike the other models; SubReqBillNo is added because GetLookupOutput
        /// reads it by that name.
        /// </summary>
        public override List<string> HeadSelect { get; } = new List<string>()
        {
            "FID AS SourceBillId",
            "FBillNo AS SourceBillNo",
            "FSubReqBillNo AS SubReqBillNo",
            "FStockOrgId AS OrgId",
            "FStockOrgId.FNumber AS OrgNumber",
            "FStockOrgId.FName AS OrgName",
        };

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
            "FLOT.FNumber AS BatchNo",
            "FUnitID AS UnitId",
            "FUnitID.FNumber AS UnitNumber",
            "FUnitID.FName AS UnitName",
            "_Qty_ AS Qty",
        };

        public PdaCloudSubPickMtrl_SubReturnMtrlModel(IServiceProvider serviceProvider,
            K3CloudInterface k3CloudInterface) : base(serviceProvider, k3CloudInterface)
        {
        }

        protected override string SourceFormId => "SUB_PickMtrl";
        protected override string TargetFormId => "SUB_RETURNMTRL";
        protected override string RuleId => "SUB_Pick_Return";
        protected override string SourceFormOrgIdFieldKey => "FStockOrgId";

        public override List<string> FilterFieldKeys => ["FBillNo"];

        /// <summary>
        /// Turns each row into one lookup entry, keeping table order: SourceBillId becomes Key,
        /// SourceBillNo the Title and SubReqBillNo the SubTitle. The table must have columns with
        /// exactly those names, as the DataRow name indexer throws when a column is missing; an
        /// empty table gives an empty list.
        /// </summary>
        public override List<PdaLookupOutput> GetLookupOutput(long tranId, DataTable table)
        {
            var result = new List<PdaLookupOutput>();
            foreach (DataRow row in table.Rows)
            {
                // Interpolation turns each cell into text; a DBNull or null cell becomes an empty
                // string instead of throwing. For example SourceBillId 1001 gives Key "1001".
                var lo = new PdaLookupOutput()
                {
                    Key = $"{row["SourceBillId"]}",
                    Title = $"{row["SourceBillNo"]}",
                    SubTitle = $"{row["SubReqBillNo"]}",
                };
                result.Add(lo);
            }

            // One entry per row, in the table's row order.
            return result;
        }
    }
}
