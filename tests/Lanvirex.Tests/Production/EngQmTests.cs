/*
 * Exercises engineering master data (equipment, document groups, uploaded documents) and the
 * quality endpoints for inspection bills, emergency stops and line preferences. Each step posts
 * one request and checks either its error message or the row or flag it leaves in the database.
 * ProdData supplies unique numbers, linked master rows and direct database access. The document
 * test builds a multipart upload itself, sends it through app.Client and reads the reply with
 * Envelope.Read.
 */
using System.Net.Http.Headers;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;
using Xunit;

namespace Lanvirex.Tests.Production;

/// <summary>Engineering data (operations, equipment, document groups and files) and the quality desks.</summary>
public class EngQmTests(AppFactory app) : IClassFixture<AppFactory>
{
    [Fact]
    public async Task EquipmentInAGroupNeedsTheGroup()
    {
        // With type 1 the add fails because no equipment group is given. With type 0 the same kind
        // of request is accepted.
        Assert.Contains("设备组不能为空", (await app.PostAsync("engEquipment/add", new { number = "EQG", name = "组内", type = 1 })).Message);
        Assert.True((await app.PostAsync("engEquipment/add", new { number = "EQ1", name = "设备", type = 0 })).Ok);
    }

    [Fact]
    public async Task DocumentsAreNamedByTheLeafGroupRule()
    {
        var d = new ProdData(app);
        // A non-leaf root group with pid 0, under which the leaf below is created.
        var root = (await app.PostAsync("engDocumentGroup/add", new { number = "G" + d.Key, name = "工艺", pid = 0, isLeaf = false })).Result.GetValue<long>();
        // The leaf's nameRule lists what an uploaded file name is split into, here the material
        // number and then the document version.
        var leaf = (await app.PostAsync("engDocumentGroup/add", new { number = "H" + d.Key, name = "作业指导", pid = root, isLeaf = true, nameRule = "物料编码,文档版本号" })).Result.GetValue<long>();
        // A leaf group cannot take a child group.
        Assert.Contains("叶子节点", (await app.PostAsync("engDocumentGroup/add", new { number = "I" + d.Key, name = "x", pid = leaf, isLeaf = true })).Message);

        async Task<Envelope> Upload(string name)
        {
            // Sends one small text file in the "files" form field, named by the caller. The name
            // carries the rule's parts joined by "+".
            var form = new MultipartFormDataContent { { new ByteArrayContent("SOP"u8.ToArray()) { Headers = { ContentType = new MediaTypeHeaderValue("text/plain") } }, "files", name } };
            return await Envelope.Read(await app.Client.PostAsync($"/api/engDocument/uploadFileList?documentGroupId={leaf}", form));
        }
        // "P{Key}+V2" names this test's product and version 2, and the saved document below
        // carries exactly that material and version.
        Assert.True((await Upload($"P{d.Key}+V2.txt")).Ok);
        var doc = d.Db.Queryable<EngDocument>().First(u => u.DocumentGroupId == leaf);
        Assert.Equal((d.Product, 2m), (doc.MaterialId, doc.Version));
        // An unknown material number in the file name rejects the upload.
        Assert.Contains("不存在", (await Upload("NOPE+V1.txt")).Message);
        Assert.True((await app.PostAsync("engDocument/audit", new { ids = new[] { doc.Id } })).Ok);
        // Once the document is audited, its file name can no longer be changed.
        Assert.Contains("已审核", (await app.PostAsync("engDocument/updateFileName", new { id = doc.Id, fileName = $"P{d.Key}+V3" })).Message);
    }

