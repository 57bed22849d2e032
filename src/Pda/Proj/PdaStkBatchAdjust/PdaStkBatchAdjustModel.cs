/*
 * Runs a handheld-terminal screen that changes the batch numbers of stock held at one warehouse
 * area and location. The user picks a material and an area/location, either through lookups or by
 * scanning a barcode. The user then searches inventory there, enters adjustment lines against each
 * inventory batch, and submits them. Per-transaction state lives in the data object returned by
 * GetPdaData(tranId): SourceCells holds the picked lookup fields as strings, and
 * InvBatchAdjustInfos holds the inventory rows with their entered adjustments. After each change,
 * RefreshShow copies both into the display object. Submitting builds a bill, saves and audits it,
 * pushes it outward, and commits only when every step succeeds.
 */
using Admin.NET.Core;
using Furion;
using Furion.FriendlyException;
using Furion.Localization;
using Mapster;
using Microsoft.AspNetCore.Http;
using Lanvirex.Application.ExternalSystem;
using Lanvirex.Application.ExternalSystem.Dto;
using Lanvirex.Application.Model;
using Lanvirex.Application.Pda.Base;
using Lanvirex.Application.Pda.Bill.Interface.Bill;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Application.Pda.Proxy;
using Lanvirex.Application.Pda.Scan.Proj;
using Lanvirex.Application.Service.Pda.Bill.Interface.Bill;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Extension;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SqlSugar;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Yitter.IdGenerator;

namespace Lanvirex.Application.Pda.Proj.PdaStkBatchAdjust
{
    /// <summary>
    /// 批号调整单
    /// </summary>
    public class PdaStkBatchAdjustModel : PdaModelBillBase<PdaStkBatchAdjustShow, PdaStkBatchAdjustData>
    {
        /// <summary>
        /// Screen schema with two lookup columns, material and area/location. Each column's
        /// LookupDataKey is the key that LookupQuery, SelectLookupData, ScanBarcode and
        /// GetLookupColumn use, and its LookupMappings pair a field name in the selected data with
        /// a destination key in SourceCells.
        /// </summary>
        private class PdaSchema : IPdaSchema
        {
            public string Title { get; set; } = L.Text["批号调整单"];
            public List<PdaColumn> SourceCells { get; set; } = new List<PdaColumn>
            {
                new PdaColumn
                {
                    Fieldname = "materialname",
                    Caption = L.Text["物料"],
                    Type = "lookup",
                    Readonly = false,
                    IsShow = true,
                    FieldDataKey = "sources.Material",
                    Lookup = new PdaLookup
                    {
                        LookupKey = "BdMaterialModel",
                        LookupDataKey = "sources.Material",
                        LookupMappings = new List<PdaLookupMapping>
                        {
                            new PdaLookupMapping("MaterialId","MaterialId"),
                            new PdaLookupMapping("MaterialNumber","MaterialNumber"),
                            new PdaLookupMapping("MaterialName","MaterialName"),
                        },
                    }
                },
                new PdaColumn
                {
                    Fieldname = "wharealoc",
                    Caption = L.Text["库区库位"],
                    Type = "lookup",
                    Readonly = false,
                    IsShow = true,
                    FieldDataKey = "sources.WhAreaLoc",
                    Lookup = new PdaLookup
                    {
                        LookupKey = "BdWhAreaLocModel",
                        LookupDataKey = "sources.WhAreaLoc",
                        LookupMappings = new List<PdaLookupMapping>
                        {
                            new PdaLookupMapping("WhAreaId","WhAreaId"),
                            new PdaLookupMapping("WhAreaNumber","WhAreaNumber"),
                            new PdaLookupMapping("WhAreaName","WhAreaName"),
                            new PdaLookupMapping("WhLocId","WhLocId"),
                            new PdaLookupMapping("WhLocNumber","WhLocNumber"),
                            new PdaLookupMapping("WhLocName","WhLocName"),
                            new PdaLookupMapping("WhAreaLoc","WhAreaLoc"),
                        },
                    }
                },
            };
        }

