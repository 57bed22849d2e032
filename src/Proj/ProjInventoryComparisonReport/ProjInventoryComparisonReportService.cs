/*
 * Compares local stock in StkInventory with stock read from the external STK_Inventory form
 * through the K3Cloud client. It lists the differences as paged reports, turns chosen difference
 * rows into audited adjustment bills, and mails the full difference list as an Excel file.
 * GetK3Inventory rebuilds a temp table with the external stock. PageAsync names that table after
 * the caller and refreshes it only on page 1, while the email path names it after the tenant and
 * refreshes it every time. The report queries then join that table to local base data through
 * EsNumber and EsId. They run after SetContext, which replaces the HttpContext with a tenant
 * administrator's context.
 */
using Admin.NET.Core;
using Admin.NET.Core.Service;
using Furion;
using Furion.FriendlyException;
using Furion.Localization;
using Lanvirex.Application.Adapter.K3Cloud;
using Lanvirex.Application.ErrorCodes;
using Lanvirex.Application.Proj.ProjInventoryComparisonReport.Dto;
using Lanvirex.Application.Service.Proj.ProjSysEmail;
using Lanvirex.Application.Service.Proj.ProjSysEmail.Dto;
using Lanvirex.Core.Entity;
using Magicodes.ExporterAndImporter.Excel;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.DependencyInjection;
using SqlSugar;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Yitter.IdGenerator;
using K3Cloud = Lanvirex.Application.Adapter.K3Cloud;

namespace Lanvirex.Application.Proj.ProjInventoryComparisonReport
{
    /// <summary>
    /// 差异对比报表服务 🧩
    /// </summary>
    [ApiDescriptionSettings("默认业务分组", Name = "ProjInventoryComparisonReport", Order = 100)]
    public class ProjInventoryComparisonReportService : LanvirexBaseService<StkInventory, ProjInventoryComparisonInput, ProjInventoryComparisonOutput>
    {
        /// <summary>
        /// Used for the report queries, the dynamic temp table and the location lookups; the stock
        /// lookup in CreateStkAdjustment goes through Rep.Context instead.
        /// </summary>
        private readonly ISqlSugarClient _db;
        /// <summary>
        /// Dictionary types, joined with SysDictData to read the organization codes and the email
        /// title and content templates.
        /// </summary>
        private readonly SqlSugarRepository<SysDictType> _sysDictReq;
        protected K3CloudInterface K3CloudInterface { get; }
        protected IMemoryCache MemoryCache { get; set; }
        protected IServiceProvider ServiceProvider { get; }
        /// <summary>
        /// Adds and audits the adjustment bills that CreateStkAdjustment builds.
        /// </summary>
        protected StkAdjustmentService StkAdjustmentService { get; set; }
        private readonly ProjSendEmailService _emailService;
        /// <summary>
        /// UserRep and TenantRep are read only by SetContext, to find the tenant and its system
        /// administrator.
        /// </summary>
        protected SqlSugarRepository<SysUser> UserRep { get; }
        protected SqlSugarRepository<BdWhLoc> bdWhLocRep { get; }
        protected SqlSugarRepository<SysTenant> TenantRep { get; }
        /// <summary>
        /// SetContext writes a new HttpContext through this accessor, so it affects the rest of the
        /// request.
        /// </summary>
        protected IHttpContextAccessor HttpContextAccessor { get; }
        /// <summary>
        /// Only db and the base repository are injected; the other members are resolved from the
        /// provider, and GetService returns null for a service that is not registered, which only
        /// shows when that member is first used.
        /// </summary>
        public ProjInventoryComparisonReportService(ISqlSugarClient db,
            IServiceProvider serviceProvider,
            SqlSugarRepository<StkInventory> req,
            IHttpContextAccessor httpContextAccessor) : base(serviceProvider, req)
        {
            _db = db;
            K3CloudInterface = serviceProvider.GetService<K3CloudInterface>();
            MemoryCache = serviceProvider.GetService<IMemoryCache>();
            StkAdjustmentService = serviceProvider.GetService<StkAdjustmentService>();
            ServiceProvider = serviceProvider;
            _sysDictReq = serviceProvider.GetService<SqlSugarRepository<SysDictType>>();
            bdWhLocRep = serviceProvider.GetService<SqlSugarRepository<BdWhLoc>>();
            _emailService = serviceProvider.GetService<ProjSendEmailService>();
            UserRep = serviceProvider.GetService<SqlSugarRepository<SysUser>>();
            TenantRep = serviceProvider.GetService<SqlSugarRepository<SysTenant>>();
            HttpContextAccessor = httpContextAccessor;
        }

