/*
 * Reports barcoded materials by expiry date, both through paged query and export endpoints and as
 * an emailed Excel attachment. PageAsync takes the base service's page and adds row numbers and
 * days left to expiry. ExportByQuery reuses PageAsync with one large page.
 * PushShelfLifeMaterialsEmail reads subject and body templates from the system dictionary, runs
 * its own grouped barcode query, writes an .xlsx under wwwroot/ExcelExport and passes that file to
 * the email service. GetReportDataColAlias supplies cached display names for the output columns.
 */
using Admin.NET.Core;
using Microsoft.AspNetCore.Authorization;
using Microsoft.Extensions.Options;
using Lanvirex.Application.Service.Proj.ProjShelfLifeMaterialsReport.Dto;
using Lanvirex.Application.Service.Proj.ProjSysEmail;
using Lanvirex.Application.Service.Proj.ProjSysEmail.Dto;
using Lanvirex.Core.Entity;
using System.Linq;
using System.Linq.Expressions;
using System.Text.RegularExpressions;

namespace Lanvirex.Application;

/// <summary>
/// 保质期物料 业务接口
/// </summary>
[ApiDescriptionSettings("默认业务分组", Name = "ProjShelfLifeMaterialsReport", Order = 200)]
public class ProjShelfLifeMaterialsReportService : LanvirexBaseService<BdBarcode, ProjShelfLifeMaterialsReportInput, ProjShelfLifeMaterialsReportOutput>, IDynamicApiController, ITransient, IPrivateDependency, IReportData
{
    private readonly SqlSugarRepository<BdBarcode> _rep;
    /// <summary>
    /// Dictionary-type repository, joined with its data rows to read the email subject and body
    /// templates by type code.
    /// </summary>
    private readonly SqlSugarRepository<SysDictType> sysDictReq;
    private readonly ProjSendEmailService _emailService;
    private readonly IServiceProvider _serviceProvider;

    /// <summary>
    /// All four dependencies are resolved from the service provider, so the repository and email
    /// service come from the container.
    /// </summary>
    public ProjShelfLifeMaterialsReportService(IServiceProvider serviceProvider, SqlSugarRepository<BdBarcode> rep, IOptions<EmailOptions> emailOptions) : base(serviceProvider, rep)
    {
        _rep = serviceProvider.GetService<SqlSugarRepository<BdBarcode>>();
        sysDictReq = serviceProvider.GetService<SqlSugarRepository<SysDictType>>();

        _emailService = serviceProvider.GetService<ProjSendEmailService>();
        _serviceProvider = serviceProvider;
    }

    /// <summary>
    /// 分页查询保质期物料数据
    /// </summary>
    /// <param name="input"></param>
    /// <returns></returns>
    public override async Task<SqlSugarPagedList<ProjShelfLifeMaterialsReportOutput>> PageAsync(ProjShelfLifeMaterialsReportInput input)
    {
        var res = await base.PageAsync(input);
        // row number across pages and days left to the expiry date, as the mail fills them
        foreach (var (row, i) in res.Items.Select((u, i) => (u, i)))
        {
            // Numbering continues across pages: on page 3 with PageSize 20, the first item gets
            // (3-1)*20+0+1 = 41.
            row.Num = (res.Page - 1) * res.PageSize + i + 1;
            // A null ExpiryDate makes the subtraction null, so DayNum stays null. Days truncates
            // toward zero: 1.5 days left gives 1, and past expiry gives a negative count.
            row.DayNum = (row.ExpiryDate - DateTime.Now)?.Days;
        }
        return res;
    }

