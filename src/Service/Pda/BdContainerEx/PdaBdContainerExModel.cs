/*
 * Drives a PDA screen that turns a scanned container label, plus optional serial barcodes, into a
 * stored container with bound barcode records, and can then print a label for it. Scans and field
 * selections only stage state: label fields and serial codes go into the BillCells string
 * dictionary, such as Container_* and Barcode_N, along with an in-memory container and barcode
 * list. Submit reads that dictionary back inside a unit of work to build the container, insert
 * barcodes and bind them, then saves the data object as user config. BillDataInitialization
 * restores part of that config on the next session. Every handler ends with RefreshShow, which
 * copies the data object into the show object the PDA displays.
 */
using System.Collections.Generic;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;
using SqlSugar;
using Lanvirex.Application.Pda.Base;
using Lanvirex.Application.Pda.Bill.Interface.Bill;
using Lanvirex.Application.Service.Pda.Bill.Interface.Bill;
using Lanvirex.Application.Pda.Barcode;
using Lanvirex.Application.Pda.Barcode.Dto;
using Lanvirex.Application.Pda.Enum;
using Lanvirex.Application.Pda.Helper;
using Lanvirex.Application.Service.Contract;
using Lanvirex.Application.Service.Pda.BdContainerEx.Dto;
using Lanvirex.Application.Service.Pda.SplitBarcode.Dto;
using Admin.NET.Core;
using Furion;
using Furion.FriendlyException;
using Furion.Localization;
using Lanvirex.Application.ErrorCodes;
using Lanvirex.Application.Pda.Contract;
using Newtonsoft.Json;
using Stimulsoft.Report;
using Stimulsoft.Report.Export;
using Yitter.IdGenerator;

namespace Lanvirex.Application.Service.Pda.BdContainerEx;

/// <summary>
/// PDA 箱码生成
/// </summary>
public class PdaBdContainerExModel : PdaModelBillBase<PdaBdContainerExShow, PdaBdContainerExData>
{
    /// <summary>
    /// 箱码服务
    /// </summary>
    private BdContainerService ContainerService => App.GetService<BdContainerService>(ServiceProvider);

    /// <summary>
    /// 条码服务
    /// </summary>
    private BdBarcodeService BarcodeService => App.GetService<BdBarcodeService>(ServiceProvider);

    /// <summary>
    /// 条码仓储
    /// </summary>
    private SqlSugarRepository<BdBarcode> BarcodeRep => App.GetService<SqlSugarRepository<BdBarcode>>(ServiceProvider);


    /// <summary>
    /// Pda 通讯标识
    /// </summary>
    public override string Key { get; } = "BdContainerEx";

    /// <summary>
    /// 单据结构
    /// </summary>
    public override IPdaSchema BillSchema { get; } = new PdaBdContainerExSchema();

    /// <summary>
    /// Hands the provider to the base class. The service and repository properties above are
    /// expression-bodied, so every access performs a new App.GetService lookup with the base's
    /// ServiceProvider.
    /// </summary>
    public PdaBdContainerExModel(IServiceProvider serviceProvider) : base(serviceProvider)
    {
    }

    /// <summary>
    /// 初始化
    /// </summary>
    /// <inheritdoc />
    public override void Initialization()
    {
        var schema = (PdaBdContainerExSchema)BillSchema;

        // 箱码生成规则
        var codeRules = BarcodeRep.Change<SysCodeRule>().GetList(u => u.EntityName == "BdContainer" && u.IsForbid == false);
        // Both cells are defined in PdaBdContainerExSchema below, so the null-forgiving Find
        // expects these field names to stay in step with that schema.
        var codeRuleCell = schema.BillCells.Find(r => r.Fieldname == "codeRule")!;
        // Clearing first keeps repeated initialization from duplicating options. Options belong to
        // this model's schema instance, created by the BillSchema property initializer.
        codeRuleCell.Options.Clear();
        // Each option's value is the rule Id as a string and its label is the rule name.
        // SelectFieldData later stores the chosen value under BillCells["codeRule"].
        codeRules.ForEach(r => codeRuleCell.Options.Add(new PdaColumnOption(r.Id.ToString()!, r.Name!)));

        // 模板
        var codeTemplates = BarcodeRep.Change<SysReportTemplate>().GetList(u => u.FuncKey == "bdContainer");
        var templateCell = schema.BillCells.Find(r => r.Fieldname == "template")!;
        templateCell.Options.Clear();
        // Template options use the same Id/name shape. The "print" branch of SubmitReturnData
        // parses the chosen value back to a long template Id.
        codeTemplates.ForEach(r => templateCell.Options.Add(new PdaColumnOption(r.Id.ToString()!, r.Name!)));
    }