        /// <summary>
        /// Builds the external query filters from the input, reloads the temp table when page 1 is
        /// requested, then pages one of two comparisons chosen by AccordingTo.
        /// </summary>
        public override async Task<SqlSugarPagedList<ProjInventoryComparisonOutput>> PageAsync(ProjInventoryComparisonInput input)
        {
            List<string> orgList = new List<string>();

            List<K3Cloud.QueryFilter> k3List = new List<K3Cloud.QueryFilter>();
            // Only rows with a positive external base quantity are loaded, so stock that is zero
            // externally has no temp row to match.
            k3List.Add(new K3Cloud.QueryFilter("FBaseQty", K3Cloud.QueryType.GreaterThan, 0, ""));
            // Each non-empty text field adds a Contains filter; the warehouse fields filter on the
            // stock organization and the area fields filter on the stock, as the field keys show.
            if (!string.IsNullOrEmpty(input.MaterialNumber))
            {
                k3List.Add(new K3Cloud.QueryFilter("FMaterialId.FNumber", K3Cloud.QueryType.Contains, input.MaterialNumber, ""));
            }
            if (!string.IsNullOrEmpty(input.MaterialName))
            {
                k3List.Add(new K3Cloud.QueryFilter("FMaterialId.FName", K3Cloud.QueryType.Contains, input.MaterialName, ""));
            }
            if (!string.IsNullOrEmpty(input.WarehouseNumber))
            {
                k3List.Add(new K3Cloud.QueryFilter("FStockOrgId.FNumber", K3Cloud.QueryType.Contains, input.WarehouseNumber, ""));
            }
            if (!string.IsNullOrEmpty(input.WarehouseName))
            {
                k3List.Add(new K3Cloud.QueryFilter("FStockOrgId.FName", K3Cloud.QueryType.Contains, input.WarehouseName, ""));
            }
            if (!string.IsNullOrEmpty(input.WhAreaNumber))
            {
                k3List.Add(new K3Cloud.QueryFilter("FStockId.FNumber", K3Cloud.QueryType.Contains, input.WhAreaNumber, ""));
            }
            if (!string.IsNullOrEmpty(input.WhAreaName))
            {
                k3List.Add(new K3Cloud.QueryFilter("FStockId.FName", K3Cloud.QueryType.Contains, input.WhAreaName, ""));
            }
            // The list filters use StdIn on the same fields as the number filters, so both can
            // apply at once; a null or empty list adds nothing.
            if (input.MaterialNumberList?.Count > 0)
            {
                k3List.Add(new K3Cloud.QueryFilter("FMaterialId.FNumber", K3Cloud.QueryType.StdIn, input.MaterialNumberList, ""));
            }
            if (input.WhAreaNumberList?.Count > 0)
            {
                k3List.Add(new K3Cloud.QueryFilter("FStockId.FNumber", K3Cloud.QueryType.StdIn, input.WhAreaNumberList, ""));
            }
            // Reads the Code of each enabled entry under the enabled InventoryOrganization
            // dictionary type; these codes limit the external query to those stock organizations.
            List<object> res = await _sysDictReq.Context.Queryable<object>(_sysDictReq.AsQueryable().LeftJoin<SysDictData>((t, d) => t.Id == d.DictTypeId)
                    .Where((t, d) => t.Code == "InventoryOrganization")
                    .Where((t, d) => d.Status == StatusEnum.Enable)
                    .Where((t, d) => t.Status == StatusEnum.Enable)
                    .Select<object>((t, d) => new
                    {
                        d.Value,
                        d.Code,
                        d.Name
                    })).ToListAsync();

            if (res != null)
            {
                foreach (var item in res)
                {
                    orgList.Add(item.ToDictionary()["Code"].ToString());
                }
                // With no organization configured, no organization filter is added and stock of
                // every organization is loaded.
                if (orgList.Count > 0)
                {
                    k3List.Add(new K3Cloud.QueryFilter("FStockOrgId.FNumber", K3Cloud.QueryType.StdIn, orgList, ""));
                }
            }
            // The table is named after the caller, e.g. user 42 gets Temp42, and the name is built
            // before AccordingTo1 or AccordingTo2 call SetContext.
            string tableName = "Temp" + CurUserId.ToString();
            // Later pages read the rows stored by the last page-1 request of the same user, so
            // filter changes take effect when page 1 is requested.
            if (input.Page == 1)
            {
                await GetK3Inventory(k3List, tableName);
            }
            // Only the text "2" selects the external-side comparison; any other value, null
            // included, selects the local-side one.
            if (input.AccordingTo == "2")
            {
                return await AccordingTo2(tableName, input);
            }
            else
            {
                return await AccordingTo1(tableName, input);
            }
        }

