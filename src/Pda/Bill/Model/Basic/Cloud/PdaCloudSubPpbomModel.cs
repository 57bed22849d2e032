/*
 * Describes how outsourced material lists (SUB_PPBOM) are read as source bills and how the bills
 * found are shown in a lookup list. The base model is given the head and detail column lists,
 * FSupplyOrg as the organization field and the two filter fields. The aliases chosen here are the
 * column names that GetLookupOutput reads back. Each row of the head table becomes one lookup
 * entry.
 */
using System.Data;
using Lanvirex.Application.Adapter.K3Cloud;
using Lanvirex.Application.Pda.Bill.Model;

namespace Lanvirex.Application.Pda.Bill.Model.Basic.Cloud
{
    /// <summary>
    /// 委外用料清单查单
    /// </summary>
    public class PdaCloudSubPpbomModel : PdaCloudSourceBillModel
    {
        public override List<string> HeadSelect { get; } = new List<string> { "FID AS SourceBillId", "FBillNo AS SourceBillNo", "FSubReqBillNO1 AS SubReqBillNo", "FSupplyOrg AS OrgId", "FSupplyOrg.FNumber AS OrgNumber", "FSupplyOrg.FName AS OrgName", "FMaterialID AS ProductMaterialId", "FMaterialID.FNumber AS ProductMaterialNumber", "FMaterialID.FName AS ProductMaterialName" };
        /// <summary>
        /// Detail lines take the material from FMaterialID2's master id rather than FMaterialID,
        /// which the head uses for the product. Qty comes from FMustQty.
        /// </summary>
        public override List<string> DetailSelect { get; } = new List<string> { "FID AS SourceBillId", "FEntity_FEntryID AS SourceBillEntryId", "FEntity_FSeq AS SourceBillEntrySeq", "FBillNo AS SourceBillNo", "FStockID AS StockId", "FStockID.FNumber AS StockNumber", "FStockID.FName AS StockName", "FStockLOCID AS StockLocId", "FStockLOCID.FNumber AS StockLocNumber", "FStockLOCID.FName AS StockLocName", "FMaterialID2.FMasterId AS MaterialId", "FMaterialID2.FNumber AS MaterialNumber", "FMaterialID2.FName AS MaterialName", "FMaterialID2.FSpecification AS MaterialSpec", "FLOT.FNumber AS BatchNo", "FUnitID AS UnitId", "FUnitID.FNumber AS UnitNumber", "FUnitID.FName AS UnitName", "FMustQty AS Qty" };
        public PdaCloudSubPpbomModel(IServiceProvider serviceProvider, K3CloudInterface k3CloudInterface) : base(serviceProvider, k3CloudInterface) { }
        protected override string SourceFormId => "SUB_PPBOM";
        protected override string TargetFormId => "";
        protected override string RuleId => "";
        protected override string SourceFormOrgIdFieldKey => "FSupplyOrg";
        /// <summary>
        /// Both the bill number and FSubReqBillNO1 are listed as fields to filter on.
        /// </summary>
        public override List<string> FilterFieldKeys => new List<string> { "FBillNo", "FSubReqBillNO1" };

        public override List<Contract.PdaLookupOutput> GetLookupOutput(long tranId, DataTable table)
        {
            List<Contract.PdaLookupOutput> output = new();

            foreach (DataRow row in table.Rows)
            {
                var item = new Contract.PdaLookupOutput
                {
                    Key = $"{row["SourceBillId"]}",
                    Title = $"{row["SourceBillNo"]}",
                    SubTitle = $"{row["SubReqBillNo"]}-{row["ProductMaterialName"]}",
                };

                output.Add(item);
            }

            return output;
        }
    }
}
