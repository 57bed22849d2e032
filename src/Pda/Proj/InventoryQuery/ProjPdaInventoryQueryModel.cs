/*
 * Backs an inventory query screen. The user sets organization, material and warehouse or location
 * filters through lookups or by scanning a barcode, then a search loads matching stock from the
 * ERP STK_Inventory form and from the local StkInventory table, plus photo links scraped from a
 * photo server page. All working state lives in the per-transaction data object from
 * GetPdaData(tranId): SourceCells holds the filters, Sources and SourcePage hold one ERP page, and
 * Locals and LocalPage hold one local page. LookupQuery and SelectLookupData route on the text
 * before the first dot of the key. The selection and scan paths finish with RefreshShow, which
 * rebuilds the show object from the data object.
 */
using Lanvirex.Application.Pda.Bill.Model.Basic.Cloud.Interface;
using Admin.NET.Core;
using Furion;
using Furion.FriendlyException;
using Furion.Localization;
using Furion.RemoteRequest.Extensions;
using HtmlAgilityPack;
using Mapster;
using MapsterMapper;
using Lanvirex.Application.Adapter.K3Cloud;
using Lanvirex.Application.Pda.Base;
using Lanvirex.Application.Pda.Bill.Interface.Basic;
using Lanvirex.Application.Pda.Bill.Model.Basic.Cloud;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Application.Pda.Proxy;
using Lanvirex.Application.Pda.Proxy.Dto;
using Lanvirex.Application.Pda.Scan.Proj;
using Lanvirex.Application.Service.Pda.Bill.Interface.Bill;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Extension;
using NewLife.Caching;
using Newtonsoft.Json;
using SqlSugar;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Yitter.IdGenerator;

namespace Lanvirex.Application.Pda.Proj.InventoryQuery
{
    public class ProjPdaInventoryQueryModel : PdaModelBillBase<ProjPdaInventoryQueryShow, ProjPdaInventoryQueryData>
    {
        /// <summary>
        /// Resolved through App.GetService from this model's ServiceProvider on every access. It
        /// supplies the basic-data model named by a column's LookupKey.
        /// </summary>
        protected PdaCacheService PdaCacheService => App.GetService<PdaCacheService>(ServiceProvider);
        /// <summary>
        /// Passed as ModelKey to any lookup model implementing IPdaInventoryQueryBasicLookupModel
        /// before that model queries or loads data.
        /// </summary>
        public override string Key { get; } = "ProjPdaCloudInventoryQueryModel";
        /// <summary>
        /// A single private PdaSchema instance. The lookup methods cast it to
        /// IProjPdaInventorySchema to search its SourceCells columns.
        /// </summary>
        public override IPdaSchema BillSchema { get; } = new PdaSchema();
        /// <summary>
        /// Rows per page for both the ERP list and the local list. BillDataInitialization copies it
        /// into SourcePage and LocalPage, so a subclass can change it by overriding.
        /// </summary>
        protected virtual int PageSize { get; set; } = 20;

        #region Schema

        /// <summary>
        /// Declares the four lookup filter columns. A column is found by matching its LookupDataKey
        /// to the key the caller sends (for example "sources.Material"), and its LookupKey names
        /// the basic-data model fetched from PdaCacheService. The onlyStock column fills only the
        /// OnlyStock* cells, while the stock column fills both the Stock* and StockLoc* cells, so a
        /// warehouse can be chosen with or without a location.
        /// </summary>
        private class PdaSchema : IProjPdaInventorySchema
        {
            #region Prop