        /// <summary>
        /// Lists rows where the external base quantity exceeds the local quantity, paged by
        /// input.Page and input.PageSize.
        /// </summary>
        public async Task<SqlSugarPagedList<ProjInventoryComparisonOutput>> AccordingTo2(string tableName, ProjInventoryComparisonInput input)
        {
            // Switches the HttpContext and, for one tenant, the database AOP before querying.
            SetContext("");
            // Starts from the temp table, maps each external row to local material, warehouse,
            // area, location, owner and unit through EsNumber and EsId, then left joins local
            // stock on material, batch, warehouse, area and location, comparing a null WhLocId as
            // 0. A missing local stock row counts as 0. For example, external 10 with local 7
            // gives Difference 3 and is listed, and external 10 with no local row gives 10. Local
            // 12 against external 10 gives -2 and is dropped.
            var data = await _db.Queryable<ProjInventoryComparisonTemp>().AS(tableName, "a")
            .LeftJoin<BdMaterial>((i, m) => i.MaterialIdNumber == m.EsNumber)
            .LeftJoin<BdWarehouse>((i, m, w) => i.StockOrgIdNumber == w.EsNumber)
            .LeftJoin<BdWhArea>((i, m, w, a) => i.StockId == a.EsId)
            .LeftJoin<BdWhLoc>((i, m, w, a, l) => i.StockLocId == l.EsId)
            .LeftJoin<BdOwner>((i, m, w, a, l, o) => i.OwnerIdNumber == o.EsNumber)
            .LeftJoin<BdUnit>((i, m, w, a, l, o, u) => i.BaseUnitIdNumber == u.EsNumber)
            .LeftJoin<StkInventory>((i, m, w, a, l, o, u, t) => m.Id == t.MaterialId && i.LotText == t.BatchNo && w.Id == t.WarehouseId && a.Id == t.WhAreaId && l.Id == (t.WhLocId == null ? 0 : t.WhLocId))
            .Where((i, m, w, a, l, o, u, t) => ((i.BaseQty == null ? 0 : Convert.ToDecimal(i.BaseQty)) - (t.Qty == null ? 0 : Convert.ToDecimal(t.Qty))) > 0)
            .Select((i, m, w, a, l, o, u, t) => new ProjInventoryComparisonOutput
            {
                MaterialNumber = m.Number,
                MaterialName = m.Name,
                BatchNo = i.LotText,
                WhAreaNumber = a.Number,
                WhAreaName = a.Name,
                WhLocNumber = l.Number,
                WhLocName = l.Name,
                Qty = (t.Qty == null ? 0 : Convert.ToDecimal(t.Qty)),
                K3InvQty = (i.BaseQty == null ? 0 : Convert.ToDecimal(i.BaseQty)),
                Difference = (i.BaseQty == null ? 0 : Convert.ToDecimal(i.BaseQty)) - (t.Qty == null ? 0 : Convert.ToDecimal(t.Qty)),
            }).ToPagedListAsync(input.Page, input.PageSize);
           return data;
        }
        /// <summary>
        /// Lists rows where the local quantity exceeds the external base quantity, paged by
        /// input.Page and input.PageSize.
        /// </summary>
        public async Task<SqlSugarPagedList<ProjInventoryComparisonOutput>> AccordingTo1(string tableName, ProjInventoryComparisonInput input)
        {
            SetContext("");
            // Starts from local stock, joins its base data by Id, then left joins the temp table
            // on material number, batch, warehouse number, area and location EsId, and owner and
            // unit EsNumber. When no temp row matches, i.Id is null, both terms become 0 and the
            // row is dropped, so only stock found on both sides appears. Qty and Difference get
            // the same expression, local minus external; for example, local 10 against external 4
            // gives 6 in both.
            var data = await _db.Queryable<StkInventory>()
            .LeftJoin<BdMaterial>((t, u) => t.MaterialId == u.Id)
            .LeftJoin<BdWarehouse>((t, u, w) => t.WarehouseId == w.Id)
            .LeftJoin<BdWhArea>((t, u, w, a) => t.WhAreaId == a.Id)
            .LeftJoin<BdWhLoc>((t, u, w, a, l) => t.WhLocId == l.Id)
            .LeftJoin<BdOwner>((t, u, w, a, l, o) => t.OwnerId == o.Id)
            .LeftJoin<BdUnit>((t, u, w, a, l, o, x) => t.UnitId == x.Id)
            .LeftJoin(_db.Queryable<ProjInventoryComparisonTemp>().AS(tableName), (t, u, w, a, l, o, x, i) => u.Number == i.MaterialIdNumber && t.BatchNo == i.LotText && w.Number == i.StockOrgIdNumber && a.EsId == i.StockId && l.EsId == i.StockLocId && o.EsNumber == i.OwnerIdNumber && x.EsNumber == i.BaseUnitIdNumber)
            .Where((t, u, w, a, l, o, x, i) => (Convert.ToDecimal(SqlFunc.IsNullOrEmpty(i.Id) ? 0 : Convert.ToDecimal(t.Qty))-(SqlFunc.IsNullOrEmpty(i.Id) ? 0 : Convert.ToDecimal(i.BaseQty)))>0)
            .Select((t, u, w, a, l, o, x, i) => new ProjInventoryComparisonOutput
            {
                MaterialNumber = u.Number,
                MaterialName = u.Name,
                BatchNo = t.BatchNo,
                WhAreaNumber = a.Number,
                WhAreaName = a.Name,
                WhLocNumber = l.Number,
                WhLocName=l.Name,
                Qty = (Convert.ToDecimal(SqlFunc.IsNullOrEmpty(i.Id) ? 0 : Convert.ToDecimal(t.Qty)) - (SqlFunc.IsNullOrEmpty(i.Id) ? 0 : Convert.ToDecimal(i.BaseQty))),
                K3InvQty = (SqlFunc.IsNullOrEmpty(i.Id) ? 0 : Convert.ToDecimal(i.BaseQty)),
                Difference = (Convert.ToDecimal(SqlFunc.IsNullOrEmpty(i.Id) ? 0 : Convert.ToDecimal(t.Qty)) - (SqlFunc.IsNullOrEmpty(i.Id) ? 0 : Convert.ToDecimal(i.BaseQty))),
            }).ToPagedListAsync(input.Page, input.PageSize);
            return data;
        }

