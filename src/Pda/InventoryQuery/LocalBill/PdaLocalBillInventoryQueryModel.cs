/*
 * Resolves a scanned barcode to its material, warehouse area and location, and stores them in the
 * transaction's SourceCells. SourceSearch then queries stock with "like" filters built from those
 * cells and keeps the page total and rows. RefreshShow copies the data state into the show object,
 * adds combined display texts and turns each row into a display cell through GetSourceRefreshShow.
 * Both data and show state are fetched per tranId. The private schema's two lookup columns fill
 * the same SourceCells keys that a scan writes.
 */
using Lanvirex.Application.Pda.Bill.Model.Basic.Local;
using Lanvirex.Application.ErrorCodes;
using Lanvirex.Application.Pda.Base;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Application.Pda.Helper;
using Lanvirex.Application.Service.Pda.Bill.Interface.Bill;
using Lanvirex.Core.Entity;

namespace Lanvirex.Application.Pda.InventoryQuery.LocalBill
{
    public class PdaLocalBillInventoryQueryModel : PdaInventoryQueryModel
    {
        public override string Key => nameof(PdaLocalBillInventoryQueryModel);

        public override IPdaSchema BillSchema { get; } = new PdaSchema();

        public PdaLocalBillInventoryQueryModel(IServiceProvider serviceProvider) : base(serviceProvider)
        {
        }

