// Stand-in for the material photo server (an outside server, not rebuilt), read by the IQC plan query (PhotoServer:PortalUrl)
// and the handheld ERP stock query (PhotoServer:PhotosUrl). The photos of a material are the files of the folder
// <DataFolder>/<material number>/.
// - GET /su/item2photo.asp?ItemNO=<number>: an HTML page with one <img class="double-border" src="./img/<number>/<file>"> per
//   file of that material (none for a material without files).
// - GET /su/img/<number>/<file>: the file itself.
// Start: dotnet run --project stubs/PhotoServer -- --urls http://127.0.0.1:5812 [--DataFolder <folder>]
using System.Net;
using Microsoft.Extensions.FileProviders;

var app = WebApplication.CreateBuilder(args).Build();
var folder = Path.GetFullPath(app.Configuration["DataFolder"] ?? Path.Combine(AppContext.BaseDirectory, "data"));
Directory.CreateDirectory(folder);

app.UseStaticFiles(new StaticFileOptions { FileProvider = new PhysicalFileProvider(folder), RequestPath = "/su/img" });
app.MapGet("/su/item2photo.asp", (string itemNo) =>
{
    var dir = Path.Combine(folder, itemNo ?? "");
    var files = itemNo is { Length: > 0 } && Directory.Exists(dir) ? Directory.GetFiles(dir).Select(Path.GetFileName).Order().ToArray() : [];
    var images = files.Select(f => $"<img class=\"double-border\" src=\"./img/{Uri.EscapeDataString(itemNo)}/{Uri.EscapeDataString(f)}\">");
    return Results.Content($"<html><body><h3>{WebUtility.HtmlEncode(itemNo)}</h3>{string.Concat(images)}</body></html>", "text/html; charset=utf-8");
});

app.Run();
