/*
 * Routes handheld lookup queries, lookup selections and field edits onto local-bill methods. An
 * empty key or SourceInfo goes to the source-bill list or GetBill. Stock goes to the local
 * stock-location basic model and fills StockInfo. Any other key is matched against the schema's
 * lookup columns and sent to the basic-data model that BdModelController returns for it. Every
 * change is written into the cached PdaLocalBillData (ScanHead or StockInfo), and then RefreshShow
 * runs so the display reflects it. Subclasses supply the source-bill methods; the defaults return
 * an empty page or null.
 */
using Lanvirex.Application.Bd.Model;
using Lanvirex.Application.Pda.Bill.Interface.Basic;
using Lanvirex.Application.Pda.LocalBill;
using Lanvirex.Application.Pda.Proxy;
using Lanvirex.Application.Service.Pda.Bill.Interface.Bill;
using Newtonsoft.Json.Linq;

namespace Lanvirex.Application.Pda;

/// <summary>
/// 本地单据模型的基类: 手持端的查询, 选择, 修改和扫描交给本地单据的方法(源单为 SourceInfo, 货位为 Stock,
/// 其它为单据结构中查找列的 LookupDataKey 或 LookupKey)
/// </summary>
public abstract class PdaLocalBillModelBillBase<T1, T2> : PdaModelBillBase<T1, T2> where T1 : PdaShow where T2 : IPdaData
{
    /// <summary>选择源单的 Key</summary>
    public const string SourceLookupKey = "SourceInfo";

    /// <summary>选择货位的 Key(库区Id_库位Id)</summary>
    public const string StockLookupKey = "Stock";

    /// <summary>扫描数量的字段名</summary>
    protected const string ScanQtyKey = nameof(PdaLocalBillScanDetail.ScanQty);

    protected PdaLocalBillModelBillBase(IServiceProvider serviceProvider) : base(serviceProvider)
    {
    }

    /// <summary>
    /// Source of BillSchema and of the lookup columns; while it is null, BillSchema is null and
    /// FindLookupColumn finds nothing.
    /// </summary>
    public virtual PdaLocalBillModelConfig Config { get; set; }

    public override IPdaSchema BillSchema => Config?.BillSchema;

    protected UserManager UserManager => App.GetService<UserManager>(ServiceProvider);

    protected ISqlSugarClient Db => Rep.Context;

    /// <summary>当前用户在本模型的某项配置(otherKey)</summary>
    public Task<TResult> GetUserConfig<TResult>(string otherKey) where TResult : Service.Contract.IModelUserConfig =>
        App.GetService<Service.Setting.Config.SysModelPdaBarService>(ServiceProvider).GetUserConfig<TResult>(Key, otherKey);

    /// <summary>保存当前用户在本模型的某项配置(otherKey)</summary>
    protected Task SetUserConfig(Service.Contract.IModelUserConfig userConfig, string otherKey) =>
        App.GetService<Service.Setting.Config.SysModelPdaBarService>(ServiceProvider).SetUserConfig(Key, userConfig, otherKey);

    /// <summary>
    /// The cast to the interface makes the call bind to the non-generic overload instead of calling
    /// this generic one again.
    /// </summary>
    protected Task SetUserConfig<TConfig>(TConfig userConfig, string otherKey) where TConfig : Service.Contract.IModelUserConfig =>
        SetUserConfig((Service.Contract.IModelUserConfig)userConfig, otherKey);

    /// <summary>
    /// Going through IPdaData allows the cast to PdaLocalBillData; cached data of any other type
    /// throws InvalidCastException.
    /// </summary>
    private PdaLocalBillData LocalData(long tranId) => (PdaLocalBillData)(IPdaData)GetPdaData(tranId);

    /// <summary>单据结构中的查找列(按 LookupDataKey 或 LookupKey)</summary>
    protected PdaLocalBillColumn FindLookupColumn(string key)
    {
        var schema = Config?.BillSchema;
        // Lookup columns are taken from DestHead, then Barcode, then BillDetail, and that order
        // decides which column wins. Null sections and columns without a Lookup are skipped.
        var columns = new[] { schema?.DestHead, schema?.Barcode, schema?.BillDetail }.Where(r => r != null).SelectMany(r => r).Where(r => r.Lookup != null).ToList();
        // A match on LookupDataKey always beats a match on LookupKey, and both comparisons ignore
        // case. For example, "bd_customer" matches a column whose LookupKey is "BD_Customer" only
        // if no column has that LookupDataKey. Returns null when nothing matches.
        return columns.FirstOrDefault(r => string.Equals(r.Lookup.LookupDataKey, key, StringComparison.OrdinalIgnoreCase))
               ?? columns.FirstOrDefault(r => string.Equals(r.Lookup.LookupKey, key, StringComparison.OrdinalIgnoreCase));
    }

    #region 手持端入口

