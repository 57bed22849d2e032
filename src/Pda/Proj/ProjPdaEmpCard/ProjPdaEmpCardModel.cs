/*
 * Drives a handheld screen where the user picks an employee, by scanning the employee number or
 * through a lookup, and then pages through the material bindings stored for that employee. All
 * per-transaction state lives in the ProjPdaEmpCardData returned by GetPdaData(tranId). Scan and
 * lookup actions change that state, and RefreshShow then copies it into the ProjPdaEmpCardShow
 * returned by GetPdaShow. An employee id must be in SourceCells before a binding search runs, and
 * BillDataInitialization sets the page size that searches use.
 */
using Admin.NET.Core;
using Lanvirex.Application.Adapter.K3Cloud;
using Lanvirex.Application.Pda.Base;
using Lanvirex.Application.Pda.Bill.Interface.Bill;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Application.Pda.Proxy.Dto;
using Lanvirex.Application.Service.Pda.Bill.Interface.Bill;
using Lanvirex.Core.Entity;
using SqlSugar;

namespace Lanvirex.Application.Pda.Proj.ProjPdaEmpCard;

/// <summary>
/// Per-transaction state: SourceCells holds the chosen employee's id, number and name, Sources
/// holds the current page of binding rows as dictionaries, and SourcePage holds the page, page size
/// and total.
/// </summary>
public class ProjPdaEmpCardData : IPdaData
{
    public string ModelKey { get; set; }

    public long TranId { get ; set; }

    public long UserId { get ; set;}

    /// <summary>
    /// Defaults to a ProjPdaEmpCardShow, the show type that RefreshShow fills.
    /// </summary>
    public PdaShow DataShow { get; set; } = new ProjPdaEmpCardShow();

    public ExtensionObject SourceCells = new ExtensionObject();

    /// <summary>
    /// SourceSearch replaces this list with each new page rather than appending to it.
    /// </summary>
    public List<Dictionary<string, object>> Sources = new List<Dictionary<string, object>>();

    /// <summary>
    /// Page is set by the search actions, PageSize comes from the model in BillDataInitialization,
    /// and Total comes from the last query.
    /// </summary>
    public PdaApiPagination SourcePage = new PdaApiPagination();

    public bool IsEmptyData()
    {
        return true;
    }
}

/// <summary>
/// 员工物料权限
/// </summary>
public class ProjPdaEmpCardModel : PdaModelBillBase<ProjPdaEmpCardShow, ProjPdaEmpCardData>
{
    public override string Key { get; } = "projEmpCard";

    public override IPdaSchema BillSchema { get; } = new PdaSchema();

    protected K3CloudInterface K3CloudInterface => App.GetService<K3CloudInterface>(ServiceProvider);

    /// <summary>
    /// Falls back to 0 when the claim is absent; long.Parse throws if the claim value is not
    /// numeric.
    /// </summary>
    protected long CurUserId => long.Parse(App.User.FindFirst("UserId")?.Value ?? "0");

    protected string CurUserName => App.User.FindFirst("Account")?.Value;

    /// <summary>
    /// Virtual default of 50 rows per page, copied into SourcePage.PageSize when the data is
    /// initialised.
    /// </summary>
    protected virtual int PageSize { get; set; } = 50;

    public ProjPdaEmpCardModel(IServiceProvider serviceProvider) : base(serviceProvider)
    {
    }

