/*
 * Drives a handheld-terminal workflow that turns a receipt bill into a stock-in bill, where each
 * item barcode scan is followed by a warehouse location scan. ScanBarcode reads a per-transaction
 * ScanStatus kept in ExtendArgs and hands the barcode to a repeat, location or item handler. Item
 * scans need Idle status and leave HasBarcode, while location scans reset it to Idle. After an
 * item scan a location is recommended from the material group, the areas on the linked inbound
 * notices and empty stock. A chosen location is written to the last barcode and to every scan
 * detail line, and VerifyScanDetails keeps only notice-linked lines that still have quantity left
 * to stock in.
 */
using Admin.NET.Core;
using Furion;
using Furion.DependencyInjection;
using Furion.FriendlyException;
using Furion.Localization;
using Lanvirex.Application.Pda.Base;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Application.Service.Pda.Bill.Interface.Bill;
using Lanvirex.Core.Entity;
using SqlSugar;

namespace Lanvirex.Application.Pda.LocalBill.Bill.StkInNotice_StkReceive
{
    /// <summary>
    /// 收货单-入库单（PDA）模型
    /// </summary>
    public class PdaLocalBillStkReceive_StkInStockModel : PdaLocalBillModel<StkReceive, StkInStock, StkReceiveEntry, StkInStockEntry>
    {
        /// <summary>
        /// Key into each transaction's ExtendArgs holding the ScanStatus; BillDataInitialization,
        /// AfterSetSourceInfo and the scan handlers write it, and ScanBarcode reads it.
        /// </summary>
        private const string ScanStatusKey = "StkReceive_StkInStock_ScanStatus";
        
        public override string Key { get; } = "StkReceive_StkInStock";
        /// <summary>
        /// The bill schema comes from the nested PdaSchema; the two bill parameters are fixed for
        /// this model and are not changed here.
        /// </summary>
        public override PdaLocalBillModelConfig Config { get; set; } = new PdaLocalBillModelConfig
        {
            BillSchema = new PdaSchema(),
            BillParams = new PdaLocalBillModelParams
            {
                FirstStockType = Pda.Enum.FirstStockType.NoStock,
                IsMultiSource = false,
            }
        };

        /// <summary>
        /// Two-state scan cycle: Idle accepts an item barcode, HasBarcode means an item was just
        /// scanned and HandleBarcodeScan rejects another item until a location is scanned.
        /// </summary>
        private enum ScanStatus
        {
            Idle,
            HasBarcode,
        }

        public PdaLocalBillStkReceive_StkInStockModel(IServiceProvider serviceProvider) : base(serviceProvider)
        {
        }

        /// <summary>
        /// Runs the base initialisation first, then defaults the head "date" field to today with
        /// the time part dropped and starts the cycle at Idle.
        /// </summary>
        public override void BillDataInitialization(IPdaData pdaData)
        {
            base.BillDataInitialization(pdaData);
            
            var pda = GetPdaData(pdaData.TranId);
            SetScanHeadValue(pda.TranId, "date", DateTime.Now.Date);
            pda.ExtendArgs[ScanStatusKey] = ScanStatus.Idle;
            // Refresh comes last so the device shows the defaulted date and the reset state
            // together.
            RefreshShow(pdaData.TranId);
        }