    /// <summary>
    /// 刷新界面
    /// </summary>
    public override void RefreshShow(long tranId)
    {
        var data = GetPdaData(tranId);
        var show = GetPdaShow(tranId);

        show.IsNew = data.IsNew;
        // Maps the enum to the PDA's codes: In gives "1", Out gives "2", and anything else gives
        // "0". SelectFieldDataStatus performs the reverse mapping for "1" and "2" only.
        show.Status = data.Status == BdContainerExStatus.In ? "1" : data.Status == BdContainerExStatus.Out ? "2" : "0";

        // 箱码信息
        show.PackageNo = data.Container?.Number;

        // 条码信息
        show.Barcodes.Clear();
        // The displayed barcode list is rebuilt from the staged BdBarcode objects. Title is the
        // code text, Label and Value come from the attached material, so each staged barcode needs
        // its Material set, as ScanBarcode does.
        data.Barcodes.ForEach(r => show.Barcodes.Add(new PdaBdContainerDataBarcodeInfo
        {
            BarcodeId = r.Id,
            Title = r.Barcode,
            Label = r.Material.Number!,
            Value = r.Material.Name!,
            Qty = r.Qty,
        }));

        // Copying after Clear cannot hit duplicate keys, because the source is itself a dictionary
        // with unique keys.
        show.BillCells.Clear();
        foreach (var item in data.BillCells)
        {
            show.BillCells.Add(item.Key, item.Value);
        }
    }

    /// <summary>
    /// 绑定单据数据
    /// </summary>
    public override void BillDataInitialization(IPdaData pdaData)
    {
        var data = GetPdaData(pdaData.TranId);

        // 绑定提取入库状态
        var cache = GetUserConfig<PdaBdContainerExModelUserConfig>().Result;
        if (cache != null)
        {
            data.IsNew = cache.Data.IsNew;
            data.Status = cache.Data.Status;

            data.BillCells.Clear();
            foreach (var item in cache.Data.BillCells)
            {
                data.BillCells.Add(item.Key, item.Value);
            }
        }

        // Pushes the restored values to the screen immediately.
        RefreshShow(pdaData.TranId);
    }

    /// <summary>
    /// 选择字段 出入库状态
    /// </summary>
    /// <param name="tranId"></param>
    /// <param name="fieldValue"></param>
    private Task SelectFieldDataStatus(long tranId, string fieldValue)
    {
        var data = GetPdaData(tranId);

        switch (fieldValue)
        {
            case "1":
                data.Status = BdContainerExStatus.In;
                break;
            case "2":
                data.Status = BdContainerExStatus.Out;
                break;
            default:
                // Any value other than "1" or "2" throws NotImplementedException, and Status is
                // left unchanged.
                throw new NotImplementedException();
        }

        return Task.CompletedTask;
    }

    /// <summary>
    /// 是否新建箱
    /// </summary>
    /// <param name="tranId"></param>
    /// <param name="fieldValue"></param>
    /// <returns></returns>
    /// <exception cref="Exception"></exception>
    private Task SelectFieldDataIsNew(long tranId, string fieldValue)
    {
        var data = GetPdaData(tranId);
        // Switching between new and existing container is allowed only before any serial barcode
        // is staged and before a container is set, whether by a scan or by Submit.
        if (data.Barcodes.Count > 0)
        {
            // 条码列表已有条码，不支持操作
            throw Oops.Bah(PdaErrorCode.Pda1039);
        }

        if (data.Container != null)
        {
            // 箱码已绑定，不支持操作
            throw Oops.Bah(PdaErrorCode.Pda1042);
        }

        // bool.TryParse accepts "true" or "false" in any letter case. Anything else, including an
        // empty string, raises Pda1038.
        if (!bool.TryParse(fieldValue, out var isNew))
        {
            // 值不是bool值，退出
            throw Oops.Bah(PdaErrorCode.Pda1038);
        }

        data.IsNew = isNew;

        return Task.CompletedTask;
    }

