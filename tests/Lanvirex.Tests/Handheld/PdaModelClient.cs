/*
 * Wraps the pdaModel endpoints for one model key and one open transaction. Open stores the
 * transaction id, and every later call posts it together with the key, so Open has to run before
 * any scan, lookup, field, delete or submit call. Db gives direct access to the store the app
 * resolves from its services; tests use it to seed rows through Insert and to check results.
 */
using Microsoft.Extensions.DependencyInjection;
using SqlSugar;
using Xunit;

namespace Lanvirex.Tests.Handheld;

/// <summary>The handheld's model entry (api/pdaModel/...): open a model, scan, pick, change, delete, submit; rows go straight into the store.</summary>
public class PdaModelClient(AppFactory app, string key)
{
    /// <summary>
    /// Resolved from the app's own services, so rows seeded or queried here are the ones the
    /// endpoints work on.
    /// </summary>
    public ISqlSugarClient Db { get; } = app.Services.GetRequiredService<ISqlSugarClient>();
    /// <summary>
    /// Stays 0 until Open succeeds, and each Open replaces it with the id of a new transaction.
    /// </summary>
    public long TranId { get; private set; }

    /// <summary>
    /// Appends the first 10 hex digits of a new GUID, for example Code("BOX") gives "BOX" followed
    /// by 10 hex characters, which keeps codes apart across tests.
    /// </summary>
    public static string Code(string prefix) => prefix + Guid.NewGuid().ToString("N")[..10];

    /// <summary>
    /// Runs the insert at once and hands back the same object, so callers can chain it and keep a
    /// reference to the row.
    /// </summary>
    public T Insert<T>(T row) where T : class, new() { Db.Insertable(row).ExecuteCommand(); return row; }

    public async Task<Envelope> Open()
    {
        var created = await app.PostAsync("pdaModel/create?key=" + key);
        Assert.True(created.Ok, created.ToString());
        // The Ok check comes first, so a failed create shows the whole envelope instead of failing
        // on the cast.
        TranId = (long)created.Result["tranId"];
        return created;
    }

    /// <summary>
    /// Each call posts an anonymous object whose property names become the request's field names.
    /// </summary>
    public Task<Envelope> Scan(string barcode) => app.PostAsync("pdaModel/scanBarcode", new { key, tranId = TranId, barcode });
    public Task<Envelope> Lookup(string lookupKey, string lookupValue) => app.PostAsync("pdaModel/lookupQuery", new { key, tranId = TranId, lookupKey, lookupValue });
    public Task<Envelope> Select(string lookupKey, string valueKey) => app.PostAsync("pdaModel/selectLookupData", new { key, tranId = TranId, lookupKey, valueKey });
    public Task<Envelope> Field(string fieldKey, string fieldValue) => app.PostAsync("pdaModel/selectFieldData", new { key, tranId = TranId, fieldKey, fieldValue });
    public Task<Envelope> Delete(string dataKey, string valueKey) => app.PostAsync("pdaModel/deleteData", new { key, tranId = TranId, dataKey, valueKey });
    /// <summary>
    /// Both arguments may be null, which is how the palletizing tests submit.
    /// </summary>
    public Task<Envelope> Submit(string submitKey = null, object submitData = null) => app.PostAsync("pdaModel/submit", new { key, tranId = TranId, submitKey, submitData });
    public Task<Envelope> SubmitReturnData(string submitKey, object submitData = null) => app.PostAsync("pdaModel/submitReturnData", new { key, tranId = TranId, submitKey, submitData });
}
