/*
 * Drives a three-scan colour-box check on a handheld terminal, keeping the state of each
 * transaction in the data object that GetPdaData returns. A first scan parks the barcode in
 * TempBarcode. Printing through SubmitReturnData("print") promotes it to CurBarcode and fills
 * scanSn. Two more scans must each equal the previous entry, filling checkSn and then boxSn.
 * Submit("submit") then inserts a PrdColorBoxCheckRecord and empties the three cells for the next
 * box. Template choice is stored in the user config so it survives later sessions, and RefreshShow
 * copies the data into the display object after each change.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Admin.NET.Core;
using Admin.NET.Core.Service;
using Furion;
using Furion.DataEncryption;
using Furion.FriendlyException;
using Furion.Localization;
using Furion.UnifyResult;
using Microsoft.AspNetCore.Http;
using Lanvirex.Application.Pda.Barcode;
using Lanvirex.Application.Pda.Barcode.Dto;
using Lanvirex.Application.Pda.Base;
using Lanvirex.Application.Pda.Bill.Interface.Bill;
using Lanvirex.Application.Pda.Bill.Model.Basic.Local;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Application.Pda.Enum;
using Lanvirex.Application.Pda.Helper;
using Lanvirex.Application.Pda.Model;
using Lanvirex.Application.Service.Pda.ColorBoxCheck;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Entity.Prd;
using Newtonsoft.Json;
using SqlSugar;
using Stimulsoft.Report;
using Stimulsoft.Report.Export;
using Yitter.IdGenerator;
using IPdaSchema = Lanvirex.Application.Service.Pda.Bill.Interface.Bill.IPdaSchema;
using PdaPrintInfo = Lanvirex.Application.Service.Pda.ColorBoxCheck.Dto.PdaPrintInfo;

namespace Lanvirex.Application.Service.Pda.SplitBarcode;

public class PdaColorBoxCheckModel : PdaModelBillBase<PdaColorBoxCheckBarcodeShow, PdaColorBoxCheckData>
{
    public class PdaSchema : IPdaSchema
    {
        /// <summary>
        /// Four read-only string columns, in the order they fill: the box-code rule and then the
        /// three scan steps that ScanBarcode writes to through SelectFieldData.
        /// </summary>
        public List<PdaColumn> BarcodeCells { get; } = new()
        {
            new PdaColumn
            {
                Fieldname = "barcodeRule",
                Caption = L.Text["箱码生成规则"],
                Type = "string",
                Readonly = true,
                IsShow = true
            },

            new PdaColumn
            {
                Fieldname = "scanSn", Caption = L.Text["SN打印录入"], Type = "string", Readonly = true, IsShow = true
            },

            new PdaColumn
            {
                Fieldname = "checkSn", Caption = L.Text["SN码校验录入"], Type = "string", Readonly = true, IsShow = true
            },
            new PdaColumn
            {
                Fieldname = "boxSn", Caption = L.Text["箱码校验录入"], Type = "string", Readonly = true, IsShow = true
            }
        };
    }

    public PdaColorBoxCheckModel(IServiceProvider serviceProvider) : base(serviceProvider)
    {
    }

    public override string Key { get; } = "PdaColorBoxCheckModel";

    public override IPdaSchema BillSchema { get; } = new PdaSchema();

    public override void Initialization()
    {
    }

    /// <summary>
    /// Must run after any change to the data object, or the display keeps the old cells, template
    /// values and submit flag.
    /// </summary>
    public override void RefreshShow(long tranId)
    {
        var curBill = GetPdaData(tranId);
        var pdaShow = GetPdaShow(tranId);
        pdaShow.BarcodeCells = curBill.BarcodeCells;
        pdaShow.TemplateCells = curBill.TemplateCells;
        pdaShow.TemplateValues = curBill.TemplateValues;
        pdaShow.IsSubmit = curBill.IsSubmit;
    }

    public override void BillDataInitialization(IPdaData pd)
    {
        var curPdaData = GetPdaData(pd.TranId);
        // Blocks on the async config read; a null result is replaced with an empty config so later
        // code can use UserConfig without null checks.
        curPdaData.UserConfig = GetUserConfig<PdaColorBoxCheckModelUserConfig>().GetAwaiter().GetResult() ??
                                new PdaColorBoxCheckModelUserConfig();
        var templates = Rep.Change<SysReportTemplate>().AsQueryable().OrderBy(r => r.Number).ToList();
        curPdaData.Templates = templates;

        //处理模板
        string funcKey = "pdaColorBoxChecK";
        // A saved template is restored only while it still exists in the template table, so a
        // deleted template leaves CurTemplateId unset and printing will ask for a selection.
        if (curPdaData.UserConfig != null && curPdaData.UserConfig.TemplateInfos.Count > 0)
        {
            var tps = curPdaData.UserConfig.TemplateInfos.FirstOrDefault(r => r.FuncKey == funcKey);
            if (tps != null)
            {
                if (curPdaData.Templates.Any(r => (r.Id.ToString() ?? "") == tps.CurTemplateId))
                {
                    curPdaData.TemplateValues["template"] = tps.CurTemplateId;
                    curPdaData.CurTemplateId = tps.CurTemplateId;
                }
            }
        }

        // First throws InvalidOperationException if the data object has no "template" cell; the
        // options are rebuilt each time so the list matches the current template table.
        var templateObj = curPdaData.TemplateCells.First(r => r.Fieldname == "template");
        templateObj.Options.Clear();
        curPdaData.Templates.ForEach(r => { templateObj.Options.Add(new PdaColumnOption(r.Id.ToString() ?? "", r.Name)); });
        //处理条码规则
        SelectFieldData(pd.TranId, "barcodeRule", "SN 码").GetAwaiter().GetResult();
        RefreshShow(pd.TranId);
    }

    #region 子方法

    private async Task<object> SubmitReturnDataPrint(long tranId, object submitData)
    {
        var pdaData = GetPdaData(tranId);
        var _sysReportTemplateService = App.GetService<SysReportTemplateService>(ServiceProvider);
        if (string.IsNullOrEmpty(pdaData.CurTemplateId))
            throw Oops.Bah(L.Text["请先选择模板"]);
        // PrintType, Dpi and PrintName on this object choose and configure the output below.
        var printInfo = JsonConvert.DeserializeObject<PdaPrintInfo>(submitData?.ToString() ?? "");
        if (pdaData.TempBarcode == null)
            throw Oops.Bah(L.Text["没有需要打印的条码"]);
        // CurTemplateId holds the template Id as text; a non-numeric value makes this throw
        // FormatException.
        long reportTemplateId = Convert.ToInt64(pdaData.CurTemplateId);
        string serviceName = typeof(BdBarcodeService).AssemblyQualifiedName;
        List<string> barcodeIds = new List<string>();
        barcodeIds.Add(pdaData.TempBarcode.Id.ToString() ?? "");
        // Blocks on GetReport; the report is built only from the one parked barcode.
        var report = _sysReportTemplateService.GetReport(reportTemplateId, serviceName, barcodeIds).Result;
        // Bluetooth printing returns page images for the terminal to send to its label printer.
        // Every print type promotes TempBarcode to CurBarcode and fills scanSn, which moves the
        // scan flow to the confirm step.
        switch (printInfo.PrintType)
        {
            case PdaPrintType.Ble:
                var images = await PrintBle(tranId, report, printInfo);
                pdaData.CurBarcode = pdaData.TempBarcode;
                await SelectFieldData(tranId, "scanSn", pdaData.CurBarcode.Barcode);
                pdaData.TempBarcode = null;
                return images;
            case PdaPrintType.Server:
            case PdaPrintType.PrintService:
                // The PrintService type sends nothing from the server and only advances the flow;
                // Server sends the job through PdaServerPrintService first.
                if (printInfo.PrintType == PdaPrintType.Server)
                    await PrintService(tranId, report, printInfo);
                //打印后清理数据
                pdaData.CurBarcode = pdaData.TempBarcode;
                await SelectFieldData(tranId, "scanSn", pdaData.CurBarcode.Barcode);
                pdaData.TempBarcode = null;
                RefreshShow(tranId);
                return L.Text["打印成功"];
            // Any other print type throws before the parked barcode is promoted, so the flow stays
            // at the first step.
            default: throw new NotImplementedException();
        }
    }

    private async Task SelectFieldDataTemplate(long tranId, string fieldValue)
    {
        var pdaData = GetPdaData(tranId);
        pdaData.CurTemplateId = fieldValue;
        pdaData.TemplateValues["template"] = fieldValue;
        string funcKey = "pdaColorBoxChecK";
        // The first saved entry is updated whatever its FuncKey, and a new entry is added only
        // when the list is empty.
        var tps = pdaData.UserConfig.TemplateInfos.FirstOrDefault();
        if (tps == null)
        {
            pdaData.UserConfig.TemplateInfos.Add(new PdaSplitTemplateInfo()
            {
                FuncKey = funcKey, CurTemplateId = fieldValue
            });
            await SetUserConfig(pdaData.UserConfig);
        }
        else
        {
            // Skips the config write when the same template is picked again.
            if (tps.CurTemplateId == fieldValue)
                return;
            tps.CurTemplateId = fieldValue;
            await SetUserConfig(pdaData.UserConfig);
        }
    }

    //审核
    private async Task SubmitSubmit(long tranId, object jsonStr)
    {
        var pdaData = GetPdaData(tranId);
        // A repeated submit does nothing; ScanBarcode clears the flag on the next first scan.
        if (pdaData.IsSubmit)
            return;
        // boxSn is filled only after all three scans match, so an empty boxSn means the check is
        // incomplete.
        if (pdaData.CurBarcode == null || !pdaData.BarcodeCells.ContainsKey("boxSn") ||
            string.IsNullOrEmpty(pdaData.BarcodeCells["boxSn"]))
            throw Oops.Bah(L.Text["请先完成校验"]);
        // Convert.ToInt64 turns a null CurTemplateId into 0, which matches no template, so
        // ReportTemplateName is then saved as null.
        var template = pdaData.Templates.FirstOrDefault(f => f.Id == Convert.ToInt64(pdaData.CurTemplateId));

        // BarcodeCode and BoxBarcodeCode get the same value because each confirm scan had to equal
        // the printed code.
        PrdColorBoxCheckRecord checkRecord = new()
        {
            Id = YitIdHelper.NextId(),
            BarcodeId = pdaData.CurBarcode.Id,
            BarcodeCode = pdaData.CurBarcode.Barcode,
            BoxBarcodeCode = pdaData.CurBarcode.Barcode,
            CreateTime = DateTime.Now,
            ReportTemplateName = template?.Name,
            VerificationTime = DateTime.Now,
        };

        await (App.GetRequiredService<SqlSugarRepository<PrdColorBoxCheckRecord>>()).InsertAsync(checkRecord);
        // Emptying the three cells sends the next scan down the first-scan branch; CurBarcode is
        // kept until the next print replaces it.
        pdaData.BarcodeCells["scanSn"] = "";
        pdaData.BarcodeCells["boxSn"] = "";
        pdaData.BarcodeCells["checkSn"] = "";
        RefreshShow(tranId);
        // The flag is set after this RefreshShow, so the display shows it only when Submit calls
        // RefreshShow again.
        pdaData.IsSubmit = true;
    }

    //返回打印图片数据
    private async Task<object> PrintBle(long tranId, StiReport report, PdaPrintInfo printInfo)
    {
        await report.RenderAsync();
        List<string> imgsBase64 = new List<string>();
        StiPngExportService exportPng = new StiPngExportService();
        for (int i = 0; i < report.RenderedPages.Count; i++)
        {
            MemoryStream ms = new MemoryStream();
            StiPngExportSettings pngSetting = new StiPngExportSettings();
            // StiPagesRange is 1-based, so page index 0 exports as page 1. A three-page report
            // produces three single-page PNGs, returned in page order.
            pngSetting.PageRange = new StiPagesRange(i + 1);
            // With no Dpi in the request, the resolution is set to 0.
            pngSetting.ImageResolution = printInfo.Dpi ?? 0;
            exportPng.ExportImage(report, ms, pngSetting);
            ms.Seek(0, SeekOrigin.Begin);
            //将图像转位位图，然后传入标签机
            string base64Des = Convert.ToBase64String(PdaHelper.GetBitmapData(ms.ToArray()));
            imgsBase64.Add(base64Des);
        }
        return imgsBase64;
    }

    private Task PrintService(long tranId, StiReport report, PdaPrintInfo printInfo)
    {
        // Each print job sends one copy.
        int count = 1;
        var _pdaServerPrintService = App.GetService<PdaServerPrintService>(ServiceProvider);
        _pdaServerPrintService.Prints(new List<PdaReportPrintInfo>
        {
            new PdaReportPrintInfo()
            {
                Report = report, PrintName = printInfo.PrintName, Count = count
            }
        });
        // Prints is called without waiting on any result, so the returned task is already
        // complete.
        return Task.CompletedTask;
    }

    #endregion

    public override async Task ScanBarcode(long tranId, string barcode, bool isRepeat, ExtensionObject ext)
    {
        // The match is exact, so only the barcode equal to the scanned code is selected.
        var bar = await Rep.Change<BdBarcode>().AsQueryable().FirstAsync(r =>
            r.Barcode == barcode);
        // A scanned code that matches no barcode stops the flow without changing any state.
        if (bar == null)
            throw Oops.Bah(L.Text["没有找到条码[{0}]", barcode]);

        var pdaData = GetPdaData(tranId);
        // The template list and the select options are reloaded on every scan, so templates added
        // since start-up become selectable.
        var templates = await Rep.Change<SysReportTemplate>().AsQueryable().OrderBy(r => r.Number).ToListAsync();
        pdaData.Templates = templates;
        var templateObj = pdaData.TemplateCells.First(r => r.Fieldname == "template");
        templateObj.Options.Clear();
        pdaData.Templates.ForEach(r => { templateObj.Options.Add(new PdaColumnOption(r.Id.ToString() ?? "", r.Name)); });
        string scanFied = "";
        // Cells are checked from the last step back, so a scan confirms the latest filled step.
        // Example: scanSn and checkSn both equal "A1", so the next scan must be "A1" and it fills
        // boxSn.
        if (pdaData.BarcodeCells.ContainsKey("checkSn") && !string.IsNullOrEmpty(pdaData.BarcodeCells["checkSn"]))
        {
            if (pdaData.BarcodeCells["checkSn"] != bar.Barcode)
                throw Oops.Bah("校验条码不一致");
            scanFied = "boxSn";
        }
        else if (pdaData.BarcodeCells.ContainsKey("scanSn") && !string.IsNullOrEmpty(pdaData.BarcodeCells["scanSn"]))
        {
            if (pdaData.BarcodeCells["scanSn"] != bar.Barcode)
                throw Oops.Bah("校验条码不一致");
            scanFied = "checkSn";
        }
        else
        {
            // A first scan fills no SN cell. The barcode waits in TempBarcode until printing, and
            // IsSubmit is cleared so the next check can be submitted.
            pdaData.TempBarcode = bar;
            pdaData.IsSubmit = false;
            var result = new PdaExtrasRestfulResult<string>
            {
                Code = (int)PdaRestfulCode.P803, Message = null, Data = "", Timestamp = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(), IsSuccess = true
            };

            // Fills the unified response with code P803 instead of the default result.
            UnifyContext.Fill(result);
        }

        // On a first scan scanFied is still empty, so the barcode is stored under an empty key.
        await SelectFieldData(tranId, scanFied, bar.Barcode);
        RefreshShow(tranId);
    }

    public override Task<List<PdaLookupOutput>> LookupQuery(long tranId, string lookupKey, string lookupValue)
    {
        // Only barcode-rule lookups are handled; the query and its output are delegated to
        // PdaLocalBarcodeRuleModel.
        if (lookupKey == "sources.barcodeRule")
        {
            var curBill = GetPdaData(tranId);
            var localModel = App.GetService<PdaLocalBarcodeRuleModel>(ServiceProvider);
            DataTable dt = localModel.QueryBasicData(tranId, lookupValue);
            var r = localModel.GetLookupOutput(tranId, dt);
            return Task.FromResult(r);
        }

        throw new NotImplementedException();
    }

    public override Task SelectLookupData(long tranId, string lookupKey, string valueKey)
    {
        throw new NotImplementedException();
    }

    public override async Task SelectFieldData(long tranId, string fieldKey, string fieldValue)
    {
        // A template pick is saved to the user config first, and then the value is also stored in
        // BarcodeCells under this key like any other field.
        if (fieldKey == "template.template")
        {
            await SelectFieldDataTemplate(tranId, fieldValue);
        }

        GetPdaData(tranId).BarcodeCells[fieldKey] = fieldValue;
        RefreshShow(tranId);
    }

    public override Task DeleteData(long tranId, string dataKey, string valueKey)
    {
        throw new NotImplementedException();
    }

    public override async Task Submit(long tranId, string submitKey, object submitData, bool isRepeat)
    {
        // Only the "submit" key is handled; the final RefreshShow publishes the IsSubmit flag set
        // inside SubmitSubmit.
        if (submitKey == "submit")
        {
            await SubmitSubmit(tranId, submitData);
        }
        else
        {
            throw new NotImplementedException();
        }

        RefreshShow(tranId);
    }

    public override async Task<object> SubmitReturnData(long tranId, string submitKey, object submitData,
        bool isRepeat)
    {
        // Only the "print" key returns data: either Base64 page images or a success message.
        if (submitKey == "print")
        {
            return await SubmitReturnDataPrint(tranId, submitData);
        }

        throw new NotImplementedException();
    }
}