    /// <summary>
    /// 删除序列号条码
    /// </summary>
    /// <param name="tranId"></param>
    /// <param name="fieldValue"></param>
    /// <exception cref="Exception"></exception>
    private Task SelectFieldDataDelBarcode(long tranId, string fieldValue)
    {
        var data = GetPdaData(tranId);
        // long.Parse throws FormatException for a non-numeric value. This happens before the
        // lookup, so no error-code exception is raised in that case.
        var barcodeId = long.Parse(fieldValue);
        var barcode = data.Barcodes.FirstOrDefault(r => r.Id == barcodeId);
        if (barcode == null)
        {
            // 条码ID在条码列表未找到
            throw Oops.Bah(BarErrorCode.BarBarcode1008);
        }

        // 删除条码
        data.Barcodes.Remove(barcode);

        return Task.CompletedTask;
    }

    /// <summary>
    /// 扫条码
    /// </summary>
    /// <param name="tranId"></param>
    /// <param name="barcode"></param>
    /// <param name="isRepeat"></param>
    /// <param name="ext"></param>
    public override async Task ScanBarcode(long tranId, string barcode, bool isRepeat, ExtensionObject ext)
    {
        var pdaData = GetPdaData(tranId);
        // 逗号分隔的箱码格式
        if (barcode.Split(',').Length >= 8)
        {
            var containerFields = barcode.Split(',');
            if (containerFields.Length >= 8)
            {
                // Only one label may be staged per transaction. The next comma label is rejected
                // until Container is cleared.
                if (pdaData.Container != null)
                {
                    throw Oops.Bah("容器码已经存在，不支持再扫入");
                }

                // Fields map by position. For example, "U1,M01,Bolt,10,B7,,note,X9" gives UPC
                // "U1", material number "M01", name "Bolt", Qty "10", batch "B7", an empty produce
                // date, remark "note" and unique code "X9". Fields after the eighth are ignored
                // except inside the full text.
                pdaData.BillCells["Container_UPC"] = containerFields[0];
                pdaData.BillCells["Container_MaterialNumber"] = containerFields[1];
                pdaData.BillCells["Container_MaterialName"] = containerFields[2];
                pdaData.BillCells["Container_Qty"] = containerFields[3];
                pdaData.BillCells["Container_BatchNo"] = containerFields[4];
                pdaData.BillCells["Container_ProduceDate"] = containerFields[5];
                pdaData.BillCells["Container_Remark"] = containerFields[6];
                pdaData.BillCells["Container_UniqueCode"] = containerFields[7];
                // The whole scanned text is kept because Submit uses it as the container number
                // and, for non-serial materials, as the barcode text.
                pdaData.BillCells["Container_Barcode"] = barcode;

                // An empty material-number field skips this check. A non-empty one must match an
                // existing material Number.
                if (!string.IsNullOrEmpty(containerFields[1]))
                {
                    var materialEntity = await BarcodeRep.Change<BdMaterial>()
                        .AsQueryable().Where(t => t.Number == containerFields[1])
                        .FirstAsync();
                    if (materialEntity == null)
                    {
                        throw Oops.Bah($"物料:{containerFields[1]} 不存在");
                    }
                }

                // This container exists only in memory, holding the label as its Number. Submit
                // replaces it with the stored record.
                pdaData.Container = new BdContainer()
                {
                    Number = barcode,
                };

                // A new label discards previously staged serial barcodes, since they belonged to
                // the previous material.
                pdaData.Barcodes.Clear();
            }
        }
        else if (barcode.Contains(";"))
        {
            // Serial lists are interpreted against the material from the last staged label.
            // Without a label, GetDictionaryValue returns "" and the lookup searches for an empty
            // number.
            var materialEntity = await BarcodeRep.Change<BdMaterial>()
                .AsQueryable().Where(t => t.Number == GetDictionaryValue("Container_MaterialNumber", pdaData.BillCells))
                .FirstAsync();
            if (materialEntity == null)
            {
                throw Oops.Bah($"物料:{GetDictionaryValue("Container_MaterialNumber", pdaData.BillCells)} 不存在");
            }
            // Only serial-managed materials accept a barcode list here, since Submit only reads
            // the Barcode_ keys when the material is serial-managed.
            if (!materialEntity.IsSnManage)
            {
                throw Oops.Bah("物料:" + materialEntity.Number + "未启动序列号管理，不支持扫入");
            }
            // Each serial scan replaces the staged list rather than appending to it.
            pdaData.Barcodes.Clear();
            // Example: "S1; ;S2;" splits into "S1", " " and "S2". RemoveEmptyEntries drops only
            // zero-length pieces, so the whitespace piece is skipped by the check below.
            var barcodes = barcode.Split(';',StringSplitOptions.RemoveEmptyEntries);
            foreach (var t in barcodes)
            {
                if (string.IsNullOrWhiteSpace(t))
                {
                    continue;
                }

                // The index is taken before the Add at the end of the loop. In the example, "S1"
                // lands in Barcode_0 and "S2" in Barcode_1, trimmed.
                pdaData.BillCells[$"Barcode_{pdaData.Barcodes.Count}"] = t.Trim();

                // This staged entity only feeds the display and delete list. Submit builds fresh
                // BdBarcode rows from the Barcode_ keys.
                var entity = new BdBarcode()
                {
                    Id = YitIdHelper.NextId(),
                    Barcode = t.Trim(),
                    Status = BdBarcodeStatus.Effect,
                    CreateTime = DateTime.Now
                };

                entity.Material = await BarcodeRep.Change<BdMaterial>()
                    .AsQueryable().Where(t => t.Number == GetDictionaryValue("Container_MaterialNumber", pdaData.BillCells))
                    .FirstAsync();

                // Convert.ToDecimal throws FormatException when Container_Qty is empty or
                // non-numeric, which ends the scan partway through.
                entity.Qty = Convert.ToDecimal(GetDictionaryValue("Container_Qty", pdaData.BillCells));

                pdaData.Barcodes.Add(entity);
            }
        }
        else
        {
            // Text with fewer than eight comma fields and no ';' is rejected.
            throw Oops.Bah($"扫码的数据异常，无法识别,{barcode}");
        }

        RefreshShow(tranId);
    }

