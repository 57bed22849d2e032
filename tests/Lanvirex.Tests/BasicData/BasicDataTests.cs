using System.Text.Json.Nodes;
using Xunit;

namespace Lanvirex.Tests.BasicData;

/// <summary>Basic data through the base-data models (api/bdModel?key=...) and the Bd services.</summary>
public class BasicDataTests(AppFactory app) : IClassFixture<AppFactory>
{
    internal static async Task<long> Ok(Task<Envelope> call)
    {
        var r = await call;
        Assert.True(r.Ok, r.ToString());
        return r.Result?.GetValueKind() == System.Text.Json.JsonValueKind.Number ? r.Result.GetValue<long>() : 0;
    }

    internal static async Task Fails(Task<Envelope> call, string code)
    {
        var r = await call;
        Assert.False(r.Ok, r.ToString());
        Assert.Contains(code, r.Message);
    }

    private Task<Envelope> Add(string model, object body) => app.PostAsync($"bdModel/add?key={model}", body);

    private async Task<JsonArray> Page(string route, params string[] fields) =>
        (await app.PostAsync(route, new { page = 1, pageSize = 50, fieldNames = fields })).Result!["items"]!.AsArray();

    [Fact]
    public async Task Units_KeepBaseUnitRulesAndUniqueNumbers()
    {
        var pcs = await Ok(Add("BdUnitModel", new { number = "U-PCS", name = "个", unitType = 0 }));
        await Ok(app.PostAsync("bdUnit/add", new { number = "U-DZ", name = "打", unitType = 1, baseUnitId = pcs }));
        await Fails(app.PostAsync("bdUnit/add", new { number = "U-BOX", name = "箱", unitType = 1 }), "基础单位不能为空");
        await Fails(Add("BdUnitModel", new { number = "U-BOX", name = "箱", unitType = 1 }), "基础单位不能为空");
        var basic = (await app.PostAsync("bdModel/lookupQuery?key=BdUnitModel", new { page = 1, pageSize = 50, lookupArgs = "basic" })).Result!["items"]!.AsArray();
        Assert.Contains(basic, u => u!["number"]!.GetValue<string>() == "U-PCS");
        Assert.DoesNotContain(basic, u => u!["number"]!.GetValue<string>() == "U-DZ");
        await Fails(Add("BdUnitModel", new { number = "U-PCS", name = "又一个" }), "BaseBd1002");
        var units = await Page("bdModel/customQueryPage?key=BdUnitModel", "Number", "UnitType");
        Assert.Equal(new[] { "U-DZ", "U-PCS" }, units.Select(u => u!["number"]!.GetValue<string>()).Where(u => u.StartsWith("U-")).Order());

        var first = (await app.PostAsync("bdModel/forbid?key=BdUnitModel", new { ids = new[] { pcs } })).Result![0]!;
        var again = (await app.PostAsync("bdModel/forbid?key=BdUnitModel", new { ids = new[] { pcs } })).Result![0]!;
        Assert.True(first["isSuccess"]!.GetValue<bool>());
        Assert.Contains("BaseBd1000", again["message"]!.GetValue<string>());
    }

    [Fact]
    public async Task MaterialGroupsAndMaterials_KeepTheTreeAndTheirUse()
    {
        var unit = await Ok(Add("BdUnitModel", new { number = "G-PCS", name = "个" }));
        var g1 = await Ok(app.PostAsync("bdMaterialGroup/add", new { number = "G1", name = "原材料", pid = 0 }));
        var g2 = await Ok(app.PostAsync("bdMaterialGroup/add", new { number = "G2", name = "钢材", pid = g1 }));
        await Fails(app.PostAsync("bdMaterialGroup/update", new { id = g1, number = "G1", name = "原材料", pid = g2 }), "BdMaterialGroup1004");
        await Ok(Add("BdMaterialModel", new { number = "G-M1", name = "螺丝", unitId = unit, materialGroupId = g2 }));
        await Ok(Add("BdMaterialModel", new { number = "G-M2", name = "钢板", unitId = unit, materialGroupId = g1 }));

        var tree = (await app.GetAsync("bdMaterialGroup/list")).Result!.AsArray();
        Assert.Equal("G2", tree.Single(u => u!["number"]!.GetValue<string>() == "G1")!["children"]![0]!["number"]!.GetValue<string>());
        var materials = await Page("bdModel/customQueryPage?key=BdMaterialModel", "Number", "UnitName", "MaterialGroupName");
        Assert.Contains(materials, u => u!["number"]!.GetValue<string>() == "G-M1" && u["materialGroupName"]!.GetValue<string>() == "钢材");
        var deleted = (await app.PostAsync("bdMaterialGroup/delete", new { ids = new[] { g1 } })).Result![0]!;
        Assert.Contains("BdMaterialGroup1001", deleted["message"]!.GetValue<string>());
    }