    /// <summary>
    /// The page rows (bindings adapted into dictionaries) are read by lower-case names ("id", "materialnumber"), so their names ignore case.
    /// </summary>
    static ProjPdaEmpCardModel() => TypeAdapterConfig.GlobalSettings.ForType<ProjEmpCardBind, Dictionary<string, object>>()
        .ConstructUsing(_ => new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase));

    /// <summary>
    /// 初始化方法
    /// </summary>
    public override void Initialization()
    {
    }

    /// <summary>
    /// Rebuilds the show from the data. Employee cells and paging are copied, and each source row
    /// becomes a cell whose Id, Title and Value come from the row's id, material number and
    /// material name, with null values shown as empty strings.
    /// </summary>
    public override void RefreshShow(long tranId)
    {
        ProjPdaEmpCardData data = GetPdaData(tranId);
        ProjPdaEmpCardShow server = GetPdaShow(tranId);

        server.SourceCells.Properties.Clear();
        server.SourceCells = data.SourceCells.Adapt<ExtensionObject>();
        server.SourcePage = data.SourcePage.Adapt<PdaApiPagination>();
        // Cleared first so that the show lists only the rows of the current page.
        server.Sources.Clear();
        foreach (var item in data.Sources)
            server.Sources.Add(new PdaApiVanCell()
            {
                Id = item["id"]?.ToString() ?? "",
                Title = item["materialnumber"]?.ToString() ?? "",
                Label = null,
                Value = item["materialname"]?.ToString() ?? "",
                SubLabel = null,
                SubValue = null,
                IsCheck = false
            });
    }

    #region 单据扫描处理

    /// <summary>
    /// 条码扫描
    /// </summary>
    /// <param name="tranId"></param>
    /// <param name="barcode"></param>
    /// <returns></returns>
    public override async Task ScanBarcode(long tranId, string barcode)
    {
        // Needs an exact match on EmployeeNo, and the error message echoes the scanned text.
        ProjEmpCard empCard = await Rep.Change<ProjEmpCard>().GetFirstAsync(r => r.EmployeeNo == barcode);
        if (empCard == null) throw Oops.Bah("没有找到员工工号[" + barcode + "]");

        ProjPdaEmpCardData data = GetPdaData(tranId);

        // Only records the employee here; the binding list is not searched until a sourceSearch
        // selection arrives.
        data.SourceCells["empCardId"] = empCard.Id;        //员工工号
        data.SourceCells["empCardNumber"] = empCard.EmployeeNo;     //员工工号
        data.SourceCells["empCardName"] = empCard.Name;     //员工名称

        RefreshShow(tranId);
    }

    /// <summary>
    /// Only the employee-number lookup is supported; any other key throws NotImplementedException.
    /// </summary>
    public override async Task<List<PdaLookupOutput>> LookupQuery(long tranId, string lookupKey, string lookupValue)
    {
        if (lookupKey == "sources.empcardnumber")
        {
            return await LookupQuerySources(tranId, lookupValue);
        }
        else throw new NotImplementedException();
    }

    /// <summary>
    /// Uses a substring match with no paging, so the value "12" returns every employee whose number
    /// contains "12", such as "A120" and "312". Each result's Key is the employee Id as text, which
    /// later comes back as valueKey in SelectLookupDataSources.
    /// </summary>
    private async Task<List<PdaLookupOutput>> LookupQuerySources(long tranId, string lookupValue)
    {
        var list = await Rep.Change<ProjEmpCard>()
            .AsQueryable()
            .Where(r => r.EmployeeNo.Contains(lookupValue)).ToListAsync();

        var result = new List<PdaLookupOutput>();

        foreach (var item in list)
            result.Add(new PdaLookupOutput
            {
                Key = item.Id.ToString() ?? "",
                Title = item.EmployeeNo,
                SubTitle = item.Name
            });

        return result;
    }

    /// <summary>
    /// After any supported case the show is refreshed. An unknown key throws before the refresh, so
    /// the show is left unchanged.
    /// </summary>
    public override async Task SelectLookupData(long tranId, string lookupKey, string valueKey)
    {
        switch (lookupKey)
        {
            case "sources.empcardnumber":
                await SelectLookupDataSources(tranId, valueKey);
                break;
            case "sourceSearch":
                await SelectLookupDataSourceSearch(tranId, valueKey);
                break;
            case "sourcePageSearch":
                await SelectLookupDataSourcePageSearch(tranId, valueKey);
                break;
            default: throw new NotImplementedException();
        }

        RefreshShow(tranId);
    }

    /// <summary>
    /// valueKey is the page number as text: "3" sets Page to 3. Convert.ToInt32 throws
    /// FormatException on non-numeric text and returns 0 for null.
    /// </summary>
    private async Task SelectLookupDataSourcePageSearch(long tranId, string valueKey)
    {
        ProjPdaEmpCardData data = GetPdaData(tranId);
        data.SourcePage.Page = Convert.ToInt32(valueKey);
        await SourceSearch(tranId, valueKey);
        return;
    }

    /// <summary>
    /// A new search restarts at page 1, so a page number left from an earlier search is not reused.
    /// </summary>
    protected virtual async Task SelectLookupDataSourceSearch(long tranId, string valueKey)
    {
        ProjPdaEmpCardData data = GetPdaData(tranId);
        data.SourcePage.Page = 1;
        await SourceSearch(tranId, valueKey);
        return;
    }

    /// <summary>
    /// valueKey is the Id text produced by LookupQuerySources. The lower-case keys written here are
    /// the ones SourceSearch reads.
    /// </summary>
    private async Task SelectLookupDataSources(long tranId, string valueKey)
    {
        long materialId = Convert.ToInt64(valueKey);
        ProjEmpCard m = await Rep.Change<ProjEmpCard>().GetFirstAsync(r => r.Id == materialId);

        ProjPdaEmpCardData data = GetPdaData(tranId);
        data.SourceCells["empcardid"] = m.Id;
        data.SourceCells["empcardnumber"] = m.EmployeeNo;
        data.SourceCells["empcardname"] = m.Name;
    }

    public override Task SelectFieldData(long tranId, string fieldKey, string fieldValue)
    {
        throw new NotImplementedException();
    }

    #endregion

    #region 数据操作

    /// <summary>
    /// Only resets paging to page 1, the model's page size and a zero total, then refreshes. The
    /// selected employee and the current rows are kept.
    /// </summary>
    public override void BillDataInitialization(IPdaData pdaData, bool isNotReset)
    {
        ((ProjPdaEmpCardData)pdaData).SourcePage.Page = 1;
        ((ProjPdaEmpCardData)pdaData).SourcePage.PageSize = PageSize;
        ((ProjPdaEmpCardData)pdaData).SourcePage.Total = 0;

        RefreshShow(pdaData.TranId);
    }

    public override Task DeleteData(long tranId, string dataKey, string valueKey)
    {
        throw new NotImplementedException();
    }

    #endregion

    /// <summary>
    /// Loads one page of ProjEmpCardBind rows for the selected employee. For example, Page 2 with
    /// PageSize 50 returns rows 51 to 100, and Total receives the full count.
    /// </summary>
    protected virtual async Task SourceSearch(long tranId, string valueKey)
    {
        ProjPdaEmpCardData pdaData = GetPdaData(tranId);

        // Stops with a message asking the user to scan or choose an employee when the id key is
        // absent or its value is null or empty.
        if (!pdaData.SourceCells.Contains("empcardid",false) || string.IsNullOrEmpty(pdaData.SourceCells["empcardid"]?.ToString() ?? "")) 
            throw Oops.Bah("请先扫描员工或选择员工");

        long empCardId = Convert.ToInt64(pdaData.SourceCells["empcardid"]?.ToString() ?? "");
        var list = await Rep.Change<ProjEmpCardBind>()
            .AsQueryable()
            .Where(r => r.EmpCardId == empCardId)
            .ToPagedListAsync(pdaData.SourcePage.Page, pdaData.SourcePage.PageSize);

        pdaData.SourcePage.Total = list.Total;
        // The mapping set in the static constructor makes each row dictionary ignore case.
        pdaData.Sources = list.Items.Adapt<List<Dictionary<string, object>>>();

        return;
    }

    #region 保存处理

    /// <summary>
    /// 提交
    /// </summary>
    /// <param name="tranId"></param>
    /// <param name="submitKey"></param>
    /// <returns></returns>
    /// <exception cref="NotImplementedException"></exception>
    public override Task Submit(long tranId, string submitKey, object submitData, bool isRepeat)
    {
        throw new NotImplementedException();
    }

    public override Task<object> SubmitReturnData(long tranId, string submitKey, object submitData, bool isRepeat)
    {
        throw new NotImplementedException();
    }

    #endregion

    /// <summary>
    /// Screen definition: the title and the employee cells shown above the binding list.
    /// </summary>
    public class PdaSchema : IPdaSchema
    {
        public string Title { get; set; } = L.Text["员工物料权限"];

        /// <summary>
        /// 加工来源参数
        /// </summary>
        public List<PdaColumn> SourceCells { get; set; } = new List<PdaColumn>()
        {
            new PdaColumn { Fieldname = "empcardnumber",Caption = L.Text["员工工号"],Type="lookup",Readonly=false,IsShow=true,
                FieldDataKey="sources.empcardnumber",
                Lookup = new PdaLookup {LookupKey = "ProjEmpCard",LookupDataKey="sources.empcardnumber",LookupMappings= new List<PdaLookupMapping>{
                    new PdaLookupMapping("empcardid","Id"),
                    new PdaLookupMapping("empcardnumber","employeeNo"),
                    new PdaLookupMapping("empcardname","Name")
                } }},
            new PdaColumn { Fieldname = "empcardname",Caption = L.Text["员工名称"],Type="lookup",Readonly=false,IsShow=true,
                FieldDataKey="sources.empcardname"},
        };
    }
}