            public string Title { get; set; } = L.Text["即时库存查询"];
            public List<PdaColumn> SourceCells { get; set; } = new List<PdaColumn>
            {
                new PdaColumn()
                {
                    // The names OrgId, OrgNumber and OrgName in the mappings below are the
                    // SourceCells keys that the searches and RefreshShow read later. The other
                    // names are columns of the lookup result.
                    Fieldname="orgname",
                    Caption = L.Text["组织"],
                    Type = "lookup",
                    Readonly = false,
                    IsShow = true,
                    FieldDataKey = "sources.org",
                    Lookup = new PdaLookup(){
                        LookupKey = "ORG_Organizations",
                        LookupDataKey = "sources.org",
                        LookupMappings = new List<PdaLookupMapping>
                        {
                            new PdaLookupMapping("OrgId", "FID"),
                            new PdaLookupMapping("OrgNumber", "FNumber"),
                            new PdaLookupMapping("OrgName", "FName"),
                        }
                    }
                },
                new PdaColumn()
                {
                    Fieldname="material",
                    Caption = L.Text["物料"],
                    Type = "lookup",
                    Readonly = false,
                    IsShow = true,
                    FieldDataKey ="sources.Material",
                    Lookup = new PdaLookup(){
                        LookupKey = "ProjInventoryQuery_BD_MATERIAL",
                        LookupDataKey ="sources.Material",
                        LookupMappings = new List<PdaLookupMapping>
                        {
                            new PdaLookupMapping("MaterialId", "FID"),
                            new PdaLookupMapping("MaterialNumber", "FNumber"),
                            new PdaLookupMapping("MaterialName", "FName"),
                        }
                    }
                },
                new PdaColumn()
                {
                    Fieldname="onlyStock",
                    Caption = L.Text["仓库"],
                    Type = "lookup",
                    Readonly = false,
                    IsShow = true,
                    FieldDataKey = "sources.OnlyStock",
                    Lookup = new PdaLookup(){
                        LookupKey = "InventoryQuery_BD_STOCK",
                        LookupDataKey = "sources.OnlyStock",
                        LookupMappings = new List<PdaLookupMapping>
                        {
                            new PdaLookupMapping("OnlyStockId", "StockId"),
                            new PdaLookupMapping("OnlyStockNumber", "StockNumber"),
                            new PdaLookupMapping("OnlyStockName", "StockName"),
                        }
                    }
                },
                new PdaColumn()
                {
                    Fieldname="stock",
                    Caption = L.Text["仓库仓位"],
                    Type = "lookup",
                    Readonly = false,
                    IsShow = true,
                    FieldDataKey ="sources.Stock",
                    Lookup = new PdaLookup(){
                        LookupKey = "InventoryQuery_BD_StockStockLoc",
                        LookupDataKey ="sources.Stock",
                        LookupMappings = new List<PdaLookupMapping>
                        {
                            new PdaLookupMapping("StockId", "StockId"),
                            new PdaLookupMapping("StockNumber", "StockNumber"),
                            new PdaLookupMapping("StockName", "StockName"),
                            new PdaLookupMapping("StockLocId", "StockLocId"),
                            new PdaLookupMapping("StockLocNumber", "StockLocNumber"),
                            new PdaLookupMapping("StockLocName", "StockLocName"),
                        }
                    }
                },

            };

            #endregion
        }

        #endregion

        public ProjPdaInventoryQueryModel(IServiceProvider serviceProvider) : base(serviceProvider)
        {
        }

        public override void Initialization()
        {

        }

        /// <summary>
        /// 刷新Show
        /// </summary>
        public override void RefreshShow(long tranId)
        {
            // The show is rebuilt from the data every time, so anything written only to the show
            // is replaced on the next refresh.
            ProjPdaInventoryQueryData pdaData = GetPdaData(tranId);
            ProjPdaInventoryQueryShow pdaShow = GetPdaShow(tranId);
            pdaShow.SourceCells.Properties.Clear();
            // Mapster copies the filter cells into a new ExtensionObject that replaces the cleared
            // one, so keys dropped from the data do not linger on screen.
            pdaShow.SourceCells = pdaData.SourceCells.Adapt<ExtensionObject>();

            // Display text is built only when a number exists. For example, MaterialNumber "M01"
            // and MaterialName "Bolt" give the Material cell "[M01]Bolt".
            if (!string.IsNullOrEmpty(pdaShow.SourceCells["MaterialNumber"]?.ToString() ?? ""))
            {
                pdaShow.SourceCells["Material"] = $"[{pdaShow.SourceCells["MaterialNumber"]}]{pdaShow.SourceCells["MaterialName"]}";
            }
            if (!string.IsNullOrEmpty(pdaShow.SourceCells["StockNumber"]?.ToString() ?? ""))
            {
                // Combines warehouse and location in one string: StockNumber "S1", StockName
                // "Main", StockLocNumber "L2" and StockLocName "Shelf" give "[S1]Main -
                // [L2]Shelf". With no location the text still ends in " - []".
                pdaShow.SourceCells["Stock"] = $"[{pdaShow.SourceCells["StockNumber"]}]{pdaShow.SourceCells["StockName"]} - [{pdaShow.SourceCells["StockLocNumber"]}]{pdaShow.SourceCells["StockLocName"]}";
            }


            if (!string.IsNullOrEmpty(pdaShow.SourceCells["OnlyStockNumber"]?.ToString() ?? ""))
            {
                // Shows the warehouse only, for example "[S1]Main", because the onlyStock lookup
                // carries no location.
                pdaShow.SourceCells["OnlyStock"] = $"[{pdaShow.SourceCells["OnlyStockNumber"]}]{pdaShow.SourceCells["OnlyStockName"]}";
            }

            // Copies page number, size and total so the screen can show them for the ERP list.
            pdaShow.SourcePage = pdaData.SourcePage.Adapt<PdaApiPagination>();
            pdaShow.Sources.Clear();
            foreach (var item in pdaData.Sources)
            {
                // Each ERP row is wrapped in a case-insensitive dictionary and then passed through
                // the GetSourceRefreshShow hook, so key lookups on the shown row ignore case.
                pdaShow.Sources.Add(GetSourceRefreshShow(new Dictionary<string, object>(item, StringComparer.OrdinalIgnoreCase)));
            }

            pdaShow.LocalPage = pdaData.LocalPage.Adapt<PdaApiPagination>();
            pdaShow.Locals.Clear();
            foreach (var item in pdaData.Locals)
            {
                // Local rows go through the same hook. Their reflection-built dictionaries are
                // case-sensitive until this copy.
                pdaShow.Locals.Add(GetSourceRefreshShow(new Dictionary<string, object>(item, StringComparer.OrdinalIgnoreCase)));
            }

            pdaShow.SrcList = pdaData.SrcList;
        }