    [Fact]
    public async Task AuxPropTypes_CannotBeRenamedWhileMaterialsUseThem()
    {
        var unit = await Ok(Add("BdUnitModel", new { number = "A-PCS", name = "个" }));
        var color = await Ok(Add("BdAuxPropTypeModel", new { number = "COLOR", name = "颜色", inputType = 1 }));
        var size = await Ok(Add("BdAuxPropTypeModel", new { number = "SIZE", name = "尺寸", inputType = 0 }));
        await Ok(Add("BdAuxPropModel", new { number = "RED", name = "红", auxPropTypeId = color }));
        await Ok(Add("BdMaterialModel", new { number = "A-M1", name = "衬衫", unitId = unit, auxPropTypeNumbers = "[\"COLOR\"]" }));

        await Fails(app.PostAsync("bdAuxPropType/update", new { id = color, number = "COLOUR", name = "颜色" }), "BdAuxPropType1000");
        await Ok(app.PostAsync("bdAuxPropType/update", new { id = size, number = "SIZE2", name = "尺寸" }));
        var schema = (await app.GetAsync("bdModel/getModelSchema", new { key = "BdMaterialModel" })).Result!["editColumns"]!.AsArray();
        var options = schema.Single(u => u!["prop"]!.GetValue<string>() == "auxPropTypeNumbers")!["options"]!.AsArray();
        Assert.Equal(new[] { "COLOR", "SIZE2" }, options.Select(u => u!["value"]!.GetValue<string>()).Order());
    }

    [Fact]
    public async Task WarehousesAreasAndLocations_AreShownWithinTheUsersRights()
    {
        var w1 = await Ok(Add("BdWarehouseModel", new { number = "W1", name = "原料仓" }));
        await Ok(Add("BdWarehouseModel", new { number = "W2", name = "成品仓" }));
        var a1 = await Ok(Add("BdWhAreaModel", new { number = "A1", name = "A区", warehouseId = w1 }));
        await Ok(Add("BdWhLocModel", new { number = "L1", name = "1号位", warehouseId = w1, whAreaId = a1 }));
        await Ok(Add("BdWhLocModel", new { number = "L2", name = "2号位", warehouseId = w1, whAreaId = a1 }));
        await Ok(app.PostAsync("stkRoleWhArea/saveRoleWhArea", new { roleId = 1300000000102, warehouseIds = new[] { w1 }, whAreaIds = new[] { a1 } }));

        Assert.Equal("W1", (await app.GetAsync("getBaseData/getWarehouseFirst")).Result!["number"]!.GetValue<string>());
        Assert.Equal("A1", (await app.GetAsync("getBaseData/getWhAreaFirst", new { warehouseId = w1 })).Result!["number"]!.GetValue<string>());
        var areaLocs = (await app.PostAsync("bdModel/lookupQuery?key=BdWhAreaLocModel", new Dictionary<string, object> { ["Page"] = 1, ["PageSize"] = 10, ["WarehouseId"] = w1 })).Result!["items"]!.AsArray();
        Assert.Equal(new[] { "A1[L1]", "A1[L2]" }, areaLocs.Select(u => u!["number"]!.GetValue<string>()).Order());
        var locs = await Page("bdWhLoc/customQueryPage", "Number", "WarehouseName", "WhAreaName");
        Assert.All(locs, u => Assert.Equal("A区", u!["whAreaName"]!.GetValue<string>()));
    }