    /// <summary>
    /// This model offers no lookups. The lookup and delete-data entry points throw
    /// NotImplementedException.
    /// </summary>
    public override Task<List<PdaLookupOutput>> LookupQuery(long tranId, string lookupKey, string lookupValue)
    {
        throw new NotImplementedException();
    }

    public override Task SelectLookupData(long tranId, string lookupKey, string valueKey)
    {
        throw new NotImplementedException();
    }

    /// <summary>
    /// 选择字段的值
    /// </summary>
    /// <param name="tranId"></param>
    /// <param name="fieldKey">字段key</param>
    /// <param name="fieldValue">字段值</param>
    /// <returns></returns>
    public override async Task SelectFieldData(long tranId, string fieldKey, string fieldValue)
    {
        switch (fieldKey)
        {
            case "Status":
                await SelectFieldDataStatus(tranId, fieldValue);

                break;
            case "IsNew":
                await SelectFieldDataIsNew(tranId, fieldValue);

                break;
            case "DelBarcode":
                await SelectFieldDataDelBarcode(tranId, fieldValue);

                break;
            // Both selects are stored verbatim under their own field key, where Submit and the
            // print branch read them.
            case "codeRule":
            case "template":
                GetPdaData(tranId).BillCells[fieldKey] = fieldValue;

                break;
        }

        // Runs for every key, including unrecognised ones, which change nothing else.
        RefreshShow(tranId);
    }

