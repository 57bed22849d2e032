/*
 * Configures a source-bill model that reads STK_TRANSFERAPPLY bills for the target form
 * STK_TRANSFEROUT under the rule STK_TRANSFERAPPLY-STK_TRANSFEROUT. It reads the same source form
 * as the direct-transfer model but takes the organisation and stock fields without the In suffix,
 * and its header has no second organisation.
 */
using System;
using System.Collections.Generic;
using Lanvirex.Application.Adapter.K3Cloud;

namespace Lanvirex.Application.Pda.Bill.Model.Basic.Cloud
{
    public class PdaCloudStkTransferApply_StkTransferOutModel : PdaCloudSourceBillModel
    {
        public override List<string> HeadSelect { get; } = new List<string>
        {
            "FID AS SourceBillId",
            "FBillNo AS SourceBillNo",
            "FDate",
            "FStockOrgId AS OrgId",
            "FStockOrgId.FNumber AS OrgNumber",
            "FStockOrgId.FName AS OrgName",
        };

        /// <summary>
        /// StockId and StockLocId come from FStockId and FStockLocId, not from the inbound keys the
        /// direct-transfer model uses for the same source form.
        /// </summary>
        public override List<string> DetailSelect { get; } = new List<string>
        {
            "FID AS SourceBillId",
            "FEntity_FEntryID AS SourceBillEntryId",
            "FEntity_FSEQ AS SourceBillEntrySeq",
            "FBillNo AS SourceBillNo",
            "FStockId AS StockId",
            "FStockId.FNumber AS StockNumber",
            "FStockId.FName AS StockName",
            "FStockLocId AS StockLocId",
            "FStockLocId.FNumber AS StockLocNumber",
            "FStockLocId.FName AS StockLocName",
            "FMATERIALID.FMasterId AS MaterialId",
            "FMATERIALID.FNumber AS MaterialNumber",
            "FMATERIALID.FName AS MaterialName",
            "FMATERIALID.FSpecification AS MaterialSpec",
            "FLot.FNumber AS BatchNo",
            "FUNITID AS UnitId",
            "FUNITID.FNumber AS UnitNumber",
            "FUNITID.FName AS UnitName",
            "_Qty_ AS Qty",
        };

        public PdaCloudStkTransferApply_StkTransferOutModel(IServiceProvider serviceProvider,
            K3CloudInterface k3CloudInterface) : base(serviceProvider, k3CloudInterface)
        {
        }

        protected override string SourceFormId => "STK_TRANSFERAPPLY";
        protected override string TargetFormId => "STK_TRANSFEROUT";
        protected override string RuleId => "STK_TRANSFERAPPLY-STK_TRANSFEROUT";
        /// <summary>
        /// Same field that HeadSelect aliases to OrgId, keeping the organisation key and OrgId in
        /// step.
        /// </summary>
        protected override string SourceFormOrgIdFieldKey => "FStockOrgId";

        /// <summary>
        /// A new list is built on every read, so a caller that edits the returned list does not
        /// change later reads.
        /// </summary>
        public override List<string> FilterFieldKeys => ["FBillNo"];
    }
}