    [Fact]
    public async Task EmployeesDataGroupsAndBatchFiles_KeepTheirRules()
    {
        var unit = await Ok(Add("BdUnitModel", new { number = "E-PCS", name = "个" }));
        var dept = await Ok(Add("BdDepartmentModel", new { number = "D1", name = "生产部" }));
        await Ok(Add("BdEmployeeModel", new { number = "E1", name = "张三", departmentId = dept, bindUserId = 1300000000111, bindUserName = "系统管理员" }));
        await Ok(Add("BdEmployeeModel", new { number = "E2", name = "李四", departmentId = dept }));
        Assert.Equal("E1", (await app.GetAsync("bdEmployee/getUserBindEmp")).Result!["number"]!.GetValue<string>());

        var g1 = await Ok(app.PostAsync("bdDataGroup/add", new { number = "DG1", name = "分组1", groupKey = "BdMaterial", pid = 0 }));
        await Ok(app.PostAsync("bdDataGroup/add", new { number = "DG2", name = "分组2", groupKey = "BdMaterial", pid = g1 }));
        await Ok(app.PostAsync("bdDataGroup/add", new { number = "DG1", name = "别的用途", groupKey = "BdCustomer", pid = 0 }));
        await Fails(app.PostAsync("bdDataGroup/add", new { number = "DG1", name = "重复", groupKey = "BdMaterial", pid = 0 }), "BaseBd1002");
        await Ok(app.PostAsync("bdDataGroup/delete", new { ids = new[] { g1 } }));
        Assert.Empty((await app.GetAsync("bdDataGroup/list", new { groupKey = "BdMaterial" })).Result!.AsArray());

        var m1 = await Ok(Add("BdMaterialModel", new { number = "E-M1", name = "螺丝", unitId = unit, isBatchManage = true }));
        var lot = await Ok(app.PostAsync("bdBatchFile/add", new { batchNo = "LOT1", materialId = m1, memo = "first" }));
        await Ok(app.PostAsync("bdBatchFile/add", new { batchNo = "LOT2", materialId = m1 }));
        await Fails(app.PostAsync("bdBatchFile/add", new { batchNo = "LOT1", materialId = m1 }), "BdBatchFile1001");
        Assert.False((await app.PostAsync("bdBatchFile/delete", new { ids = new[] { lot } })).Ok);
        var files = await Page("bdBatchFile/customQueryPage", "BatchNo", "MaterialNumber");
        Assert.All(files, u => Assert.Equal("E-M1", u!["materialNumber"]!.GetValue<string>()));
    }

    [Fact]
    public async Task MappingsAndProjectData_KeepTheirChecks()
    {
        await Ok(Add("BdConverMappingModel", new { number = "1", name = "A", monthDay = 0, converType = 0 }));
        await Ok(Add("BdConverMappingModel", new { number = "1", name = "X", monthDay = 1, converType = 0 }));
        await Fails(Add("BdConverMappingModel", new { number = "1", name = "B", monthDay = 0, converType = 0 }), "对应映射关系已存在");
        await Fails(Add("BdConverMappingModel", new { name = "C", monthDay = 0, converType = 1 }), "请输入原月日");

        await Ok(Add("BdAlcoholConcentrationModel", new { temperature = 20, concentration = 52, massFraction = 44.31 }));
        await Ok(Add("BdAlcoholConcentrationModel", new { temperature = 20, concentration = 53, massFraction = 45.25 }));
        await Fails(Add("BdAlcoholConcentrationModel", new { temperature = 20, concentration = 52 }), "BaseBd1002");

        await Ok(Add("BdStockTypeMaintenanceModel", new { number = "ST1", name = "包装入库", businessType = 2, inOutBiz = 0 }));
        await Ok(Add("ProjBarPrintMappingModel", new { number = "DEV1", printName = "Printer-A" }));
        await Fails(Add("ProjBarPrintMappingModel", new { printName = "Printer-B" }), "设备编码不能为空");
        await Ok(Add("ZfSpotCheckSampleModel", new { barcode = "QR1", partNumber = "P1" }));
        await Fails(Add("ZfSpotCheckSampleModel", new { barcode = "QR1", partNumber = "P2" }), "二维码QR1已存在");
        var samples = await Page("bdModel/customQueryPage?key=ZfSpotCheckSampleModel", "Number", "Barcode");
        Assert.Equal("QR1", samples.Single()!["number"]!.GetValue<string>());
    }

