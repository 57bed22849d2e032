/*
 * Configures a source-bill model that reads STK_TRANSFEROUT bills for the target form
 * STK_TRANSFERIN under the rule STK_TRANSFEROUT-STK_TRANSFERIN. Organisation and stock come from
 * the destination fields, so a row describes where the transferred goods are received.
 */
using System;
using System.Collections.Generic;
using Lanvirex.Application.Adapter.K3Cloud;

namespace Lanvirex.Application.Pda.Bill.Model.Basic.Cloud
{
    public class PdaCloudStkTransferOut_StkTransferInModel : PdaCloudSourceBillModel
    {
        /// <summary>
        /// OrgId is the receiving organisation, FStockInOrgID, the same field later given as the
        /// organisation key.
        /// </summary>
        public override List<string> HeadSelect { get; } = new List<string>
        {
            "FID AS SourceBillId",
            "FBillNo AS SourceBillNo",
            "FDate",
            "FStockInOrgID AS OrgId",
            "FStockInOrgID.FNumber AS OrgNumber",
            "FStockInOrgID.FName AS OrgName",
        };

        /// <summary>
        /// Entry id and sequence use the FSTKTRSOUTENTRY prefix, and StockId and StockLocId come
        /// from FDestStockID and FDestStockLocId, the destination warehouse and location.
        /// </summary>
        public override List<string> DetailSelect { get; } = new List<string>
        {
            "FID AS SourceBillId",
            "FSTKTRSOUTENTRY_FEntryID AS SourceBillEntryId",
            "FSTKTRSOUTENTRY_FSEQ AS SourceBillEntrySeq",
            "FBillNo AS SourceBillNo",
            "FDestStockID AS StockId",
            "FDestStockID.FNumber AS StockNumber",
            "FDestStockID.FName AS StockName",
            "FDestStockLocId AS StockLocId",
            "FDestStockLocId.FNumber AS StockLocNumber",
            "FDestStockLocId.FName AS StockLocName",
            "FMaterialID.FMasterId AS MaterialId",
            "FMaterialID.FNumber AS MaterialNumber",
            "FMaterialID.FName AS MaterialName",
            "FMaterialID.FSpecification AS MaterialSpec",
            "FLOT.FNumber AS BatchNo",
            "FUnitID AS UnitId",
            "FUnitID.FNumber AS UnitNumber",
            "FUnitID.FName AS UnitName",
            "_Qty_ AS Qty",
        };

        public PdaCloudStkTransferOut_StkTransferInModel(IServiceProvider serviceProvider,
            K3CloudInterface k3CloudInterface) : base(serviceProvider, k3CloudInterface)
        {
        }

        protected override string SourceFormId => "STK_TRANSFEROUT";
        protected override string TargetFormId => "STK_TRANSFERIN";
        protected override string RuleId => "STK_TRANSFEROUT-STK_TRANSFERIN";
        /// <summary>
        /// Must stay the field aliased to OrgId in HeadSelect so the organisation key and OrgId
        /// agree.
        /// </summary>
        protected override string SourceFormOrgIdFieldKey => "FStockInOrgID";

        /// <summary>
        /// Built fresh on each read, so edits to a returned list are not kept.
        /// </summary>
        public override List<string> FilterFieldKeys => ["FBillNo"];
    }
}
