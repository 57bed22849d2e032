/*
 * Configures a source-bill model that reads STK_OutStockApply bills for the target form
 * STK_MisDelivery under the rule STK_OutStockApplyToSTK_MisDelivery. Header and entry fields are
 * renamed to the shared aliases, and the header carries the customer rather than a supplier.
 */
using System;
using System.Collections.Generic;
using Lanvirex.Application.Adapter.K3Cloud;

namespace Lanvirex.Application.Pda.Bill.Model.Basic.Cloud
{
    public class PdaCloudStkOutStockApply_StkMisDeliveryModel : PdaCloudSourceBillModel
    {
        public override List<string> HeadSelect { get; } = new List<string>
        {
            "FID AS SourceBillId",
            "FBillNo AS SourceBillNo",
            "FDate",
            "FCustId AS CustomerId",
            "FCustId.FNumber AS CustomerNumber",
            "FCustId.FName AS CustomerName",
            "FStockOrgIdEntry AS OrgId",
            "FStockOrgIdEntry.FNumber AS OrgNumber",
            "FStockOrgIdEntry.FName AS OrgName",
        };
        
        /// <summary>
        /// No warehouse or location columns are selected here, so these rows carry no StockId or
        /// StockLocId, unlike the other models in this folder; entry keys use the FEntity prefix.
        /// </summary>
        public override List<string> DetailSelect { get; } = new List<string>
        {
            "FID AS SourceBillId",
            "FEntity_FEntryID AS SourceBillEntryId",
            "FEntity_FSEQ AS SourceBillEntrySeq",
            "FBillNo AS SourceBillNo",
            "FMaterialId.FMasterId AS MaterialId",
            "FMaterialId.FNumber AS MaterialNumber",
            "FMaterialId.FName AS MaterialName",
            "FMaterialId.FSpecification AS MaterialSpec",
            "FLot.FNumber AS BatchNo",
            "FUnitID AS UnitId",
            "FUnitID.FNumber AS UnitNumber",
            "FUnitID.FName AS UnitName",
            "_Qty_ AS Qty",
        };

        public PdaCloudStkOutStockApply_StkMisDeliveryModel(IServiceProvider serviceProvider,
            K3CloudInterface k3CloudInterface) : base(serviceProvider, k3CloudInterface)
        {
        }

        protected override string SourceFormId => "STK_OutStockApply";
        protected override string TargetFormId => "STK_MisDelivery";
        protected override string RuleId => "STK_OutStockApplyToSTK_MisDelivery";
        /// <summary>
        /// Matches the field aliased to OrgId in HeadSelect, FStockOrgIdEntry, so the organisation
        /// key and the returned OrgId agree.
        /// </summary>
        protected override string SourceFormOrgIdFieldKey => "FStockOrgIdEntry";
    }
}