        /// <summary>
        /// Override point for reshaping one result row before display. The default returns a
        /// case-insensitive copy and leaves the input untouched.
        /// </summary>
        protected virtual Dictionary<string, object> GetSourceRefreshShow(Dictionary<string, object> source)
        {
            return new Dictionary<string, object>(source, StringComparer.OrdinalIgnoreCase);
        }
        /// <summary>
        /// 数据初始化
        /// </summary>
        /// <param name="pdaData"></param>
        public override void BillDataInitialization(IPdaData pdaData)
        {
            ((ProjPdaInventoryQueryData)pdaData).SourceCells["OrgId"] = "1";
            ((ProjPdaInventoryQueryData)pdaData).SourceCells["OrgNumber"] = "100";
            ((ProjPdaInventoryQueryData)pdaData).SourceCells["OrgName"] = "示例组织";

            ((ProjPdaInventoryQueryData)pdaData).SourcePage.Page = 1;
            ((ProjPdaInventoryQueryData)pdaData).SourcePage.PageSize = PageSize;
            ((ProjPdaInventoryQueryData)pdaData).SourcePage.Total = 0;

            ((ProjPdaInventoryQueryData)pdaData).LocalPage.Page = 1;
            ((ProjPdaInventoryQueryData)pdaData).LocalPage.PageSize = PageSize;
            ((ProjPdaInventoryQueryData)pdaData).LocalPage.Total = 0;
            // Pushes the defaults into the show, so the screen opens with the default organization
            // filled in and both lists at page 1 with a total of 0.
            RefreshShow(pdaData.TranId);

        }

        #region Lookup & LookupQuery

        private Task<List<PdaLookupOutput>> LookupQuerySources(long tranId, string lookupKey, string lookupValue)
        {
            // Finds the schema column whose LookupDataKey equals the full key; for example,
            // "sources.Material" selects the material column. Columns of other types are ignored.
            var pdaColumn = ((IProjPdaInventorySchema)BillSchema).SourceCells.FirstOrDefault(r =>
                r.Type == "lookup"
                && r.Lookup?.LookupDataKey == lookupKey);

            if (pdaColumn == null)
            {
                throw Oops.Bah(L.Text["没有找到指定Lookup[{0}]"], lookupKey);
            }

            // The column's LookupKey, such as ProjInventoryQuery_BD_MATERIAL, names the basic-data
            // model resolved from the cache.
            var lookupModel = PdaCacheService.GetPdaBasicModel(pdaColumn.Lookup.LookupKey);
            if (lookupModel is IPdaInventoryQueryBasicLookupModel temp)
            {
                // Inventory-query lookup models receive this screen's Key before they are queried.
                temp.ModelKey = Key;
            }
            if (lookupModel is IPdaBasicLookupModel pdaBasicLookupModel)
            {
                DataTable dtLookup = pdaBasicLookupModel.QueryBasicData(tranId, lookupValue);
                // QueryBasicData filters by the typed lookupValue, and GetLookupOutput turns the
                // table into the candidate list. The work is synchronous and wrapped in an already
                // completed task.
                return Task.FromResult(pdaBasicLookupModel.GetLookupOutput(tranId, dtLookup));
            }
            // A model that is not a basic lookup model cannot produce candidates, so the call
            // fails with an error naming the key.
            throw Oops.Bah("Lookup[" + lookupKey + "]不是基础资料类型");
        }