        /// <summary>
        /// Resolved from the model's service provider on every access rather than held in a field.
        /// </summary>
        protected PdaCacheService PdaCacheService => App.GetService<PdaCacheService>(ServiceProvider);
        /// <summary>
        /// GetLookupColumn casts this back to PdaSchema, so it has to stay an instance of that
        /// nested class.
        /// </summary>
        public override IPdaSchema BillSchema { get; } = new PdaSchema();

        public PdaStkBatchAdjustModel(IServiceProvider serviceProvider) : base(serviceProvider)
        {
        }

        public override string Key => "PdaStkBatchAdjustModel";

        public override void Initialization()
        {
        }

        /// <summary>
        /// Maps the current SourceCells and InvBatchAdjustInfos into the display object's own types
        /// with Mapster. The display only reflects the data as of this call, so ScanBarcode,
        /// SelectLookupData and SelectFieldData each call it last.
        /// </summary>
        public override void RefreshShow(long tranId)
        {
            var pdaData = GetPdaData(tranId);

            var pdaShow = GetPdaShow(tranId);
            pdaShow.SourceCells = pdaData.SourceCells.Adapt<ExtensionObject>();
            pdaShow.InvBatchAdjustInfos = pdaData.InvBatchAdjustInfos.Adapt<List<ProjPdaStkBatchAdjustInfo>>();
        }

        public override void BillDataInitialization(IPdaData pdaData)
        {
        }

        /// <summary>
        /// Matches non-forbidden materials whose number or name contains the typed text, ordered by
        /// number and capped at 20. Key carries the id as text, which SelectLookupDataMaterial
        /// parses back with long.Parse. Unlike the generic path, Title is the name and SubTitle the
        /// number.
        /// </summary>
        private async Task<List<PdaLookupOutput>> OnLookupQueryMaterial(long tranId, string lookupValue)
        {
            var queryExp = App.GetService<SqlSugarRepository<BdMaterial>>(ServiceProvider).AsQueryable()
                .Where(r => r.IsForbid == false && (r.Number.Contains(lookupValue) || r.Name.Contains(lookupValue)))
                .OrderBy(r=>r.Number)
                .Take(20);
            return await queryExp.Select(r=>new PdaLookupOutput
            {
                Key = r.Id + "",
                SubTitle = r.Number,
                Title =  r.Name,
            }).ToListAsync();

        }

        /// <summary>
        /// Asks BdModelController for the column's LookupKey with page 0, page size 20 and the
        /// typed keyword. The input is built as a JObject so that an extra WarehouseId property can
        /// be added to it.
        /// </summary>
        private async Task<List<PdaLookupOutput>> OnLookupQueryDefault(long tranId, string lookupKey, string lookupValue)
        {
            var column = GetLookupColumn(tranId, lookupKey);
            var jobj = JObject.Parse(JsonConvert.SerializeObject(new LookupInput
            {
                Page = 0,
                PageSize = 20,

                Keyword = lookupValue,

            }));
            var IPdaSessionAccessor = App.GetService<IHttpContextAccessor>(ServiceProvider);
            // Headers are copied into a case-insensitive dictionary, so "localwarehouse" is found
            // whatever casing the client sends.
            var dictionary = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (var item in IPdaSessionAccessor.HttpContext.Request.Headers.Keys)
            {
                dictionary[item] = IPdaSessionAccessor.HttpContext.Request.Headers[item];
            }
            var localwarehouse = dictionary.ContainsKey("localwarehouse") ? dictionary["localwarehouse"] : "";
            if (!string.IsNullOrEmpty(localwarehouse))
            {
                // Restricts the lookup to the terminal's warehouse. When the header is absent or
                // empty, no warehouse filter is added.
                jobj["WarehouseId"] = localwarehouse;
            }
            dynamic model = await App.GetService<BdModelController>(ServiceProvider).LookupQueryAsync(column.Lookup.LookupKey, jobj);
            var type = typeof(SqlSugarPagedList<>);
            // A paged result is round-tripped through JSON and read dynamically. Each item's Id,
            // Number and Name become Key, Title and SubTitle, giving one output per item on the
            // returned page.
            if (model != null && model.GetType().IsGenericType && type.IsAssignableFrom(model.GetType().GetGenericTypeDefinition()))
            {
                var pagedList = JsonConvert.DeserializeObject<SqlSugarPagedList<object>>(JsonConvert.SerializeObject(model));
                var result = new List<PdaLookupOutput>();
                foreach (var item in pagedList.Items)
                {
                    result.Add(new PdaLookupOutput
                    {
                        Key = item.Id + "",
                        Title = item.Number,
                        SubTitle = item.Name,
                    });
                }
                return result.ToList();
            }
            // Any other result from the controller is returned as it came back.
            return model;
        }