        /// <summary>
        /// Lists receipt bills for the lookup picker. The status filters apply only when their
        /// lists are non-empty, and the keyword filter only when text is given, as a substring
        /// match on the bill number; results are newest id first.
        /// </summary>
        public override async Task<SqlSugarPagedList<PdaLookupOutput>> QueryBillList(LocalBillDto.PdaLocalBillPageInput input)
        {
            var query = SourceRep.Context.Queryable<StkReceive>();
            query = query.WhereIF(DocumentStatusList.Count > 0, r => DocumentStatusList.Contains(r.DocumentStatus));
            query = query.WhereIF(ClosedStatusList.Count > 0, u => ClosedStatusList.Contains(u.ClosedStatus));
            query = query.WhereIF(!string.IsNullOrEmpty(input.Keywords), u => u.BillNo!.Contains(input.Keywords!));
            
            var paged = await query.OrderByDescending(t => t.Id).ToPagedListAsync(input.Current, input.Size);

            // Copies the paging figures unchanged and maps each row to the lookup shape: id as
            // key, bill number as title, bill date as "yyyy-MM-dd" subtitle.
            return new SqlSugarPagedList<PdaLookupOutput>()
            {
                Current = paged.Current,
                Size = paged.Size,
                Total = paged.Total,
                Pages = paged.Pages,
                HasPrevPages = paged.HasPrevPages,
                HasNextPages = paged.HasNextPages,
                Rows = paged.Rows.Select(r => new PdaLookupOutput
                {
                    Key = r.Id.ToString() ?? "",
                    Title = r.BillNo,
                    SubTitle = r.Date.ToString("yyyy-MM-dd"),
                }).ToList()
            };
        }

        /// <summary>
        /// Marks the cycle as HasBarcode once source info is set from a barcode, so the next plain
        /// barcode is rejected until a location is scanned.
        /// </summary>
        public override void AfterSetSourceInfo(long tranId, List<PdaLocalBillSourceHead> hands, List<PdaLocalBillSourceDetail> sourceDetails, BdBarcode? barcode)
        {
            base.AfterSetSourceInfo(tranId, hands, sourceDetails, barcode);
            GetPdaData(tranId).ExtendArgs[ScanStatusKey] = ScanStatus.HasBarcode;
        }

        /// <summary>
        /// The base check runs first and its return value is not used. Only notice entries whose
        /// ids come from lines tagged "StkInNotice" are loaded, in one query that is skipped when
        /// there are none. A line is kept only when its entry is found and has quantity left, and
        /// the method throws if no line is kept.
        /// </summary>
        protected override List<PdaLocalBillSourceDetail> VerifyScanDetails(long tranId, List<PdaLocalBillSourceDetail> scanDetails, bool isException = true)
        {
            base.VerifyScanDetails(tranId, scanDetails, isException);

            var stkInNoticeIds = scanDetails.Where(r => (r["NoticeSrcBillKey"]?.ToString() ?? "") == "StkInNotice")
                .Select(r => r["NoticeSrcBillEntryId"])
                .Distinct()
                .ToList();

            var stkInNoticeEntrys = stkInNoticeIds.Count > 0
                ? SourceRep.Context.Queryable<StkInNoticeEntry>().Where(r => stkInNoticeIds.Contains(r.EntryId)).ToList()
                : [];

            var validScanDetails = new List<PdaLocalBillSourceDetail>();
            foreach (var item in scanDetails)
            {
                // A line with no notice entry id is skipped, since no notice entry matches it.
                if (!long.TryParse(item["NoticeSrcBillEntryId"]?.ToString(), out var noticeEntryId))
                {
                    continue;
                }
                var entry = stkInNoticeEntrys.FirstOrDefault(r => r.EntryId == noticeEntryId);
                if (entry != null)
                {
                    // Overwrites the scanned quantity with what the notice still allows:
                    // QtyQualified 100 and InQty 60 give Qty 40 and the line is kept; InQty 100
                    // gives 0 and the line is dropped.
                    item.Qty = entry.QtyQualified - entry.InQty;
                    if (item.Qty > 0)
                    {
                        validScanDetails.Add(item);
                    }
                }
            }

            // An empty result rejects the whole scan, not just the lines that failed.
            if (validScanDetails.Count == 0)
            {
                throw Oops.Bah(L.Text["源单没有找到可下推明细行信息"]);
            }

            return validScanDetails;
        }