    /// <summary>
    /// 邮件发送保质期物料报表
    /// </summary>
    /// <returns></returns>
    [HttpGet("pushShelfLifeMaterialsEmail")]
    [AllowAnonymous]
    public async Task<string> PushShelfLifeMaterialsEmail()
    {
        #region 主题和正文

        // A relative path, so it resolves against the process's current working directory.
        var path = $"wwwroot{Path.DirectorySeparatorChar}ExcelExport{Path.DirectorySeparatorChar}";
        var fileType = ".xlsx";
        // A timestamp down to ten-thousandths of a second plus a generated id keeps repeated runs
        // from overwriting earlier files.
        var fileName = DateTime.Now.ToString("yyyyMMddHHmmssffff") + YitIdHelper.NextId();
        // The default subject uses the current culture's long date pattern. It is kept unless the
        // dictionary supplies a non-empty template.
        string mailSubject = DateTime.Now.ToString("D") + "（保质期物料报表）";
        string mailContent = $"具体详情请查看附件！";

        if (!Directory.Exists(path))
        {
            try
            {
                Directory.CreateDirectory(path);
            }
            catch (Exception)
            {
                // Any failure to create the folder becomes a localized business error, so no file
                // is written and no mail is sent.
                throw Oops.Oh(L.Text["生成文件目录失败"]);
            }
        }

        /*获取邮件内容和主要的sys字典数据*/
        var emailTitle = await sysDictReq.AsQueryable()
                                                    .LeftJoin<SysDictData>((t, d) => t.Id == d.DictTypeId)
                                                    .Where((t, d) => t.Code == "ShelfLifeMaterialsEmailTitle")
                                                    .Where((t, d) => d.Status == StatusEnum.Enable)
                                                    .Where((t, d) => t.Status == StatusEnum.Enable)
                                                    .OrderBy((t, d) => d.OrderNo, SqlSugar.OrderByType.Asc)
                                                    .Select((t, d) => new { d.Value, d.Code, d.ExtData }).ToDataTableAsync();

        // Both queries select the enabled data rows of an enabled dictionary type, ordered by
        // OrderNo, so row 0 is the entry with the lowest order number.
        var emailContent = await sysDictReq.AsQueryable()
                                                    .LeftJoin<SysDictData>((t, d) => t.Id == d.DictTypeId)
                                                    .Where((t, d) => t.Code == "ShelfLifeMaterialsEmailContent")
                                                    .Where((t, d) => d.Status == StatusEnum.Enable)
                                                    .Where((t, d) => t.Status == StatusEnum.Enable)
                                                    .OrderBy((t, d) => d.OrderNo, SqlSugar.OrderByType.Asc)
                                                    .Select((t, d) => new { d.Value, d.Code, d.ExtData }).ToDataTableAsync();

        //解析邮件头content
        if (emailTitle.Rows.Count > 0)
        {
            // A null ExtData reads as DBNull, whose ToString is empty, so the default subject
            // stays.
            var s = emailTitle.Rows[0]["ExtData"].ToString();
            if (s != "")
            {
                mailSubject = "";
                // Captures the text inside each pair of square brackets. In "Report [DateTime]"
                // the capture is "DateTime", and that token is replaced with today's long date.
                var strRegex = @"\[([^]]*)\]";
                var regex = from x in Regex.Matches(s, strRegex).Cast<Match>()
                            select x.Groups[1].Value;
                var strings = regex.ToList();
                if (strings.Count > 0)
                {
                    foreach (var item in strings)
                    {
                        if (item == "DateTime")
                            mailSubject += s.Replace("[DateTime]", DateTime.Now.ToString("D"));
                    }
                }
                else
                {
                    mailSubject += s;
                }
                // When brackets exist but none hold DateTime, nothing is appended, so the template
                // is used verbatim. For example, "[Foo] list" stays "[Foo] list".
                if (mailSubject == "") mailSubject = s;
            }
        }

        //解析邮件正文content
        if (emailContent.Rows.Count > 0)
        {
            // The body template follows the same rules as the subject: first row only, empty keeps
            // the default text, and [DateTime] is replaced with the long date.
            var s = emailContent.Rows[0]["ExtData"].ToString();
            if (s != "")
            {
                mailContent = "";
                var strRegex = @"\[([^]]*)\]";
                var ties = Regex.Matches(s, strRegex).Cast<Match>();
                var regex = from x in ties
                            select x.Groups[1].Value;
                var strings = regex.ToList();
                if (strings.Count > 0)
                {
                    foreach (var item in strings)
                    {
                        if (item == "DateTime")
                            mailContent += s.Replace("[DateTime]", DateTime.Now.ToString("D"));
                    }
                }
                else
                {
                    mailContent += s;
                }
                if (mailContent == "") mailContent = s;
            }
        }

        #endregion

        /*获取邮件附件EXCEL数据,并导出*/
        var req = _rep.AsQueryable()
            /*带出物料*/
            .LeftJoin<BdMaterial>((t, m) => t.MaterialId == m.Id)
            /*带出物料对应的库位*/
            .LeftJoin<BdWhArea>((t, m, a) => t.WhAreaId == a.Id)
            .LeftJoin<BdWhLoc>((t, m, a, l) => t.WhLocId == l.Id)
            .GroupBy((t, m, a, l) => new { Name = m.Name, BarcodeExpiryDate = t.BarcodeExpiryDate, EsNumber = l.EsNumber })
            .Where((t, m, a) => t.BarcodeExpiryDate != null)
            .Where((t, m, a) => m.IsBarcodeKfPeriod == true)
            .Where((t, m, a) => a.EsNumber == "1D1")
            .Where((t, m, a, l) => l.IsAllowAllocate == true)
            .Where((t, m, a) => t.Status == BdBarcodeStatus.Stock);


        // The grouped query is wrapped as a subquery. Rows are grouped by material name, expiry
        // date and location number. Only Stock barcodes with an expiry date are kept, and only
        // where the material has IsBarcodeKfPeriod set, the area number is "1D1" and the location
        // allows allocation. Quantities are summed per group, and row numbers are ordered by
        // expiry date descending.
        var exportExcel = await _rep.Context.Queryable(req
            .Select<object>((t, m, a, l) => new
            {
                Num = SqlFunc.RowNumber(string.Format("{0} desc ", t.BarcodeExpiryDate)),
                MaterialName = m.Name,
                WhLocNumber = l.EsNumber,
                ExpiryDate = t.BarcodeExpiryDate,
                Qty = SqlFunc.AggregateSum(t.Qty),
                DayNum = (t.BarcodeExpiryDate!.Value - DateTime.Now).Days,
            })).ToDataTableAsync();

        // Renames the columns by their anonymous-type property names. These renamed columns become
        // the workbook headers.
        exportExcel.Columns["Num"].ColumnName = "行号";
        exportExcel.Columns["MaterialName"].ColumnName = "物料编码";
        exportExcel.Columns["WhLocNumber"].ColumnName = "库位编码";
        exportExcel.Columns["ExpiryDate"].ColumnName = "有效期";
        exportExcel.Columns["Qty"].ColumnName = "数量";
        exportExcel.Columns["DayNum"].ColumnName = "剩余天数";

        // Writes the file to disk at path + fileName + fileType. The attachment below refers to it
        // by the same three parts.
        await new Magicodes.ExporterAndImporter.Excel.ExcelExporter().Export(path + fileName + fileType, exportExcel);


        /*附件*/
        var companyExcelAttachmentList = new List<AttachmentListInfo>();
        // AcceptAttachmentName and AcceptContentType set the name and MIME type the recipient
        // sees, independent of the generated file name on disk.
        var projWMSCompanyExcelFile = new AttachmentListInfo()
        {
            AttachmentPath = path,
            AttachmentName = fileName,
            AttachmentType = fileType,
            AcceptAttachmentName = "保质期物料报表",
            AcceptContentType = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet"
        };
        companyExcelAttachmentList.Add(projWMSCompanyExcelFile);

        /*收件人用字典获取*/

        var input = new ProjSendEmailInput()
        {
            Title = mailSubject,
            Content = mailContent,
            ToEmailDicCode = "ProjShelfLifeMaterialsReport",
            IsAttachment = true,
            AttachmentList = companyExcelAttachmentList,
            ActionName = "保质期物料报表发送",
        };
        try
        {
            // Recipients are resolved by the email service from the ProjShelfLifeMaterialsReport
            // dictionary code. Its result string is returned to the caller, and exceptions
            // propagate unchanged.
            var value = await _emailService.SendEmail(input);
            return string.Join("\r\n", new[] { value });
        }
        catch (Exception)
        {
            throw;
        }
        return string.Join("\r\n", new[] { "" });

    }

