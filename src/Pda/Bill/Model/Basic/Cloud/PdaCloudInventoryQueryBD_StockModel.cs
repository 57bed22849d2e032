/*
 * Two inventory-query lookups over K3Cloud base data, both limited to the organisation found in
 * the inventory query model's data, which a helper reads by ModelKey. The stock lookup aliases its
 * columns to StockId, StockNumber and StockName and keys its outputs by stock id. The material
 * lookup keys by material number. Each replaces all three parameter builders, adding an FUseOrgId
 * filter to the base pattern.
 */
using Lanvirex.Application.Adapter.K3Cloud;
using Lanvirex.Application.Pda.Bill;
using Lanvirex.Application.Pda.Bill.Model.Basic.Cloud.Interface;
using Lanvirex.Application.Pda.Contract;
using System;
using System.Collections.Generic;
using System.Data;

namespace Lanvirex.Application.Pda.Bill.Model.Basic.Cloud;

/// <summary>
/// Stock lookup for inventory queries; its outputs and id filter work on FStockId.
/// </summary>
public class PdaCloudInventoryQueryBD_StockModel : PdaCloudBasicLookupModel, IPdaInventoryQueryBasicLookupModel
{
    public PdaCloudInventoryQueryBD_StockModel(IServiceProvider serviceProvider, K3CloudInterface k3CloudInterface)
            : base(serviceProvider, k3CloudInterface)
    { }

    protected override string FormId => "BD_STOCK";

    /// <summary>
    /// Overrides the FormId default, so this model is found under its own key rather than BD_STOCK.
    /// </summary>
    public override string LookupKey => "InventoryQuery_BD_STOCK";

    /// <summary>
    /// Reads the StockId aliases instead of FID, so base GetBasicData compares against stock ids.
    /// </summary>
    public override List<PdaLookupOutput> GetLookupOutput(long tranId, DataTable table)
    {
        var list = new List<PdaLookupOutput>();
        foreach (DataRow row in table.Rows)
        {
            var item = new PdaLookupOutput
            {
                Key = $"{row["StockId"]}",
                Title = $"{row["StockNumber"]}",
                SubTitle = $"{row["StockName"]}"
            };
            list.Add(item);
        }

        return list;
    }
    protected override QueryBillParam CreateQueryBasicDataParam(long tranId, string keyword)
    {
        // If the helper finds no org, it returns "", and the query then filters FUseOrgId equal to
        // an empty string.
        var orgId = PdaCloudInventoryQueryHelper.GetScanHeadOrgId(tranId, ModelKey, ServiceProvider);
        // FUseOrgId has no group, while both Contains filters share group1: the base keyword query
        // plus the org limit.
        return new QueryBillParam
        {
            FormId = FormId,
            FieldKeys = new List<string>
                {
                    "FStockId AS StockId",
                    "FNumber AS StockNumber",
                    "FName AS StockName"
                },
            Filters = new List<QueryFilter>
                {
                    new QueryFilter("FUseOrgId", QueryType.Equals, orgId),
                    new QueryFilter("FNumber", QueryType.Contains, keyword, "group1"),
                    new QueryFilter("FName", QueryType.Contains, keyword, "group1")
                },
            Orders = new List<QueryOrder>() { new QueryOrder("FNumber") }
        };
    }

    protected override QueryBillParam CreateGetBasicDataParam(long tranId, string id)
    {
        var orgId = PdaCloudInventoryQueryHelper.GetScanHeadOrgId(tranId, ModelKey, ServiceProvider);
        // Only the part before the first underscore is used, so "100_5" filters FStockId = 100.
        // Base GetBasicData then finds no key equal to "100_5" and keeps every returned row.
        var ids = id.Split("_");
        return new QueryBillParam
        {
            FormId = FormId,
            FieldKeys = new List<string>
                {
                    "FStockId AS StockId",
                    "FNumber AS StockNumber",
                    "FName AS StockName"
                },
            Filters = new List<QueryFilter>
                {
                    new QueryFilter("FUseOrgId", QueryType.Equals, orgId),
                    new QueryFilter("FStockId", QueryType.Equals, ids[0])
                },
            Orders = new List<QueryOrder>() { new QueryOrder("FNumber") }
        };
    }

    protected override QueryBillParam CreateQueryCustomDataParam(long tranId, string filter)
    {
        var orgId = PdaCloudInventoryQueryHelper.GetScanHeadOrgId(tranId, ModelKey, ServiceProvider);
        // Exact FNumber match on the part before an underscore, so "S01_L02" gives S01. Unlike the
        // base, this builder doesn't start from the keyword query.
        var ids = filter.Split("_");
        return new QueryBillParam
        {
            FormId = FormId,
            FieldKeys = new List<string>
                {
                    "FStockId AS StockId",
                    "FNumber AS StockNumber",
                    "FName AS StockName"
                },
            Filters = new List<QueryFilter>
                {
                    new QueryFilter("FUseOrgId", QueryType.Equals, orgId),
                    new QueryFilter("FNumber", QueryType.Equals, ids[0])
                },
            Orders = new List<QueryOrder>() { new QueryOrder("FNumber") }
        };
    }