        /// <summary>
        /// Turns chosen difference rows into adjustment bills, warehouse by warehouse. In each
        /// warehouse, rows with Qty below 0 form one KCTZRK bill and rows with Qty above 0 form one
        /// KCTZCK bill, and rows with Qty 0 are ignored. Each bill is added and audited at once,
        /// and a failed audit throws, which stops the remaining warehouses. Example: rows -2 and 3
        /// in one warehouse give a KCTZRK entry of 2 and, if at least 3 is available, a KCTZCK
        /// entry of -3.
        /// </summary>
        [HttpPost("createStkAdjustment")]
        public async Task<string> CreateStkAdjustment(CreateStkAdjustmentInput input)
        {
            // The grouping only supplies the distinct warehouse ids; the rows for each id are
            // picked from input.List again below.
            var warehouseGroup = input.List.GroupBy(x => x.WarehouseId)
                                           .Select(group => new {WarehouseId =group.Key , StkAdjustmentList = group.ToList()})
                                           .ToList();
            foreach (var warehouse in warehouseGroup)
            {
                var stkAdjustmentListR = input.List.FindAll(u => u.WarehouseId == warehouse.WarehouseId&&u.Qty<0);
                var stkAdjustmentListC = input.List.FindAll(u => u.WarehouseId == warehouse.WarehouseId && u.Qty > 0);
                if (stkAdjustmentListR.Count > 0)
                {
                    var stkAdjustmentList = new List<StkAdjustmentEntry>();
                    foreach (var item in stkAdjustmentListR)
                    {
                        // A row with location id 0 but a location number is resolved by Number. An
                        // unknown number throws, so one bad row stops the call before this
                        // warehouse's bill is added.
                        if (item.WhLocId == 0 && !string.IsNullOrEmpty(item.WhLocNo))
                        {
                            var bdWhLoc = await _db.Queryable<BdWhLoc>().FirstAsync(u => u.Number == item.WhLocNo);
                            if (bdWhLoc != null)
                            {
                                item.WhLocId = bdWhLoc.Id;
                            }
                            else
                            {
                                throw new Exception(L.Text["库位编码{0}不存在", item.WhLocNo]);
                            }
                        }
                        // The negative row quantity is negated, so entries of this bill carry
                        // positive amounts, e.g. -2 becomes 2.
                        var stkAdjustmentEntry = new StkAdjustmentEntry
                        {
                            MaterialId = item.MaterialId,
                            BatchNo = item.BatchNo,
                            WhAreaId = item.WhAreaId,
                            Qty =-item.Qty,
                            UnitId = item.UnitId,
                            OwnerId = item.OwnerId,
                            WhLocId = item.WhLocId,
                            ProduceDate = item.ProduceDate,
                            ExpiryDate = item.ExpiryDate
                        };
                        stkAdjustmentList.Add(stkAdjustmentEntry);
                    }
                    // The warehouse comes from the first row, which every row in this list shares;
                    // the bill is dated today with the time part cut off.
                    var stkAdjustment = new StkAdjustment
                    {
                        BillType = "KCTZRK",
                        WarehouseId = stkAdjustmentListR[0].WarehouseId,
                        Entries = stkAdjustmentList,
                        Date = DateTime.Now.Date,
                    };
                    // AddAsync must come first: the audit reads the Id that stkAdjustment holds
                    // after it.
                    var note = await StkAdjustmentService.AddAsync(stkAdjustment);
                    // Only one id is sent, so only the first audit result is checked, and its
                    // message becomes the error text.
                    var auditRes = await StkAdjustmentService.AuditAsync(new IdsInput { Ids = new List<long> { stkAdjustment.Id } });
                    if (!auditRes.First().IsSuccess)
                    {
                        throw Oops.Bah(auditRes.First().Message);
                    }
                }
                if (stkAdjustmentListC.Count > 0)
                {
                    var stkAdjustmentList = new List<StkAdjustmentEntry>();
                    foreach (var item in stkAdjustmentListC)
                    {
                        // Finds the local stock that the outgoing quantity would come from,
                        // matching material, batch, area, warehouse and owner. The location is
                        // matched by Number when the row has no location id and by id otherwise.
                        var stkInventory = await Rep.Context.Queryable<StkInventory>().LeftJoin<BdWhLoc>((u, l) => u.WhLocId == l.Id).Where((u, l) => u.MaterialId == item.MaterialId && u.BatchNo == item.BatchNo 
                        && u.WhAreaId == item.WhAreaId&& (item.WhLocId == 0 ? l.Number == item.WhLocNo : u.WhLocId == item.WhLocId) && u.WarehouseId == item.WarehouseId && u.OwnerId == item.OwnerId).FirstAsync();
                        // A row with no matching local stock is skipped without an error.
                        if (stkInventory != null)
                        {
                            // A row asking for more than the available quantity is skipped; with
                            // Qty 5, AvailableQty 3 skips it while 8 keeps it.
                            if (stkInventory.AvailableQty < item.Qty)
                            {
                                continue;
                            }
                            // The location is resolved only after the stock checks have passed, in
                            // the same way as for negative rows.
                            if (item.WhLocId == 0&&item.WhLocNo!="")
                            {
                                var bdWhLoc = await _db.Queryable<BdWhLoc>().FirstAsync(u => u.Number == item.WhLocNo);
                                if (bdWhLoc != null)
                                {
                                    item.WhLocId = bdWhLoc.Id;
                                }
                                else
                                {
                                    throw new Exception(L.Text["库位编码" + item.WhLocNo + "不存在"]);
                                }
                            }

                            // The positive row quantity is negated, so this bill's entries carry
                            // negative amounts, e.g. 5 becomes -5.
                            var stkAdjustmentEntry = new StkAdjustmentEntry
                            {
                                MaterialId = item.MaterialId,
                                BatchNo = item.BatchNo,
                                WhAreaId = item.WhAreaId,
                                Qty = -item.Qty,
                                UnitId = item.UnitId,
                                OwnerId = item.OwnerId,
                                WhLocId = item.WhLocId,
                                ProduceDate = item.ProduceDate,
                                ExpiryDate = item.ExpiryDate
                            };
                            stkAdjustmentList.Add(stkAdjustmentEntry);
                        }
                    }
                    // A bill is made only if at least one row passed the stock checks; if every
                    // row was skipped, no bill is made and no error is raised.
                    if (stkAdjustmentList.Count > 0)
                    {
                        var stkAdjustment = new StkAdjustment
                        {
                            BillType = "KCTZCK",
                            WarehouseId = stkAdjustmentListC[0].WarehouseId,
                            Entries = stkAdjustmentList,
                            Date = DateTime.Now.Date,
                        };
                        var note = await StkAdjustmentService.AddAsync(stkAdjustment);
                        var auditRes = await StkAdjustmentService.AuditAsync(new IdsInput { Ids = new List<long> { stkAdjustment.Id } });
                        if (!auditRes.First().IsSuccess)
                        {
                            throw Oops.Bah(auditRes.First().Message);
                        }
                    }
                }
            }
            // This text is returned even when positive rows were skipped.
            return L.Text["生成成功"];
        }

