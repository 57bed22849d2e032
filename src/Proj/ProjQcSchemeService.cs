/*
 * Serves two HTTP endpoints for first-article quality inspection of a production order. The get
 * endpoint asks the K3Cloud client for the approved inspection scheme rows of one material. It
 * rejects an empty or multi-scheme result, stamps every row with one newly generated number and
 * the caller's order number, and returns the rows with CheckQty set to zero. The save endpoint
 * checks each submitted row's CheckQty against its comparison symbol, which gives one pass/fail
 * result. Within one database context it then upserts the order's scheme header with that status
 * and inserts every row as an entry. Rows from get carry every field save reads, so a client can
 * fill CheckQty and send them back.
 */
using Admin.NET.Core;
using Furion;
using Furion.DynamicApiController;
using Furion.FriendlyException;
using Mapster;
using Microsoft.AspNetCore.Mvc;
using Lanvirex.Application.Adapter.K3Cloud;
using Lanvirex.Core.Entity;
using SqlSugar;
using Yitter.IdGenerator;
using System.Linq.Expressions;

namespace Lanvirex.Application.Proj;

[ApiDescriptionSettings("默认业务分组", Name = "ProjQcScheme", Order = 100)]
public class ProjQcSchemeService : IDynamicApiController, ITransient, IPrivateDependency
{
    protected IServiceProvider ServiceProvider { get; set; }

    public ProjQcSchemeService(IServiceProvider serviceProvider)
    {
        ServiceProvider = serviceProvider;
    }