    public override Task DeleteData(long tranId, string dataKey, string valueKey)
    {
        throw new NotImplementedException();
    }

    /// <summary>
    /// 提交
    /// </summary>
    public override async Task Submit(long tranId, string submitKey, object submitData, bool isRepeat)
    {
        var pdaData = GetPdaData(tranId);
        // The flag passed to CreateContext is whether the connection currently has no open
        // transaction. Commit is reached only if every step below succeeds; otherwise the using
        // declaration disposes the unit of work uncommitted.
        using var uow = Rep.RootContext.CreateContext(Rep.Context.Ado.IsNoTran());
        try
        {
            // Container_MaterialNumber exists only after a comma label has been scanned or
            // restored, so submitting without one fails with "提交失败".
            if (pdaData.BillCells.ContainsKey("Container_MaterialNumber"))
            {
                // 物料编码
                var materialCode = GetDictionaryValue("Container_MaterialNumber", pdaData.BillCells);
                // 物料名称
                var materialName = GetDictionaryValue("Container_MaterialName", pdaData.BillCells);
                // 物料数量
                var qtyStr = GetDictionaryValue("Container_Qty", pdaData.BillCells);
                // 批号
                var batchNo = GetDictionaryValue("Container_BatchNo", pdaData.BillCells);
                // 生产日期
                var produceDateStr = GetDictionaryValue("Container_ProduceDate", pdaData.BillCells);
                // 备注
                var remark = GetDictionaryValue("Container_Remark", pdaData.BillCells);
                var containerNumber = GetDictionaryValue("Container_Barcode", pdaData.BillCells);

                // Unlike the scan-time check, this lookup also requires IsDelete == false.
                var materialEntity = await Rep.Change<BdMaterial>().GetFirstAsync(u => u.Number == materialCode && u.IsDelete == false);
                if (materialEntity == null)
                {
                    throw Oops.Bah("物料编码 " + materialCode + " 不存在");
                }

                // 根据箱码生成ID
                var id = await ContainerService.BuildEmptyAsync(new BdContainerBuildEmptyInput() { CodeRuleId = 0, ContainerCount = 1, ContainerNumber = containerNumber });

                // The returned value is matched against BuildTranId to fetch the stored container,
                // replacing the in-memory one from the scan. If nothing matches, Container becomes
                // null and the binding step below is skipped.
                var container = await Rep.Change<BdContainer>().GetFirstAsync(r => r.BuildTranId == id);
                pdaData.Container = container;

                var barcodeIds = new List<long>();
                // 启用序列号管理的物料需要传码
                if (materialEntity.IsSnManage)
                {
                    // Serial-managed materials produce one row per Barcode_N key. Any code already
                    // present in BdBarcode aborts the whole submit before commit.
                    foreach (var key in pdaData.BillCells.Keys.Where(k => k.StartsWith("Barcode_")))
                    {
                        var barcodeStr = pdaData.BillCells[key];

                        var hasEntity = await Rep.Change<BdBarcode>().GetFirstAsync(r => r.Barcode == barcodeStr);
                        if (hasEntity != null)
                        {
                            throw Oops.Bah("条码：" + barcodeStr + "，已存在");
                        }

                        var entity = new BdBarcode()
                        {
                            FuncKey = "BdContainerEx",
                            Barcode = barcodeStr,
                            Status = BdBarcodeStatus.Effect,
                            MaterialId = materialEntity.Id,
                            Material = materialEntity
                        };

                        // 批次
                        entity.BatchNo = string.IsNullOrEmpty(batchNo) ? null : batchNo;
                        // 生产日期
                        entity.ProduceDate = string.IsNullOrEmpty(produceDateStr) ? null : DateTime.TryParse(produceDateStr, out var date) ? date : null;
                        // 物料数量
                        entity.Qty = decimal.One;
                        // 单位
                        entity.UnitId = materialEntity.UnitId;
                        entity.Unit = materialEntity.Unit;
                        entity.OwnerId = 0; // 没有货主
                        entity.CreateTime = DateTime.Now;
                        entity.CreateUserId = CurUserId;
                        entity.CreateUserName = CurUserName;
                        entity.Memo = remark;

                        // The insert goes through BarcodeRep rather than Rep. The entity's Id is
                        // read right after insertion to collect it for binding.
                        await BarcodeRep.InsertAsync(entity);

                        barcodeIds.Add(entity.Id);
                    }
                }
                else
                {
                    // 箱码
                    // 验证条码是否存在
                    var barcode = await Rep.Change<BdBarcode>().GetFirstAsync(r => r.Barcode == containerNumber);
                    if (barcode != null)
                    {
                        throw Oops.Bah("条码：" + containerNumber + "，已存在");
                    }

                    var entity = new BdBarcode()
                    {
                        FuncKey = "BdContainerEx",
                        Barcode = GetDictionaryValue("Container_Barcode", pdaData.BillCells),
                        Status = BdBarcodeStatus.Effect,
                        MaterialId = materialEntity.Id,
                        Material = materialEntity
                    };

                    // 批次
                    entity.BatchNo = string.IsNullOrEmpty(batchNo) ? null : batchNo;
                    // 生产日期
                    entity.ProduceDate = string.IsNullOrEmpty(produceDateStr) ? null : DateTime.TryParse(produceDateStr, out var date) ? date : null;
                    // 物料数量
                    entity.Qty = decimal.TryParse(qtyStr, out var barQty) ? barQty : decimal.One;
                    // 单位
                    entity.UnitId = materialEntity.UnitId;
                    entity.Unit = materialEntity.Unit;
                    entity.OwnerId = 0; // 没有货主
                    entity.CreateTime = DateTime.Now;
                    entity.CreateUserId = CurUserId;
                    entity.CreateUserName = CurUserName;
                    entity.Memo = remark;

                    await BarcodeRep.InsertAsync(entity);

                    barcodeIds.Add(entity.Id);
                }

                // Binding needs at least one inserted barcode and a container found by the lookup
                // above.
                if (barcodeIds.Any() && pdaData.Container != null)
                {
                    await ContainerService.BindBarcodeAsync(new BdContainerBindBarcodeInput()
                    {
                        BarcodeIds = barcodeIds,
                        ContainerId = pdaData.Container.Id
                    });
                }
            }
            else
            {
                throw Oops.Bah("提交失败");
            }

            // IsSubmit is set before Commit, so a Commit failure leaves it true in memory,
            // although the catch block still runs.
            pdaData.IsSubmit = true;

            uow.Commit();
        }
        catch (Exception)
        {
            // On failure, a new-container transaction drops its container so the label can be
            // scanned again. For an existing-container transaction, the container stays as set at
            // that point.
            if (pdaData.IsNew)
            {
                // 重置
                pdaData.Container = null;
            }

            throw;
        }
        finally
        {
            // The screen is refreshed whether the submit succeeded or failed.
            RefreshShow(tranId);
        }

        // 保存缓存
        await SetUserConfig(new PdaBdContainerExModelUserConfig() { Data = pdaData });
    }
    private string GetDictionaryValue(string key, Dictionary<string, string> dictionary)
    {
        // A missing key and a null value both come back as "", so callers test for emptiness
        // instead of null.
        if (dictionary.TryGetValue(key, out var obj))
            return obj ?? "";
        else
            return "";
    }

