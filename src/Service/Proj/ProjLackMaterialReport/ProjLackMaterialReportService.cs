/*
 * Reports outbound-notice entries that are still short of stock. It includes only entries whose
 * header bill type is "SCYLQD" or "WWYLQD", whose allocation status is partial or full, whose
 * material allows allocation, and whose quantity is greater than the allocated quantity. PageAsync
 * applies the caller's optional filters and returns one sorted page of these rows as dictionaries.
 * PushLackMaterialReportEmail runs the same base query with no user filters and writes every row
 * to an .xlsx file under wwwroot/ExcelExport. It takes the email title and body from system
 * dictionary entries and hands the file to the email service. Both methods share the repositories
 * that the constructor resolves.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Admin.NET.Core;
using Admin.NET.Core.Service;
using Furion.DynamicApiController;
using Furion.FriendlyException;
using Mapster;
using Magicodes.ExporterAndImporter.Excel;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;
using NewLife;
using Lanvirex.Application.Service.Proj.ProjSysEmail;
using Lanvirex.Application.Service.Proj.ProjSysEmail.Dto;
using Lanvirex.Core;
using Lanvirex.Core.Entity;
using SqlSugar;
using Yitter.IdGenerator;

namespace Lanvirex.Application.Service.Proj.ProjLackMaterialReport;

/// <summary>
/// Dynamic API controller, so its public methods are exposed as HTTP endpoints under the
/// "ProjLackMaterialReport" name in the default business group.
/// </summary>
[ApiDescriptionSettings("默认业务分组", Name = "ProjLackMaterialReport", Order = 100)]
public class ProjLackMaterialReportService : IDynamicApiController
{
    /// <summary>
    /// Repository over StkOutNotice headers; its Context is also used to wrap joined queries so
    /// they can be paged or turned into a DataTable.
    /// </summary>
    private readonly SqlSugarRepository<StkOutNotice> _rep;
    /// <summary>
    /// Email sender used only by PushLackMaterialReportEmail, which passes it the finished
    /// attachment.
    /// </summary>
    private readonly ProjSendEmailService _emailService;
    /// <summary>
    /// Repository over dictionary types; it is joined to SysDictData to read the configurable email
    /// title and content.
    /// </summary>
    private readonly SqlSugarRepository<SysDictType> sysDictReq;

    /// <summary>
    /// Dependencies are pulled from the provider instead of injected directly; GetService returns
    /// null for an unregistered service, so a missing registration only fails when a method first
    /// uses that field.
    /// </summary>
    public ProjLackMaterialReportService(IServiceProvider serviceProvider)
    {
        _rep = serviceProvider.GetService<SqlSugarRepository<StkOutNotice>>();
        _emailService = serviceProvider.GetService<ProjSendEmailService>();
        sysDictReq = serviceProvider.GetService<SqlSugarRepository<SysDictType>>();
    }

    /// <summary>
    /// 分页查询出库单
    /// </summary>
    /// <returns></returns>
    public async Task<SqlSugarPagedList<Dictionary<string, object>>> PageAsync(ProjLackMaterialReportInput input)
    {
        // The header is joined to entries through te.Id == t.Id, and both branches hang off that
        // join. The join to material (m) feeds the IsAllowAllocate and Number filters. The
        // shortage rule keeps an entry with Qty 10 and AllocateQty 7, since 3 is still
        // unallocated, and drops one with 10 and 10. MaterialNumber and WorkBillNo have two modes.
        // If IsNeedSplit is false, the value is matched as a substring. If it is true, the value
        // is split with SplitStr and a row matches only on an exact equal element. WorkGroup
        // filters only when the list is non-empty. The projection is wrapped as Queryable<object>
        // so that OrderBuilder and paging work on the flat result.
        var rep = await _rep.Context.Queryable<object>(_rep.AsQueryable()
            .LeftJoin<StkOutNoticeEntry>((t, te) => te.Id == t.Id)
            .LeftJoin<BdWarehouse>((t, te, w) => t.WarehouseId == w.Id)
            .LeftJoin<BdDepartment>((t, te, w, d) => t.DepartmentId == d.Id)
            .LeftJoin<BdMaterial>((t, te, w, d, m) => te.MaterialId == m.Id)
            .LeftJoin<BdWhArea>((t, te, w, d, m, a) => te.WhAreaId == a.Id)
            .LeftJoin<BdUnit>((t, te, w, d, m, a, u) => te.UnitId == u.Id)
            .LeftJoin<BdContainer>((t, te, w, d, m, a, u, c) => te.ContainerId == c.Id)
            .LeftJoin<BdOwner>((t, te, w, d, m, a, u, c, o) => te.OwnerId == o.Id)
            .LeftJoin<BdSupplier>((t, te, w, d, m, a, u, c, o, su) => t.SupplierId == su.Id)
            .LeftJoin<BdCustomer>((t, te, w, d, m, a, u, c, o, su, cu) => t.CustomerId == cu.Id)
            .Where((t, te, w, d, m, a, u, c, o, su, cu) => (t.BillType == "SCYLQD" || t.BillType == "WWYLQD") &&
                                                           (t.AllocateStatus == StkOutNoticeAllocateStatus.部分分配 ||
                                                            t.AllocateStatus == StkOutNoticeAllocateStatus.全部分配) &&
                                                           m.IsAllowAllocate)
            .Where((t, te, w, d, m, a, u, c, o, su, cu) => te.Qty - te.AllocateQty > 0)
            .WhereIF(!string.IsNullOrEmpty(input.BillNo), (t, te, w, d, m, a, u, c, o, su, cu) => t.BillNo.Contains(input.BillNo))
            .WhereIF(input.DateBegin != null, (t, te, w, d, m, a, u, c, o, su, cu) => t.Date >= input.DateBegin)
            .WhereIF(input.DateEnd != null, (t, te, w, d, m, a, u, c, o, su, cu) => t.Date <= input.DateEnd)
            .WhereIF(!string.IsNullOrEmpty(input.EsBillNo), (t, te, w, d, m, a, u, c, o, su, cu) => t.EsBillNo.Contains(input.EsBillNo))
            .WhereIF(!string.IsNullOrEmpty(input.MaterialNumber) && !input.MaterialNumber.IsNeedSplit(),
                (t, te, w, d, m, a, u, c, o, su, cu) => m.Number.Contains(input.MaterialNumber))
            .WhereIF(!string.IsNullOrEmpty(input.MaterialNumber) && input.MaterialNumber.IsNeedSplit(),
                (t, te, w, d, m, a, u, c, o, su, cu) => input.MaterialNumber.SplitStr().Contains(m.Number))
            .WhereIF(!string.IsNullOrEmpty(input.MaterialName), (t, te, w, d, m, a, u, c, o, su, cu) => m.Name.Contains(input.MaterialName))
            .WhereIF(!string.IsNullOrEmpty(input.BatchNo), (t, te, w, d, m, a, u, c, o, su, cu) => te.BatchNo.Contains(input.BatchNo))
            .WhereIF(!string.IsNullOrEmpty(input.SrcBillNo), (t, te, w, d, m, a, u, c, o, su, cu) => te.SrcBillNo.Contains(input.SrcBillNo))
            .WhereIF(!string.IsNullOrEmpty(input.WorkBillNo) && !input.WorkBillNo.IsNeedSplit(), (t, te, w, d, m, a, u, c, o, su, cu) =>
                t.WorkBillNo.Contains(input.WorkBillNo))
            .WhereIF(!string.IsNullOrEmpty(input.WorkBillNo) && input.WorkBillNo.IsNeedSplit(),
                (t, te, w, d, m, a, u, c, o, su, cu) => input.WorkBillNo.SplitStr().Contains(t.WorkBillNo))
            .WhereIF(input.WorkGroup != null && input.WorkGroup.Count > 0, (t, te, w, d, m, a, u, c, o, su, cu) => input.WorkGroup.Contains(t.WorkGroup))
            .Select<object>((t, te, w, d, m, a, u, c, o, su, cu) => new
            {

                Id = t.Id,
                EntryId = te.EntryId,
                BillNo = t.BillNo,
                DocumentStatus = t.DocumentStatus,
                Date = t.Date,
                BillType = t.BillType,
                Status = t.Status,
                AllocateStatus = t.AllocateStatus,
                WarehouseNumber = w.Number,
                WarehouseName = w.Name,
                DepartmentNumber = d.Number,
                DepartmentName = d.Name,
                SupplierNumber = su.Number,
                SupplierName = su.Name,
                CustomerNumber = cu.Number,
                CustomerName = cu.Name,
                PushFlag = t.PushFlag,
                EsBillNo = t.EsBillNo,
                Seq = te.Seq,
                EntryStatus = te.EntryStatus,
                MaterialNumber = m.Number,
                MaterialName = m.Name,
                BatchNo = te.BatchNo,
                ProduceDate = te.ProduceDate,
                ExpiryDate = te.ExpiryDate,
                WhAreaNumber = a.Number,
                WhAreaName = a.Name,
                Qty = te.Qty,
                AllocateQty = te.AllocateQty,
                OutQty = te.OutQty,
                RemainOutQty = te.RemainOutQty,
                UnitNumber = u.Number,
                UnitName = u.Name,
                ContainerNumber = c.Number,
                OwnerNumber = o.Number,
                OwnerName = o.Name,
                GrossWeight = te.GrossWeight,
                PackingVolume = te.PackingVolume,
                PackingQty = te.PackingQty,
                Price = te.Price,
                TotalPrice = te.TotalPrice,
                SrcBillNo = te.SrcBillNo,
                SrcBillEntrySeq = te.SrcBillEntrySeq,
                CreateTime = t.CreateTime,
                CreateUserName = t.CreateUserName,
                UpdateTime = t.UpdateTime,
                UpdateUserName = t.UpdateUserName,
                IsCancel = t.IsCancel,
                CancelTime = t.CancelTime,
                CancelUserName = t.CancelUserName,
                WorkBillNo = t.WorkBillNo,
                WorkGroup = t.WorkGroup,
                AheadOutQty = te.AheadOutQty
            }))
            .OrderBuilder(input, "", "Id", true)
            .ToPagedListAsync(input.Page, input.PageSize);
       
        
        // Each item in the page is one entry row with header, entry and lookup fields flattened
        // together. Lookup columns are null when their left join finds no match.
        return rep; 
    }

    /// <summary>
    /// 推送缺料清单邮件
    /// </summary>
    /// <returns></returns>
    [HttpGet("pushLackMaterialReportEmail")]
    [AllowAnonymous]
    public async Task<string> PushLackMaterialReportEmail()
    {
        // Served as an anonymous GET at pushLackMaterialReportEmail. The save path is relative, so
        // Directory.Exists and the export resolve it against the process's current working
        // directory, not the application folder.
        var savepath = $"wwwroot{Path.DirectorySeparatorChar}ExcelExport{Path.DirectorySeparatorChar}";
        var fileExt = ".xlsx";
        // The file name is the current time down to ten-thousandths of a second followed by a
        // Yitter-generated id. This keeps two pushes in the same instant from overwriting each
        // other's file.
        var timeNow = DateTime.Now.ToString("yyyyMMddHHmmssffff");
        var fileName = timeNow + YitIdHelper.NextId();
        // These are the defaults when no enabled dictionary entry is configured. "D" is the long
        // date pattern of the server's current culture, so the title text follows that culture.
        var emailTitle = DateTime.Now.ToString("D") + "（缺料清单报表）";
        var emailContent = @"具体详情请查看附件！";
        // The directory is created on the first push; a failure is replaced by a friendly
        // exception, and the underlying exception details are not kept.
        if (!Directory.Exists(savepath))
        {
            try
            {
                Directory.CreateDirectory(savepath);
            }
            catch (Exception)
            {
                throw Oops.Oh("创建文件目录失败");
            }
        }

        // Reads the enabled data items of the enabled dictionary type
        // "LackMaterialReportEmailTitle", ordered by OrderNo. The status filter on d discards rows
        // the left join leaves unmatched, so a type with no items yields an empty table. Only the
        // first row is used below.
        var sysDict = sysDictReq.AsQueryable()
            .LeftJoin<SysDictData>((t, d) => t.Id == d.DictTypeId)
            .Where((t, d) => t.Code == "LackMaterialReportEmailTitle")
            .Where((t, d) => d.Status == StatusEnum.Enable)
            .Where((t, d) => t.Status == StatusEnum.Enable)
            .OrderBy((t, d) => d.OrderNo)
            .Select<object>((t, d) => new { d.Value, d.Code, d.ExtData })
            .ToDataTable();
        // Same lookup for the body text, under the type code "LackMaterialReportEmailContent";
        // again only the lowest-OrderNo row is used.
        var sysDict2 = sysDictReq.AsQueryable()
            .LeftJoin<SysDictData>((t, d) => t.Id == d.DictTypeId)
            .Where((t, d) => t.Code == "LackMaterialReportEmailContent")
            .Where((t, d) => d.Status == StatusEnum.Enable)
            .Where((t, d) => t.Status == StatusEnum.Enable)
            .OrderBy((t, d) => d.OrderNo)
            .Select<object>((t, d) => new { d.Value, d.Code, d.ExtData })
            .ToDataTable();

        // The default title stays unless a row exists and its ExtData is non-empty. A database
        // null becomes DBNull, and its ToString is "", so a null ExtData also keeps the default.
        if (sysDict.Rows.Count > 0)
        {
            var extData = sysDict.Rows[0]["ExtData"].ToString();
            if (extData != "")
            {
                emailTitle = "";
                // The regex captures every bracketed token. For a token equal to "DateTime", the
                // whole template is appended with "[DateTime]" replaced by the long date. For
                // example, "[DateTime] shortage" becomes "<long date> shortage". Other tokens add
                // nothing to the title.
                foreach (var keyExt in Regex.Matches(extData, @"\[([^]]*)\]").Cast<Match>()
                    .Select(x => x.Groups[1].Value).ToList())
                {
                    if (keyExt == "DateTime")
                    {
                        emailTitle += extData.Replace("[DateTime]", DateTime.Now.ToString("D"));
                    }
                }
                // If the template had no [DateTime] token, nothing was appended, and the raw
                // ExtData is used as written, brackets included.
                if (emailTitle == "") emailTitle = extData;
            }
        }

        // Same template rules as the title, applied to the first content row and falling back to
        // the default body when ExtData is empty or null.
        if (sysDict2.Rows.Count > 0)
        {
            var extData = sysDict2.Rows[0]["ExtData"].ToString();
            if (extData != "")
            {
                emailContent = "";
                foreach (var keyExt in Regex.Matches(extData, @"\[([^]]*)\]").Cast<Match>()
                    .Select(x => x.Groups[1].Value).ToList())
                {
                    if (keyExt == "DateTime")
                    {
                        emailContent += extData.Replace("[DateTime]", DateTime.Now.ToString("D"));
                    }
                }
                if (emailContent == "") emailContent = extData;
            }
        }

        // Same joins and shortage filters as PageAsync, but with no paging and none of the
        // caller's filters, so the report holds every short entry. Id and EntryId are left out of
        // the projection. All rows are loaded into memory as one DataTable.
        var dt = await _rep.Context.Queryable<object>(_rep.AsQueryable()
                .LeftJoin<StkOutNoticeEntry>((t, te) => te.Id == t.Id)
                .LeftJoin<BdWarehouse>((t, te, w) => t.WarehouseId == w.Id)
                .LeftJoin<BdDepartment>((t, te, w, d) => t.DepartmentId == d.Id)
                .LeftJoin<BdMaterial>((t, te, w, d, m) => te.MaterialId == m.Id)
                .LeftJoin<BdWhArea>((t, te, w, d, m, a) => te.WhAreaId == a.Id)
                .LeftJoin<BdUnit>((t, te, w, d, m, a, u) => te.UnitId == u.Id)
                .LeftJoin<BdContainer>((t, te, w, d, m, a, u, c) => te.ContainerId == c.Id)
                .LeftJoin<BdOwner>((t, te, w, d, m, a, u, c, o) => te.OwnerId == o.Id)
                .LeftJoin<BdSupplier>((t, te, w, d, m, a, u, c, o, su) => t.SupplierId == su.Id)
                .LeftJoin<BdCustomer>((t, te, w, d, m, a, u, c, o, su, cu) => t.CustomerId == cu.Id)
                .Where((t, te, w, d, m, a, u, c, o, su, cu) =>
                    (t.BillType == "SCYLQD" || t.BillType == "WWYLQD") &&
                    (t.AllocateStatus == StkOutNoticeAllocateStatus.部分分配 ||
                     t.AllocateStatus == StkOutNoticeAllocateStatus.全部分配) &&
                    m.IsAllowAllocate)
                .Where((t, te, w, d, m, a, u, c, o, su, cu) => te.Qty - te.AllocateQty > 0)
                .Select<object>((t, te, w, d, m, a, u, c, o, su, cu) => new
                {
                    BillNo = t.BillNo,
                    DocumentStatus = t.DocumentStatus,
                    Date = t.Date,
                    BillType = t.BillType,
                    Status = t.Status,
                    AllocateStatus = t.AllocateStatus,
                    WarehouseNumber = w.Number,
                    WarehouseName = w.Name,
                    DepartmentNumber = d.Number,
                    DepartmentName = d.Name,
                    SupplierNumber = su.Number,
                    SupplierName = su.Name,
                    CustomerNumber = cu.Number,
                    CustomerName = cu.Name,
                    PushFlag = t.PushFlag,
                    EsBillNo = t.EsBillNo,
                    Seq = te.Seq,
                    EntryStatus = te.EntryStatus,
                    MaterialNumber = m.Number,
                    MaterialName = m.Name,
                    BatchNo = te.BatchNo,
                    ProduceDate = te.ProduceDate,
                    ExpiryDate = te.ExpiryDate,
                    WhAreaNumber = a.Number,
                    WhAreaName = a.Name,
                    Qty = te.Qty,
                    AllocateQty = te.AllocateQty,
                    OutQty = te.OutQty,
                    RemainOutQty = te.RemainOutQty,
                    UnitNumber = u.Number,
                    UnitName = u.Name,
                    ContainerNumber = c.Number,
                    OwnerNumber = o.Number,
                    OwnerName = o.Name,
                    GrossWeight = te.GrossWeight,
                    PackingVolume = te.PackingVolume,
                    PackingQty = te.PackingQty,
                    Price = te.Price,
                    TotalPrice = te.TotalPrice,
                    SrcBillNo = te.SrcBillNo,
                    SrcBillEntrySeq = te.SrcBillEntrySeq,
                    CreateTime = t.CreateTime,
                    CreateUserName = t.CreateUserName,
                    UpdateTime = t.UpdateTime,
                    UpdateUserName = t.UpdateUserName,
                    IsCancel = t.IsCancel,
                    CancelTime = t.CancelTime,
                    CancelUserName = t.CancelUserName,
                    WorkBillNo = t.WorkBillNo,
                    WorkGroup = t.WorkGroup,
                    AheadOutQty = te.AheadOutQty
                })).ToDataTableAsync();
        // Each line renames a column in place to its Chinese header for the spreadsheet. The
        // column position stays as set by the projection above, so the Excel column order follows
        // the Select, not the order of these renames. Every name must match a projected member;
        // otherwise the indexer returns null and the assignment throws.
        dt.Columns["BillNo"].ColumnName = "单据编号";
        dt.Columns["DocumentStatus"].ColumnName = "单据状态";
        dt.Columns["Date"].ColumnName = "单据日期";
        dt.Columns["BillType"].ColumnName = "单据类型";
        dt.Columns["Status"].ColumnName = "业务状态";
        dt.Columns["AllocateStatus"].ColumnName = "分配状态";
        dt.Columns["WarehouseNumber"].ColumnName = "仓库编码";
        dt.Columns["WarehouseName"].ColumnName = "仓库名称";
        dt.Columns["DepartmentNumber"].ColumnName = "部门编码";
        dt.Columns["DepartmentName"].ColumnName = "部门名称";
        dt.Columns["SupplierNumber"].ColumnName = "供应商编码";
        dt.Columns["SupplierName"].ColumnName = "供应商名称";
        dt.Columns["CustomerNumber"].ColumnName = "客户编码";
        dt.Columns["CustomerName"].ColumnName = "客户名称";
        dt.Columns["PushFlag"].ColumnName = "推送标记";
        dt.Columns["EsBillNo"].ColumnName = "外部系统单据编号";
        dt.Columns["WorkBillNo"].ColumnName = "工单号";
        dt.Columns["WorkGroup"].ColumnName = "班组";
        dt.Columns["Seq"].ColumnName = "序号";
        dt.Columns["EntryStatus"].ColumnName = "明细业务状态";
        dt.Columns["MaterialNumber"].ColumnName = "物料编码";
        dt.Columns["MaterialName"].ColumnName = "物料名称";
        dt.Columns["BatchNo"].ColumnName = "批号";
        dt.Columns["ProduceDate"].ColumnName = "生产日期";
        dt.Columns["ExpiryDate"].ColumnName = "有效期至";
        dt.Columns["WhAreaNumber"].ColumnName = "库区编码";
        dt.Columns["WhAreaName"].ColumnName = "库区名称";
        dt.Columns["Qty"].ColumnName = "数量";
        dt.Columns["AllocateQty"].ColumnName = "分配数量";
        dt.Columns["OutQty"].ColumnName = "已出库数量";
        dt.Columns["RemainOutQty"].ColumnName = "剩余出库数量";
        dt.Columns["AheadOutQty"].ColumnName = "已提前出库数量";
        dt.Columns["UnitNumber"].ColumnName = "单位编码";
        dt.Columns["UnitName"].ColumnName = "单位名称";
        dt.Columns["ContainerNumber"].ColumnName = "容器编码";
        dt.Columns["OwnerNumber"].ColumnName = "货主编码";
        dt.Columns["OwnerName"].ColumnName = "货主名称";
        dt.Columns["GrossWeight"].ColumnName = "毛重";
        dt.Columns["PackingVolume"].ColumnName = "包装体积";
        dt.Columns["PackingQty"].ColumnName = "箱数";
        dt.Columns["Price"].ColumnName = "含税单价";
        dt.Columns["TotalPrice"].ColumnName = "含税金额";
        dt.Columns["SrcBillNo"].ColumnName = "来源单据编号";
        dt.Columns["SrcBillEntrySeq"].ColumnName = "来源单据分录序号";
        dt.Columns["CreateTime"].ColumnName = "创建时间";
        dt.Columns["CreateUserName"].ColumnName = "创建者姓名";
        dt.Columns["UpdateTime"].ColumnName = "更新时间";
        dt.Columns["UpdateUserName"].ColumnName = "修改者姓名";
        dt.Columns["IsCancel"].ColumnName = "是否作废";
        dt.Columns["CancelTime"].ColumnName = "作废时间";
        dt.Columns["CancelUserName"].ColumnName = "作废者姓名";
        // Writes the DataTable to the directory, stamp and extension assembled above; the exporter
        // uses the renamed column headers.
        await new ExcelExporter().Export(savepath + fileName + fileExt, dt);
        var atts = new List<AttachmentListInfo>();
        // Path, base name and extension are passed as separate parts, which together must match
        // the exported file. Recipients see the attachment as "缺料清单报表" with the xlsx MIME type.
        var attmes = new AttachmentListInfo()
        {
            AttachmentPath = savepath,
            AttachmentName = fileName,
            AttachmentType = fileExt,
            AcceptAttachmentName = "缺料清单报表",
            AcceptContentType = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet",
        };
        atts.Add(attmes);

        // Recipients are not listed here; the email service receives only the dictionary code
        // "LackMaterialReport" as ToEmailDicCode, along with the title, body, attachment list and
        // an action name.
        var input = new ProjSendEmailInput()
        {
            Title = emailTitle,
            Content = emailContent,
            ToEmailDicCode = "LackMaterialReport",
            IsAttachment = true,
            AttachmentList = atts,
            ActionName = "缺料清单报表发送"
        };
        // Any exception from sending is rethrown unchanged, so the caller sees the email service's
        // own error. The exported file stays on disk either way.
        try
        {
            var emailResults = await _emailService.SendEmail(input);
            // Joining a one-element array returns that element unchanged, so the endpoint returns
            // the email service's result string as is.
            return string.Join("\r\n", new[] { emailResults });
        }
        catch (Exception)
        {
            throw;
        }

        return string.Join("\r\n", new[] { "" });
    }
}