    [Fact]
    public async Task InspectionBillAddsToTheNoticeAndUnAuditGivesItBack()
    {
        var d = new ProdData(app);
        // An approved notice whose NsBillNo is the purchase order number that the inspection bills
        // below look up by purchaseBillNo.
        var notice = d.Add(new StkInNotice { BillNo = "IN" + d.Key, BillType = "CGDD", NsBillNo = "PO" + d.Key, DocumentStatus = DocumentStatus.Approved });
        // Adds one line of 100 of the part, which the bills match by seq and material.
        d.Db.Insertable(new StkInNoticeEntry { EntryId = ProdData.NewId(), Id = notice, Seq = 1, MaterialId = d.Part, Qty = 100, UnitId = d.Unit }).ExecuteCommand();
        object Bill(decimal qty) => new { purchaseBillNo = "PO" + d.Key, entries = new[] { new { seq = 1, materialId = d.Part, qty } } };
        var id = (await app.PostAsync("qmInspectBill/add", Bill(60))).Result.GetValue<long>();
        StkInNoticeEntry Line() => d.Db.Queryable<StkInNoticeEntry>().First(u => u.Id == notice);
        // Adding a bill for 60 raises the notice line's inspected quantity to 60 straight away.
        Assert.Equal(60, Line().QtyInspected);
        await app.PostAsync("qmInspectBill/add", Bill(50)); // more than is left: saved but not audited
        Assert.Equal(60, Line().QtyInspected);
        // A purchase order number with no notice is rejected as having no source bill.
        Assert.Contains("源单不存在", (await app.PostAsync("qmInspectBill/add", new { purchaseBillNo = "X", entries = new[] { new { seq = 1, materialId = d.Part, qty = 1 } } })).Message);
        Assert.True((await app.PostAsync("qmInspectBill/unAudit", new { ids = new[] { id } })).Ok);
        // Un-auditing the first bill takes its 60 back off the notice line.
        Assert.Equal(0, Line().QtyInspected);
    }

    [Fact]
    public async Task EmergencyStopOfLinesAndOrderLines()
    {
        var d = new ProdData(app);
        var line = d.Add(new PrdLine { Number = "L" + d.Key, Name = "一线" });
        // An empty list of lines is refused before anything is changed.
        Assert.Equal("请选择要操作的产线", (await app.PostAsync("qmEmergencyStop/emergencyStopLine", new { lineIds = Array.Empty<long>() })).Message);
        Assert.True((await app.PostAsync("qmEmergencyStop/emergencyStopLine", new { lineIds = new[] { line }, isEmergencyStop = true })).Ok);
        Assert.True(d.Db.Queryable<PrdLine>().First(u => u.Id == line).IsEmergencyStop);
        // Starting work on the stopped line succeeds and clears its emergency-stop flag.
        Assert.Contains("开工成功", (await app.PostAsync("prdLine/startWork", new { entryIds = new[] { line } })).Result[0]["message"].GetValue<string>());
        Assert.False(d.Db.Queryable<PrdLine>().First(u => u.Id == line).IsEmergencyStop);

        var (mi, e10, _) = await d.AuditedMi(app, 5);
        // Scanning the order's bill number finds its order lines. An unknown code fails with a
        // not-found message.
        var lines = await app.GetAsync("qmEmergencyStop/scanMiEntries", new { scanCode = d.Db.Queryable<PrdMi>().First(u => u.Id == mi).BillNo });
        Assert.True(lines.Ok, lines.ToString());
        // Stopping by order line sets the flag on that PrdMiEntry row.
        Assert.True((await app.PostAsync("qmEmergencyStop/emergencyStopMiEntry", new { miEntryIds = new[] { e10 } })).Ok);
        Assert.True(d.Entry(e10).IsEmergencyStop);
        Assert.Contains("未找到", (await app.GetAsync("qmEmergencyStop/scanMiEntries", new { scanCode = "NOPE" })).Message);

        Assert.True((await app.PostAsync("prdLinePreference/save", new { prdLineId = line })).Ok);
        // The get call returns the saved line as its id field.
        Assert.Equal(line, (await app.GetAsync("prdLinePreference/get")).Result["id"].GetValue<long>());
    }
}
