/*
 * Drives a PDA screen that queries current stock. Initialization fills the organization from the
 * user's first cloud organization. SourceSearch pages through K3CloudStkInventoryService using the
 * material, warehouse, location and organization held in the data's SourceCells, and RefreshShow
 * rebuilds the display model from that data. The schema's three lookup columns map picked values
 * into the same SourceCells keys that SourceSearch reads.
 */
using Admin.NET.Core;

using Furion;
using Furion.DependencyInjection;
using Furion.FriendlyException;
using Furion.Localization;

using Mapster;

using Microsoft.Extensions.DependencyInjection;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Lanvirex.Application.Erp.Barcode.Dto;
using Lanvirex.Application.Erp.Barcode.K3Cloud;
using Lanvirex.Application.Erp.Barcode.K3Cloud.Dto;
using Lanvirex.Application.ErrorCodes;
using Lanvirex.Application.Pda.Base;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Application.Pda.Dto;
using Lanvirex.Application.Pda.Helper;
using Lanvirex.Application.Pda.Proxy.Dto;
using Lanvirex.Application.Service.Pda.Bill.Interface;
using Lanvirex.Application.Service.Pda.Bill.Interface.Bill;

using static NewLife.Caching.Cache;
using Admin.NET.Core.Service;

namespace Lanvirex.Application.Pda.InventoryQuery.Cloud
{
    public class PdaCloudInventoryQueryModel : PdaInventoryQueryModel
    {
        public override string Key { get; } = "PdaCloudInventoryQueryModel";

        /// <summary>
        /// A single schema instance per model, built from the private PdaSchema class below.
        /// </summary>
        public override IPdaSchema BillSchema { get; } = new PdaSchema();

        public PdaCloudInventoryQueryModel(IServiceProvider serviceProvider) : base(serviceProvider)
        {
        }

        public override void BillDataInitialization(IPdaData pdaData)
        {
            ///基础信息
            base.BillDataInitialization(pdaData);
            ///补充信息
            var show = GetPdaData(pdaData.TranId);
            var BarService = this.ServiceProvider.GetService<BarBarcodeService>();
            // show is the data model for this TranId, which the base call sets up; its UserId
            // selects the user's cloud organizations.
            var cloudorg = BarService.GetUserCloudOrgByUserId(show!.UserId);
            // When no organization is found, the org keys stay as the base call left them.
            if (cloudorg.Count > 0)
            {
                // Only the first organization is used when the user has several.
                var org = cloudorg.First();
                show!.SourceCells["OrgId"] = org.OrgId;
                show!.SourceCells["OrgNumber"] = org.OrgNumber;
                show!.SourceCells["OrgName"] = org.OrgName;
            }
            // RefreshShow copies the new org values into the display model, so the screen shows
            // the default organization.
            RefreshShow(show.TranId);
        }

        protected override async Task SourceSearch(long tranId,string valueKey = "")
        {
            var pdaData = GetPdaData(tranId);
            // Results are always sorted by material number in ascending order, and ComboIds is
            // left empty.
            var flied = "FMaterialIdNumber";
            var order = "ASC";
            var comboId = new List<ErpComboId>();

            // Each SourceCells value is concatenated with "" so that a null becomes an empty
            // string in the query input.
            var result = await App.GetService<K3CloudStkInventoryService>(ServiceProvider).PageAsync(
                new K3CloudStkInventoryInput()
                {
                    Page = pdaData.SourcePage.Page,
                    PageSize = pdaData.SourcePage.PageSize,
                    Field = flied,
                    Order = order,
                    DescStr = null,
                    ComboIds = comboId,
                    MaterialIdNumber = pdaData.SourceCells["MaterialNumber"]+"",//必须有物料
                    MaterialIdName = null,
                    BatchNo= null,
                    ProduceDateBegin = null,
                    ProduceDateEnd = null,
                    ExpiryDateBegin = null,
                    ExpiryDateEnd = null,
                    StockNumber = pdaData.SourceCells["StockNumber"] + "",//必须有仓库
                    StockName = null,
                    StockLocNumber = pdaData.SourceCells["StockLocNumber"] + "",
                    StockLocName = null,
                    AuxPropNumber = null,
                    AuxPropName = null,
                    StockOrgIdNumber = pdaData.SourceCells["OrgNumber"] + "",
                    StockOrgIdName = null,
                });

            // Total comes from the service result, and the current page's items replace Sources
            // entirely, so each page discards the previous page's rows.
            pdaData.SourcePage.Total = result.Total;
            // Mapster turns each result item into a dictionary keyed by its member names, which
            // GetSourceRefreshShow then reads as FMaterialIdNumber, FQty and so on.
            var datas = result.Items.Adapt<List<Dictionary<string, object>>>();
            pdaData.Sources = datas;

        }


        protected override PdaApiVanCell GetSourceRefreshShow(Dictionary<string, object> source)
        {
            // Every key read here must exist in source, since the Dictionary indexer throws for a
            // missing key; RefreshShow passes a case-insensitive copy, so key casing does not
            // matter. Label is the lot text, followed by two spaces and the production date as
            // yyyy-MM-dd when FProduceDate is non-empty. SubValue formats FQty with
            // PdaHelper.DecimalPrecision, so 12.5000 shows as "12.5" followed by the unit name.
            var data = new PdaApiVanCell()
            {
                Id = source["Fid"]?.ToString() ?? "",
                Title = $"[{source["FMaterialIdNumber"]}]{source["FMaterialIdName"]}",
                Label = $"{source["FLot_Text"]}{(string.IsNullOrEmpty((source["FProduceDate"]?.ToString()??"")) ? "": "  " +Convert.ToDateTime(source["FProduceDate"]).ToString("yyyy-MM-dd"))}",
                Value = $"[{source["FStockIdNumber"]}]{source["FStockIdName"]} [{source["FStockLocIdNumber"]}]{source["FStockLocIdName"]}",
                SubLabel = $"{source["FMaterialIdSpecification"]}",
                SubValue = $"{Convert.ToDecimal(source["FQty"]).ToString(PdaHelper.DecimalPrecision)} {source["FStockUnitIdName"]}"
            };
            return data;
        }