        /// <summary>
        /// 获取k3库存
        /// </summary>
        /// <returns></returns>
        [NonAction]
        public async Task<int> GetK3Inventory(List<K3Cloud.QueryFilter> inputList, string tableName)
        {
            // Drops and recreates the temp table on every call, so it holds only the rows of the
            // latest query, then fills it with external stock matching inputList and returns the
            // bulk-copy result.
            List<DbTableInfo> tableList = _db.DbMaintenance.GetTableInfoList();
            tableList.FindAll(u =>u.Name == tableName);
            // Any drop error, such as a table that does not exist yet, is only written to the
            // console, and the table is then created below.
            try
            {
                //删除临时表
                _db.DbMaintenance.DropTable(tableName);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                // 处理异常
            }
            // Builds a runtime type that derives from ProjInventoryComparisonTemp and carries the
            // table name, so InitTables creates a table of that name with these columns. The
            // report queries read it back as ProjInventoryComparisonTemp through AS(tableName).
            var tableType = _db.DynamicBuilder().CreateClass(tableName, new SugarTable(), typeof(ProjInventoryComparisonTemp))
            .CreateProperty("Id", typeof(string))
            .CreateProperty("MaterialIdNumber", typeof(string))
            .CreateProperty("LotText", typeof(string))
            .CreateProperty("StockOrgIdNumber", typeof(string))
            .CreateProperty("StockOrgIdName", typeof(string))
            .CreateProperty("BaseQty", typeof(decimal))
            .CreateProperty("StockId", typeof(string))
            .CreateProperty("StockLocId", typeof(string))
            .CreateProperty("StockLocIdNumber", typeof(string))
            .CreateProperty("StockIdNumber", typeof(string))
            .CreateProperty("MaterialIdName", typeof(string))
            .CreateProperty("StockIdName", typeof(string))
            .CreateProperty("BaseUnitIdNumber", typeof(string))
            .CreateProperty("OwnerIdNumber", typeof(string))
            .CreateProperty("ProduceDate", typeof(DateTime?))
            .CreateProperty("ExpiryDate", typeof(DateTime?))
            .BuilderType();
            _db.CodeFirst.InitTables(tableType);
            K3CloudClient client = K3CloudInterface.GetK3CloudClient();
            // Each field key's alias is the key used to read the row below, e.g.
            // FMaterialId.FNumber is read as FMaterialIdNumber; the empty FStockLocIdNUMBER column
            // is filled in later.
            var res = await client.QueryBillData(new K3Cloud.QueryBillParam()
            {
                FormId = "STK_Inventory",
                FieldKeys = new List<string>()
                {
                    "FID",
                    "FMaterialId.FNumber AS FMaterialIdNumber",
                    "FMaterialId.FName AS FMaterialIdName",
                    "FLot.FName AS FLOT_TEXT",
                    "FStockOrgId.FNumber AS FStockOrgIdNumber",
                    "FStockOrgId.FName AS FStockOrgIdName",
                    "FBaseQty",
                    "FStockId",
                    "FStockLocId",
                    "'' AS FStockLocIdNUMBER",
                    "FStockId.FNumber AS FStockIdNumber",
                    "FStockId.FName AS FStockIdName",
                    "FBaseUnitId.FNumber AS FBaseUnitIdNumber",
                    "FOwnerId.FNumber AS FOwnerIdNumber",
                    "FProduceDate AS FProduceDate",
                    "FExpiryDate AS FExpiryDate",
                },
                Filters = inputList
            },null);
            List<ProjInventoryComparisonTemp> data = new List<ProjInventoryComparisonTemp>();
            foreach (var item in res)
            {
                // The location number is not in the query result, so it is fetched by location id
                // with one call per row and written over the empty column.
                var locRes = client.GetStockLocInfo(Convert.ToInt64(item["FStockLocId"]));
                item["FStockLocIdNUMBER"] = locRes.Number;
                var projInventoryComparisonTemp = new ProjInventoryComparisonTemp();
                projInventoryComparisonTemp.Id = item["FID"].ToString();
                projInventoryComparisonTemp.MaterialIdNumber = item["FMaterialIdNumber"].ToString();
                projInventoryComparisonTemp.LotText = item["FLOT_TEXT"].ToString();
                projInventoryComparisonTemp.StockOrgIdNumber = item["FStockOrgIdNumber"].ToString();
                projInventoryComparisonTemp.StockOrgIdName = item["FStockOrgIdName"].ToString();
                // Decimal parsing rejects exponent notation by default, so text containing E is
                // parsed with NumberStyles.Float, e.g. 1.5E-05 becomes 0.000015.
                decimal BaseQty = 0.0M;
                var logItem = item["FBaseQty"].ToString();
                if (logItem.Contains("E") || logItem.Contains("e"))
                {
                    BaseQty = decimal.Parse(logItem, System.Globalization.NumberStyles.Float);
                }
                else
                {
                    BaseQty = Convert.ToDecimal(item["FBaseQty"].ToString());
                }
                projInventoryComparisonTemp.BaseQty = BaseQty;
                projInventoryComparisonTemp.StockId = item["FStockId"].ToString();
                projInventoryComparisonTemp.StockLocId = item["FStockLocId"].ToString();
                projInventoryComparisonTemp.StockLocIdNumber = locRes.Number;
                projInventoryComparisonTemp.StockIdNumber = item["FStockIdNumber"].ToString();
                projInventoryComparisonTemp.StockIdName = item["FStockIdName"].ToString();
                projInventoryComparisonTemp.MaterialIdName = item["FMaterialIdName"].ToString();
                projInventoryComparisonTemp.BaseUnitIdNumber = item["FBaseUnitIdNumber"].ToString();
                projInventoryComparisonTemp.OwnerIdNumber = item["FOwnerIdNumber"].ToString();
                // Missing dates stay null instead of being converted.
                projInventoryComparisonTemp.ProduceDate = item["FProduceDate"]==null ? null : Convert.ToDateTime(item["FProduceDate"]);
                projInventoryComparisonTemp.ExpiryDate = item["FExpiryDate"] == null ? null : Convert.ToDateTime(item["FExpiryDate"]);
                data.Add(projInventoryComparisonTemp);
            }
            // All rows are inserted in one bulk copy into the named table.
            return await _db.Fastest<ProjInventoryComparisonTemp>().AS(tableName).BulkCopyAsync(data);
        }