    public override async Task<List<PdaLookupOutput>> LookupQuery(long tranId, string lookupKey, string lookupValue)
    {
        // The source-bill list is capped at 50 rows, and a null search text is sent as "". A null
        // page or null Items gives an empty list.
        if (string.IsNullOrEmpty(lookupKey) || lookupKey == SourceLookupKey)
        {
            return (await QueryBillList(new PdaLocalBillPageInput { TranId = tranId, Key = Key, Keyword = lookupValue ?? "", PageSize = 50 }))?.Items?.ToList() ?? new();
        }

        if (lookupKey == StockLookupKey)
        {
            // The stock model is resolved by the PdaLocalBdStockLocModel name. The cast throws if
            // the registered model does not implement IPdaBasicLookupModel.
            var stockModel = (IPdaBasicLookupModel)PdaCacheService.GetPdaBasicModel(nameof(Bill.Model.Basic.Local.PdaLocalBdStockLocModel));
            return stockModel.GetLookupOutput(tranId, stockModel.QueryBasicData(tranId, lookupValue ?? ""));
        }

        // With no matching column, the raw lookupKey is used for both LookupKey and LookupDataKey.
        var column = FindLookupColumn(lookupKey);
        var input = new PdaLocalBillPageInput
        {
            TranId = tranId, Key = Key, Keyword = lookupValue ?? "", PageSize = 50,
            LookupKey = column?.Lookup.LookupKey ?? lookupKey, LookupDataKey = column?.Lookup.LookupDataKey ?? lookupKey
        };
        // Copies the column's extra lookup properties onto the query input.
        foreach (var pair in column?.Lookup.Properties ?? new Dictionary<string, object>()) input[pair.Key] = pair.Value;
        // The dynamic result is turned into JSON. Rows are read from the first of Rows, rows,
        // Items or items that exists. A missing Id, Number or Name becomes an empty string.
        var page = JToken.FromObject((object)await LookupBdQuery(input));
        return (page["Rows"] ?? page["rows"] ?? page["Items"] ?? page["items"] ?? new JArray())
            .Select(r => new PdaLookupOutput { Key = $"{r["Id"] ?? r["id"]}", Title = $"{r["Number"] ?? r["number"]}", SubTitle = $"{r["Name"] ?? r["name"]}" })
            .ToList();
    }

    public override async Task SelectLookupData(long tranId, string lookupKey, string valueKey)
    {
        if (string.IsNullOrEmpty(lookupKey) || lookupKey == SourceLookupKey)
        {
            // IsLocalBill makes this a source-bill selection. GetBill returns null by default, so
            // this branch throws unless a subclass overrides GetBill.
            if (await GetBill(new PdaLocalBillLookSelectInput { TranId = tranId, Key = Key, Id = valueKey, IsLocalBill = true }) == null)
            {
                throw Oops.Bah(L.Text["没有找到源单[{0}]", valueKey]);
            }
            return;
        }

        if (lookupKey == StockLookupKey)
        {
            var stockModel = (IPdaBasicLookupModel)PdaCacheService.GetPdaBasicModel(nameof(Bill.Model.Basic.Local.PdaLocalBdStockLocModel));
            var table = stockModel.GetBasicData(tranId, valueKey ?? "");
            // An unknown location throws; otherwise only the first row is used.
            if (table.Rows.Count <= 0) throw Oops.Bah(L.Text["没有找到库位[{0}]", valueKey]);
            var row = table.Rows[0];
            // The cell values are stored as strings, so a DBNull cell becomes "".
            LocalData(tranId).StockInfo = new PdaLocalBillStockInfo
            {
                WhAreaId = $"{row["WhAreaId"]}", WhAreaNumber = $"{row["WhAreaNumber"]}", WhAreaName = $"{row["WhAreaName"]}",
                WhLocId = $"{row["WhLocId"]}", WhLocNumber = $"{row["WhLocNumber"]}", WhLocName = $"{row["WhLocName"]}"
            };
            RefreshShow(tranId);
            return;
        }

        var column = FindLookupColumn(lookupKey);
        // IsLocalBill stays false, so LocalBillLookupSelect skips its source-bill branch and
        // writes the column mappings.
        await LocalBillLookupSelect(new PdaLocalBillLookSelectInput
        {
            TranId = tranId, Key = Key, Id = valueKey,
            LookupKey = column?.Lookup.LookupKey ?? lookupKey, LookupDataKey = column?.Lookup.LookupDataKey ?? lookupKey
        });
    }

    public override Task SelectFieldData(long tranId, string fieldKey, string fieldValue) =>
        LocalBillSelectFieldData(new PdaLocalBillSelectDataInput { TranId = tranId, Key = Key, FieldKey = fieldKey, FieldValue = fieldValue });

    #endregion

    #region 本地单据