    [HttpPost("get")]
    public async Task<List<ProjQcSchemeInfo>> GetQcScheme(GetQcSchemeInput input)
    {
        // Resolved from the injected provider on every call instead of held as a field.
        var k3CloudInterface = Furion.App.GetService<K3CloudInterface>(ServiceProvider);

        // Each "X AS Y" key sets the column name the mapping below reads, such as FStage or
        // DetailMaterialName. The query is limited to rows for the given material number with
        // FDocumentStatus "C". Rows are sorted by the inspection item's stage and then by item
        // number, and the returned list keeps that order.
        var data = await k3CloudInterface.GetK3CloudClient().QueryBillData(
            new QueryBillParam()
            {
                FormId = "QM_QCScheme",
                FieldKeys = new List<string>()
                {
                    "FNumber",
                    "FInspectItemId",
                    "FInspectItemId.FNumber AS FInspectItemIdNumber",
                    "FInspectItemId.FName AS FInspectItemIdName",
                    "FInspectMethodId",
                    "FInspectMethodId.FNumber AS FInspectMethodIdNumber",
                    "FInspectMethodId.FName AS FInspectMethodIdName",
                    "FQualityStdId",
                    "FQualityStdId.FNumber AS FQualityStdIdNumber",
                    "FQualityStdId.FName AS FQualityStdIdName",
                    "FInspectInstrumentId",
                    "FInspectInstrumentId.FNumber AS FInspectInstrumentIdNumber",
                    "FInspectInstrumentId.FName AS FInspectInstrumentIdName",
                    "FUpLimitQ",
                    "FDownLimitQ",
                    "FMaterialId",
                    "FMaterialId.FNumber AS FMaterialIdNumber",
                    "FMaterialId.FName AS FMaterialIdName",
                    "FCompareSymbol",
                    "FTargetValQ",
                    "FInspectItemId.F_asdf_Integer_qtr AS FStage",
                    "F_asdf_Base_qtr AS DetailMaterialId",
                    "F_asdf_Base_qtr.FNumber AS DetailMaterialNumber",
                    "F_asdf_Base_qtr.FName AS DetailMaterialName",
                    "F_asdf_BaseProperty_83g AS DetailMaterialSpec",
                },
                Filters = new List<QueryFilter>()
                {
                    new QueryFilter()
                    {
                        FieldKey = "FMaterialId.FNumber",
                        Op = QueryType.Equals,
                        Value = input.MaterialNumber
                    },
                    new QueryFilter()
                    {
                        FieldKey = "FDocumentStatus",
                        Op = QueryType.Equals,
                        Value = "C"
                    },
                },
                Orders = new List<QueryOrder>()
                {
                    new QueryOrder("FInspectItemId.F_asdf_Integer_qtr", QueryOrderType.Asc),
                    new QueryOrder("FInspectItemId.FNumber", QueryOrderType.Asc)
                }
            }
        );

        // No scheme is treated as an error here, not as an empty result.
        if (data.Count <= 0)
        {
            throw Oops.Bah("没有质检方案");
        }

        // There is one row per inspection item, and every row must carry the same scheme FNumber.
        // For example, rows from schemes S1 and S2 for one material give two distinct values and
        // raise this error.
        if (data.Select(r => r["FNumber"]).Distinct().Count() > 1)
        {
            throw Oops.Bah("同一物料不能有多个质检方案");
        }


        var sysCodeRuleService = Furion.App.GetService<SysCodeRuleService>(ServiceProvider);
        // One number is generated per request and shared as BillNo by every row. Save later echoes
        // the first row's BillNo in its success message.
        var brand = await sysCodeRuleService.GenerateNoAsync("ProjQcSchemaEntryNumber", new ProjQcSchemaEntry() { CreateTime = DateTime.Now });
        var infos = new List<ProjQcSchemeInfo>();
        // Text fields that come back null become "". Convert.ToDecimal and Convert.ToInt32 turn a
        // null value into 0, so a missing limit, target or stage reads as zero.
        data.ForEach(r =>
        {
            infos.Add(new ProjQcSchemeInfo()
            {
                BillNo = brand,
                InspectItemId = r["FInspectItemId"]?.ToString() ?? "",
                InspectItemNumber = r["FInspectItemIdNumber"]?.ToString() ?? "",
                InspectItemName = r["FInspectItemIdName"]?.ToString() ?? "",

                InspectMethodId = r["FInspectMethodId"]?.ToString() ?? "",
                InspectMethodNumber = r["FInspectMethodIdNumber"]?.ToString() ?? "",
                InspectMethodName = r["FInspectMethodIdName"]?.ToString() ?? "",

                QualityStdId = r["FQualityStdId"]?.ToString() ?? "",
                QualityStdNumber = r["FQualityStdIdNumber"]?.ToString() ?? "",
                QualityStdName = r["FQualityStdIdName"]?.ToString() ?? "",

                InspectInstrumentId = r["FInspectInstrumentId"]?.ToString() ?? "",
                InspectInstrumentNumber = r["FInspectInstrumentIdNumber"]?.ToString() ?? "",
                InspectInstrumentName = r["FInspectInstrumentIdName"]?.ToString() ?? "",

                MaterialId = r["FMaterialId"]?.ToString() ?? "",
                MaterialNumber = r["FMaterialIdNumber"]?.ToString() ?? "",
                MaterialName = r["FMaterialIdName"]?.ToString() ?? "",

                DetailMaterialId = r["DetailMaterialId"]?.ToString() ?? "",
                DetailMaterialNumber = r["DetailMaterialNumber"]?.ToString() ?? "",
                DetailMaterialName = r["DetailMaterialName"]?.ToString() ?? "",

                DetailMaterialSpec = r["DetailMaterialSpec"]?.ToString() ?? "",

                UpLimitQ = Convert.ToDecimal(r["FUpLimitQ"]),
                DownLimitQ = Convert.ToDecimal(r["FDownLimitQ"]),

                CheckQty = 0,
                CompareSymbol = r["FCompareSymbol"]?.ToString() ?? "",
                TargetValQ = Convert.ToDecimal(r["FTargetValQ"]),

                MoBillNo = input.MoBillNo,
                Stage = Convert.ToInt32(r["FStage"])
            });
        });

        // Distinct depends on whatever equality ProjQcSchemeInfo defines.
        return infos.Distinct().ToList();
    }