        /// <summary>
        /// Parses valueKey as a material id and loads that material if it is not forbidden. The
        /// three dictionary keys must equal the column's mapping source names, because
        /// SetLookupMapping indexes the dictionary by those names.
        /// </summary>
        private async Task SelectLookupDataMaterial(long tranId, string lookupKey, string valueKey)
        {
            var pdaData = GetPdaData(tranId);
            var resultModel = App.GetService<SqlSugarRepository<BdMaterial>>(ServiceProvider);
            var id = long.Parse(valueKey);
            var data = await resultModel.AsQueryable()
                .Where(r => r.IsForbid == false && r.Id == id).FirstAsync();

            var lookupData = new Dictionary<string, object>
            {
                { "MaterialId",data.Id},
                { "MaterialNumber",data.Number},
                { "MaterialName",data.Name},
            };
            SetLookupMapping(tranId, lookupKey, lookupData);
        }

        private async Task SelectLookupDataWhAreaLoc(long tranId, string lookupKey, string valueKey)
        {
            // valueKey is expected as "areaId_locationId". For example, "12_345" gives area 12 and
            // location 345, while "12" or "1_2_3" is rejected as a bad format.
            var strArr = valueKey.Split("_");
            if (strArr.Length != 2)
                throw Oops.Bah(L.Text["Id[{0}]格式错误", valueKey]);
            var whAreaId = Convert.ToInt64(strArr[0]);
            var whLocId = Convert.ToInt64(strArr[1]);

            // The inner join on WhAreaId means a location that does not belong to the given area
            // yields no row, which leads to the not-found error below. WhAreaLoc is formatted as
            // "AreaName[LocationName]".
            var data = await Rep.Change<BdWhArea>().AsQueryable()
                .InnerJoin<BdWhLoc>((t1, t2) => t1.Id == t2.WhAreaId)
                .Where((t1, t2) => t1.Id == whAreaId && t2.Id == whLocId)
                .Select((t1, t2) => new
                {
                    WhAreaId = t1.Id,
                    WhAreaNumber = t1.Number,
                    WhAreaName = t1.Name,

                    WhLocId = t2.Id,
                    WhLocNumber = t2.Number,
                    WhLocName = t2.Name,

                    WhAreaLoc = $"{t1.Name}[{t2.Name}]",
                }).FirstAsync();
            if (data == null)
                throw Oops.Bah(L.Text["没有找到库位[{0}_{1}]", whAreaId, whLocId]);

            // The projected object is turned into a dictionary and rewrapped case-insensitively,
            // so the mapping names find its properties regardless of casing.
            var lookupData = data.Adapt<Dictionary<string, object>>();
            lookupData = new Dictionary<string, object>(lookupData, StringComparer.OrdinalIgnoreCase);
            SetLookupMapping(tranId, lookupKey, lookupData);
        }

        /// <summary>
        /// Resolves the base model named by the column's LookupKey and loads the record whose id is
        /// valueKey. Note that the error message reports the data key, not the model key.
        /// </summary>
        private async Task SelectLookupDataDefault(long tranId, string lookupKey, string valueKey)
        {
            var column = GetLookupColumn(tranId, lookupKey);
            var model = App.GetService<BdModelController>(ServiceProvider);
            var bdModel = model.GetModel(column.Lookup.LookupKey);
            if (bdModel == null)
                throw Oops.Bah(L.Text["没有找到BaseModel[{0}]", lookupKey]);
            var data = await bdModel.GetAsync(new IdInput
            {
                Id = long.Parse(valueKey),
            });
            var lookupData = data.Adapt<Dictionary<string, object>>();
            lookupData = new Dictionary<string, object>(lookupData, StringComparer.OrdinalIgnoreCase);
            SetLookupMapping(tranId, lookupKey, lookupData);
        }