        private Task SelectLookupDataSources(long tranId, string lookupKey, string valueKey)
        {
            // Uses the same column match as LookupQuerySources, so any key that can be listed can
            // also be selected.
            var pdaColumn = ((IProjPdaInventorySchema)BillSchema).SourceCells.FirstOrDefault(r =>
                r.Type == "lookup"
                && r.Lookup?.LookupDataKey == lookupKey);

            if (pdaColumn == null)
            {
                throw Oops.Bah(L.Text["没有找到指定Lookup[{0}]"], lookupKey);
            }
            var lookupModel = PdaCacheService.GetPdaBasicModel(pdaColumn.Lookup.LookupKey);
            if (lookupModel is IPdaInventoryQueryBasicLookupModel temp)
            {
                temp.ModelKey = Key;
            }
            if (lookupModel is IPdaBasicLookupModel pdaBasicLookupModel)
            {
                // GetBasicData loads the chosen record by valueKey. Only the first row is read, so
                // the table must hold at least one row.
                DataTable dtLookup = pdaBasicLookupModel.GetBasicData(tranId, valueKey);
                // Each mapping copies one field of that row into SourceCells as text. RefreshShow
                // uses those cells for display strings, and the searches use them as filters.
                foreach (var mapping in pdaColumn.Lookup.LookupMappings)
                {
                    ProjPdaInventoryQueryData pdaData = GetPdaData(tranId);
                    string tempStr = "";
                    var tempObj = dtLookup.Rows[0][mapping.SourceFieldName];
                    if (tempObj is DateTime || tempObj is DateTimeOffset)
                    {
                        // Dates are written as yyyy-MM-dd with the time part dropped.
                        tempStr = Convert.ToDateTime(tempObj).ToString("yyyy-MM-dd");
                    }
                    else if (tempObj is decimal)
                    {
                        // Decimals lose trailing zeros and keep at most six places: 12.500000
                        // becomes "12.5" and 3.0 becomes "3".
                        tempStr = Convert.ToDecimal(tempObj).ToString("0.######");
                    }
                    else
                    {
                        // Everything else uses ToString. A null reference becomes an empty string,
                        // and DBNull also gives an empty string through its own ToString.
                        tempStr = tempObj?.ToString() ?? "";
                    }
                    pdaData.SourceCells[mapping.DestFieldName] = tempStr;
                }
            }
            // When the cached model is not a basic lookup model, nothing is copied and the call
            // still completes without an error.
            return Task.CompletedTask;

        }

        #endregion


        /// <summary>
        /// 查询条件变化搜索
        /// </summary>
        /// <param name="tranId"></param>
        /// <param name="valueKey"></param>
        /// <returns></returns>
        protected virtual async Task SelectLookupDataSourceSearch(long tranId, string valueKey)
        {
            // Validates the material, reloads both result lists from page 1 and collects photo
            // links, all into the same transaction data.
            ProjPdaInventoryQueryData pdaData = GetPdaData(tranId);
            // Both the ERP page and the local page go back to 1 on a new search.
            pdaData.SourcePage.Page = 1;
            pdaData.LocalPage.Page = 1;

            #region 校验物料

            // The material cell must match exactly one BdMaterial row by number. Zero or several
            // matches stop the search before any ERP or local query runs.
            var materialNumber = pdaData.SourceCells["MaterialNumber"]?.ToString() ?? "";
            var bdMaterialRep = App.GetService<SqlSugarRepository<BdMaterial>>(ServiceProvider);
            // Equals is an exact match here, unlike the substring match that LocalSearch later
            // applies to the same number.
            var bdMaterialList = await bdMaterialRep.AsQueryable().Where(r => r.Number.Equals(materialNumber)).ToListAsync();
            if (bdMaterialList.Count <= 0)
            {
                throw Oops.Bah(L.Text["没有找到物料"]);
            }
            if (bdMaterialList.Count > 1)
            {
                throw Oops.Bah(L.Text["搜索的物料存在多个,请缩小搜索范围"]);
            }
            // Writes back the number as it is stored in the material table.
            pdaData.SourceCells["MaterialNumber"] = bdMaterialList[0].Number;

            #endregion

            // ERP results load first, then local results. Each search sets its own page total and
            // row list.
            await SourceSearch(tranId, valueKey);
            await LocalSearch(tranId, valueKey);

            // Uses materialNumber as read before the write-back. If the photo request or parsing
            // throws, both lists are already updated but the show is not refreshed.
            var imgUrlInfo = GetImageUrl(materialNumber);
            // SrcList is replaced rather than appended to, so links from an earlier search are
            // dropped.
            pdaData.SrcList = new List<string>();
            foreach (var item in imgUrlInfo.Urls)
            {
                pdaData.SrcList.Add(item);
            }
            // SelectLookupData refreshes the show once more after this method returns.
            RefreshShow(tranId);
        }