    /// <summary>
    /// 提交并返回数据
    /// </summary>
    public override async Task<object> SubmitReturnData(long tranId, string submitKey, object submitData, bool isRepeat)
    {
        switch (submitKey)
        {
            // 打印条码
            case "print":
                {
                    var submitData_Pre = GetPdaData(tranId);
                    var reportService = App.GetService<SysReportTemplateService>(ServiceProvider);
                    // 模板Id
                    var templateId = GetDictionaryValue("template", submitData_Pre.BillCells);
                    if (string.IsNullOrEmpty(templateId))
                    {
                        throw Oops.Bah(L.Text["请先选择模板"].Value);
                    }

                    // submitData is expected to be JSON for PdaPrintInfo, with fields such as
                    // PrintType, Dpi and PrintName.
                    var printInfo = JsonConvert.DeserializeObject<PdaPrintInfo>(submitData?.ToString() ?? "");
                    // 获取打印服务
                    var stiReport = await reportService.GetReport(Convert.ToInt64(templateId), typeof(BdContainerService).AssemblyQualifiedName,
                        new List<string> { submitData_Pre.Container!.Id.ToString() ?? "" });
                    switch (printInfo.PrintType)
                    {
                        case PdaPrintType.Ble:
                            // Bluetooth printing returns the page images to the PDA instead of
                            // printing on the server.
                            return await PrintBle(tranId, stiReport, printInfo);
                        case PdaPrintType.Server:
                            await PrintService(tranId, stiReport, printInfo);
                            return L.Text["打印成功"];
                        // For this print type nothing is printed here; only the success text is
                        // returned.
                        case PdaPrintType.PrintService:
                            return L.Text["打印成功"];
                        default:
                            throw new NotImplementedException();
                    }
                }
            default:
                // Any other submit key returns an empty list.
                return new List<string>();
        }
    }