        /// <summary>
        /// 根据datakey查询Lookup数据
        /// </summary>
        /// <param name="tranId"></param>
        /// <param name="lookupDataKey"></param>
        /// <returns></returns>
        public PdaColumn GetLookupColumn(long tranId, string lookupDataKey)
        {
            // Returns the first lookup column whose LookupDataKey equals the given key. An unknown
            // key raises a user-facing error instead of returning null.
            var column = ((PdaSchema)BillSchema).SourceCells.FirstOrDefault(r => r.Type == "lookup" && r.Lookup?.LookupDataKey == lookupDataKey);
            if (column == null)
                throw Oops.Bah(L.Text["没有找到指定Lookup[{0}]", lookupDataKey]);
            return column;
        }

        /// <summary>
        /// Copies selected values into SourceCells through the column's mappings, storing every
        /// value as a string. Dates become yyyy-MM-dd, decimals use up to six places with trailing
        /// zeros dropped (12.500 becomes "12.5"), and null becomes an empty string. A mapping
        /// source name missing from lookupData throws KeyNotFoundException from the dictionary
        /// indexer.
        /// </summary>
        private void SetLookupMapping(long tranId, string lookupDataKey, Dictionary<string, object> lookupData)
        {
            var column = GetLookupColumn(tranId, lookupDataKey);
            foreach (var map in column.Lookup.LookupMappings)
            {
                var pdaData = GetPdaData(tranId);
                var val = "";
                var value = lookupData[map.SourceFieldName];
                if (value is DateTime || value is DateTimeOffset)
                {
                    val = Convert.ToDateTime(value).ToString("yyyy-MM-dd");
                }
                else if (value is decimal d)
                {
                    val = Convert.ToDecimal(value).ToString("0.######");
                }
                else
                {
                    val = value?.ToString() ?? "";
                }
                pdaData.SourceCells[map.DestFieldName] = val;
            }
        }

        /// <summary>
        /// Requires MaterialNumber and WhLocNumber to be present in SourceCells, so a material and
        /// a location must be picked or scanned first. The search matches inventory by material
        /// number and location number and keeps only rows with AvailableQty above zero.
        /// </summary>
        private async Task SelectFieldDataInventorySearch(long tranId, string fieldValue)
        {
            var pdaData = GetPdaData(tranId);
            var materialNumber = pdaData.SourceCells["MaterialNumber"]?.ToString() ?? "";
            var whLocNumber = pdaData.SourceCells["WhLocNumber"]?.ToString() ?? "";
            if (string.IsNullOrEmpty(materialNumber))
                throw Oops.Bah(L.Text["请先选择物料"]);
            if (string.IsNullOrEmpty(whLocNumber))
                throw Oops.Bah(L.Text["请先选择库区库位"]);
            var datas = await Rep.Change<StkInventory>().AsQueryable()
                .LeftJoin<BdMaterial>((t1, t2) => t1.MaterialId == t2.Id)
                .LeftJoin<BdWhArea>((t1, t2, t3) => t1.WhAreaId == t3.Id)
                .LeftJoin<BdWhLoc>((t1, t2, t3, t4) => t1.WhLocId == t4.Id)
                .Where((t1, t2, t3, t4) => t2.Number == materialNumber && t4.Number == whLocNumber && t1.AvailableQty > 0)
                .IncludeNavCol<StkInventory>()
                .ToListAsync();
            // Each inventory row becomes one adjustable row with a fresh generated Id and no
            // entries. Assigning the result replaces the previous list, so entries entered before
            // a new search are discarded.
            var resultDataList = datas.Select(r => new ProjPdaStkBatchAdjustInfo
            {
                Id = YitIdHelper.NextId(),
                MaterialId = r.MaterialId,
                MaterialNumber = r.Material.Number,
                MaterialName = r.Material.Name,
                UnitId = r.UnitId,
                InvBatchNo = r.BatchNo,
                InvProduceDate = r.ProduceDate,
                InvExpiryDate = r.ExpiryDate,
                InvQty = r.AvailableQty,
                WhAreaId = r.WhAreaId,
                WhLocId = r.WhLocId,
                OwnerId = r.OwnerId,
                EntryInfos = new List<ProjPdaStkBatchAdjustEntryInfo>(),
            }).ToList();
            pdaData.InvBatchAdjustInfos = resultDataList;
        }