        private PdaImageUrlInfo GetImageUrl(string materialNumber)
        {
            // The photo server base comes from the PhotoServer:PhotosUrl setting, with a built-in
            // default when the setting is absent.
            var server = App.GetConfig<string>("PhotoServer:PhotosUrl") ?? "http://photos.example:8067";
            var resStr = server + "/su/item2photo.asp?ItemNO=" + materialNumber;
            // Blocks on .Result for both the response and its body, so this part runs
            // synchronously inside the async search.
            var html = resStr.GetAsync().Result.Content.ReadAsStringAsync().Result;

            HtmlDocument doucment = new HtmlDocument();
            doucment.LoadHtml(html);
            PdaImageUrlInfo pdaImageUrlInfo = new PdaImageUrlInfo();
            pdaImageUrlInfo.MaterialNumber = materialNumber;
            // Takes only elements whose class attribute is exactly double-border. SelectNodes
            // returns null when none match, and the info object is then returned with no links
            // added.
            HtmlNodeCollection imagesNodes= doucment.DocumentNode.SelectNodes("//*[@class='double-border']");
            if (imagesNodes==null)
            {
                return pdaImageUrlInfo;
            }
            foreach (var item in imagesNodes)
            {

                // Elements without a src attribute are skipped.
                string temp = item.GetAttributeValue("src", "");
                if (string.IsNullOrEmpty(temp))
                {
                    continue;
                }
                // Drops the first character of src and prefixes the server plus /su. For example,
                // a src of "./img/a.jpg" becomes server + "/su/img/a.jpg".
                var query = server + "/su" + temp.Substring(1, temp.Length - 1);
                pdaImageUrlInfo.Urls.Add(query);
            }
            return pdaImageUrlInfo;
        }