        public override Task ScanBarcode(long tranId, string barcode, bool isRepeat, ExtensionObject ext)
        {
            //获取条码
            var bdBarcodeService = App.GetService<BdBarcodeService>(ServiceProvider);
            // Blocks on the async lookup, because this override is not async and returns an
            // already completed task.
            BdBarcode bdBarcode = bdBarcodeService.GetBarcodeAsync(barcode).Result;
            if (bdBarcode == null)
            {
                //特殊处理部分码制
                string[] arrayStr = barcode.Split(',');
                // A barcode that is not found but has exactly five comma-separated parts, such as
                // "X,1,2,3,4", is retried using only "X". Any other unknown barcode raises
                // Pda1013.
                if (arrayStr.Length == 5)
                {
                    // An empty first part, as in ",1,2,3,4", is rejected before the second lookup.
                    if (string.IsNullOrEmpty(arrayStr[0]))
                    {
                        throw Oops.Bah("唯一码不存在");
                    }
                    // If the retry also fails, the error carries the full scanned text, not just
                    // the first part.
                    bdBarcode = bdBarcodeService.GetBarcodeAsync(arrayStr[0]).Result ?? throw Oops.Bah(PdaErrorCode.Pda1013, barcode);
                }
                else
                {
                    throw Oops.Bah(PdaErrorCode.Pda1013, barcode);
                }
            }

            // Scanning overwrites all nine search keys that SourceSearch reads. A related
            // Material, WhArea or WhLoc that is null leaves its number and name as null.
            PdaInventoryQueryData pdaData = GetPdaData(tranId);
            pdaData.SourceCells["MaterialId"] = bdBarcode.MaterialId;
            pdaData.SourceCells["MaterialNumber"] = bdBarcode.Material?.Number;
            pdaData.SourceCells["MaterialName"] = bdBarcode.Material?.Name;
            pdaData.SourceCells["StockId"] = bdBarcode.WhAreaId;
            pdaData.SourceCells["StockNumber"] = bdBarcode.WhArea?.Number;
            pdaData.SourceCells["StockName"] = bdBarcode.WhArea?.Name;
            pdaData.SourceCells["StockLocId"] = bdBarcode.WhLocId;
            pdaData.SourceCells["StockLocNumber"] = bdBarcode.WhLoc?.Number;
            pdaData.SourceCells["StockLocName"] = bdBarcode.WhLoc?.Name;
            // Only the display is rebuilt here; no search runs, so the listed rows stay those from
            // the last SourceSearch.
            RefreshShow(tranId);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Filters on the material, warehouse-area and location numbers held in SourceCells, and
        /// requests the page and page size already stored in SourcePage.
        /// </summary>
        protected override async Task SourceSearch(long tranId, string valueKey)
        {
            PdaInventoryQueryData pdaData = GetPdaData(tranId);
            StkInventoryService stkInventoryService = App.GetService<StkInventoryService>(ServiceProvider);
            var result = await stkInventoryService.CustomQueryPage(new CustomPageInput()
            {
                FieldNames = ["Id", "MaterialId", "MaterialNumber", "MaterialName", "MaterialSpecification", "BatchNo", "ProduceDate", "ExpiryDate", "WhAreaId", "WhAreaNumber", "WhAreaName", "WhLocId", "WhLocNumber", "WhLocName", "Qty", "UnitId", "UnitNumber", "UnitName"],
                Conditions = [
                    new QueryCondition(){FieldName="MaterialNumber", Op=DataQueryOp.Like, Value=pdaData.SourceCells["MaterialNumber"]},
                    new QueryCondition(){FieldName="WhAreaNumber", Op=DataQueryOp.Like, Value=pdaData.SourceCells["StockNumber"]},
                    new QueryCondition(){FieldName="WhLocNumber", Op=DataQueryOp.Like, Value=pdaData.SourceCells["StockLocNumber"]}
                ],
                Page = pdaData.SourcePage.Page,
                PageSize = pdaData.SourcePage.PageSize,
                Field = "MaterialNumber",
            });
            // The total is kept separately from the rows, because only one page of items is
            // returned.
            pdaData.SourcePage.Total = result.Total;
            // Each row becomes a dictionary keyed by the requested FieldNames, which are the keys
            // GetSourceRefreshShow reads.
            pdaData.Sources = result.Items.Adapt<List<Dictionary<string, object>>>();
        }

        /// <summary>
        /// Formats one stock row. For example, batch "B01" with no produce date gives the Label
        /// "B01"; with a date, two spaces and the date as yyyy-MM-dd are appended. The SubValue is
        /// the Qty, formatted with PdaHelper.DecimalPrecision, followed by the unit name.
        /// </summary>
        protected override PdaApiVanCell GetSourceRefreshShow(Dictionary<string, object> source)
        {
            var r = new PdaApiVanCell()
            {
                Id = source["Id"]?.ToString() ?? "",
                Title = $"[{source["MaterialNumber"]}]{source["MaterialName"]}",
                Label = $"{source["BatchNo"]}" + (string.IsNullOrEmpty(source["ProduceDate"]?.ToString() ?? "") ? "" : $"  {Convert.ToDateTime(source["ProduceDate"]):yyyy-MM-dd}"),
                Value = $"[{source["WhAreaNumber"]}]{source["WhAreaName"]} [{source["WhLocNumber"]}]{source["WhLocName"]}",
                SubLabel = $"{source["MaterialSpecification"]}",
                SubValue = $"{Convert.ToDecimal(source["Qty"]).ToString(PdaHelper.DecimalPrecision)} {source["UnitName"]}",
            };
            return r;
        }

        /// <summary>
        /// Rebuilds the whole show state from the data state, so it can be called again after every
        /// scan or search.
        /// </summary>
        public override void RefreshShow(long tranId)
        {
            PdaInventoryQueryData pdaData = GetPdaData(tranId);
            PdaInventoryQueryShow pdaShow = GetPdaShow(tranId);
            pdaShow.SourceCells.Properties.Clear();
            // The show cells are replaced by a mapped copy of the data cells, so the combined keys
            // added below do not end up in the data cells.
            pdaShow.SourceCells = pdaData.SourceCells.Adapt<ExtensionObject>();
            // "Material" is only set when a material number exists; for example, number "M01" and
            // name "Bolt" give "[M01]Bolt".
            if (!string.IsNullOrEmpty(pdaShow.SourceCells["MaterialNumber"]?.ToString() ?? ""))
            {
                pdaShow.SourceCells["Material"] = $"[{pdaShow.SourceCells["MaterialNumber"]}]{pdaShow.SourceCells["MaterialName"]}";
            }
            if (!string.IsNullOrEmpty(pdaShow.SourceCells["StockNumber"]?.ToString() ?? ""))
            {
                // Area and location are joined as "[W1]Main - [L3]Shelf". The location part is
                // still printed, as empty brackets, when only the area is set.
                pdaShow.SourceCells["Stock"] = $"[{pdaShow.SourceCells["StockNumber"]}]{pdaShow.SourceCells["StockName"]} - [{pdaShow.SourceCells["StockLocNumber"]}]{pdaShow.SourceCells["StockLocName"]}";
            }
            pdaShow.SourcePage = pdaData.SourcePage.Adapt<PdaApiPagination>();
            pdaShow.Sources.Clear();
            foreach (var item in pdaData.Sources)
            {
                // Each row is wrapped in a case-insensitive dictionary, so the field names used in
                // GetSourceRefreshShow match the keys whatever their casing.
                pdaShow.Sources.Add(GetSourceRefreshShow(new(item, StringComparer.OrdinalIgnoreCase)));
            }
        }

        /// <summary>
        /// Defines the two lookup columns. Each mapping copies a field of the chosen lookup record
        /// into a SourceCells key; for example, picking a material writes its ID into MaterialId.
        /// </summary>
        private class PdaSchema : IPdaInventorySchema
        {
            /// <summary>
            /// 表体
            /// </summary>
            public List<PdaColumn> SourceCells { get; set; } = new()
            {
                new PdaColumn{Fieldname="material",Caption=L.Text["物料"],Type="lookup",Readonly=false,IsShow=true,FieldDataKey="sources.Material",
                    Lookup=new(){LookupKey= "BdMaterial",LookupDataKey="sources.Material",LookupMappings=
                    [
                        new PdaLookupMapping("MaterialId", "ID"),
                        new PdaLookupMapping("MaterialNumber", "Number"),
                        new PdaLookupMapping("MaterialName", "Name"),
                    ]}
                },
                new PdaColumn{Fieldname="stock",Caption=L.Text["仓库仓位"],Type="lookup",Readonly=false,IsShow=true,FieldDataKey="sources.Stock",
                    Lookup=new(){LookupKey= nameof(PdaLocalBdStockLocModel),LookupDataKey="sources.Stock",LookupMappings=
                    [
                        new PdaLookupMapping("StockId", "WhAreaId"),
                        new PdaLookupMapping("StockNumber", "WhAreaNumber"),
                        new PdaLookupMapping("StockName", "WhAreaName"),
                        new PdaLookupMapping("StockLocId", "WhLocId"),
                        new PdaLookupMapping("StockLocNumber", "WhLocNumber"),
                        new PdaLookupMapping("StockLocName", "WhLocName"),
                    ]}
                },
            };

            public string Title { get; set; } = L.Text["库位库存查询"];
        }
    }
}