        /// <summary>
        /// fieldValue is the JSON of one inventory row carrying its full set of adjustment entries.
        /// The target row is found by batch number, produce date and expiry date rather than by Id,
        /// and First throws if none match.
        /// </summary>
        private Task SelectFieldDataAdjustQty(long tranId, string fieldValue)
        {
            var pdaData = GetPdaData(tranId);
            var model = JsonConvert.DeserializeObject<ProjPdaStkBatchAdjustInfo>(fieldValue);
            var entryInfos = pdaData.InvBatchAdjustInfos.Adapt<List<ProjPdaStkBatchAdjustInfo>>();
            var entryInfo = entryInfos.First(r => r.InvBatchNo == model.InvBatchNo && r.InvProduceDate == model.InvProduceDate && r.InvExpiryDate == model.InvExpiryDate);
            // The posted entries are checked as a whole against the row's inventory quantity. For
            // example, with InvQty 10, entries of 4 and 7 (total 11) are rejected, while entries
            // of 4 and 6 (total 10) are accepted.
            var adjustQty = model.EntryInfos.Sum(r => r.AdjustQty);
            if (entryInfo.InvQty < adjustQty)
                throw Oops.Bah(L.Text["调整数量不能大于库存数量"]);
            // The row's entries are replaced, not appended to, and the updated list is then
            // written back into the transaction data.
            entryInfo.EntryInfos.Clear();
            foreach (var item in model.EntryInfos)
            {
                entryInfo.EntryInfos.Add(item);
            }
            pdaData.InvBatchAdjustInfos = entryInfos;

            return Task.CompletedTask;
        }

        private Task SelectFieldDataDelEntryInfo(long tranId, string fieldValue)
        {
            var pdaData = GetPdaData(tranId);
            // fieldValue is a JSON object of strings with "id" (the row Id given at search time)
            // and "entryIndex" (the zero-based position of the entry within that row).
            var model = JsonConvert.DeserializeObject<Dictionary<string, string>>(fieldValue);
            var id = long.Parse(model["id"] ?? "");
            var entryIndex = int.Parse(model["entryIndex"]);
            var entryInfo = pdaData.InvBatchAdjustInfos.FirstOrDefault(r => r.Id == id);
            var entryInfoList = entryInfo.EntryInfos[entryIndex];
            entryInfo.EntryInfos.Remove(entryInfoList);    
            return Task.CompletedTask;
        }