    private async Task<object> PrintBle(long tranId, StiReport report, PdaPrintInfo printInfo)
    {
        // Rendering must finish before RenderedPages holds the pages exported below.
        await report.RenderAsync();

        var images = new List<string>();

        // 输出图片对象
        var imageExportService = new StiPngExportService();

        // One image per rendered page. For example, three pages give three strings in page order.
        for (int i = 0; i < report.RenderedPages.Count; i++)
        {
            var editStream = new MemoryStream();
            // Set export settings
            var imageExportSettings = new StiPngExportSettings
            {
                PageRange = new StiPagesRange(i + 1),
                ImageResolution = printInfo.Dpi.GetValueOrDefault()
            };
            // Export the report to memory stream
            imageExportService.ExportImage(report, editStream, imageExportSettings);

            editStream.Seek(0, SeekOrigin.Begin);

            // 图片数据转二进制
            var encodingMaxString = Convert.ToBase64String(PdaHelper.GetBitmapData(editStream.ToArray()));
            images.Add(encodingMaxString);
        }

        return images;
    }

    private Task PrintService(long tranId, StiReport report, PdaPrintInfo printInfo)
    {
        var printService = App.GetService<PdaServerPrintService>(ServiceProvider);

        // Sends one job for one copy to the printer named in printInfo. The call is synchronous,
        // so the returned task is already complete.
        printService.Prints(new List<PdaReportPrintInfo>()
        {
            new PdaReportPrintInfo()
            {
                Report = report,
                PrintName = printInfo.PrintName!,
                Count = 1
            }
        });

        return Task.CompletedTask;
    }


    /// <summary>
    /// Pda单据内容
    /// </summary>
    public class PdaBdContainerExSchema : IPdaSchema
    {
        /// <summary>
        /// 字段数组
        /// </summary>
        public List<PdaColumn> BillCells { get; } = new()
        {
            new PdaColumn()
            {
                // This Fieldname is what Initialization's Find and the SelectFieldData key both
                // rely on. Its Options start empty and are filled by Initialization.
                Fieldname = "codeRule",
                Caption = L.Text["箱码生成规则"],
                Type = "select",
                Readonly = false,
                IsShow = true,
                Lookup = null,
                Options = new List<PdaColumnOption>(),
                FieldDataKey = "codeRule"
            },
            new PdaColumn()
            {
                Fieldname = "template",
                Caption = L.Text["选择打印模板"],
                Type = "select",
                Readonly = false,
                IsShow = true,
                Lookup = null,
                Options = new List<PdaColumnOption>(),
                FieldDataKey = "template"
            },
        };
    }

    /// <summary>
    /// 持久化类
    /// </summary>
    public class PdaBdContainerExModelUserConfig : IModelUserConfig
    {
        /// <summary>
        /// 单据数据
        /// </summary>
        public PdaBdContainerExData Data = new();
    }
}
