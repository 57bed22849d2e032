/*
 * Builds SQL over subcontract bills and their entry lines for the link to destination key 5.
 * HeadSelect, DetailSelect and the Form join text feed the inherited GetHeadSqlString and
 * GetDetailSqlString. Each query method appends a condition on ICSubContract after AND and hands
 * the text to ErpInterface.QueryData. Searches match only the subcontract's own FBillNo, and user
 * text is embedded with single quotes doubled. Where and GetLookupOutput are not overridden here,
 * so the base class versions apply.
 */
using System.Data;
using Lanvirex.Application.Pda.Contract;

namespace Lanvirex.Application.Pda.Bill.Model.Basic.Wise;

public class PdaWise1007105_5Model : PdaWiseSourceBillModel
{
    public override List<string> HeadSelect { get; } = new List<string>
    {
        "ICSubContract.FInterID AS SourceBillId",
        "ICSubContract.FClassTypeID AS SourceBillKey",
        "ICSubContract.FStatus AS FStatus",
        "ICSubContract.FBillNo AS SourceBillNo",
        "ICSubContract.FDate AS FDate",
        "t_Supplier.FItemId AS SupplierId",
        "t_Supplier.FNumber AS SupplierNumber",
        "t_Supplier.FName AS SupplierName"
    };

    /// <summary>
    /// There is one row per entry line. Qty is FAuxQty minus FAuxStockQty: for example, 50 and 20
    /// give 30.
    /// </summary>
    public override List<string> DetailSelect { get; } = new List<string>
    {
        "ICSubContract.FInterID AS SourceBillId",
        "ICSubContract.FClassTypeID AS SourceBillKey",
        "ICSubContractEntry.FDetailId AS SourceBillEntryId",
        "ICSubContract.FBillNo AS SourceBillNo",
        "ICSubContract.FDate AS Fdate",
        "t_ICItem.FItemID AS MaterialId",
        "t_ICItem.FNumber AS MaterialNumber",
        "t_ICItem.FName AS MaterialName",
        "t_ICItem.FModel AS MaterialSpec",
        "ICSubContractEntry.FAuxQty - ICSubContractEntry.FAuxStockQty AS Qty",
        "t_Measureunit.FItemId AS UnitId",
        "t_Measureunit.FNumber AS UnitNumber",
        "t_Measureunit.FName AS UnitName"
    };

    /// <summary>
    /// Every join is LEFT, so a header with no entry still gives a row whose entry, item and unit
    /// columns are NULL. The t_Measureunit join that feeds UnitId, UnitNumber and UnitName has no
    /// nonzero guard.
    /// </summary>
    protected override string Form { get; } = @"
ICSubContract  LEFT JOIN ICSubContractEntry  ON ICSubContract.FInterID=ICSubContractEntry.FInterID
 LEFT  JOIN t_Supplier  ON ICSubContract.FSupplyID=t_Supplier.FItemID AND t_Supplier.FItemID<>0
 LEFT  JOIN v_BASE_ExRateType  ON ICSubContract.FExchangeRateType=v_BASE_ExRateType.FID
 LEFT  JOIN t_SubMessage t_SubMessage1 ON ICSubContract.FInvStyle=t_SubMessage1.FInterID AND t_SubMessage1.FInterID<>0
 LEFT  JOIN t_Settle  ON ICSubContract.FSettleStyle=t_Settle.FItemID AND t_Settle.FItemID<>0
 LEFT  JOIN t_Currency  ON ICSubContract.FCurrencyID=t_Currency.FCurrencyID AND t_Currency.FCurrencyID<>0
 LEFT  JOIN t_Department  ON ICSubContract.FDepartment=t_Department.FItemID AND t_Department.FItemID<>0
 LEFT  JOIN t_Emp  ON ICSubContract.FEmployee=t_Emp.FItemID AND t_Emp.FItemID<>0
 LEFT  JOIN t_Emp t_Emp1 ON ICSubContract.FMangerID=t_Emp1.FItemID AND t_Emp1.FItemID<>0
 LEFT  JOIN t_User t_User1 ON ICSubContract.FCheckerID=t_User1.FUserID AND t_User1.FUserID<>0
 LEFT  JOIN t_User  ON ICSubContract.FBillerID=t_User.FUserID AND t_User.FUserID<>0
 LEFT  JOIN t_SonCompany  ON ICSubContract.FRelateBrID=t_SonCompany.FItemID AND t_SonCompany.FItemID<>0
 LEFT  JOIN t_SonCompany t_SonCompany1 ON ICSubContract.FBrID=t_SonCompany1.FItemID AND t_SonCompany1.FItemID<>0
 LEFT  JOIN t_User t_User2 ON ICSubContract.FCloserID=t_User2.FUserID AND t_User2.FUserID<>0
 LEFT  JOIN t_SubMessage t_SubMessage3 ON ICSubContract.FDeliveryPlace=t_SubMessage3.FInterID AND t_SubMessage3.FInterID<>0
 LEFT  JOIN v_ICPlanCategoryEntry  ON ICSubContract.FPlanCategory=v_ICPlanCategoryEntry.FID
 LEFT  JOIN v_StoImapping  ON ICSubContractEntry.FMapID=v_StoImapping.FID
 LEFT  JOIN v_SToIMappingGrp  ON ICSubContractEntry.FMapID=v_SToIMappingGrp.FID
 LEFT  JOIN t_ICItem  ON ICSubContractEntry.FItemID=t_ICItem.FItemID AND t_ICItem.FItemID<>0
 LEFT  JOIN t_ICItem t_ICItem1 ON ICSubContractEntry.FItemID=t_ICItem1.FItemID
 LEFT  JOIN t_ICItem t_ICItem2 ON ICSubContractEntry.FItemID=t_ICItem2.FItemID
 LEFT  JOIN t_AuxItem  ON ICSubContractEntry.FAuxPropID=t_AuxItem.FItemID AND t_AuxItem.FItemID<>0
 LEFT  JOIN t_Item t_ICItem_BUoMName ON t_ICItem.FUnitID=t_ICItem_BUoMName.FItemID AND t_ICItem_BUoMName.FItemID<>0
 LEFT  JOIN t_Measureunit  ON ICSubContractEntry.FUnitID=t_Measureunit.FItemID
 LEFT  JOIN t_MeasureUnit t_ICItem_FAuxUnit ON t_ICItem.FSecUnitID=t_ICItem_FAuxUnit.FItemID AND t_ICItem_FAuxUnit.FItemID<>0
 LEFT  JOIN t_SubMessage t_SubMessage2 ON ICSubContractEntry.FBOMCategory=t_SubMessage2.FInterID AND t_SubMessage2.FInterID<>0
 LEFT  JOIN vw_BOMList  ON ICSubContractEntry.FBOMInterID=vw_BOMList.FID
 LEFT  JOIN ICClassType  ON ABS(ICSubContractEntry.FClassTypeID_SRC)=ABS(ICClassType.FID) AND ICClassType.FID<>0
 LEFT  JOIN t_SubMessage t_PlanMode ON ICSubContractEntry.FPlanMode=t_PlanMode.FInterID AND t_PlanMode.FInterID<>0
 LEFT  JOIN t_User t_User3 ON ICSubContractEntry.FSupConfirmor=t_User3.FUserID AND t_User3.FUserID<>0
 LEFT  JOIN t_SubMessage t_CheckMethod ON ICSubContractEntry.FCheckMethod=t_CheckMethod.FInterID AND t_CheckMethod.FInterID<>0
";

