/*
 * Describes the production material-list source bill (form "PRD_PPBOM") for the PDA layer. It
 * exposes aliased header and detail field lists, the organization field key and the filter fields
 * to the inherited source-bill model. It also turns header rows into lookup entries.
 */
using Mapster;
using Microsoft.Extensions.DependencyInjection;
using Lanvirex.Application.Adapter.K3Cloud;
using Lanvirex.Application.Pda.Contract;
using System;
using System.Collections.Generic;
using System.Data;

namespace Lanvirex.Application.Pda.Bill.Model.Basic.Cloud
{
    public class PdaCloudPrdPpbomModel : PdaCloudSourceBillModel
    {
        /// <summary>
        /// Each entry maps a form field to a column alias. GetLookupOutput reads SourceBillId,
        /// SourceBillNo, MoBillNo and ProductMaterialName by alias, so renaming any of these here
        /// breaks the lookup.
        /// </summary>
        public override List<string> HeadSelect { get; } = new()
        {
            "FID AS SourceBillId",
            "FBillNo AS SourceBillNo",
            "FMoBillNo AS MoBillNo",
            "FSupplyOrg AS OrgId",
            "FSupplyOrg.FNumber AS OrgNumber",
            "FSupplyOrg.FName AS OrgName",
            "FMaterialID AS ProductMaterialId",
            "FMaterialID.FNumber AS ProductMaterialNumber",
            "FMaterialID.FName AS ProductMaterialName",
        };

        /// <summary>
        /// Detail material and unit come from FMaterialID2 and FUnitID2, separate from the header
        /// product FMaterialID. MaterialId takes that material's FMasterId.
        /// </summary>
        public override List<string> DetailSelect { get; } = new()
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
            "FQty AS Qty",

        };
        public PdaCloudPrdPpbomModel(IServiceProvider serviceProvider, K3CloudInterface k3CloudInterface) : base(serviceProvider, k3CloudInterface)
        {

        }

        protected override string SourceFormId => "PRD_PPBOM";

        protected override string TargetFormId => "";

        protected override string RuleId => "";

        /// <summary>
        /// This is the same FSupplyOrg field that the header selects as OrgId.
        /// </summary>
        protected override string SourceFormOrgIdFieldKey => "FSupplyOrg";

        /// <summary>
        /// A new list is built on every read. It offers the bill number and the MO bill number as
        /// filter fields.
        /// </summary>
        public override List<string> FilterFieldKeys => new List<string>
        {
          "FBillNo","FMoBillNo"
        };

        /// <summary>
        /// Produces one entry per row, in table order; tranId is not used, and an empty table gives
        /// an empty list. Interpolation renders DBNull as empty text, so MO "MO01" with product
        /// "Gear" gives the subtitle "MO01-Gear", and a missing MO gives "-Gear".
        /// </summary>
        public override List<PdaLookupOutput> GetLookupOutput(long tranId, DataTable table)
        {
            List<PdaLookupOutput> output = new List<PdaLookupOutput>();
            foreach (DataRow row in table.Rows)
            {
                PdaLookupOutput lookupOutput = new PdaLookupOutput()
                {
                    Key = $"{row["SourceBillId"]}",
                    Title = $"{row["SourceBillNo"]}",
                    SubTitle = $"{row["MoBillNo"]}-{row["ProductMaterialName"]}",
                };
                output.Add(lookupOutput);
            }
            return output;
        }
    }
}
