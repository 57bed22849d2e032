/*
 * Supplies the shared source-bill base with the settings for turning SUB_PPBOM bills into
 * SUB_FEEDMTRL bills under rule SUB_PPBOM_FEED. These settings are the head and entry field lists,
 * the organization field key, the fields a search may filter on, and how result rows become lookup
 * entries. The base class receives the service provider and K3 Cloud interface and runs the
 * queries; this class only holds settings and a row mapping.
 */
using Kingdee.CDP.WebApi.SDK;
using Lanvirex.Application.Adapter.K3Cloud;
using Lanvirex.Application.Extension;
using Lanvirex.Application.Pda;
using Lanvirex.Application.Pda.Contract;
using Newtonsoft.Json.Linq;
using SqlSugar;
using System.Data;

namespace Lanvirex.Application.Pda.Bill.Model.Basic.Cloud
{
    public class PdaCloudSubPpbom_SubFeedMtrlModel : PdaCloudSourceBillModel
    {
        /// <summary>
        /// The alias after each AS is the column name later code reads. GetLookupOutput needs
        /// SourceBillId, SourceBillNo and SubReqBillNo from here. The list is built once per
        /// instance.
        /// </summary>
        public override List<string> HeadSelect { get; } = new List<string>()
        {
            $"FID AS SourceBillId",
            $"FBillNo AS SourceBillNo",
            $"FSubReqBillNO AS SubReqBillNo",
            $"FSupplyOrg AS OrgId",
            $"FSupplyOrg.FNumber AS OrgNumber",
            $"FSupplyOrg.FName AS OrgName",
        };
        /// <summary>
        /// Entry columns carry the bill id plus entry id and sequence, so each line can be traced
        /// to its bill. The last item uses _Qty_ instead of a field key and is kept as written.
        /// </summary>
        public override List<string> DetailSelect { get; } = new List<string>()
        {
            $"FID AS SourceBillId",
            $"FEntity_FEntryID AS SourceBillEntryId",
            $"FEntity_FSeq AS SourceBillEntrySeq",
            $"FBillNo AS SourceBillNo",
            $"FStockID AS StockId",
            $"FStockID.FNumber AS StockNumber",
            $"FStockID.FName AS StockName",
            $"FStockLOCID AS StockLocId",
            $"FStockLOCID.FNumber AS StockLocNumber",
            $"FStockLOCID.FName AS StockLocName",
            $"FMaterialID2.FMasterId AS MaterialId",
            $"FMaterialID2.FNumber AS MaterialNumber",
            $"FMaterialID2.FName AS MaterialName",
            $"FMaterialID2.FSpecification AS MaterialSpec",
            $"FLot.FNumber AS BatchNo",
            $"FUnitID2 AS UnitId",
            $"FUnitID2.FNumber AS UnitNumber",
            $"FUnitID2.FName AS UnitName",
            $"_Qty_ AS Qty"
        };

        public PdaCloudSubPpbom_SubFeedMtrlModel(IServiceProvider serviceProvider, K3CloudInterface k3CloudInterface) : base(serviceProvider, k3CloudInterface) { }

        #region 参数定义

        protected override string SourceFormId => "SUB_PPBOM";
        protected override string TargetFormId => "SUB_FEEDMTRL";
        protected override string RuleId => "SUB_PPBOM_FEED";
        protected override string SourceFormOrgIdFieldKey => "FSupplyOrg";

        #endregion 参数定义

        /// <summary>
        /// Returns a new list on every read, so a caller that changes it does not affect later
        /// reads.
        /// </summary>
        public override List<string> FilterFieldKeys => new List<string>() { "FBillNo", "FSubReqBillNO" };

        /// <summary>
        /// Maps rows in table order, one lookup entry per row, and an empty table gives an empty
        /// list. A DBNull cell becomes an empty string through interpolation; a missing column
        /// makes the row indexer throw.
        /// </summary>
        public override List<PdaLookupOutput> GetLookupOutput(long tranId, DataTable table)
        {
            List<PdaLookupOutput> output = new List<PdaLookupOutput>();
            foreach (DataRow row in table.Rows)
            {
                var lk = new PdaLookupOutput
                {
                    Key = $"{row["SourceBillId"]}",
                    Title = $"{row["SourceBillNo"]}",
                    SubTitle = $"{row["SubReqBillNo"]}"
                };
                output.Add(lk);
            }
            return output;
        }
    }
}