        public override async Task ScanBarcode(long tranId, string barcode, bool isRepeat, ExtensionObject? ext)
        {
            var pdaData = GetPdaData(tranId);

            // Status is created here when the data was never initialised through
            // BillDataInitialization: HasBarcode if detail lines already exist, otherwise Idle.
            if (!pdaData.ExtendArgs.ContainsKey(ScanStatusKey))
            {
                if (pdaData.ScanDetails.Count > 0)
                {
                    pdaData.ExtendArgs[ScanStatusKey] = ScanStatus.HasBarcode;
                }
                else
                {
                    pdaData.ExtendArgs[ScanStatusKey] = ScanStatus.Idle;
                }
            }

            var currentStatus = (ScanStatus)pdaData.ExtendArgs[ScanStatusKey];
            var isWhLocBarcode = CheckIsWhLocBarcode(barcode);

            // A repeat scan is handled before the location check, so a repeated barcode never goes
            // to the location handler.
            if (isRepeat)
            {
                await HandleRepeatScan(tranId, barcode, ext, pdaData);
            }
            else if (isWhLocBarcode)
            {
                await HandleWhLocScan(tranId, barcode, pdaData, currentStatus);
            }
            else
            {
                await HandleBarcodeScan(tranId, barcode, ext, pdaData, currentStatus);
            }
        }

        /// <summary>
        /// StockInfo is captured before the base scan, so the location in effect before the repeat
        /// is what gets re-applied. It is re-applied to the last barcode and all detail lines only
        /// when it has a location id, and the cycle returns to Idle.
        /// </summary>
        private async Task HandleRepeatScan(long tranId, string barcode, ExtensionObject? ext, PdaLocalBillData pdaData)
        {
            var previousStockInfo = pdaData.StockInfo;
            await base.ScanBarcode(tranId, barcode, true, ext);
            if (previousStockInfo is not null && !string.IsNullOrEmpty(previousStockInfo.WhLocId))
            {
                UpdateLastBarcodeStockInfo(pdaData, previousStockInfo);
            }
            pdaData.ExtendArgs[ScanStatusKey] = ScanStatus.Idle;
            RefreshShow(tranId);
        }

        /// <summary>
        /// Needs HasBarcode status or existing detail lines, otherwise it throws. If the handler
        /// throws, the status is left as it was. A matched location is checked against the notice
        /// areas, then stored and spread to the last barcode and all detail lines; an unmatched
        /// code clears the location everywhere. Either way the cycle ends at Idle.
        /// </summary>
        private async Task HandleWhLocScan(long tranId, string barcode, PdaLocalBillData pdaData, ScanStatus currentStatus)
        {
            if (currentStatus != ScanStatus.HasBarcode && pdaData.ScanDetails.Count == 0)
            {
                throw Oops.Bah(L.Text["请先扫描条码"]);
            }

            var stockInfo = ParseWhLocBarcode(barcode, tranId);
            if (stockInfo != null)
            {
                // 限制扫描的库区必须与通知单所限库区一致
                if (pdaData.ScanDetails.Count > 0)
                {
                    // Entry ids are compared as strings against EntryId.ToString() in the query
                    // below.
                    var stkInNoticeEntryIds = pdaData.ScanDetails.Select(t => t["NoticeSrcBillEntryId"]).Distinct().ToList();
                    // The repository is switched to notice entries, and only non-null, non-zero
                    // area ids are kept. When no notice names an area, any scanned area is
                    // accepted.
                    var allWhAreaIds = (await Furion.App.GetService<SqlSugarRepository<BdMaterial>>(ServiceProvider).Change<StkInNoticeEntry>().AsQueryable().Where(t => stkInNoticeEntryIds.Contains(t.EntryId.ToString())).ToListAsync())
                        .Where(t => t.WhAreaId is not null and not 0).Select(t => t.WhAreaId!.Value).Distinct().ToList();
                    if (allWhAreaIds.Count > 0)
                    {
                        // WhAreaId was filled from the area's numeric Id in ParseWhLocBarcode, so
                        // it parses as a long here.
                        long scanWhAreaId = long.Parse(stockInfo.WhAreaId);
                        if (!allWhAreaIds.Contains(scanWhAreaId))
                        {
                            throw Oops.Bah(L.Text["扫描的库区与通知单不一致，请扫描通知单指定的库区"]);
                        }
                    }
                }
                
                pdaData.StockInfo = stockInfo;
                UpdateLastBarcodeStockInfo(pdaData, stockInfo);
            }
            else
            {
                ClearStockInfo(pdaData);
            }
            pdaData.ExtendArgs[ScanStatusKey] = ScanStatus.Idle;
            RefreshShow(tranId);
        }

