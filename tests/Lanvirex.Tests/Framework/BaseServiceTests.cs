/*
 * Exercises the generic service endpoints through the sysCodeRule, sysReportTemplate and
 * prdCutterIn APIs: numbering from a code rule, line sync on update, per-id answers of forbid,
 * enable, delete, audit, unAudit and cancel, the custom query page, and export then import. All
 * tests share one AppFactory and its database through the class fixture, so each test uses rule
 * numbers of its own and filters on them. AddRule creates rules for SysReportTemplate, and
 * Messages flattens a batch answer into strings that are compared exactly or by their error code.
 */
using System.Text.Json.Nodes;
using Xunit;

namespace Lanvirex.Tests.Framework;

/// <summary>The base services (add/get/update/delete, forbid/enable, audit/unAudit/cancel, custom page, export/import, numbering).</summary>
public class BaseServiceTests(AppFactory app) : IClassFixture<AppFactory>
{
    /// <summary>
    /// Adds a code rule with the given lines (none is allowed) and returns the new id from Result;
    /// a failed add stops the test here.
    /// </summary>
    private async Task<long> AddRule(string number, params object[] entries)
    {
        var r = await app.PostAsync("sysCodeRule/add", new { number, name = number, entityName = "SysReportTemplate", entries });
        Assert.True(r.Ok, r.ToString());
        return (long)r.Result;
    }

    /// <summary>
    /// Each element of a batch answer becomes, for example, "True:..." or "False:...", since a bool
    /// converts to a capitalised True or False.
    /// </summary>
    private static string[] Messages(Envelope r) => r.Result.AsArray().Select(u => (bool)u["isSuccess"] + ":" + (string)u["message"]).ToArray();

    [Fact]
    public async Task AddWithoutNumberTakesTheCodeRuleAndLinesAreSyncedOnUpdate()
    {
        // With a text line "RT" and a serial of length 3, the two templates added without a number
        // get RT001 and RT002, checked in ascending number order.
        var id = await AddRule("SysReportTemplate_Number", new { seq = 1, elementType = 0, elementValue = "RT" }, new { seq = 2, elementType = 3, length = 3 });
        foreach (var name in new[] { "A", "B" }) Assert.True((await app.PostAsync("sysReportTemplate/add", new { name })).Ok);
        var page = await app.PostAsync("sysReportTemplate/pageByKeyword", new { page = 1, pageSize = 10, field = "number", order = "ascending" });
        Assert.Equal(["RT001", "RT002"], page.Result["items"].AsArray().Select(u => (string)u["number"]));
        Assert.Contains("BaseBd1002", (await app.PostAsync("sysCodeRule/add", new { number = "SysReportTemplate_Number" })).Message);

        var rule = (await app.GetAsync("sysCodeRule/get", new { id })).Result;
        var first = rule["entries"].AsArray().First(u => (int)u["seq"] == 1);
        first["elementValue"] = "T";
        // first still belongs to the fetched entries array, and a JsonNode can't take a second
        // parent, so a deep clone goes into the new array. The clone keeps entryId, while the new
        // seq 2 line has none.
        rule["entries"] = new JsonArray(first.DeepClone(), new JsonObject { ["seq"] = 2, ["elementType"] = 3, ["length"] = 2 });
        Assert.True((await app.PostAsync("sysCodeRule/update", rule)).Ok);
        var entries = (await app.GetAsync("sysCodeRule/get", new { id })).Result["entries"].AsArray();
        Assert.Equal(2, entries.Count);
        // Two lines remain, so the old seq 2 line was dropped; seq 1 kept its entryId, so it was
        // updated in place rather than inserted again.
        Assert.Equal((long)first["entryId"], (long)entries.First(u => (int)u["seq"] == 1)["entryId"]);
        Assert.True((await app.PostAsync("sysReportTemplate/add", new { name = "C" })).Ok);
        // RT001 and RT002 don't contain T01, so a total of 1 means template C was numbered from
        // the updated rule, "T" plus a two-digit serial.
        Assert.Equal(1, (await app.PostAsync("sysReportTemplate/pageByKeyword", new { page = 1, pageSize = 10, keyword = "T01" })).Result["total"].GetValue<int>());
    }

