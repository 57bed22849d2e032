// Stand-in for the NetSuite RESTlet server (an outside server, not rebuilt): one script per file <DataFolder>/<script>.json
// (a JSON array of records). GET returns {"data": records} of the script (only the record whose tranid is asked for when
// "tranid" is given; the from/to dates are not evaluated). POST keeps the posted records under the script and answers each
// with a new internal id: {"code":200,"data":{"success":[{"externalId","id"}],"fail":[]}}; a record without items fails.
// OAuth headers are not checked. Start: dotnet run --project stubs/NSRestlet -- --urls http://127.0.0.1:5199 --DataFolder <folder>
using System.Text.Json.Nodes;

var app = WebApplication.CreateBuilder(args).Build();
var folder = app.Configuration["DataFolder"] ?? "ns";
var posted = new Dictionary<string, List<JsonObject>>();
var nextId = 100000L;

JsonArray Records(string script)
{
    var file = Path.Combine(folder, script + ".json");
    var records = File.Exists(file) ? JsonNode.Parse(File.ReadAllText(file))!.AsArray() : new JsonArray();
    lock (posted)
        foreach (var record in posted.GetValueOrDefault(script) ?? []) records.Add(record.DeepClone());
    return records;
}

app.MapGet("/{**path}", (string script, string tranid) =>
{
    if (string.IsNullOrEmpty(script)) return Results.Json(new JsonObject { ["error"] = "script is required" });
    var data = new JsonArray(Records(script).Where(r => string.IsNullOrEmpty(tranid) || (string)r!["tranid"] == tranid).Select(r => r!.DeepClone()).ToArray());
    return Results.Json(new JsonObject { ["data"] = data });
});

app.MapPost("/{**path}", async (string script, HttpRequest request) =>
{
    var body = JsonNode.Parse(await new StreamReader(request.Body).ReadToEndAsync())!.AsArray();
    var success = new JsonArray();
    var fail = new JsonArray();
    foreach (var record in body.OfType<JsonObject>())
    {
        var externalId = (string)(record["externalid"] ?? record["externalId"] ?? record["tranid"]) ?? "";
        if (record["items"] is not JsonArray { Count: > 0 }) { fail.Add(new JsonObject { ["externalId"] = externalId, ["error"] = "items is required" }); continue; }
        var id = Interlocked.Increment(ref nextId);
        var kept = (JsonObject)record.DeepClone();
        kept["id"] = id;
        lock (posted) (posted.TryGetValue(script, out var list) ? list : posted[script] = []).Add(kept);
        success.Add(new JsonObject { ["externalId"] = externalId, ["id"] = id });
    }
    return Results.Json(new JsonObject { ["code"] = 200, ["data"] = new JsonObject { ["success"] = success, ["fail"] = fail } });
});

app.Run();
