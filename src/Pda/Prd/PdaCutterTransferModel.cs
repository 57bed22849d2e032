/*
 * Runs a handheld (PDA) cutter transfer session. Each scan is either a warehouse area and location
 * code, which sets the current destination, or a cutter number, which adds that cutter to the
 * session list. Submit turns the list into a transfer bill, adds it, audits it and commits it.
 * Both methods share the per-session state returned by GetPdaData(tranId). A location code must be
 * scanned before any cutter, because each cutter records the destination that is current when it
 * is scanned. Submit also needs at least one cutter and an employee, and it clears the cached
 * session only after a successful commit.
 */
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Application.Service.Pda.Bill.Interface.Bill;
using Furion;
using Furion.FriendlyException;
using Lanvirex.Application.ErrorCodes;
using Admin.NET.Core;
using Lanvirex.Core.Entity;
using Lanvirex.Core;
using System.Text.RegularExpressions;
using Microsoft.Extensions.Logging;

namespace Lanvirex.Application.Pda.Prd;

/// <summary>
/// 刀具调拨PDA
/// </summary>
public class PdaCutterTransferModel : PdaCutterModel
{
    /// <summary>
    /// The head layout comes from the nested PdaCutterOutSchema, which defines the bill date,
    /// destination and storekeeper fields.
    /// </summary>
    public override IPdaSchema BillSchema { get; } = new PdaCutterOutSchema();

    public PdaCutterTransferModel(IServiceProvider serviceProvider) : base(serviceProvider) { }

    public override string Key => "CutterTransfer";

    protected override string SetTitle()
    {
        return "刀具调拨";
    }

    /// <summary>
    /// 调拨刀具扫描
    /// </summary>
    /// <param name="tranId"></param>
    /// <param name="barcode"></param>
    [ApiDescriptionSettings("tran/v1", Name = "CutterTransfer_102")]
    public override async Task ScanBarcode(long tranId, string barcode, bool isRepeat, ExtensionObject ext)
    {
        var pdaData = GetPdaData(tranId);
        //检查库区库位格式
        var regex = new System.Text.RegularExpressions.Regex(@"CK(?<CK>.+)\|CW(?<CW>.+)", RegexOptions.IgnoreCase);
        // The pattern is not anchored. For "CKA01|CWB02" the CK group is "A01" and the CW group is
        // "B02". Any barcode that does not match is treated as a cutter number in the else branch.
        var match = regex.Match(barcode);
        if (match.Success)
        {
            var ckNumber = match.Groups["CK"].Value;
            var cwNumber = match.Groups["CW"].Value;
            var sqlSugarClient = Furion.App.GetService<Admin.NET.Core.SqlSugarRepository<BdWhArea>>();
            // Joins areas to their locations on WhAreaId and keeps rows whose area number and
            // location number both equal the scanned values. The warehouse and area filter
            // extensions are applied to the query.
            var areaLocs = await sqlSugarClient.Context.AddWarehouseFilter<BdWhArea>(ServiceProvider, u => u.WarehouseId)
                .AddWhAreaFilter<BdWhArea>(ServiceProvider, g => g.Id)
                .Queryable<PdaLocalBillStockInfo>(sqlSugarClient.AsQueryable().InnerJoin<BdWhLoc>((t1, t2) => t1.Id == t2.WhAreaId)
                    .Where((t1, t2) => t1.Number == ckNumber && t2.Number == cwNumber)
                    .Select((t1, t2) => new PdaLocalBillStockInfo() { WhAreaId = t1.Id + "", WhAreaNumber = t1.Number, WhAreaName = t1.Name, WhLocId = t2.Id + "", WhLocNumber = t2.Number, WhLocName = t2.Name })).ToListAsync();
            // Exactly one area and location pair must match, so areaLocs[0] below is unambiguous.
            // No match raises Pda1043 and several matches raise Pda1044.
            if (areaLocs.Count <= 0)
            {
                throw Oops.Bah(PdaErrorCode.Pda1043, ckNumber, cwNumber);
            }
            else if (areaLocs.Count > 1)
            {
                throw Oops.Bah(PdaErrorCode.Pda1044, ckNumber, cwNumber);
            }
            // The projection carried the ids as strings. The full area and location entities are
            // reloaded by those ids and become the session's current destination.
            pdaData.CurrWhArea = await Furion.App.GetService<Admin.NET.Core.SqlSugarRepository<BdWhArea>>(ServiceProvider).GetByIdAsync(areaLocs[0].WhAreaId);
            // Change<BdWhLoc> reuses the area repository to read a location. Scanning a new
            // location replaces the current destination only for cutters scanned afterwards,
            // because each earlier entry keeps its own references.
            pdaData.CurrWhLoc = await Furion.App.GetService<Admin.NET.Core.SqlSugarRepository<BdWhArea>>(ServiceProvider).Change<BdWhLoc>().GetByIdAsync(areaLocs[0].WhLocId);
        }
        else
        {
            // Only the area is checked here. The location reference is copied as-is into the
            // entry.
            if (pdaData.CurrWhArea == null)
            {
                throw Oops.Bah($"请先扫描或选择库区库位");
            }
            var sqlSugarClient = Furion.App.GetService<Admin.NET.Core.SqlSugarRepository<EngCutter>>(ServiceProvider);
            // IncludesAllFirstLayer loads the cutter's navigation properties, so cutter.WhArea and
            // cutter.WhLoc are available as the source in the entry below.
            var cutter = await sqlSugarClient.AsQueryable().IncludesAllFirstLayer().FirstAsync(r => r.Number == barcode);//查询当前刀具
            if (cutter == null)
            {
                throw Oops.Bah($"没有找到刀具[{barcode}]");
            }
            // A cutter without an area is refused as not in stock. Submit reads r.WhArea.Id
            // without a null check.
            if (!cutter.WhAreaId.HasValue)
            {
                throw Oops.Bah($"刀具[{barcode}]不在库");
            }
            // Duplicates are detected by cutter Id, so a cutter can appear in the list only once.
            if (pdaData.CutterInfos.Any(r => r.Cutter.Id == cutter.Id))
            {
                throw Oops.Bah($"刀具[{barcode}]已扫描");
            }
            pdaData.CutterInfos.Add(new PdaCutterData.CutterInfo() { Cutter = cutter, WhArea = cutter.WhArea, WhLoc = cutter.WhLoc, DestWhArea = pdaData.CurrWhArea, DestWhLoc = pdaData.CurrWhLoc });
        }
        // Refreshes the display after either branch.
        RefreshShow(tranId);
    }

