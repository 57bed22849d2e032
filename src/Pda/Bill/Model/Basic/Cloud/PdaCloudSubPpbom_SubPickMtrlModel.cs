/*
 * Supplies the shared source-bill base with the settings for turning SUB_PPBOM bills into
 * SUB_PickMtrl bills under rule SUB_PPBOM_Pick. These settings are the selected head and entry
 * fields, the supply-organization key, the searchable fields, and the row-to-lookup mapping. The
 * base class does the querying with the injected service provider and K3 Cloud interface.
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
    public class PdaCloudSubPpbom_SubPickMtrlModel : PdaCloudSourceBillModel
    {
        /// <summary>
        /// Unlike the feed and return models, the head also selects the supplier id, number and
        /// name alongside the supply organization. GetLookupOutput reads only SourceBillId,
        /// SourceBillNo and SubReqBillNo, so those aliases must stay.
        /// </summary>
        public override List<string> HeadSelect { get; } = new List<string>()
        {
            $"FID AS SourceBillId",
            $"FBillNo AS SourceBillNo",
            $"FSubReqBillNO AS SubReqBillNo",
            $"FSupplierId AS SupplierId",
            $"FSupplierId.FNumber AS SupplierNumber",
            $"FSupplierId.FName AS SupplierName",
            $"FSupplyOrg AS OrgId",
            $"FSupplyOrg.FNumber AS OrgNumber",
            $"FSupplyOrg.FName AS OrgName",
        };
        /// <summary>
        /// Entry columns identify each line by bill id plus entry id and sequence, and pair
        /// material, stock, location and unit ids with their number and name. _Qty_ is passed on
        /// unchanged.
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

        public PdaCloudSubPpbom_SubPickMtrlModel(IServiceProvider serviceProvider, K3CloudInterface k3CloudInterface) : base(serviceProvider, k3CloudInterface) { }

        #region 参数定义

        protected override string SourceFormId => "SUB_PPBOM";
        protected override string TargetFormId => "SUB_PickMtrl";
        protected override string RuleId => "SUB_PPBOM_Pick";
        protected override string SourceFormOrgIdFieldKey => "FSupplyOrg";

        #endregion 参数定义

        /// <summary>
        /// Searches may match on either the bill number or FSubReqBillNO. A new list is created on
        /// each access.
        /// </summary>
        public override List<string> FilterFieldKeys => new List<string>() { "FBillNo", "FSubReqBillNO" };

        /// <summary>
        /// Produces one entry per row in table order, using the bill id as key, the bill number as
        /// title and FSubReqBillNO as subtitle. DBNull cells turn into empty strings, and an absent
        /// column throws.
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