        /// <summary>
        /// Counterpart of UpdateLastBarcodeStockInfo: it empties StockInfo and the last barcode's
        /// location and nulls the same twelve fields on every detail line. Both lists of fields
        /// must stay in step.
        /// </summary>
        private void ClearStockInfo(PdaLocalBillData pdaData)
        {
            pdaData.StockInfo = new PdaLocalBillStockInfo();
            if (pdaData.BarcodeList.Count > 0)
            {
                pdaData.BarcodeList[^1].SetStockInfo(new PdaLocalBillStockInfo(), Config.BillParams.OpType == Core.Enum.BarOpType.AnotherWh);
            }

            foreach (var scanDetail in pdaData.ScanDetails)
            {
                scanDetail["DestWhAreaId"] = null;
                scanDetail["DestWhAreaNumber"] = null;
                scanDetail["DestWhAreaName"] = null;
                scanDetail["DestWhLocId"] = null;
                scanDetail["DestWhLocNumber"] = null;
                scanDetail["DestWhLocName"] = null;
                scanDetail["WhAreaId"] = null;
                scanDetail["WhAreaNumber"] = null;
                scanDetail["WhAreaName"] = null;
                scanDetail["WhLocId"] = null;
                scanDetail["WhLocNumber"] = null;
                scanDetail["WhLocName"] = null;
            }
        }

        /// <summary>
        /// Throws while in HasBarcode status, so item and location scans alternate. The base scan
        /// runs before the recommendation, and a base failure leaves the status unchanged.
        /// </summary>
        private async Task HandleBarcodeScan(long tranId, string barcode, ExtensionObject? ext, PdaLocalBillData pdaData, ScanStatus currentStatus)
        {
            if (currentStatus == ScanStatus.HasBarcode)
            {
                throw Oops.Bah(L.Text["请先扫描库位"]);
            }

            await base.ScanBarcode(tranId, barcode, false, ext);
            
            PdaLocalBillStockInfo? recommendedStockInfo = null;
            var barcodeEntity = await Furion.App.GetService<BdBarcodeService>(ServiceProvider).GetBarcodeAsync(barcode);
            if (barcodeEntity is not null)
            {
                recommendedStockInfo = await RecommendWhLocAsync(tranId, barcodeEntity);
            }

            // Reset before applying the recommendation, so a previous item's location is not
            // carried over when nothing is recommended.
            pdaData.StockInfo = new PdaLocalBillStockInfo();
            if (recommendedStockInfo != null)
            {
                pdaData.StockInfo = recommendedStockInfo;
                UpdateLastBarcodeStockInfo(pdaData, recommendedStockInfo);
            }

            // Set even when no location was recommended, so the user must still scan a location
            // before the next item.
            pdaData.ExtendArgs[ScanStatusKey] = ScanStatus.HasBarcode;
            RefreshShow(tranId);
        }

        /// <summary>
        /// Writes the same area and location into both the Dest* and the plain fields of every scan
        /// detail line, not only the newest one, and into the last barcode only.
        /// </summary>
        private void UpdateLastBarcodeStockInfo(PdaLocalBillData pdaData, PdaLocalBillStockInfo stockInfo)
        {
            if (pdaData.BarcodeList.Count > 0)
            {
                pdaData.BarcodeList[^1].SetStockInfo(stockInfo, Config.BillParams.OpType == Core.Enum.BarOpType.AnotherWh);
            }

            foreach (var scanDetail in pdaData.ScanDetails)
            {
                scanDetail["DestWhAreaId"] = stockInfo.WhAreaId;
                scanDetail["DestWhAreaNumber"] = stockInfo.WhAreaNumber;
                scanDetail["DestWhAreaName"] = stockInfo.WhAreaName;
                scanDetail["DestWhLocId"] = stockInfo.WhLocId;
                scanDetail["DestWhLocNumber"] = stockInfo.WhLocNumber;
                scanDetail["DestWhLocName"] = stockInfo.WhLocName;
                scanDetail["WhAreaId"] = stockInfo.WhAreaId;
                scanDetail["WhAreaNumber"] = stockInfo.WhAreaNumber;
                scanDetail["WhAreaName"] = stockInfo.WhAreaName;
                scanDetail["WhLocId"] = stockInfo.WhLocId;
                scanDetail["WhLocNumber"] = stockInfo.WhLocNumber;
                scanDetail["WhLocName"] = stockInfo.WhLocName;
            }
        }

