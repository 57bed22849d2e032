/*
 * Configures a source-bill model that reads STK_TRANSFERAPPLY bills for the target form
 * STK_TransferDirect under the rule StkTransferApply-StkTransferDirect. The receiving side leads:
 * OrgId, the organisation key and the detail warehouse and location all come from the inbound
 * fields, while the sending organisation is kept apart as OutOrgId.
 */
using System;
using System.Collections.Generic;
using Lanvirex.Application.Adapter.K3Cloud;

namespace Lanvirex.Application.Pda.Bill.Model.Basic.Cloud
{
    public class PdaCloudStkTransferApply_StkTransferDirectModel : PdaCloudSourceBillModel
    {
        /// <summary>
        /// OrgId is read from FStockOrgInId and the sending organisation FStockOrgId goes to
        /// OutOrgId, so callers reading OrgId get the receiving organisation.
        /// </summary>
        public override List<string> HeadSelect { get; } = new List<string>
        {
            "FID AS SourceBillId",
            "FBillNo AS SourceBillNo",
            "FDate",
            "FStockOrgInId AS OrgId",
            "FStockOrgInId.FNumber AS OrgNumber",
            "FStockOrgInId.FName AS OrgName",
            "FStockOrgId AS OutOrgId",
            "FStockOrgId.FNumber AS OutOrgNumber",
            "FStockOrgId.FName AS OutOrgName",
        };
        
        /// <summary>
        /// StockId and StockLocId come from the inbound keys FStockInId and FStockLocInId, so rows
        /// show where goods arrive rather than where they leave.
        /// </summary>
        public override List<string> DetailSelect { get; } = new List<string>
        {
            "FID AS SourceBillId",
            "FEntity_FEntryID AS SourceBillEntryId",
            "FEntity_FSEQ AS SourceBillEntrySeq",
            "FBillNo AS SourceBillNo",
            "FStockInId AS StockId",
            "FStockInId.FNumber AS StockNumber",
            "FStockInId.FName AS StockName",
            "FStockLocInId AS StockLocId",
            "FStockLocInId.FNumber AS StockLocNumber",
            "FStockLocInId.FName AS StockLocName",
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

        public PdaCloudStkTransferApply_StkTransferDirectModel(IServiceProvider serviceProvider,
            K3CloudInterface k3CloudInterface) : base(serviceProvider, k3CloudInterface)
        {
        }

        protected override string SourceFormId => "STK_TRANSFERAPPLY";
        protected override string TargetFormId => "STK_TransferDirect";
        protected override string RuleId => "StkTransferApply-StkTransferDirect";
        /// <summary>
        /// Points at the inbound organisation, the same field aliased to OrgId above.
        /// </summary>
        protected override string SourceFormOrgIdFieldKey => "FStockOrgInId";

        /// <summary>
        /// Expression-bodied, so each read builds a new one-item list; changes to a returned list
        /// are not kept.
        /// </summary>
        public override List<string> FilterFieldKeys => ["FBillNo"];
    }
}