    [Fact]
    public async Task ForbidEnableAndDeleteAnswerPerId()
    {
        var id = await AddRule("R_Forbid");
        // The two ids are answered one by one: the existing rule is forbidden, while id 7, which
        // doesn't exist, fails on its own.
        Assert.Equal(["True:编码: R_Forbid 禁用成功", "False:[Base1000] Id: 7 不存在"], Messages(await app.PostAsync("sysCodeRule/forbid", new { ids = new[] { id, 7 } })));
        Assert.Contains("BaseBd1000", Messages(await app.PostAsync("sysCodeRule/forbid", new { ids = new[] { id } }))[0]);
        Assert.StartsWith("True", Messages(await app.PostAsync("sysCodeRule/enable", new { ids = new[] { id } }))[0]);
        Assert.Contains("BaseBd1001", Messages(await app.PostAsync("sysCodeRule/enable", new { ids = new[] { id } }))[0]);
        Assert.Equal(["True:编码: R_Forbid 删除成功"], Messages(await app.PostAsync("sysCodeRule/delete", new { ids = new[] { id } })));
        Assert.Null((await app.GetAsync("sysCodeRule/get", new { id })).Result);
    }

    [Fact]
    public async Task BillAuditUnAuditCancelFollowTheStatus()
    {
        // The calls run in this order because each one checks the status the previous one left. An
        // audited bill refuses a second audit, delete and cancel; after unAudit and cancel, it
        // refuses audit.
        var id = (long)(await app.PostAsync("prdCutterIn/add", new { billNo = "CI-1" })).Result;
        Assert.Contains("BaseBill1004", (await app.PostAsync("prdCutterIn/add", new { billNo = "CI-1" })).Message);
        Assert.StartsWith("True", Messages(await app.PostAsync("prdCutterIn/audit", new { ids = new[] { id } }))[0]);
        Assert.Contains("BaseBill1000", Messages(await app.PostAsync("prdCutterIn/audit", new { ids = new[] { id } }))[0]);
        Assert.Contains("BaseBill1003", Messages(await app.PostAsync("prdCutterIn/delete", new { ids = new[] { id } }))[0]);
        Assert.Contains("BaseBill1007", Messages(await app.PostAsync("prdCutterIn/cancel", new { ids = new[] { id } }))[0]);
        Assert.StartsWith("True", Messages(await app.PostAsync("prdCutterIn/unAudit", new { ids = new[] { id } }))[0]);
        Assert.StartsWith("True", Messages(await app.PostAsync("prdCutterIn/cancel", new { ids = new[] { id } }))[0]);
        Assert.Contains("BaseBill1006", Messages(await app.PostAsync("prdCutterIn/audit", new { ids = new[] { id } }))[0]);
    }

    [Fact]
    public async Task CustomQueryPageJoinsLinesAndAppliesConditions()
    {
        await AddRule("Q_One", new { seq = 1, elementType = 0, elementValue = "X" }, new { seq = 2, elementType = 3, length = 4 });
        await AddRule("Q_Two");
        // Conditions sharing orGroup "g" are joined by OR, and that group is ANDed with the
        // LikeLeft filter. Q_One passes through its length-4 line, and Q_Two passes through its
        // number.
        var r = await app.PostAsync("sysCodeRule/customQueryPage", new
        {
            page = 1, pageSize = 10,
            fieldNames = new[] { "Number", "Entries_ElementValue", "Entries_Length" },
            conditions = new object[] { new { fieldName = "Number", op = "LikeLeft", value = "Q_" }, new { fieldName = "Entries_Length", op = "Equals", value = 4, orGroup = "g" }, new { fieldName = "Number", op = "Equals", value = "Q_Two", orGroup = "g" } },
            orderBys = new[] { new { fieldName = "Number", sort = "Desc" } },
        });
        Assert.True(r.Ok, r.ToString());
        // Rows are per line: Q_One appears only for its length-4 line, whose elementValue is null,
        // and Q_Two appears with no line at all. Null concatenates as empty, so both rows end with
        // ":", and Desc puts Q_Two first.
        Assert.Equal(["Q_Two:", "Q_One:"], r.Result["items"].AsArray().Select(u => (string)u["number"] + ":" + (string)u["entries_ElementValue"]));
        Assert.Contains("NoSuch", (await app.PostAsync("sysCodeRule/customQueryPage", new { fieldNames = new[] { "NoSuch" } })).Message);
        var config = await app.GetAsync("sysCodeRule/getCustomQueryConfig", new { tableId = "t" });
        Assert.Contains(config.Result["listColumns"].AsArray(), u => (string)u["fieldName"] == "entries_ElementType" && u["options"].AsArray().Count == 4);
    }