        /// <summary>
        /// A location code must contain '|' and "CK" or "CW" anywhere, in any case: "CK01|CW05"
        /// qualifies, "AB|12" does not, and a null or empty code does not.
        /// </summary>
        private bool CheckIsWhLocBarcode(string barcode)
        {
            if (string.IsNullOrEmpty(barcode))
            {
                return false;
            }

            return barcode.Contains("|") && (barcode.IndexOf("CK", StringComparison.OrdinalIgnoreCase) >= 0 ||
                                              barcode.IndexOf("CW", StringComparison.OrdinalIgnoreCase) >= 0);
        }

        /// <summary>
        /// Needs exactly two '|' parts, e.g. "CK A01|cw L3" gives area number "A01" and location
        /// number "L3". It returns null if either part is empty after stripping, e.g. "CK|CW5".
        /// </summary>
        private PdaLocalBillStockInfo? ParseWhLocBarcode(string barcode, long tranId)
        {
            var parts = barcode.Split('|');
            if (parts.Length != 2)
            {
                return null;
            }

            var part1 = parts[0];
            var part2 = parts[1];

            string? ck = ExtractNumber(part1, "CK");
            string? cw = ExtractNumber(part2, "CW");

            if (string.IsNullOrEmpty(ck) || string.IsNullOrEmpty(cw))
            {
                return null;
            }

            // A failed parse leaves 0, which drops the warehouse condition below.
            long.TryParse(GetWarehouseId(tranId), out long warehouseId);

            var whAreaRep = Furion.App.GetService<SqlSugarRepository<BdWhArea>>(ServiceProvider);
            // Matches an area by number joined to one of its locations by number, under the
            // repository's warehouse filter. First yields null when nothing matches, which the
            // caller treats as "clear location".
            return whAreaRep.Context
                .AddWarehouseFilter<BdWhArea>(ServiceProvider, u => u.WarehouseId)
                .Queryable<PdaLocalBillStockInfo>(whAreaRep.AsQueryable()
                    .InnerJoin<BdWhLoc>((t1, t2) => t1.Id == t2.WhAreaId)
                    .Where((t1, t2) => t1.Number == ck && t2.Number == cw)
                    .WhereIF(warehouseId != 0, (t1,t2) => t1.WarehouseId == warehouseId)
                    .Select((t1, t2) => new PdaLocalBillStockInfo
                    {
                        WhAreaId = t1.Id.ToString(),
                        WhAreaNumber = t1.Number,
                        WhAreaName = t1.Name,
                        WhLocId = t2.Id.ToString(),
                        WhLocNumber = t2.Number,
                        WhLocName = t2.Name
                    }))
                .First();
        }