        public override void RefreshShow(long tranId)//刷新界面展示
        {
            var data = GetPdaData(tranId);
            var show = GetPdaShow(tranId);

            #region ----------head----------
            // The old display cells are cleared before they are replaced with a fresh mapping of
            // the data's SourceCells.
            show.SourceCells.Properties.Clear();
            show.SourceCells = data.SourceCells.Adapt<ExtensionObject>();
            // Each combined field is built only when its number is non-empty; for example,
            // OrgNumber "100" and OrgName "Main" give Org "[100]Main".
            if (!string.IsNullOrEmpty(show.SourceCells["OrgNumber"]+ ""))
            {
                show.SourceCells["Org"] = $"[{show.SourceCells["OrgNumber"]}]{show.SourceCells["OrgName"]}";
            }
            if (!string.IsNullOrEmpty(show.SourceCells["MaterialNumber"] + ""))
            {
                show.SourceCells["Material"] = $"[{show.SourceCells["MaterialNumber"]}]{show.SourceCells["MaterialName"]}";
            }
            if (!string.IsNullOrEmpty(show.SourceCells["StockNumber"] + ""))
            {
                // The location part is always appended, so a warehouse with no location shows as
                // "[S01]Main - []".
                show.SourceCells["Stock"] = $"[{show.SourceCells["StockNumber"]}]{show.SourceCells["StockName"]} - [{show.SourceCells["StockLocNumber"]}]{show.SourceCells["StockLocName"]}";
            }
            #endregion
            #region ----------body----------
            ///---------------源单界面--------------
            show.SourcePage = data.SourcePage.Adapt<PdaApiPagination>();
            // Rows are rebuilt from scratch on each refresh, so the display list matches
            // data.Sources one to one.
            show.Sources.Clear();
            foreach (var dirty in data.Sources)
            {
                // The case-insensitive copy lets GetSourceRefreshShow find its keys whatever
                // casing the mapping produced.
                show.Sources.Add(GetSourceRefreshShow(new Dictionary<string, object>(dirty, StringComparer.OrdinalIgnoreCase)));
            }
            #endregion
        }

        /// <summary>
        /// Screen definition with a localized title and three lookup inputs: organization,
        /// material, and warehouse with location.
        /// </summary>
        private class PdaSchema : IPdaInventorySchema
        {
            public string Title { get; set; } = $"{L.Text["即时库存查询"]}";

            public List<PdaColumn> SourceCells { get; set; } = new()
            { 
                new PdaColumn
                {
                    // Each PdaLookupMapping pairs a SourceCells key read by SourceSearch and
                    // RefreshShow, such as OrgNumber, with a second name such as FNumber; the
                    // stock lookup uses the same name on both sides.
                    Fieldname = "org",
                    Caption = $"{L.Text["组织"]}",
                    Type = "lookup",
                    Readonly = false,
                    IsShow = true,
                    FieldDataKey = "sources.org",
                    Lookup = new PdaLookup
                    {
                        LookupKey = "ORG_Organizations",
                        LookupDataKey = "sources.org",
                        LookupMappings = new List<PdaLookupMapping>()
                        {
                            new PdaLookupMapping("OrgId","FID"),
                            new PdaLookupMapping("OrgNumber","FNumber"),
                            new PdaLookupMapping("OrgName","FName"),
                        }
                    }
                },
                new PdaColumn
                {
                    Fieldname = "material",
                    Caption = $"{L.Text["物料"]}",
                    Type = "lookup",
                    Readonly = false,
                    IsShow = true,
                    FieldDataKey = "sources.Material",
                    Lookup = new PdaLookup
                    {
                        LookupKey = "InventoryQuery_BD_MATERIAL",
                        LookupDataKey = "sources.Material",
                        LookupMappings = new List<PdaLookupMapping>()
                        {
                            new PdaLookupMapping("MaterialId","FID"),
                            new PdaLookupMapping("MaterialNumber","FNumber"),
                            new PdaLookupMapping("MaterialName","FName"),
                        }
                    }
                },
            new PdaColumn
            {
                Fieldname = "stock",
                Caption = $"{L.Text["仓库仓位"]}",
                Type = "lookup",
                Readonly = false,
                IsShow = true,
                FieldDataKey = "sources.Stock",
                Lookup = new PdaLookup
                {
                    LookupKey = "InventoryQuery_BD_StockStockLoc",
                    LookupDataKey = "sources.Stock",
                    LookupMappings = new List<PdaLookupMapping>()
                    {
                        new PdaLookupMapping("StockId","StockId"),
                        new PdaLookupMapping("StockNumber","StockNumber"),
                        new PdaLookupMapping("StockName","StockName"),
                        new PdaLookupMapping("StockLocId","StockLocId"),
                        new PdaLookupMapping("StockLocNumber","StockLocNumber"),
                        new PdaLookupMapping("StockLocName","StockLocName"),
                    }
                }
            },
            };
        }

    }
}