    [Fact]
    public async Task BasicData_ExportsAndImportsBackWithTheirReferencesOrNotAtAll()
    {
        var pcs = await Ok(Add("BdUnitModel", new { number = "I-PCS", name = "件" }));
        var box = await Ok(Add("BdUnitModel", new { number = "I-BOX", name = "箱", unitType = 1, baseUnitId = pcs }));
        Assert.Equal(200, (int)(await app.Client.GetAsync("/api/bdModel/importTemplate?key=BdUnitModel")).StatusCode);
        async Task<byte[]> Export(params long[] ids) => await (await app.Client.PostAsync("/api/bdModel/export?key=BdUnitModel", System.Net.Http.Json.JsonContent.Create(new { ids }))).Content.ReadAsByteArrayAsync();
        var (both, boxOnly) = (await Export(pcs, box), await Export(box));
        async Task<Envelope> Import(byte[] bytes)
        {
            using var form = new MultipartFormDataContent { { new ByteArrayContent(bytes), "file", "units.xlsx" } };
            return await Envelope.Read(await app.Client.PostAsync("/api/bdModel/import?key=BdUnitModel", form));
        }
        await Ok(app.PostAsync("bdModel/delete?key=BdUnitModel", new { ids = new[] { box } }));
        // I-PCS is still there: the whole file is refused and I-BOX stays out
        Assert.Contains("I-PCS 已存在", (await Import(both)).Message);
        Assert.DoesNotContain(await Page("bdModel/customQueryPage?key=BdUnitModel", "Number"), u => u!["number"]!.GetValue<string>() == "I-BOX");

        await Ok(Import(boxOnly));
        var units = await Page("bdModel/customQueryPage?key=BdUnitModel", "Number", "BaseUnitName");
        Assert.Equal("件", units.Single(u => u!["number"]!.GetValue<string>() == "I-BOX")!["baseUnitName"]!.GetValue<string>());
    }

    [Fact]
    public async Task Owners_ForbidEnableAndLookupShowOnlyEnabledGrantedOnes()
    {
        var o1 = await Ok(Add("BdOwnerModel", new { number = "F-O1", name = "货主甲" }));
        var o2 = await Ok(Add("BdOwnerModel", new { number = "F-O2", name = "货主乙" }));
        await Ok(app.PostAsync("bdModel/forbid?key=BdOwnerModel", new { ids = new[] { o1, o2 } }));
        Assert.True((await app.PostAsync("bdModel/enable?key=BdOwnerModel", new { ids = new[] { o1 } })).Result![0]!["isSuccess"]!.GetValue<bool>());
        Assert.Contains("BaseBd1001", (await app.PostAsync("bdModel/enable?key=BdOwnerModel", new { ids = new[] { o1 } })).Result![0]!["message"]!.GetValue<string>());
        var lookup = (await app.PostAsync("bdOwner/lookupQuery", new { page = 1, pageSize = 10, keyword = "F-O" })).Result!["items"]!.AsArray();
        Assert.Equal("F-O1", lookup.Single()!["number"]!.GetValue<string>());
        Assert.Equal("F-O2", (await app.GetAsync("bdOwner/getLookupData", new { id = o2 })).Result!["number"]!.GetValue<string>());

        await Ok(app.PostAsync("stkRoleOwner/saveRoleOwner", new { roleId = 1300000000102, ownerIds = new[] { o2 } }));
        Assert.Equal("F-O2", (await app.GetAsync("getBaseData/getOwnerFirst")).Result!["number"]!.GetValue<string>());
    }