        /// <summary>
        /// Trims the input, strips the prefix once if present in any case, then trims again; " ck
        /// 12 " gives "12". Input without the prefix is returned trimmed.
        /// </summary>
        private string ExtractNumber(string input, string prefix)
        {
            var result = input.Trim();
            if (result.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
            {
                result = result.Substring(prefix.Length).Trim();
            }
            return result;
        }

        /// <summary>
        /// 根据物料分类匹配仓位
        /// </summary>
        private async Task<PdaLocalBillStockInfo?> RecommendWhLocAsync(long tranId, BdBarcode barcode)
        {
            // Returns null, meaning no recommendation, when the barcode has material id 0, the
            // material is missing or the material has no group.
            var pdaData = GetPdaData(tranId);
            if (barcode.MaterialId is 0) return null;

            var materialRep = Furion.App.GetService<SqlSugarRepository<BdMaterial>>(ServiceProvider);
            var material = await materialRep.GetByIdAsync(barcode.MaterialId);
            if (material is null || string.IsNullOrEmpty(material.Group)) return null;

            var materialGroup = material.Group;

            List<long> whAreaIds = [];
            if (pdaData.ScanDetails.Count > 0)
            {
                // Collects the non-zero areas named by the notice entries behind the current
                // detail lines; ids are compared as strings, as in HandleWhLocScan.
                var stkInNoticeEntryIds = pdaData.ScanDetails.Select(t => t["NoticeSrcBillEntryId"]).Distinct().ToList();
                var stkInNoticeEntrys = await materialRep.Change<StkInNoticeEntry>().AsQueryable().Where(t => stkInNoticeEntryIds.Contains(t.EntryId.ToString())).ToListAsync();
                foreach (var item in stkInNoticeEntrys)
                {
                    if (item.WhAreaId is not null and not 0)
                    {
                        whAreaIds.Add(item.WhAreaId.Value);
                    }
                }
            }
            whAreaIds = [..whAreaIds.Distinct()];

            // 获取仓库 ID
            long.TryParse(GetWarehouseId(tranId), out long warehouseId);

            // 构建查询条件
            var query = Furion.App.GetService<SqlSugarRepository<BdWhLoc>>(ServiceProvider)
                .AsQueryable()
                .InnerJoin<BdWhArea>((loc, area) => loc.WhAreaId == area.Id)
                .Where((loc, area) => loc.Group == materialGroup); // 匹配物料组
            // Zero here means the transaction has no usable warehouse id, so locations from every
            // warehouse in the group stay candidates.
            if (warehouseId != 0)
            {
                // 如果指定了仓库 ID，则筛选该仓库下的库位
                query = query.Where((loc, area) => area.WarehouseId == warehouseId);
            }
            // With no notice areas, locations in any area of the group qualify.
            if (whAreaIds.Count > 0)
            {
                // 如果指定了库区 ID，则筛选该库区下的库位
                query = query.Where((loc, area) => whAreaIds.Contains(area.Id));
            }

            var matchedLocs = await query.Select((loc, area) => new 
                {
                    WhAreaId = area.Id,
                    WhAreaNumber = area.Number,
                    WhAreaName = area.Name,
                    WhLocId = loc.Id,
                    WhLocNumber = loc.Number,
                    WhLocName = loc.Name,
                    PutAwayOrder = loc.PutAwayOrder
                })
                .ToListAsync();
            
            // No location carries the material's group under these filters, so nothing is
            // recommended.
            if (matchedLocs.Count == 0) return null;

            var locIds = matchedLocs.Select(l => l.WhLocId).ToList();
            
            // 有物料的库位集合
            var invLocs = await Furion.App.GetService<SqlSugarRepository<StkInventory>>(ServiceProvider).AsQueryable()
                .Where(inv => locIds.Contains(inv.WhLocId) && inv.Qty > 0)
                .Select(inv => inv.WhLocId)
                .ToListAsync();

            // Empty locations are preferred: with candidates L1, L2 and L3 and stock only at L2,
            // the pick is from L1 and L3. If all three hold stock, all three stay candidates.
            var filteredLocs = matchedLocs.Where(l => !invLocs.Contains(l.WhLocId)).ToList();
            
            if (filteredLocs.Count > 0)
            {
                matchedLocs = filteredLocs;
            }

            // 随机推荐
            var orderedLocs = matchedLocs.OrderBy(l => l.PutAwayOrder).Cast<dynamic>().ToList();
            if (orderedLocs.Count is 0)
            {
                return null;
            }
            // Next(n) returns 0 to n-1, so every remaining candidate can be chosen. Two calls with
            // the same candidates can therefore recommend different locations.
            var randomIndex = new Random().Next(orderedLocs.Count);
            var rec = orderedLocs[randomIndex];

            return new PdaLocalBillStockInfo
            {
                WhAreaId = rec.WhAreaId.ToString(),
                WhAreaNumber = rec.WhAreaNumber,
                WhAreaName = rec.WhAreaName,
                WhLocId = rec.WhLocId.ToString(),
                WhLocNumber = rec.WhLocNumber,
                WhLocName = rec.WhLocName
            };
        }

        /// <summary>
        /// Screen layout for this bill: head fields, barcode grid columns and the
        /// receipt-to-stock-in link. BillDetail is left null.
        /// </summary>
        public class PdaSchema : IPdaLocalBillSchema
        {
            public List<PdaLocalBillColumn>? BillDetail { get; set; }

            public List<PdaLocalBillColumn> DestHead { get; set; } = new()
            {
                new PdaLocalBillColumn()
                {
                    // This is the field BillDataInitialization fills with today's date through
                    // SetScanHeadValue.
                    Fieldname = "date",
                    Caption = L.Text["日期"],
                    Type = "date",
                    Readonly = false,
                    IsShow = true,
                    Lookup = null,
                    FieldDataKey = "ScanHead.Date",
                },
                new PdaLocalBillColumn
                {
                    Fieldname = "supplierName",
                    Caption = L.Text["供应商"],
                    Type = "lookup",
                    Readonly = false,
                    IsShow = true,
                    Lookup = new PdaLocalBillLookup
                    {
                        LookupKey = "BdSupplierModel",
                        LookupDataKey = "ScanHead.Supplier",
                        LookupMappings =
                        [
                            new PdaLookupMapping("SupplierId", "Id"),
                            new PdaLookupMapping("SupplierNumber", "Number"),
                            new PdaLookupMapping("SupplierName", "Name"),
                        ]
                    }
                }
            };

            /// <summary>
            /// In the barcode grid only scanQty is editable, bound to ScanQty; the internal id
            /// column is hidden.
            /// </summary>
            public List<PdaLocalBillColumn> Barcode { get; set; } = new()
            {
                new PdaLocalBillColumn
                {
                    Fieldname = "id",
                    Caption = L.Text["条形码内码"],
                    Type = "string",
                    Readonly = true,
                    IsShow = false,
                    Lookup = null,
                },
                new PdaLocalBillColumn
                {
                    Fieldname = "barcode",
                    Caption = L.Text["条形码"],
                    Type = "string",
                    Readonly = true,
                    IsShow = true,
                    Lookup = null,
                },
                new PdaLocalBillColumn
                {
                    Fieldname = "material.Number",
                    Caption = L.Text["物料代码"],
                    Type = "string",
                    Readonly = true,
                    IsShow = true,
                    Lookup = null,
                },
                new PdaLocalBillColumn
                {
                    Fieldname = "material.Name",
                    Caption = L.Text["物料名称"],
                    Type = "string",
                    Readonly = true,
                    IsShow = true,
                    Lookup = null,
                },
                new PdaLocalBillColumn
                {
                    Fieldname = "whAreaName",
                    Caption = L.Text["库区名称"],
                    Type = "string",
                    Readonly = true,
                    IsShow = true,
                    Lookup = null,
                },
                new PdaLocalBillColumn
                {
                    Fieldname = "whLocName",
                    Caption = L.Text["仓位名称"],
                    Type = "string",
                    Readonly = true,
                    IsShow = true,
                    Lookup = null,
                },
                new PdaLocalBillColumn
                {
                    Fieldname = "scanQty",
                    Caption = L.Text["数量"],
                    Type = "number",
                    Readonly = false,
                    IsShow = true,
                    Lookup = null,
                    FieldDataKey = "ScanQty",
                },
                new PdaLocalBillColumn
                {
                    Fieldname = "qty",
                    Caption = L.Text["条码数量"],
                    Type = "number",
                    Readonly = true,
                    IsShow = true,
                    Lookup = null,
                },
            };
            
            /// <summary>
            /// Declares the source bill as the receipt bill and the destination as the stock-in
            /// bill, matching the entity types this model is built on.
            /// </summary>
            public PdaBillLink BillLink { get; set; } = new PdaBillLink
            {
                SourceKey = "StkReceive",
                SourceTitle = L.Text["收货单"],
                DestKey = "StkInStock",
                DestTitle = L.Text["入库单"],
                Rob = 1,
            };
        }
    }
}