        /// <summary>
        /// 账套切换配置连接
        /// </summary>
        /// <param name="tenantName"></param>
        [NonAction]
        protected void SetContext(string tenantName = "")
        {
            // Takes the tenant whose organization has the given name. With an empty name it takes
            // the tenant with the lowest Id. If there is no tenant, it throws Es1002.
            var tenant = TenantRep.AsQueryable().LeftJoin<SysOrg>((u, v) => u.OrgId == v.Id)
                .WhereIF(!string.IsNullOrWhiteSpace(tenantName), (u, v) => v.Name == tenantName)
                .OrderBy(u => u.Id).First();
            if (tenant == null)
                throw Oops.Bah(EsErrorCode.Es1002, tenantName);

            // Finds that tenant's SysAdmin user with global filters turned off and replaces the
            // HttpContext with one built from that user for the rest of the request.
            var sysUser = UserRep.AsQueryable().Filter(null, true).First(o => o.AccountType == AccountTypeEnum.SysAdmin && o.TenantId == tenant.Id);
            HttpContextAccessor.HttpContext = sysUser.ToHttpContext();
            //使用配置了数据库AOP的租户
            if (tenant.Id.ToString() == "1300000000001")
            {
                // The database AOP is applied only for the tenant whose id equals this literal, on
                // that tenant's connection scope.
                SqlSugarSetup.SetDbAop(UserRep.AsTenant().GetConnectionScope(tenant.Id.ToString()), true);
            }
        }