        /// <summary>
        /// 源数据搜索
        /// </summary>
        /// <param name="tranId"></param>
        /// <param name="valueKey"></param>
        /// <returns></returns>
        protected virtual async Task SourceSearch(long tranId, string valueKey)
        {
            // Builds the ERP query from the filter cells, then stores one page of rows and the
            // overall total in the data.
            ProjPdaInventoryQueryData pdaData = GetPdaData(tranId);
            K3CloudInterface k3CloudInterface = App.GetService<K3CloudInterface>(ServiceProvider);
            var k3CloudClient = k3CloudInterface.GetK3CloudClient();
            // Rows with zero or negative base quantity are always excluded. The remaining filters
            // are added only for cells that are not empty.
            var queryFilter = new List<QueryFilter>
            {
                new QueryFilter("FBaseQty",QueryType.GreaterThan,0)
            };
            if (!string.IsNullOrEmpty(pdaData.SourceCells["MaterialNumber"]?.ToString() ?? ""))
            {
                queryFilter.Add(new QueryFilter("FMaterialId.FNumber", QueryType.Equals, (pdaData.SourceCells["MaterialNumber"]?.ToString() ?? "")));
            }
            if (!string.IsNullOrEmpty(pdaData.SourceCells["StockNumber"]?.ToString() ?? ""))
            {
                queryFilter.Add(new QueryFilter("FStockId.FNumber", QueryType.Equals, (pdaData.SourceCells["StockNumber"]?.ToString() ?? "")));
            }
            // OnlyStockNumber filters the same FStockId.FNumber field as StockNumber, so when both
            // are set the query carries two equality filters on the warehouse.
            if (!string.IsNullOrEmpty(pdaData.SourceCells["OnlyStockNumber"]?.ToString() ?? ""))
            {
                queryFilter.Add(new QueryFilter("FStockId.FNumber", QueryType.Equals, (pdaData.SourceCells["OnlyStockNumber"]?.ToString() ?? "")));
            }
            if (!string.IsNullOrEmpty(pdaData.SourceCells["StockLocNumber"]?.ToString() ?? ""))
            {
                queryFilter.Add(new QueryFilter("FStockLocId.FNumber", QueryType.Equals, (pdaData.SourceCells["StockLocNumber"]?.ToString() ?? "")));
            }
            // Unless a lookup replaced them, the organization cells hold the defaults set in
            // BillDataInitialization, so this filter is normally applied.
            if (!string.IsNullOrEmpty(pdaData.SourceCells["OrgNumber"]?.ToString() ?? ""))
            {
                queryFilter.Add(new QueryFilter("FStockOrgId.FNumber", QueryType.Equals, (pdaData.SourceCells["OrgNumber"]?.ToString() ?? "")));
            }

            // The field aliases, such as FStockIdNumber, become the keys of each result row. Rows
            // are sorted by warehouse number and paged by SourcePage.
            QueryBillParam param = new QueryBillParam()
            {
                FormId = "STK_Inventory",
                FieldKeys = new List<string>()
                    {
                        "FID",
                        "FMaterialId.FMasterId AS FMaterialId",
                        "FMaterialId.FNumber AS FMaterialIdNumber",
                        "FMaterialId.FName AS FMaterialIdName",
                        "FMaterialId.FSpecification AS FMaterialIdSpecification",
                        "FQty",
                        "FStockUnitId",
                        "FStockUnitId.FNumber AS FStockUnitIdNumber",
                        "FStockUnitId.FName AS FStockUnitIdName",
                        "FBaseQty",
                        "FBaseUnitId",
                        "FBaseUnitId.FNumber AS FBaseUnitIdNumber",
                        "FBaseUnitId.FName AS FBaseUnitIdName",
                        "FLot.FNumber AS FLot_Text",
                        "FMaterialId.FIsBatchManage AS FMaterialIdIsBatchManage",
                        "FMaterialId.FIsKFPeriod AS FMaterialIdIsKFPeriod",
                        "FMaterialId.FIsSNManage AS FMaterialIdIsSNManage",
                        "FMaterialId.FExpPeriod AS FMaterialIdExpPeriod",
                        "FMaterialId.FExpUnit AS FMaterialIdExpUnit",
                        "FProduceDate",
                        "FExpiryDate",
                        "FStockId",
                        "FStockId.FNumber AS FStockIdNumber",
                        "FStockId.FName AS FStockIdName",
                        "FStockLocId",
                        "FStockLocId.FNumber AS FStockLocIdNumber",
                        "FStockLocId.FName AS FStockLocIdName",
                        "FAuxPropId",
                        "FAuxPropId.FNumber AS FAuxPropIdNumber",
                        "FAuxPropId.FName AS FAuxPropIdName",
                        "FStockOrgId",
                        "FStockOrgId.FNumber AS FStockOrgIdNumber",
                        "FStockOrgId.FName AS FStockOrgIdName",
                    },
                Filters = queryFilter,
                CustomFilter = null,
                Orders = new List<QueryOrder>
                    {
                        new QueryOrder("FStockId.FNumber",QueryOrderType.Asc)
                    },
                PageNo = pdaData.SourcePage.Page,
                PageSize = pdaData.SourcePage.PageSize,
            };
            // Data and count are two separate requests with the same parameters, so Total covers
            // all matching rows while Sources holds only the requested page.
            var resultData = await k3CloudClient.QueryBillData(param);

            //源数据总记录数
            var totalCount = await k3CloudClient.QueryBillDataTotalCount(param);

            //分页信息
            pdaData.SourcePage.Total = totalCount;

            // Rows are stored as case-insensitive dictionaries.
            pdaData.Sources = new List<Dictionary<string, object>>(resultData.Select(item => new Dictionary<string, object>(item, StringComparer.OrdinalIgnoreCase)));

        }