    [HttpPost("save")]
    public async Task<object> SaveQcScheme(SaveQcSchemeInput input)
    {
        // Nothing is written when no rows are sent.
        if (input.Infos.Count == 0)
        {
            throw Oops.Bah("没有质检数据");
        }

        // The result starts as a pass. The first failing row sets it to false, and the check at
        // the top of the loop then stops the loop. Rows after a failure are never evaluated, so an
        // unknown symbol placed after a failing row does not throw.
        var isOk = true;

        foreach (var info in input.Infos)
        {
            if (!isOk) break;

            // Each symbol sets the condition CheckQty must meet: "1" equal to target, "2" greater
            // than target, "3" at least target, "4" less than target, "5" at most target, "6" not
            // equal to target, "7" within DownLimitQ..UpLimitQ inclusive. For example, symbol "7"
            // with limits 9.5 and 10.5 fails for CheckQty 10.6 and passes for 10.5.
            switch (info.CompareSymbol)
            {
                case "1":
                {
                    if (info.CheckQty != info.TargetValQ) isOk = false;
                    break;
                }
                case "2":
                {
                    if (info.CheckQty <= info.TargetValQ) isOk = false;
                    break;
                }
                case "3":
                {
                    if (info.CheckQty < info.TargetValQ) isOk = false;
                    break;
                }
                case "4":
                {
                    if (info.CheckQty >= info.TargetValQ) isOk = false;
                    break;
                }
                case "5":
                {
                    if (info.CheckQty > info.TargetValQ) isOk = false;
                    break;
                }
                case "6":
                {
                    if (info.CheckQty == info.TargetValQ) isOk = false;
                    break;
                }
                case "7":
                {
                    if (info.CheckQty < info.DownLimitQ || info.CheckQty > info.UpLimitQ) isOk = false;
                    break;
                }
                // An unrecognised symbol aborts the request before any database write.
                default: throw new ArgumentOutOfRangeException();
            }
        }

        var repo = Furion.App.GetService<SqlSugarRepository<ProjQcSchema>>(ServiceProvider);
        // The header and entry writes below share this context. Commit is reached only after both
        // have been written.
        using var tran = repo.RootContext.CreateContext( repo.Context.Ado.IsNoTran() );
        
        // Each MoBillNo has one header. On a repeated save, the header's status is overwritten
        // with the latest result.
        var schema = await repo.AsQueryable().FirstAsync(r => r.MoBillNo == input.MoBillNo);
        if (schema == null)
        {
            // The same generated id serves as Id, Number and Name of the new header.
            var newId = YitIdHelper.NextId();
            var newSchema = new ProjQcSchema()
            {
                Id = newId,
                Number = newId.ToString() ?? "",
                Name = newId.ToString() ?? "",
                MoBillNo = input.MoBillNo,
                Status = isOk ? ProjQcSchemaStatus.Yes : ProjQcSchemaStatus.No
            };
            schema = newSchema;

            await repo.InsertAsync(schema);
        }
        else
        {
            schema.Status = isOk ? ProjQcSchemaStatus.Yes : ProjQcSchemaStatus.No;
            await repo.UpdateAsync(schema);
        }
        
        // Entries are only ever inserted, never replaced. Each save of the same order appends a
        // full new set under the same header.
        var entries = new List<ProjQcSchemaEntry>();
        foreach (var info in input.Infos)
        {
            // The adapted entry is linked to the header and marked with the overall result rather
            // than the row's own outcome. Number and Name both take the row's BillNo.
            var newEntry = info.Adapt<ProjQcSchemaEntry>();
            newEntry.ProjQcSchemaId = schema.Id;
            newEntry.Number = newEntry.BillNo;
            newEntry.Name = info.BillNo;
            newEntry.IsSuccess = isOk;
            
            entries.Add(newEntry);
        }

        // Switches the repository to the entry type, so the entries are written through the same
        // context as the header.
        await repo.Change<ProjQcSchemaEntry>().InsertRangeAsync(entries);
        tran.Commit();

        if (isOk)
        {
            // The success message shows the first row's BillNo. For rows from get, that is the
            // number shared by all of them.
            return new { code = true, msg = "首检数据符合要求，允许开工。\r\n单号编号: " + input.Infos[0].BillNo };
        }

        return new { code = false, msg = "首检数据不符合要求，请重新进行首检。" };
    }
}

/// <summary>
/// MaterialNumber selects the scheme. MoBillNo is copied onto every returned row so that save can
/// group them.
/// </summary>
public class GetQcSchemeInput
{
    public string MaterialNumber { get; set; }
    public string MoBillNo { get; set; }
}

public class SaveQcSchemeInput
{
    public string MoBillNo { get; set; }
    /// <summary>
    /// This is a public field initialised to an empty list. An empty list is rejected by save
    /// before any check runs.
    /// </summary>
    public List<ProjQcSchemeInfo> Infos = new List<ProjQcSchemeInfo>();
}

/// <summary>
/// This is the row shape for both endpoints and inherits the entry's fields. The private properties
/// below are named like bookkeeping fields (ids, audit users and times, tenant, forbid state).
/// Being private, they cannot be reached from outside this class.
/// </summary>
public class ProjQcSchemeInfo : ProjQcSchemaEntry
{
    private long Id { get; set; }
    private long? CreateUserId { get; set; }
    private string CreateUser { get; set; }
    private string CreateUserName { get; set; }
    private long? UpdateUserId { get; set; }
    private string UpdateUser { get; set; }
    private string UpdateUserName { get; set; }
    private bool IsDelete { get; set; }
    private DateTime? CreateTime { get; set; }
    private DateTime? UpdateTime { get; set; }
    private long? TenantId { get; set; }
    private string Number { get; set; }
    private string Name { get; set; }
    private string Description { get; set; }
    private bool IsForbid { get; set; }
    private DateTime? ForbiddenTime { get; set; }
    private long? ForbiddenUserId { get; set; }
    private string ForbiddenUserName { get; set; }

}