    /// <summary>源单列表</summary>
    public virtual Task<SqlSugarPagedList<PdaLookupOutput>> QueryBillList(PdaLocalBillPageInput input) =>
        Task.FromResult(new SqlSugarPagedList<PdaLookupOutput> { Page = input.Page, PageSize = input.PageSize, Items = new List<PdaLookupOutput>() });

    /// <summary>按单号选择源单</summary>
    public virtual Task<object> GetBillForBillNo(PdaLocalBillGetBillForBillNoInput input) => Task.FromResult<object>(null);

    /// <summary>选择源单(带出源单明细), 没有可用的源单时返回 null</summary>
    public virtual Task<object> GetBill(PdaLocalBillLookSelectInput input, bool isException = true) => Task.FromResult<object>(null);

    /// <summary>基础资料查询前(补充查询条件)</summary>
    protected virtual void BeforeLookupBdQuery(long tranId, PdaLocalBillPageInput input)
    {
    }

    /// <summary>基础资料查询: 交给基础资料模型(IBdModel)的查找</summary>
    protected virtual async Task<dynamic> LookupBdQuery(PdaLocalBillPageInput input)
    {
        // The hook runs before the model is picked and the input is serialised, so any change it
        // makes to LookupKey or Properties takes effect.
        BeforeLookupBdQuery(input.TranId, input);
        var model = App.GetService<BdModelController>(ServiceProvider).GetModel(input.LookupKey);
        var args = JObject.FromObject(input);
        // Each entry in Properties becomes a top-level JSON property and replaces a serialised
        // property of the same name; a null value becomes JSON null.
        foreach (var pair in input.Properties) args[pair.Key] = pair.Value == null ? JValue.CreateNull() : JToken.FromObject(pair.Value);
        return await model.LookupQueryAsync(args);
    }

    /// <summary>取选中的基础资料</summary>
    public virtual async Task<object> LocalBillLookUp(PdaLocalBillLookSelectInput input)
    {
        var model = App.GetService<BdModelController>(ServiceProvider).GetModel(input.LookupKey);
        return await model.GetLookupDataAsync(new StringIdInput { Id = input.Id });
    }

    /// <summary>选择基础资料(IsLocalBill 时为选择源单): 按查找列的映射写入单据头</summary>
    public virtual async Task<object> LocalBillLookupSelect(PdaLocalBillLookSelectInput input)
    {
        // A source-bill selection returns GetBill's result directly, and no mappings are applied.
        if (input.IsLocalBill && (string.IsNullOrEmpty(input.LookupDataKey) || input.LookupDataKey == SourceLookupKey))
        {
            return await GetBill(input);
        }

        // A null from LocalBillLookUp throws, with the id in the message.
        var data = await LocalBillLookUp(input) ?? throw Oops.Bah(L.Text["没有找到[{0}]", input.Id]);
        var row = JObject.FromObject(data);
        // The column is found by LookupDataKey first and by LookupKey second.
        var column = FindLookupColumn(input.LookupDataKey) ?? FindLookupColumn(input.LookupKey);
        var billData = LocalData(input.TranId);
        // Without a column there are no mappings. The head is then left unchanged, but the display
        // is still refreshed and the data is still returned.
        foreach (var mapping in column?.Lookup.LookupMappings ?? new List<PdaLookupMapping>())
        {
            var token = row.GetValue(mapping.SourceFieldName, StringComparison.OrdinalIgnoreCase);
            // Source fields are matched case-insensitively. A scalar is stored as its raw value,
            // an object or array as its JSON text, and a missing field as null.
            billData.ScanHead[mapping.DestFieldName] = token is JValue value ? value.Value : token?.ToString();
        }

        RefreshShow(input.TranId);
        return data;
    }

    /// <summary>修改字段: FieldKey 为 ScanHead.字段(单据头)或 StockInfo.字段</summary>
    public virtual Task<object> LocalBillSelectFieldData(PdaLocalBillSelectDataInput input)
    {
        var billData = LocalData(input.TranId);
        // Splits only at the first dot. "ScanHead.Date" gives ["ScanHead","Date"], and
        // "StockInfo.WhLocId.X" gives ["StockInfo","WhLocId.X"]. A null key, or a key with no dot,
        // gives one part and throws.
        var parts = (input.FieldKey ?? "").Split('.', 2);
        if (parts.Length != 2)
        {
            throw Oops.Bah(L.Text["不支持修改字段[{0}]", input.FieldKey]);
        }

        // The prefix is compared ignoring case, so "SCANHEAD.Date" is accepted.
        switch (parts[0].ToLowerInvariant())
        {
            case "scanhead":
                billData.ScanHead[parts[1]] = input.FieldValue;
                break;
            case "stockinfo":
                billData.StockInfo[parts[1]] = input.FieldValue;
                break;
            default:
                throw Oops.Bah(L.Text["不支持修改字段[{0}]", input.FieldKey]);
        }

        RefreshShow(input.TranId);
        // Returns the whole bill data rather than a single field.
        return Task.FromResult<object>(billData);
    }

    #endregion
}