    /// <summary>
    /// SourceKey is compared as text to the SourceBillKey column, which is
    /// ICSubContract.FClassTypeID. LookupKey combines SourceKey with DestKey 5.
    /// </summary>
    public override PdaBillLink BillLink { get; } = new PdaBillLink
    {
        SourceKey = "1007105",
        SourceTitle = "",
        DestKey = "5",
        DestTitle = "",
        Rob = 1
    };

    public PdaWise1007105_5Model(IServiceProvider serviceProvider) : base(serviceProvider)
    {
    }
    
    public override DataTable QuerySourceHead(long tranId, string billNo)
    {
        // A null billNo gives the pattern '%%', which matches any non-null FBillNo.
        var sql = GetHeadSqlString(tranId) + " AND ICSubContract.FBillNo LIKE '%" + billNo?.Replace("'", "''") + "%'";
        // The outer SELECT can filter on the alias SourceBillKey, which a WHERE in the same SELECT
        // cannot. It also keeps ORDER BY outside the derived table, as SQL Server requires.
        sql = $"SELECT * FROM ({sql}) nt WHERE SourceBillKey='{BillLink.SourceKey}' ORDER BY {OrderBy}";
        return ErpInterface.QueryData(sql);
    }

    public override DataTable GetSourceHeadForId(long tranId, string id)
    {
        // Looks up by internal id, quoted as a string, and returns rows unsorted without the
        // SourceBillKey wrapper.
        var sql = GetHeadSqlString(tranId) + " AND ICSubContract.FInterId = '" + id?.Replace("'", "''") + "'";
        return ErpInterface.QueryData(sql);
    }

    public override DataTable GetSourceHeadForBillNo(long tranId, string billNo)
    {
        // Requires an exact FBillNo match, while QuerySourceHead accepts any substring.
        var sql = GetHeadSqlString(tranId) + " AND ICSubContract.FBillNo = '" + billNo?.Replace("'", "''") + "'";
        sql = $"SELECT * FROM ({sql}) nt WHERE SourceBillKey='{BillLink.SourceKey}' ORDER BY {OrderBy}";
        return ErpInterface.QueryData(sql);
    }

    public override DataTable GetSourceDetailForIds(long tranId, List<string> ids)
    {
        // An empty list becomes IN ('0') so the SQL stays valid; with no nonzero guard on
        // ICSubContract, only a bill whose FInterID is 0 could match. A null list throws on
        // ids.Count.
        var sql = GetDetailSqlString(tranId) + " AND ICSubContract.FInterId IN (" + (ids.Count == 0 ? "'0'" : string.Join(",", ids.Select(u => "'" + u?.Replace("'", "''") + "'"))) + ")";
        return ErpInterface.QueryData(sql);
    }
    /// <summary>
    /// Joins the BillLink source and destination keys with an underscore.
    /// </summary>
    public override string LookupKey => "1007105_5";

} 