        /// <summary>
        /// Builds the full local-over-external difference list, writes it to an Excel file, and
        /// mails it to the recipients configured under InventoryComparisonEmail.
        /// </summary>
        [Authorize]
        [HttpGet("pushInventoryDifferenceEmail")]
        public async Task<string> PushInventoryDifferenceEmail()
        {
            // Everything below, including reading the TenantId claim, runs after SetContext has
            // replaced the HttpContext.
            SetContext("");
            //1.3.1.生成文件目录，没有就建
            var filesPath = $"wwwroot{Path.DirectorySeparatorChar}ExcelExport{Path.DirectorySeparatorChar}";
            var fileType = ".xlsx";
            // The name joins a timestamp to ten-thousandths of a second with a generated id, which
            // keeps names distinct between runs.
            string saveName = DateTime.Now.ToString("yyyyMMddHHmmssffff") + YitIdHelper.NextId();
            // Default title and content, used unless the dictionary holds a template.
            string title = DateTime.Now.ToString("D") + "（WMS库存与KC8库存差异数）";
            string content = "具体详情请查看附件！";
            if (!Directory.Exists(filesPath))
            {
                try
                {
                    Directory.CreateDirectory(filesPath);
                }
                catch (Exception)
                {
                    throw Oops.Oh(L.Text["生成文件目录失败"].Value);
                }
            }
            // Enabled entries of InventoryComparisonTitle and InventoryComparisonContent, ordered
            // by OrderNo; only the ExtData of the first row serves as a template.
            var titleData = await _sysDictReq.AsQueryable().LeftJoin<SysDictData>((t, d) => t.Id == d.DictTypeId)
                .Where((t, d) => t.Code == "InventoryComparisonTitle")
                .Where((t, d) => d.Status == StatusEnum.Enable)
                .Where((t, d) => t.Status == StatusEnum.Enable)
                .OrderBy((t, d) => d.OrderNo)
                .Select<object>((t, d) => new
                {
                    d.Value,
                    d.Code,
                    d.ExtData
                }).ToDataTableAsync();
            var contentData = await _sysDictReq.AsQueryable().LeftJoin<SysDictData>((t, d) => t.Id == d.DictTypeId)
                .Where((t, d) => t.Code == "InventoryComparisonContent")
                .Where((t, d) => d.Status == StatusEnum.Enable)
                .Where((t, d) => t.Status == StatusEnum.Enable)
                .OrderBy((t, d) => d.OrderNo)
                .Select<object>((t, d) => new
                {
                    d.Value,
                    d.Code,
                    d.ExtData
                }).ToDataTableAsync();
            if (titleData.Rows.Count > 0)
            {
                // If ExtData is empty, the default title stays. A template without any [key] is
                // used as it is. For each DateTime key, the template is appended with [DateTime]
                // replaced by the long date. If no key is DateTime, the title stays empty and
                // falls back to the raw template; for example, [Branch] stock stays literally
                // [Branch] stock.
                string titleTemplate = titleData.Rows[0]["ExtData"].ToString();
                if (titleTemplate != "")
                {
                    title = "";
                    var titleKeys = Regex.Matches(titleTemplate, "\\[([^]]*)\\]").Cast<Match>().Select(x => x.Groups[1].Value).ToList();
                    if (titleKeys.Count > 0)
                    {
                        foreach (var key in titleKeys)
                        {
                            if (key == "DateTime")
                            {
                                title += titleTemplate.Replace("[DateTime]", DateTime.Now.ToString("D"));
                            }
                        }
                    }
                    else
                    {
                        title += titleTemplate;
                    }
                    if (title == "") title = titleTemplate;
                }
            }
            if (contentData.Rows.Count > 0)
            {
                // Same template rules as the title.
                string contentTemplate = contentData.Rows[0]["ExtData"].ToString();
                if (contentTemplate != "")
                {
                    content = "";
                    var contentKeys = Regex.Matches(contentTemplate, "\\[([^]]*)\\]").Cast<Match>().Select(x => x.Groups[1].Value).ToList();
                    if (contentKeys.Count > 0)
                    {
                        foreach (var key in contentKeys)
                        {
                            if (key == "DateTime")
                            {
                                content += contentTemplate.Replace("[DateTime]", DateTime.Now.ToString("D"));
                            }
                        }
                    }
                    else
                    {
                        content += contentTemplate;
                    }
                    if (content == "") content = contentTemplate;
                }
            }
            // Only the positive-quantity filter and the organization codes apply here, with none
            // of the page filters, so the file covers all configured organizations.
            List<string> orgList = new List<string>();
            List<K3Cloud.QueryFilter> k3List = new List<K3Cloud.QueryFilter>();
            k3List.Add(new K3Cloud.QueryFilter("FBaseQty", K3Cloud.QueryType.GreaterThan, 0, ""));
            List<object> orgRes = await _sysDictReq.Context.Queryable<object>(_sysDictReq.AsQueryable().LeftJoin<SysDictData>((t, d) => t.Id == d.DictTypeId)
                    .Where((t, d) => t.Code == "InventoryOrganization")
                    .Where((t, d) => d.Status == StatusEnum.Enable)
                    .Where((t, d) => t.Status == StatusEnum.Enable)
                    .Select<object>((t, d) => new
                    {
                        d.Value,
                        d.Code,
                        d.Name
                    })).ToListAsync();
            if (orgRes != null)
            {
                foreach (var item in orgRes)
                {
                    orgList.Add(item.ToDictionary()["Code"].ToString());
                }
                if (orgList.Count > 0)
                {
                    k3List.Add(new K3Cloud.QueryFilter("FStockOrgId.FNumber", K3Cloud.QueryType.StdIn, orgList, ""));
                }
            }
            // The table is named after the TenantId claim, e.g. tenant 7 gives Temp7, and is
            // reloaded on each call; a missing claim converts to 0, giving Temp0.
            string tableName = "Temp" + Convert.ToInt64(App.User.FindFirst("TenantId")?.Value).ToString();
            await GetK3Inventory(k3List, tableName);
            // Same joins as AccordingTo2, but keeps rows where local stock exceeds external stock,
            // with Difference as local minus external. Rows come only from the temp table, so
            // stock found only locally is not listed. The result is not paged and is loaded whole
            // as a DataTable for export.
            var data = await _db.Queryable<ProjInventoryComparisonTemp>().AS(tableName, "a")
            .LeftJoin<BdMaterial>((i, m) => i.MaterialIdNumber == m.EsNumber)
            .LeftJoin<BdWarehouse>((i, m, w) => i.StockOrgIdNumber == w.EsNumber)
            .LeftJoin<BdWhArea>((i, m, w, a) => i.StockId == a.EsId)
            .LeftJoin<BdWhLoc>((i, m, w, a, l) => i.StockLocId == l.EsId)
            .LeftJoin<BdOwner>((i, m, w, a, l, o) => i.OwnerIdNumber == o.EsNumber)
            .LeftJoin<BdUnit>((i, m, w, a, l, o, u) => i.BaseUnitIdNumber == u.EsNumber)
            .LeftJoin<StkInventory>((i, m, w, a, l, o, u, t) => m.Id == t.MaterialId && i.LotText == t.BatchNo && w.Id == t.WarehouseId && a.Id == t.WhAreaId && l.Id == (t.WhLocId == null ? 0 : t.WhLocId))
           .Where((i, m, w, a, l, o, u, t) => ((t.Qty == null ? 0 : Convert.ToDecimal(t.Qty)) - (i.BaseQty == null ? 0 : Convert.ToDecimal(i.BaseQty))) > 0)
           .Select((i, m, w, a, l, o, u, t) => new ProjInventoryComparisonOutput
           {
               MaterialNumber = m.Number,
               MaterialName = m.Name,
               BatchNo = i.LotText,
               WhAreaNumber = a.Number,
               WhAreaName = a.Name,
               WhLocNumber = l.Number,
               WhLocName = l.Name,
               Qty = (t.Qty == null ? 0 : Convert.ToDecimal(t.Qty)),
               K3InvQty = (i.BaseQty == null ? 0 : Convert.ToDecimal(i.BaseQty)),
               Difference = (t.Qty == null ? 0 : Convert.ToDecimal(t.Qty)) - (i.BaseQty == null ? 0 : Convert.ToDecimal(i.BaseQty)),
           }).ToDataTableAsync();
            // Sets the Chinese headers shown in the sheet; each name must match a property of
            // ProjInventoryComparisonOutput, or the column lookup returns null.
            data.Columns["MaterialNumber"].ColumnName = "物料编码";
            data.Columns["MaterialName"].ColumnName = "物料名称";
            data.Columns["BatchNo"].ColumnName = "批次";
            data.Columns["WhAreaNumber"].ColumnName = "库区编码";
            data.Columns["WhAreaName"].ColumnName = "库区名称";
            data.Columns["WhLocNumber"].ColumnName = "仓位编码";
            data.Columns["WhLocName"].ColumnName = "仓位名称";
            data.Columns["Qty"].ColumnName = "WMS数量";
            data.Columns["K3InvQty"].ColumnName = "金蝶数量";
            data.Columns["Difference"].ColumnName = "差异数";
            // The attachment below points to the same path, name and extension, so the email
            // service reads the file just written.
            await new ExcelExporter().Export(filesPath + saveName + fileType, data);
            List<AttachmentListInfo> AttachmentLists = new List<AttachmentListInfo>();
            var attachmentListInfo = new AttachmentListInfo
            {
                AttachmentPath = filesPath,
                AttachmentName = saveName,
                AttachmentType = fileType,
                AcceptAttachmentName = "库存差异报表",
                AcceptContentType = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet",
            };
            AttachmentLists.Add(attachmentListInfo);
            //写死库存差异报表发送
            var sendEmail = new ProjSendEmailInput
            {
                Title = title,
                Content = content,
                ToEmailDicCode = "InventoryComparisonEmail",
                IsAttachment = true,
                AttachmentList = AttachmentLists,
                ActionName = "库存差异报表发送",
            };
            // The email service's result becomes the response text, and any send error reaches the
            // caller.
            try
            {
                string res = await _emailService.SendEmail(sendEmail);
                return string.Join("\r\n", new string[] { res });
            }
            catch (Exception)
            {
                throw;
            }
            return string.Join("\r\n", new string[] { "" });
        }
    }
}