        /// <summary>
        /// 本地仓搜索
        /// </summary>
        /// <param name="tranId"></param>
        /// <param name="valueKey"></param>
        /// <returns></returns>
        protected virtual async Task LocalSearch(long tranId, string valueKey)
        {
            // Queries the local StkInventory table with the same filter cells and stores one page
            // and the total in LocalPage and Locals.
            ProjPdaInventoryQueryData pdaData = GetPdaData(tranId);
            var stkInvRep = App.GetService<SqlSugarRepository<StkInventory>>(ServiceProvider);

            #region 构造查询条件

            // An empty cell skips its WhereIF. The organization cell is not used in the local
            // query.
            var materialNumber = pdaData.SourceCells["MaterialNumber"]?.ToString() ?? "";
            var whAreaNumber = pdaData.SourceCells["StockNumber"]?.ToString() ?? "";
            var whAreaOnlyNumber = pdaData.SourceCells["OnlyStockNumber"]?.ToString() ?? "";
            var whLocNumber = pdaData.SourceCells["StockLocNumber"]?.ToString() ?? "";

            #endregion

            // Left joins bring in material, area, location and unit names. Filters use Contains,
            // so "M0" also matches "M01". StockNumber and OnlyStockNumber both test the area
            // number. Rows are ordered by area, then by location, and paged with LocalPage.
            var pageList = await stkInvRep.AsQueryable()
                .LeftJoin<BdMaterial>((t1, t2) => t1.MaterialId == t2.Id)
                .LeftJoin<BdWhArea>((t1, t2, t3) => t1.WhAreaId == t3.Id)
                .LeftJoin<BdWhLoc>((t1, t2, t3, t4) => t1.WhLocId == t4.Id)
                .LeftJoin<BdUnit>((t1, t2, t3, t4, t5) => t1.UnitId == t5.Id)
                .WhereIF(!string.IsNullOrEmpty(materialNumber), (t1, t2, t3, t4, t5) => t2.Number.Contains(materialNumber))
                .WhereIF(!string.IsNullOrEmpty(whAreaNumber), (t1, t2, t3, t4, t5) => t3.Number.Contains(whAreaNumber))
                .WhereIF(!string.IsNullOrEmpty(whAreaOnlyNumber), (t1, t2, t3, t4, t5) => t3.Number.Contains(whAreaOnlyNumber))
                .WhereIF(!string.IsNullOrEmpty(whLocNumber), (t1, t2, t3, t4, t5) => t4.Number.Contains(whLocNumber))
                .OrderBy((t1, t2, t3, t4, t5) => t3.Number, OrderByType.Asc)
                .OrderBy((t1, t2, t3, t4, t5) => t4.Number, OrderByType.Asc)
                .Select((t1, t2, t3, t4, t5) => new
                {
                    MaterialNumber = t2.Number,
                    MaterialName = t2.Name,
                    WhAreaNumber = t3.Number,
                    WhAreaName = t3.Name,
                    WhLocNumber = t4.Number,
                    WhLocName = t4.Name,
                    BatchNo = t1.BatchNo,
                    ProduceDate = t1.ProduceDate,
                    ExpiryDate = t1.ExpiryDate,
                    Qty = t1.Qty,
                    AvailableQty = t1.AvailableQty,
                    LockQty = t1.LockQty,
                    UnitName = t5.Name,
                }).ToPagedListAsync(pdaData.LocalPage.Page, pdaData.LocalPage.PageSize);
            // The total counts all matching rows, not just this page.
            pdaData.LocalPage.Total = pageList.Total;
            // Reflection turns each anonymous row into a dictionary keyed by its property names,
            // for example MaterialNumber, WhAreaName or AvailableQty.
            pdaData.Locals = new List<Dictionary<string, object>>(pageList.Items.Select(item =>
            {
                Dictionary<string, object> newItem = new Dictionary<string, object>();
                foreach (var p in item.GetType().GetProperties())
                {
                    newItem[p.Name] = p.GetValue(item);
                }
                return newItem;
            }));

        }

        /// <summary>
        /// valueKey carries the page number as text; for example, "3" requests the third page, and
        /// a non-numeric value throws FormatException. Only the ERP list is reloaded, and the local
        /// list keeps its page.
        /// </summary>
        private async Task SelectLookupDataSourcePageSearch(long tranId, string valueKey)
        {
            ProjPdaInventoryQueryData pdaData = GetPdaData(tranId);
            pdaData.SourcePage.Page = Convert.ToInt32(valueKey);
            await SourceSearch(tranId, valueKey);
        }
        /// <summary>
        /// Same as the ERP page search but for LocalPage. The ERP list is left unchanged.
        /// </summary>
        private async Task SelectLookupDataLocalPageSearch(long tranId, string valueKey)
        {
            ProjPdaInventoryQueryData pdaData = GetPdaData(tranId);
            pdaData.LocalPage.Page = Convert.ToInt32(valueKey);
            await LocalSearch(tranId, valueKey);
        }

        #region 扫描条码
        public override Task ScanBarcode(long tranId, string barcode, bool isRepeat)
        {
            var bdBarcodeRep = App.GetService<SqlSugarRepository<BdBarcode>>(ServiceProvider);
            // Only the text before the first semicolon is matched, so "B001;10;x" looks up "B001".
            // The full scanned string is still passed to SyncBarcode.
            var barStr = (barcode ?? "").Split(";")[0];
            //扫描条码
            BdBarcode? bdBarcode = bdBarcodeRep.AsQueryable().IncludeNavCol().First(r => r.Barcode == barStr && r.Status != BdBarcodeStatus.Void);
            // Void barcodes count as not found. When nothing local matches, SyncBarcode is asked
            // to produce one from the full scanned string, and a null result throws.
            if (bdBarcode == null)
            {
                var projLocalBillBarcodeManageService = App.GetService<ProjLocalBillBarcodeOperationService>(ServiceProvider);
                PdaLocalBillScanBarcodeArgs input = new PdaLocalBillScanBarcodeArgs { BarcodeString = barcode };
                bdBarcode = projLocalBillBarcodeManageService.SyncBarcode(input, bdBarcode) ?? throw Oops.Bah(L.Text["没有找到条码[{0}]"],barcode)!;
            }
            //判断条码状态
            if (bdBarcode == null)
            {
                throw Oops.Bah(L.Text["找不到条码[{0}]"],barcode);
            }

            // The barcode's material, warehouse and location overwrite those filter cells. The
            // OnlyStock and organization cells are left as they were, and no search runs here.
            ProjPdaInventoryQueryData pdaData = GetPdaData(tranId);
            pdaData.SourceCells["MaterialId"] = bdBarcode.MaterialId;
            // A missing navigation object stores null. RefreshShow treats null as empty and builds
            // no display text for it.
            pdaData.SourceCells["MaterialNumber"] = bdBarcode.Material?.Number;
            pdaData.SourceCells["MaterialName"] = bdBarcode.Material?.Name;
            pdaData.SourceCells["StockId"] = bdBarcode.WhArea?.Id;
            pdaData.SourceCells["StockNumber"] = bdBarcode.WhArea?.Number;
            pdaData.SourceCells["StockName"] = bdBarcode.WhArea?.Name;
            pdaData.SourceCells["StockLocId"] = bdBarcode.WhLoc?.Id;
            pdaData.SourceCells["StockLocNumber"] = bdBarcode.WhLoc?.Number;
            pdaData.SourceCells["StockLocName"] = bdBarcode.WhLoc?.Name;
            RefreshShow(tranId);
            return Task.CompletedTask;
        }
        #endregion