    [Fact]
    public async Task Deliveries_AreOfferedInTheLookupWithoutAKeyword()
    {
        var id = await Ok(app.PostAsync("projDelivery/add", new { billNo = "L-DLV1", date = "2026-12-01" }));
        await Ok(app.PostAsync("projDelivery/audit", new { ids = new[] { id } }));
        var lookup = (await app.PostAsync("bdModel/lookupQuery?key=BdDeliveryModel", new { page = 1, pageSize = 10 })).Result!["items"]!.AsArray();
        Assert.Contains("L-DLV1", lookup.Select(u => u!["number"]!.GetValue<string>()));
    }

    [Fact]
    public async Task AssetCategories_AreOfferedFromTheirDictionary()
    {
        await Ok(app.PostAsync("sysDictType/add", new { code = "DictAssetCategory", name = "资产出库类别" }));
        var typeId = (long)(await app.PostAsync("sysDictType/page", new { page = 1, pageSize = 10, code = "DictAssetCategory" })).Result!["items"]![0]!["id"]!;
        await Ok(app.PostAsync("sysDictData/add", new { dictTypeId = typeId, value = "ZC1", label = "固定资产" }));
        var lookup = (await app.PostAsync("bdModel/lookupQuery?key=DictAssetCategoryModel", new { page = 1, pageSize = 10 })).Result!["items"]!.AsArray();
        Assert.Equal(["ZC1:固定资产"], lookup.Select(u => $"{u!["number"]}:{u["name"]}"));
    }

    [Fact]
    public async Task Materials_AreFoundWithTheirChildGroupsAndKeepAuxPropsOnceStocked()
    {
        var unit = await Ok(Add("BdUnitModel", new { number = "H-PCS", name = "个" }));
        var g1 = await Ok(app.PostAsync("bdMaterialGroup/add", new { number = "H1", name = "原材料", pid = 0 }));
        var g2 = await Ok(app.PostAsync("bdMaterialGroup/add", new { number = "H2", name = "钢材", pid = g1 }));
        var m1 = await Ok(Add("BdMaterialModel", new { number = "H-M1", name = "螺丝", unitId = unit, materialGroupId = g1 }));
        await Ok(Add("BdMaterialModel", new { number = "H-M2", name = "钢板", unitId = unit, materialGroupId = g2 }));
        async Task<string[]> InGroup(bool withChildren) => (await app.PostAsync("bdModel/customQueryPage?key=BdMaterialModel", new { page = 1, pageSize = 10, fieldNames = new[] { "Number" },
            conditions = new[] { new { fieldName = "MaterialGroupId", op = 0, value = g1 } }, extraParam = new { IsWithChildGroup = withChildren } })).Result!["items"]!.AsArray().Select(u => u!["number"]!.GetValue<string>()).Order().ToArray();
        Assert.Equal(new[] { "H-M1" }, await InGroup(false));
        Assert.Equal(new[] { "H-M1", "H-M2" }, await InGroup(true));

        object Update(string aux) => new { id = m1, number = "H-M1", name = "螺丝", unitId = unit, materialGroupId = g1, auxPropTypeNumbers = aux };
        await Ok(app.PostAsync("bdMaterial/update", Update("[\"C\"]")));
        Microsoft.Extensions.DependencyInjection.ServiceProviderServiceExtensions.GetRequiredService<SqlSugar.ISqlSugarClient>(app.Services)
            .Insertable(new Lanvirex.Core.Entity.StkInventory { Id = Yitter.IdGenerator.YitIdHelper.NextId(), MaterialId = m1, UnitId = unit, Qty = 1 }).ExecuteCommand();
        await Fails(app.PostAsync("bdMaterial/update", Update("[]")), "BdMaterial1000");
    }

    [Fact]
    public async Task AlcoholConcentration_KeepsItsFractionsUnderTheDerivedNumber()
    {
        var id = await Ok(Add("BdAlcoholConcentrationModel", new { temperature = 20, concentration = 50, volumeFraction = 50.0, massFraction = 42.43 }));
        var row = (await app.PostAsync("bdModel/get?key=BdAlcoholConcentrationModel", new { id })).Result!;
        Assert.Equal(("20_50", 50m, 42.43m), (row["number"]!.GetValue<string>(), (decimal)row["volumeFraction"]!, (decimal)row["massFraction"]!));
    }
}