    [Fact]
    public async Task NotEqualsOrNullKeepsTheLinesWithoutAValue()
    {
        await AddRule("N_One", new { seq = 1, elementType = 0, elementValue = "A" }, new { seq = 2, elementType = 3, length = 2 });
        var r = await app.PostAsync("sysCodeRule/customQueryPage", new
        {
            page = 1, pageSize = 10, fieldNames = new[] { "Number", "Entries_ElementValue" },
            conditions = new object[] { new { fieldName = "Number", op = "Equals", value = "N_One" }, new { fieldName = "Entries_ElementValue", op = "NotEqualsOrNull", value = "A" } },
        });
        Assert.True(r.Ok, r.ToString());
        Assert.Equal(["N_One:"], r.Result["items"].AsArray().Select(u => (string)u["number"] + ":" + (string)u["entries_ElementValue"]));
    }

    [Fact]
    public async Task BetweenKeepsTheRowsOnBothBounds()
    {
        await AddRule("B_One", new { seq = 1, elementType = 0, elementValue = "B" }, new { seq = 2, elementType = 3, length = 2 });
        var r = await app.PostAsync("sysCodeRule/customQueryPage", new
        {
            page = 1, pageSize = 10, fieldNames = new[] { "Number", "Entries_Seq" },
            conditions = new object[] { new { fieldName = "Number", op = "Equals", value = "B_One" }, new { fieldName = "Entries_Seq", op = "Between", value = new[] { 1, 2 } } },
        });
        Assert.True(r.Ok, r.ToString());
        // Between 1 and 2 keeps both lines, so both bounds are inclusive; Order() is used because
        // no sort order is given.
        Assert.Equal([1, 2], r.Result["items"].AsArray().Select(u => (int)u["entries_Seq"]).Order());
    }

    [Fact]
    public async Task ExportedRecordsImportBackWithTheirLines()
    {
        var id = await AddRule("E_One", new { seq = 1, elementType = 0, elementValue = "E" }, new { seq = 2, elementType = 3, length = 2 });
        var export = await app.Client.PostAsync("/api/sysCodeRule/export", System.Net.Http.Json.JsonContent.Create(new { ids = new[] { id } }));
        var bytes = await export.Content.ReadAsByteArrayAsync();
        // The rule is deleted first so that the import meets no rule numbered E_One.
        Assert.True((await app.PostAsync("sysCodeRule/delete", new { ids = new[] { id } })).Ok);

        // A new form is built on each call, because the using disposes it, with its content, after
        // the post.
        async Task<Envelope> Import()
        {
            using var form = new MultipartFormDataContent { { new ByteArrayContent(bytes), "file", "rules.xlsx" } };
            return await Envelope.Read(await app.Client.PostAsync("/api/sysCodeRule/import", form));
        }
        Assert.True((await Import()).Ok);
        var page = await app.PostAsync("sysCodeRule/page", new { page = 1, pageSize = 10, number = "E_One" });
        var newId = (long)page.Result["items"][0]["id"];
        var entries = (await app.GetAsync("sysCodeRule/get", new { id = newId })).Result["entries"].AsArray();
        Assert.Equal(["E", null], entries.OrderBy(u => (int)u["seq"]).Select(u => (string)u["elementValue"]));
        // Importing the same file again, now that E_One exists, is expected to be refused.
        Assert.Contains("已存在", (await Import()).Message);
    }
}
