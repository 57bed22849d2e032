/*
 * Supplies the shared source-bill base with the settings for turning SUB_PPBOM bills into
 * SUB_RETURNMTRL bills under rule SUB_PPBOM2RETURNMTRL. These settings are the head and entry
 * field lists, the FSupplyOrg organization key, the two searchable fields, and the mapping from
 * result rows to lookup entries. Querying itself is left to the base class.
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
    public class PdaCloudSubPpbom_SubReturnMtrlModel : PdaCloudSourceBillModel
    {
        /// <summary>
        /// GetLookupOutput depends on the SourceBillId, SourceBillNo and SubReqBillNo aliases here.
        /// Renaming any of them breaks the lookup with a missing-column error.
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
        /// Each entry row is tied to its bill by SourceBillId and to its line by entry id and
        /// sequence. Material, stock, location, lot and unit come with their number and name. _Qty_
        /// is kept verbatim.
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

        public PdaCloudSubPpbom_SubReturnMtrlModel(IServiceProvider serviceProvider, K3CloudInterface k3CloudInterface) : base(serviceProvider, k3CloudInterface) { }

        #region 参数定义

        protected override string SourceFormId => "SUB_PPBOM";
        protected override string TargetFormId => "SUB_RETURNMTRL";
        protected override string RuleId => "SUB_PPBOM2RETURNMTRL";
        protected override string SourceFormOrgIdFieldKey => "FSupplyOrg";

        #endregion 参数定义

        /// <summary>
        /// A fresh two-item list is returned on each read.
        /// </summary>
        public override List<string> FilterFieldKeys => new List<string>() { "FBillNo", "FSubReqBillNO" };

        /// <summary>
        /// Walks the table in order and turns each row into one entry keyed by bill id, titled by
        /// bill number and subtitled by FSubReqBillNO. Null cells become empty text, and no rows
        /// gives an empty list.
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
