/*
 * Serves re-inspection log records: paged search, soft delete, and a monthly report mailed as an
 * Excel attachment. Paging and deletion work through the repository inherited from
 * LanvirexBaseService. The mail endpoint takes subject and body templates from the system
 * dictionary, exports last calendar month's undeleted logs to a file under wwwroot, and hands the
 * file and texts to ProjSendEmailService, which resolves recipients from a dictionary code. That
 * endpoint allows anonymous calls and takes no input.
 */
using Admin.NET.Core;
using Furion.DynamicApiController;
using Furion.FriendlyException;
using Furion.Localization;
using Magicodes.ExporterAndImporter.Excel;
using Mapster;
using MapsterMapper;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Lanvirex.Application.ErrorCodes;
using Lanvirex.Application.Extension;
using Lanvirex.Application.Service.Proj.ProjSysEmail;
using Lanvirex.Application.Service.Proj.ProjSysEmail.Dto;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;
using Lanvirex.Core.Extension;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Yitter.IdGenerator;

namespace Lanvirex.Application
{
    /// <summary>
    ///重检日志
    /// </summary>
    [ApiDescriptionSettings("默认业务分组", Name = "QmReInspectionLog", Order = 100)]
    public class QmReInspectionLogService : LanvirexBaseService<QmReInspectionLog, QmReInspectionLogInput, QmReInspectionLog>, IReportData
    {
        /// <summary>
        /// Resolved once from the service provider in the constructor; only
        /// PushReInspectionLogEmail uses it.
        /// </summary>
        private readonly ProjSendEmailService _emailService;

        public QmReInspectionLogService(IServiceProvider serviceProvider, SqlSugarRepository<QmReInspectionLog> rep) : base(serviceProvider, rep)
        {
            _emailService = serviceProvider.GetService<ProjSendEmailService>();
        }

        /// <summary>
        /// 分页查询重检日志
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public override async Task<SqlSugarPagedList<QmReInspectionLog>> PageAsync(QmReInspectionLogInput input)
        {
            // Each filter applies only when its input is given; text filters match substrings, and
            // material and location filters go through navigation properties. InspectDate is
            // stored as a string, so the date bounds parse it per row inside the query, and both
            // bounds are inclusive. Sorting comes from the input with Id passed as the default
            // field, then Page and PageSize cut the page.
            return await Rep.Context.Queryable(Rep.AsQueryable().IncludeNavCol(false)
               .WhereIF(!string.IsNullOrWhiteSpace(input.BatchNo), f => f.LotNo.Contains(input.BatchNo))
                   .WhereIF(!string.IsNullOrWhiteSpace(input.MaterialNumber), f => f.Material.Number.Contains(input.MaterialNumber))
                   .WhereIF(!string.IsNullOrWhiteSpace(input.MaterialName), f => f.Material.Name.Contains(input.MaterialName))
                   .WhereIF(!string.IsNullOrWhiteSpace(input.WhLocNumber), f => f.WhLoc.Number.Contains(input.WhLocNumber))
                 .WhereIF(!string.IsNullOrWhiteSpace(input.InspectorUserName), f => f.InspectorUserName.Contains(input.InspectorUserName))
                 .WhereIF(input.InspectDateBegin.HasValue, f => DateTime.Parse(f.InspectDate) >= input.InspectDateBegin)
                 .WhereIF(input.InspectDateEnd.HasValue, f => DateTime.Parse(f.InspectDate) <= input.InspectDateEnd))
                .OrderBuilder(input, "", "Id").ToPagedListAsync(input.Page, input.PageSize);
        }