        /// <summary>
        /// Only the text before the first ';' is matched against stored barcodes; for example,
        /// "ABC;10" is looked up as "ABC". Barcodes with Disable status are skipped.
        /// </summary>
        public override async Task ScanBarcode(long tranId, string barcode, bool isRepeat)
        {
            var pdaData = GetPdaData(tranId);
            var barUc = App.GetService<SqlSugarRepository<BdBarcode>>(ServiceProvider);
            var barStr = (barcode ?? "").Split(';')[0];
            var barMaster = await barUc.AsQueryable().IncludeNavCol().FirstAsync(r => r.Barcode == barStr && r.Status != BdBarcodeStatus.Disable);
            if (barMaster == null)
            {
                // When no local barcode is found, the sync service is given the full scanned
                // string, and a null result ends in a not-found error.
                var syncService = App.GetService<ProjLocalBillBarcodeOperationService>(ServiceProvider);
                barMaster = syncService.SyncBarcode(new PdaLocalBillScanBarcodeArgs { BarcodeString = barcode }, null) ?? throw Oops.Bah(L.Text["没有找到条码[{0}]", barcode]);
            }
            if (barMaster == null)
            {
                throw Oops.Bah(L.Text["条码[{0}]不存在", barcode]);
            }
            // Fills the material fields through the same mapping used by the material lookup. It
            // does not run an inventory search.
            var lookupData = new Dictionary<string, object>
            {
                { "MaterialId",barMaster.Material.Id},
                { "MaterialNumber",barMaster.Material.Number},
                { "MaterialName",barMaster.Material.Name},
            };
            SetLookupMapping(tranId, "sources.Material", lookupData);
            // Area and location are filled only when the barcode carries a non-zero WhAreaId;
            // otherwise any previously picked location stays in SourceCells.
            if (barMaster.WhAreaId != null && barMaster.WhAreaId != 0)
            {
                var lookupData2 = new Dictionary<string, object>
                {
                    { "WhAreaId",barMaster.WhArea.Id},
                    { "WhAreaNumber",barMaster.WhArea.Number},
                    { "WhAreaName",barMaster.WhArea.Name},
                    { "WhLocId",barMaster.WhLoc.Id},
                    { "WhLocNumber",barMaster.WhLoc.Number},
                    { "WhLocName",barMaster.WhLoc.Name},
                    { "WhAreaLoc",$"{barMaster.WhArea.Name}[{barMaster.WhLoc.Name}]"},
                };
                SetLookupMapping(tranId, "sources.WhAreaLoc", lookupData2);
            }

            RefreshShow(tranId);
        }