    /// <summary>
    /// Every builder reads it to find the inventory query model's data, so it has to be set before
    /// any query.
    /// </summary>
    public string ModelKey { get; set; }
}

/// <summary>
/// Material lookup for inventory queries under its own LookupKey; FMATERIALID is aliased to FID.
/// </summary>
public class ProjPdaCloudInventoryQueryBD_MATERIALModel : PdaCloudBasicLookupModel, IPdaInventoryQueryBasicLookupModel
{
    public ProjPdaCloudInventoryQueryBD_MATERIALModel(IServiceProvider serviceProvider, K3CloudInterface k3CloudInterface)
            : base(serviceProvider, k3CloudInterface)
    { }

    protected override string FormId => "BD_MATERIAL";

    public override string LookupKey => "ProjInventoryQuery_BD_MATERIAL";

    /// <summary>
    /// Keys on FNumber rather than FID, so selections carry material numbers.
    /// </summary>
    public override List<PdaLookupOutput> GetLookupOutput(long tranId, DataTable table)
    {
        var list = new List<PdaLookupOutput>();
        foreach (DataRow row in table.Rows)
        {
            var item = new PdaLookupOutput
            {
                Key = $"{row["FNumber"]}",
                Title = $"{row["FNumber"]} {row["FNumber"]}",
                SubTitle = $"{row["FName"]} {row["FName"]}"
            };
            list.Add(item);
        }

        return list;
    }
    protected override QueryBillParam CreateQueryBasicDataParam(long tranId, string keyword)
    {
        // Same org limit and grouped keyword filters as the stock lookup, on material columns.
        var orgId = ProjPdaCloudInventoryQueryHelper.GetScanHeadOrgId(tranId, ModelKey, ServiceProvider);
        return new QueryBillParam
        {
            FormId = FormId,
            FieldKeys = new List<string>
                {
                    "FMATERIALID AS FID",
                    "FNumber AS FNumber",
                    "FName AS FName"
                },
            Filters = new List<QueryFilter>
                {
                    new QueryFilter("FUseOrgId", QueryType.Equals, orgId),
                    new QueryFilter("FNumber", QueryType.Contains, keyword, "group1"),
                    new QueryFilter("FName", QueryType.Contains, keyword, "group1")
                },
            Orders = new List<QueryOrder>() { new QueryOrder("FNumber") }
        };
    }

    /// <summary>
    /// The id here is a material number, matching the Key from GetLookupOutput, so it filters
    /// FNumber exactly and GetBasicData can narrow the table to it.
    /// </summary>
    protected override QueryBillParam CreateGetBasicDataParam(long tranId, string id)
    {
        var orgId = ProjPdaCloudInventoryQueryHelper.GetScanHeadOrgId(tranId, ModelKey, ServiceProvider);
        return new QueryBillParam
        {
            FormId = FormId,
            FieldKeys = new List<string>
                {
                    "FMATERIALID AS FID",
                    "FNumber AS FNumber",
                    "FName AS FName"
                },
            Filters = new List<QueryFilter>
                {
                    new QueryFilter("FUseOrgId", QueryType.Equals, orgId),
                    new QueryFilter("FNumber", QueryType.Equals, id)
                },
            Orders = new List<QueryOrder>() { new QueryOrder("FNumber") }
        };
    }

    protected override QueryBillParam CreateQueryCustomDataParam(long tranId, string filter)
    {
        var orgId = ProjPdaCloudInventoryQueryHelper.GetScanHeadOrgId(tranId, ModelKey, ServiceProvider);
        // Keeps only the text before the first underscore, so "M01_X" filters FNumber = M01.
        var ids = filter.Split("_");
        return new QueryBillParam
        {
            FormId = FormId,
            FieldKeys = new List<string>
                {
                    "FMATERIALID AS FID",
                    "FNumber AS FNumber",
                    "FName AS FName"
                },
            Filters = new List<QueryFilter>
                {
                    new QueryFilter("FUseOrgId", QueryType.Equals, orgId),
                    new QueryFilter("FNumber", QueryType.Equals, ids[0])
                },
            Orders = new List<QueryOrder>() { new QueryOrder("FNumber") }
        };
    }

    /// <summary>
    /// Each builder passes it to the helper as the key of the inventory query model's data.
    /// </summary>
    public string ModelKey { get; set; }
}
