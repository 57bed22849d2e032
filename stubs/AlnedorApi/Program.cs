// Stand-in for the customer's label/ASN server (an outside server, not rebuilt), called by ProjAlnedorApiService.
// POST /api/srm-finance/newLabel/{getAsnDetail|barcodePush|barcodeUnbind|queryHqUid}, Basic auth = Username/Password below,
// every body carries VENDOR_CODE (must equal VendorCode). Answers are JSON objects with RESULT "Y"/"N" and MESSAGE.
// - getAsnDetail: the shipments of <DataFolder>/shipments.json ({SHIP_DATE, SHIPMENT_HEADER, SHIPMENT_LINE}) matching
//   SHIPMENT_NUM, else those whose SHIP_DATE (yyyy-MM-dd) lies in DATE_B..DATE_E; {SHIPMENT_LIST:[{SHIPMENT_HEADER, SHIPMENT_LINE}]}.
// - barcodePush: keeps CARTONLIST/SNLIST under a known SHIPMENT_NUM (replacing what was pushed before); unknown shipment -> N.
// - barcodeUnbind: drops what was pushed for SHIPMENT_NUM; nothing pushed -> N.
// - queryHqUid: BAECODE_NUMBER new unique ids for BARCODE_TYPE 外箱/内箱 {HQUID_BATCH_NO, TOTAL_NUM, HQUIDLIST:[{HQUID}]}.
// Start: dotnet run --project stubs/AlnedorApi -- --urls http://127.0.0.1:5811 [--DataFolder <folder>]
using System.Text;
using System.Text.Json.Nodes;

var app = WebApplication.CreateBuilder(args).Build();
var folder = app.Configuration["DataFolder"] ?? Path.Combine(AppContext.BaseDirectory, "data");
var user = app.Configuration["Username"] ?? "lanvirex";
var password = app.Configuration["Password"] ?? "lanvirex";
var vendorCode = app.Configuration["VendorCode"] ?? "V0001";
var pushed = new Dictionary<string, JsonObject>();
var uidSerial = 0L;

JsonObject Fail(string message) => new() { ["RESULT"] = "N", ["MESSAGE"] = message };
JsonObject Ok(string message) => new() { ["RESULT"] = "Y", ["MESSAGE"] = message };
JsonArray Shipments()
{
    var file = Path.Combine(folder, "shipments.json");
    return File.Exists(file) ? JsonNode.Parse(File.ReadAllText(file))!.AsArray() : new JsonArray();
}

app.MapPost("/api/srm-finance/newLabel/{action}", async (string action, HttpRequest request) =>
{
    var expected = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(user + ":" + password));
    if (request.Headers.Authorization.ToString() != expected) return Results.Unauthorized();
    var body = (await JsonNode.ParseAsync(request.Body))?.AsObject() ?? new JsonObject();
    if ((string)body["VENDOR_CODE"] != vendorCode) return Results.Json(Fail($"供应商编码[{body["VENDOR_CODE"]}]不存在"));
    var shipmentNum = (string)body["SHIPMENT_NUM"] ?? "";
    switch (action)
    {
        case "getAsnDetail":
        {
            DateTime? begin = DateTime.TryParse((string)body["DATE_B"], out var b) ? b : null;
            DateTime? end = DateTime.TryParse((string)body["DATE_E"], out var e) ? e : null;
            var list = new JsonArray();
            foreach (var s in Shipments())
            {
                var date = DateTime.Parse((string)s!["SHIP_DATE"]!);
                var match = shipmentNum != "" ? (string)s["SHIPMENT_HEADER"]!["SHIPMENT_NUM"] == shipmentNum
                    : (begin == null || date >= begin) && (end == null || date <= end);
                if (match) list.Add(new JsonObject { ["SHIPMENT_HEADER"] = s["SHIPMENT_HEADER"]!.DeepClone(), ["SHIPMENT_LINE"] = s["SHIPMENT_LINE"]!.DeepClone() });
            }
            var result = Ok(list.Count == 0 ? "没有数据" : "");
            result["SHIPMENT_LIST"] = list;
            return Results.Json(result);
        }
        case "barcodePush":
        {
            if (!Shipments().Any(s => (string)s!["SHIPMENT_HEADER"]!["SHIPMENT_NUM"] == shipmentNum)) return Results.Json(Fail($"ASN[{shipmentNum}]不存在"));
            var cartons = body["CARTONLIST"]?.AsArray() ?? new JsonArray();
            var sns = body["SNLIST"]?.AsArray() ?? new JsonArray();
            if (sns.Count == 0) return Results.Json(Fail("SNLIST不能为空"));
            lock (pushed) pushed[shipmentNum] = new JsonObject { ["CARTONLIST"] = cartons.DeepClone(), ["SNLIST"] = sns.DeepClone() };
            var result = Ok($"ASN[{shipmentNum}]推送成功: 箱{cartons.Count}个, 条码{sns.Count}个");
            result["TOTALNUM"] = sns.Count;
            return Results.Json(result);
        }
        case "barcodeUnbind":
        {
            lock (pushed)
                if (!pushed.Remove(shipmentNum)) return Results.Json(Fail($"ASN[{shipmentNum}]没有已推送的条码"));
            return Results.Json(Ok($"ASN[{shipmentNum}]已解绑"));
        }
        case "queryHqUid":
        {
            var type = (string)body["BARCODE_TYPE"];
            var count = (int?)body["BAECODE_NUMBER"] ?? 0;
            if (type != "外箱" && type != "内箱") return Results.Json(Fail("BARCODE_TYPE只能为外箱或内箱"));
            if (count <= 0 || count > 1000) return Results.Json(Fail("BAECODE_NUMBER必须在1到1000之间"));
            var prefix = type == "外箱" ? "HQC" : "HQS";
            var list = new JsonArray();
            for (var i = 0; i < count; i++)
                list.Add(new JsonObject { ["HQUID"] = $"{prefix}{vendorCode}{DateTime.Now:yyMMdd}{Interlocked.Increment(ref uidSerial):D8}" });
            var result = Ok("");
            result["HQUID_BATCH_NO"] = $"{vendorCode}{DateTime.Now:yyyyMMddHHmmssfff}";
            result["TOTAL_NUM"] = count;
            result["HQUIDLIST"] = list;
            return Results.Json(result);
        }
        default:
            return Results.NotFound();
    }
});

app.Run();