    /// <summary>
    /// 按查询条件导出
    /// </summary>
    /// <param name="input"></param>
    /// <returns></returns>
    [HttpPost("exportByQuery")]
    public async Task<FileContentResult> ExportByQuery(ProjShelfLifeMaterialsReportInput input)
    {
        // The caller's paging is overwritten with page 1 and size 50000, so one export holds at
        // most 50000 rows. It goes through this.PageAsync so Num and DayNum are filled.
        input.Page = 1;
        input.PageSize = 50000;
        var pageResult = await this.PageAsync(input);
        var byteFile = await new Magicodes.ExporterAndImporter.Excel.ExcelExporter().ExportAsByteArray<ProjShelfLifeMaterialsReportOutput>(pageResult.Items.ToList());
        // The download name is built from a localized format string with a yyyyMMddHHmmss
        // timestamp.
        return await Task.FromResult(new FileContentResult(byteFile, "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet")
        {
            FileDownloadName = $"{L.Text["保质期物料报表_{0}.xlsx", DateTimeOffset.Now.ToString("yyyyMMddHHmmss")]}"
        });

    }

    /// <summary>
    /// 获取导出时列表对应的键名和显示的终文本
    /// </summary>
    /// <returns></returns>
    public IDictionary<string, object> GetReportDataColAlias()
    {
        // The cache key is the runtime type name, so each subclass would get its own entry.
        return _serviceProvider.GetService<IMemoryCache>().GetOrCreate(GetType().Name + "_GetReportDataColAlias", cacheEntry =>
        {
            // NeverRemove keeps the alias map from being evicted under memory pressure, so it is
            // built once per cache lifetime. Keys are output property names and values are display
            // headers.
            cacheEntry.Priority = CacheItemPriority.NeverRemove;
            return new Dictionary<string, object>()
                {
                    {"Id ", "条码Id" },
                    {"Num", "序号" },
                    {"MaterialId", "物料Id" },
                    {"MaterialNumber", "物料编码" },
                    {"WhLocNumber", "库位编码" },
                    {"MaterialName", "物料名称" },
                    {"ExpiryDate", "有效期至" },
                    {"Qty", "数量" },
                    {"DayNum", "剩余天数" },
            };
        });
    }
}