        /// <summary>
        /// Routes by lookup data key. The area/location column goes through the generic controller
        /// query, and unknown keys throw NotImplementedException.
        /// </summary>
        public override async Task<List<PdaLookupOutput>> LookupQuery(long tranId, string lookupKey, string lookupValue)
        {
            switch (lookupKey)
            {
                case "sources.Material":
                    return await OnLookupQueryMaterial(tranId, lookupValue);
                case "sources.WhAreaLoc":
                    return await OnLookupQueryDefault(tranId, lookupKey, lookupValue);
                default:
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Routes a picked lookup item to its selector, then refreshes the display.
        /// </summary>
        public override async Task SelectLookupData(long tranId, string lookupKey, string valueKey)
        {
            switch (lookupKey)
            {
                case "sources.Material":
                    await SelectLookupDataMaterial(tranId, lookupKey, valueKey);
                    break;
                case "sources.WhAreaLoc":
                    await SelectLookupDataWhAreaLoc(tranId, lookupKey, valueKey);
                    break;
                default:
                    throw new NotImplementedException();
            }
            RefreshShow(tranId);
        }

        /// <summary>
        /// Field actions sent by the screen: "InventorySearch" loads rows, "AdjustQty" sets a row's
        /// entries, and "DelEntryInfo" removes one entry. The display is refreshed after each.
        /// </summary>
        public override async Task SelectFieldData(long tranId, string fieldKey, string fieldValue)
        {
            switch (fieldKey)
            {
                case "InventorySearch":
                    await SelectFieldDataInventorySearch(tranId, fieldValue);
                    break;
                case "AdjustQty":
                    await SelectFieldDataAdjustQty(tranId, fieldValue);
                    break;
                case "DelEntryInfo":
                    await SelectFieldDataDelEntryInfo(tranId, fieldValue);
                    break;
                default:
                    throw new NotImplementedException();
            }
            RefreshShow(tranId);
        }

        public override Task DeleteData(long tranId, string dataKey, string valueKey)
        {
            throw new NotImplementedException();
        }

        public override Task Submit(long tranId, string submitKey, object submitData, bool isRepeat)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Needs at least one row with entries. Rows without entries are skipped because they add
        /// no bill lines.
        /// </summary>
        public override async Task<object> SubmitReturnData(long tranId, string submitKey, object submitData, bool isRepeat)
        {
            var pdaData = GetPdaData(tranId);
            var datas = pdaData.InvBatchAdjustInfos.Adapt<List<ProjPdaStkBatchAdjustInfo>>();
            if (!datas.Any(r=>r.EntryInfos.Count > 0))
                throw Oops.Bah(L.Text["没有可提交的数据"]);
            var service = App.GetService<StkBatchAdjustService>(ServiceProvider);
            // The warehouse comes from the request header, and long.Parse throws when the header
            // is missing, since GetWarehouseId then returns an empty string.
            var warehouseId = GetWarehouseId(tranId);
            StkBatchAdjust bill = new StkBatchAdjust
            {
                Date = DateTime.Now,
                BillType = "PHTZD",
                WarehouseId = long.Parse(warehouseId),
                Entries = new List<StkBatchAdjustEntry>(),
            };
            // Seq runs from 1 across all rows. For example, row A with two entries followed by row
            // B with one gives sequence numbers 1, 2 and 3.
            var index = 0;
            foreach (var data in datas)
            {
                foreach(var data2 in data.EntryInfos)
                {
                    index++;
                    // Only the batch number changes between source and destination. Produce and
                    // expiry dates are carried over from the inventory row, and the quantity comes
                    // from the entry.
                    bill.Entries.Add(new StkBatchAdjustEntry
                    {
                        Seq = index,
                        MaterialId = data.MaterialId,
                        Material = null,
                        SrcBatchNo = data.InvBatchNo,
                        SrcBatchFile = null,
                        SrcProduceDate = data.InvProduceDate,
                        SrcExpiryDate = data.InvExpiryDate,
                        DestBatchNo = data2.AdjustBatchNo,
                        DestBatchFile = null,
                        DestProduceDate = data.InvProduceDate,
                        DestExpiryDate = data.InvExpiryDate,
                        WhAreaId = data.WhAreaId,
                        WhArea = null,
                        WhLocId = data.WhLocId,
                        WhLoc = null,
                        Qty= data2.AdjustQty,
                        UnitId = data.UnitId,
                        Unit = null,
                        ContainerId = null,
                        Container = null,
                        OwnerId = data.OwnerId,
                        Owner = null,
                        BarcodeEntries = new List<StkBatchAdjustBarcodeEntry>(),
                    });
                }
            }
            // Save, audit and push share one unit of work, and Commit is reached only when both
            // audit and push succeed. A throw before that point leaves the work uncommitted.
            using var uow = Rep.RootContext.CreateContext(Rep.Context.Ado.IsNoTran());
            var id = await service.AddAsync(bill);
            // The saved bill is read back to get its BillNo, which the failure and success
            // messages report.
            var billMaster = await Rep.Change<StkBatchAdjust>().GetFirstAsync(r => r.Id == id);
            // One id is audited, so only the first result is checked.
            var execResult = (await service.AuditAsync(new IdsInput { Ids = new List<long> { id } })).First();
            if (!execResult.IsSuccess)
                throw Oops.Bah(L.Text["单据保存成功: [{0}]\r\n审核失败: {1}", billMaster.BillNo, execResult.Message]);
            var syncService = App.GetService<ExternalSyncService>(ServiceProvider);
            // Pushes the bill by its number using a fixed setting number and target system type,
            // and checks the first result.
            var pushResult = (await syncService.Push(new EsSyncPushInput2
            {
                BillNo = billMaster.BillNo,
                SettingNumber = "StkLotAdjust",
                EsType = "K3Cloud",
            })).First();
            if (pushResult.Status != EsSyncHandleStatus.Success)
                throw Oops.Bah(L.Text["单据保存成功: [{0}]\r\n推送失败: {1}", billMaster.BillNo, pushResult.Message]);
            uow.Commit();
            return L.Text["保存成功, [{0}]\r\n推送成功: [{1}]", billMaster.BillNo, pushResult.Message];
        }

        /// <summary>
        /// Reads the "localwarehouse" request header case-insensitively, the same way
        /// OnLookupQueryDefault does, and returns an empty string when the header is absent.
        /// </summary>
        private string GetWarehouseId(long tranId)
        {
            var IPdaSessionAccessor = App.GetService<IHttpContextAccessor>(ServiceProvider);
            var dictionary = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (var item in IPdaSessionAccessor.HttpContext.Request.Headers.Keys)
            {
                dictionary[item] = IPdaSessionAccessor.HttpContext.Request.Headers[item];
            }
            if (!dictionary.ContainsKey("localwarehouse"))
                return "";
            return dictionary["localwarehouse"];
        }
    }
}
