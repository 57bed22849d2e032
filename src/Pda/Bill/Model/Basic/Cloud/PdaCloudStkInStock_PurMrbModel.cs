/*
 * Configures a source-bill model that reads STK_InStock bills and pairs them with the target form
 * PUR_MRB and the conversion rule STK_InStock-PUR_MRB. The two select lists rename header and
 * entry fields of the source form to common aliases such as SourceBillId, OrgId and Qty, the same
 * aliases the sibling models in this folder use, and the organisation key names the field that
 * HeadSelect exposes as OrgId.
 */
using System;
using System.Collections.Generic;
using Lanvirex.Application.Adapter.K3Cloud;

namespace Lanvirex.Application.Pda.Bill.Model.Basic.Cloud
{
    public class PdaCloudStkInStock_PurMrbModel : PdaCloudSourceBillModel
    {
        /// <summary>
        /// Built once per instance by the initializer; dotted keys such as FSupplierId.FNumber pull
        /// the referenced supplier's number and name next to its id.
        /// </summary>
        public override List<string> HeadSelect { get; } = new List<string>
        {
            "FID AS SourceBillId",
            "FBillNo AS SourceBillNo",
            "FDate",
            "FSupplierId AS SupplierId",
            "FSupplierId.FNumber AS SupplierNumber",
            "FSupplierId.FName AS SupplierName",
            "FStockOrgId AS OrgId",
            "FStockOrgId.FNumber AS OrgNumber",
            "FStockOrgId.FName AS OrgName",
        };
        
        /// <summary>
        /// Entry id and sequence come from the FInStockEntry-prefixed keys, so each row stands for
        /// one entry line of a bill; warehouse and location fill StockId and StockLocId.
        /// </summary>
        public override List<string> DetailSelect { get; } = new List<string>
        {
            "FID AS SourceBillId",
            "FInStockEntry_FEntryID AS SourceBillEntryId",
            "FInStockEntry_FSeq AS SourceBillEntrySeq",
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
            "FLot.FNumber AS BatchNo",
            "FUnitID AS UnitId",
            "FUnitID.FNumber AS UnitNumber",
            "FUnitID.FName AS UnitName",
            "_Qty_ AS Qty",
        };

        public PdaCloudStkInStock_PurMrbModel(IServiceProvider serviceProvider,
            K3CloudInterface k3CloudInterface) : base(serviceProvider, k3CloudInterface)
        {
        }

        protected override string SourceFormId => "STK_InStock";
        protected override string TargetFormId => "PUR_MRB";
        protected override string RuleId => "STK_InStock-PUR_MRB";
        /// <summary>
        /// Names the same field that HeadSelect aliases to OrgId, so both point to one
        /// organisation.
        /// </summary>
        protected override string SourceFormOrgIdFieldKey => "FStockOrgId";
    }
}