        #region 未实现
        /// <summary>
        /// 查询类
        /// </summary>
        /// <param name="tranId"></param>
        /// <param name="lookupKey"></param>
        /// <param name="lookupValue"></param>
        /// <returns>返回List，1：String 查询key,2：ViewContent 查询显示的对象,3：ReturnContent 返回的对象  eg:[{"FID","{\"FID\":\"FID\",\"FNumber\":\"FNumber\"}","{\"wmsBillNo\":\"LN-{yyyyMMddHHmmss}\",\"fromCustomer.customerNumber\":\"FNumber\",\"fromCustomer.customerName\":\"FName\"}"}]</returns>
        /// <exception cref="NotImplementedException"></exception>
        public override Task<List<PdaLookupOutput>> LookupQuery(long tranId, string lookupKey, string lookupValue)
        {
            // Routes on the text before the first dot, so "sources.Material" goes to
            // LookupQuerySources with the full key. Any other prefix throws
            // NotImplementedException.
            var lookupType = lookupKey.Split(".")[0];
            switch (lookupType)
            {
                case "sources":
                    return LookupQuerySources(tranId, lookupKey, lookupValue);
                default:
                    break;
            }
            throw new NotImplementedException();
        }

        public override async Task SelectLookupData(long tranId, string lookupKey, string valueKey)
        {
            // Same prefix routing: sources copies a chosen lookup record, sourceSearch runs the
            // full search, and sourcePageSearch and localPageSearch change the page of one list.
            // Any other prefix throws.
            var lookupType = lookupKey.Split(".")[0];
            switch (lookupType)
            {
                case "sources":
                    await SelectLookupDataSources(tranId, lookupKey, valueKey);
                    break;
                case "sourceSearch":
                    await SelectLookupDataSourceSearch(tranId, valueKey);
                    break;
                case "sourcePageSearch":
                    await SelectLookupDataSourcePageSearch(tranId, valueKey);
                    break;
                case "localPageSearch":
                    await SelectLookupDataLocalPageSearch(tranId, valueKey);
                    break;



                default:
                    throw new NotImplementedException();
            }
            // Runs after every handled prefix, so cells filled by a lookup selection or a page
            // change reach the show.
            RefreshShow(tranId);
        }
        /// <summary>
        /// 单据体和单据头变动取消
        /// </summary>
        /// <param name="tranId"></param>
        /// <param name="fieldKey"></param>
        /// <param name="fieldValue"></param>
        /// <returns></returns>
        /// <exception cref="NotImplementedException"></exception>
        public override Task SelectFieldData(long tranId, string fieldKey, string fieldValue)
        {
            throw new NotImplementedException();
        }
        /// <summary>
        /// 删除数据
        /// </summary>
        /// <param name="tranId"></param>
        /// <param name="dataKey"></param>
        /// <param name="valueKey"></param>
        /// <returns></returns>
        /// <exception cref="NotImplementedException"></exception>
        public override Task DeleteData(long tranId, string dataKey, string valueKey)
        {
            throw new NotImplementedException();
        }

        public override Task Submit(long tranId, string submitKey, object submitData, bool isRepeat)
        {
            throw new NotImplementedException();
        }

        public override Task<object> SubmitReturnData(long tranId, string submitKey, object submitData, bool isRepeat)
        {
            throw new NotImplementedException();
        }

        #endregion

    }
}