    /// <summary>
    /// 提交
    /// </summary>
    /// <param name="tranId"></param>
    [ApiDescriptionSettings("tran/v1", Name = "CutterTransfer_103")]
    public override async Task Submit(long tranId, string submitKey, Object? submitData, bool isRepeat)
    {
        var pdaData = GetPdaData(tranId);
        if (pdaData.CutterInfos.Count <= 0)
        {
            throw Oops.Bah($"没有提交数据");
        }
        if (pdaData.Employee == null)
        {
            throw Oops.Bah($"请填写仓管员！");
        }
        var cutterTransferService = Furion.App.GetService<PrdCutterTransferService>(ServiceProvider);

        var entries = new List<PrdCutterTransferEntry>();
        // Every entry gets Seq 1 and zero ids. A missing source or destination location becomes
        // location id 0.
        pdaData.CutterInfos.ForEach(r => entries.Add(new PrdCutterTransferEntry
        {
            EntryId = 0,
            Id = 0,
            Seq = 1,
            CutterId = r.Cutter.Id,
            Cutter = r.Cutter,

            SrcWhAreaId = r.WhArea.Id,
            SrcWhArea = r.WhArea,
            SrcWhLocId = r.WhLoc?.Id ?? 0,
            SrcWhLoc = r.WhLoc,

            DestWhAreaId = r.DestWhArea.Id,
            DestWhArea = r.DestWhArea,
            DestWhLocId = r.DestWhLoc?.Id ?? 0,
            DestWhLoc = r.DestWhLoc
        }));
        var sqlSugarClient = Furion.App.GetService<Admin.NET.Core.SqlSugarRepository<BarBarcode>>(ServiceProvider);
        // Adding and auditing the bill run inside one unit of work, and Commit is reached only
        // after the audit succeeds.
        using var uow = sqlSugarClient.RootContext.CreateContext(sqlSugarClient.Context.Ado.IsNoTran());
        try
        {
            long billId = await cutterTransferService.AddAsync(new PrdCutterTransfer
            {
                Date = Convert.ToDateTime(pdaData.HeadCells["BillDate"]),
                EmployeeId = pdaData.Employee.Id,
                Entries = entries
            });

            // Audits only the new bill. A failed first result throws its message before Commit.
            var excRets = await cutterTransferService.AuditAsync(new IdsInput { Ids = new List<long> { billId } });
            if (!excRets.First().IsSuccess)
            {
                throw Oops.Bah(excRets.First().Message);
            }
            uow.Commit();
            // The session cache is deleted only after the commit, so a failed submit keeps the
            // scanned cutters for a retry.
            DataCacheService.DelBillData(tranId);
        }
        catch (Exception ex)
        {
            // Only the message is logged. A bare throw rethrows the exception with its stack trace
            // intact.
            Logger.LogError(ex.Message);
            throw;
        }
    }

    /// <summary>
    /// 刀具调拨：头显示
    /// </summary>
    public class PdaCutterOutSchema : IPdaSchema
    {
        public List<PdaColumn> HeadCells { get; }

        public PdaCutterOutSchema()
        {
            // Defines the three editable head columns. The whArea and employee lookups point at
            // head.WhArea and head.Employee.
            HeadCells = new List<PdaColumn>()
            {
                new PdaColumn
                {
                    Fieldname = "billDate",
                    Caption = "单据日期",
                    Type = "date",
                    Readonly = false,
                    IsShow = true,
                    FieldDataKey = "head.BillDate"
                },
                 new PdaColumn
                {
                    Fieldname = "whArea",
                    Caption = "调入库区库位",
                    Type = "lookup",
                    Readonly = false,
                    IsShow = true,
                    FieldDataKey = "head.WhArea",
                    Lookup = new PdaLookup
                    {
                        LookupKey = "head.WhArea"                       
                    }
                },
                new PdaColumn
                {
                    Fieldname = "employee",
                    Caption = "仓管员",
                    Type = "lookup",
                    Readonly = false,
                    IsShow = true,
                    FieldDataKey = "head.Employee",
                    Lookup = new PdaLookup
                    {
                        LookupKey = "head.Employee"
                    }
                }
            };
        }
    }
}