        /// <summary>
        /// Soft delete: rows stay in the table and are only marked IsDelete, which the monthly
        /// report query excludes. ExecActions handles each id separately.
        /// </summary>
        public override Task<List<ExecResult>> DeleteAsync(IdsInput input)
        {
            var entityInfo = Rep.Context.EntityMaintenance.GetEntityInfo<QmReInspectionLog>();
            return Task.FromResult(ExecActions(input.Ids, id =>
            {
                var data = Rep.AsQueryable().IncludeNavCol(true).First(u => u.Id == id);
                if (data == null) throw Oops.Bah(BaseErrorCode.Base1000, id);
                // An unknown id raises Base1000 with that id; otherwise each record's change is
                // committed in its own unit of work, and the result message is built from the
                // loaded entity.
                using (var uow = Rep.RootContext.CreateContext(Rep.Context.Ado.IsNoTran()))
                {
                    data.IsDelete = true;
                    Rep.Update(data);

                    uow.Commit();
                    return GetDeleteSuccessMsg(data);
                }
            }));
        }
        /// <summary>
        /// 推送邮件
        /// </summary>
        [HttpGet("pushReInspectionLogEmail")]
        [AllowAnonymous]
        public async Task<string> PushReInspectionLogEmail()
        {
            // Relative path, resolved against the working directory; path, name and extension stay
            // apart because the attachment entry takes them as separate fields.
            var path = "wwwroot\\Upload\\ReInspectionLogEmailExport\\";
            var excelType = ".xlsx";
            //创建文件名
            var excelName = DateTime.Now.ToString("yyyyMMddHHmmssffff") + YitIdHelper.NextId().ToString();


            // Fallback subject and body, kept when the dictionary has no enabled entry or its
            // ExtData is empty.
            string title = "" + DateTime.Now.ToString("D") + "（重检日志）";
            string content = "具体详情请查看附件！";

            #region 创建文件目录
            if (!Directory.Exists(path))
            {
                try
                {
                    Directory.CreateDirectory(path);
                }
                catch (Exception)
                {
                    throw Oops.Oh(L.Text["生成文件目录失败"]);
                }
            }
            #endregion
            // Subject template: enabled items of the enabled ReInspectionLogEmailTitle dictionary
            // type, lowest OrderNo first, of which only the first row's ExtData is used. The body
            // query below works the same with ReInspectionLogEmailContent.
            var toEmailTitle = await Rep.Change<SysDictType>().AsQueryable().LeftJoin<SysDictData>((t, d) => t.Id == d.DictTypeId).Where((t, d) => t.Code == "ReInspectionLogEmailTitle")
            .Where((t, d) => d.Status == StatusEnum.Enable).Where((t, d) => t.Status == StatusEnum.Enable).OrderBy((t, d) => d.OrderNo).Select((t, d) => new
            {
                Value = d.Value,
                Code = d.Code,
                ExtData = d.ExtData
            })
            .ToDataTableAsync();
            //发送的内容
            var toEmailContent = await Rep.Change<SysDictType>().AsQueryable().LeftJoin<SysDictData>((t, d) => t.Id == d.DictTypeId).Where((t, d) => t.Code == "ReInspectionLogEmailContent")
          .Where((t, d) => d.Status == StatusEnum.Enable).Where((t, d) => t.Status == StatusEnum.Enable).OrderBy((t, d) => d.OrderNo).Select((t, d) => new
          {
              Value = d.Value,
              Code = d.Code,
              ExtData = d.ExtData
          })
          .ToDataTableAsync();
            if (toEmailTitle.Rows.Count > 0)
            {
                var ToemailSubject = toEmailTitle.Rows[0]["ExtData"].ToString();

                if (ToemailSubject != "")
                {
                    title = "";
                    // Bracketed names are placeholders. Each [DateTime] match appends the whole
                    // template with every [DateTime] replaced by the long local date, so "Report
                    // [DateTime]" becomes "Report " plus that date. Other names add nothing; if
                    // none is DateTime the title stays empty and the raw template is used.
                    foreach (string subject in from Match match in Regex.Matches(ToemailSubject, @"\[([^\]]*)\]")
                                               select match.Groups[1].Value)
                    {



                        if (subject == "DateTime")
                        {
                            title = title + ToemailSubject.Replace("[DateTime]", $"{DateTime.Now:D}");
                        }
                    }
                    if (title == "") title = ToemailSubject;
                }

            }
            if (toEmailContent.Rows.Count > 0)
            {
                var ToemailBody = toEmailContent.Rows[0]["ExtData"].ToString();
                if (ToemailBody != "")
                {

                    content = "";
                    // Same substitution for the body, with an explicit branch for templates
                    // without brackets; a body whose placeholders are all unknown also falls back
                    // to the raw text.
                    var matches = from Match match in Regex.Matches(ToemailBody, @"\[([^\]]*)\]")
                                  select match.Groups[1].Value;

                    if (matches.ToList().Count > 0)
                    {
                        foreach (string matcheItem in matches)
                        {
                            if (matcheItem == "DateTime")
                            {
                                content = content + ToemailBody.Replace("[DateTime]", $"{DateTime.Now:D}");
                            }
                        }
                    }
                    else
                    {
                        content = content + ToemailBody;
                    }
                    if (content == "") content = ToemailBody;
                }
            }
          // First day of the previous month at midnight: run on the 15th, AddMonths(-1) lands on
          // the 15th of last month and AddDays(1 - 15) steps back 14 days to its 1st. The
          // exclusive bound at this month's 1st covers all of last month without end-of-day
          // arithmetic.
          var  lastMonthFirstDay = DateTime.Now.AddMonths(-1).Date.AddDays(1 - DateTime.Now.AddMonths(-1).Day);

            // 计算上个月的最后一天
            var lastMonthLastDay = lastMonthFirstDay.AddMonths(1).AddDays(-1);
            var thisMonthFirstDay = lastMonthLastDay.AddDays(1);

            // Filters on CreateTime, not InspectDate, skips soft-deleted rows, and flattens
            // navigation codes and names into the export row type.
            var Query = Rep.Context.Queryable<QmReInspectionLogOutput>(Rep.AsQueryable().IncludeNavCol(false)
                .Where(f => f.CreateTime >= lastMonthFirstDay && f.CreateTime < thisMonthFirstDay && f.IsDelete == false).Select(s => new QmReInspectionLogOutput
                {
                    Id = s.Id,
                    MaterialId = s.MaterialId,
                    MaterialNumber = s.Material.Number,
                    MaterialName = s.Material.Name,
                    WarehouseId = s.WarehouseId,
                    WarehouseNumber = s.Warehouse.Number,
                    WarehouseName = s.Warehouse.Name,
                    WhAreaId = s.WhAreaId,
                    WhAreaNumber = s.WhArea.Number,
                    WhAreaName = s.WhArea.Name,
                    WhLocId = s.WhLocId,
                    WhLocNumber = s.WhLoc.Number,
                    WhLocName = s.WhLoc.Name,
                    LotNo = s.LotNo,
                    InspectQty = s.InspectQty,
                    InspectResult = s.InspectResult,
                    InspectComment = s.InspectComment,
                    InspectDate = s.InspectDate,
                    InspectorUserName = s.InspectorUserName,
                    OhdQty = s.OhdQty,
                    Org = s.Org
                }));
            // An empty month still produces a sheet and an email; the logged count and SQL help
            // check the date window.
            List<QmReInspectionLogOutput> list = Query.ToList();
            if (list.Count == 0)
            {
                Logger.LogInformation("未查询到重检日志数据");
                Logger.LogInformation("重检日志：" + DateTime.Now.ToString() + list.Count.ToString());
                Logger.LogInformation(Query.ToSqlString());
            }
            await new ExcelExporter().Export(path + excelName + excelType, list);

            var attachmentList = new List<AttachmentListInfo> { new AttachmentListInfo()
            {
                AttachmentPath = path,
                AttachmentName =excelName,
                AttachmentType =excelType,
                AcceptAttachmentName = "重检日志",
                AcceptContentType = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet"
            } };

            // Recipients are not set here; the email service looks them up by the
            // ReInspectionLogReport dictionary code.
            var emailDto = new ProjSendEmailInput()
            {
                Title = title,
                Content = content,
                ToEmailDicCode = "ReInspectionLogReport",
                IsAttachment = true,
                AttachmentList = attachmentList,
                ActionName = "重检日志发送"
            };
            // Send failures are logged and rethrown to the caller; on success the email service's
            // result string is returned unchanged.
            try
            {
                var result = await _emailService.SendEmail(emailDto);
                return string.Join("\r\n", new[] { result });
            }
            catch (Exception ex)
            {
                Logger.LogError(ex, "重检日志邮件发送失败");
                throw;
            }
            return string.Join("\r\n", new[] { "" });
        }
    }
}
