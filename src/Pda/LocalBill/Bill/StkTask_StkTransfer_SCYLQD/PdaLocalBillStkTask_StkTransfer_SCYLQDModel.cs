/*
 * Customizes the PDA flow that turns stock tasks into transfer bills. It adds a floor selector and
 * a default destination location to the scan head, and finds tasks by the task's bill number, its
 * source bill number or the linked out-notice's EsBillNo. Initialization fills the floor options
 * that GetTotalShowDetails later filters on. BillDataInitialization presets the destination that
 * VerifySubmit requires before submit. DeleteBarcode rebuilds scan quantities by clearing the
 * transaction and replaying every remaining barcode. The base model holds the per-transaction
 * state, reached through GetPdaData and GetPdaShow.
 */
using Lanvirex.Application.Pda.LocalBill.Bill.StkTask_StkTransfer;
using Admin.NET.Core;
using Furion;
using Furion.FriendlyException;
using Furion.Localization;
using Mapster;
using Lanvirex.Application.ErrorCodes;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Application.Pda.Dto;
using Lanvirex.Application.Pda.LocalBill.LocalBillDto;
using Lanvirex.Application.Pda.Scan.Proj;
using Lanvirex.Application.Service.Pda.Bill.Interface.Bill;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Extension;

namespace Lanvirex.Application.Pda.LocalBill.Bill.StkTask_StkTransfer_SCYLQD
{
    /// <summary>
    /// Overrides selected hooks of the stock-task-to-transfer model and keeps the base behaviour
    /// for everything else; most overrides call the base first and then adjust the same transaction
    /// state.
    /// </summary>
    public class PdaLocalBillStkTask_StkTransfer_SCYLQDModel : PdaLocalBillStkTask_StkTransferModel
    {
        /// <summary>
        /// Identifies this model and is passed as Key when DeleteBarcode replays barcodes, so the
        /// scan operation routes back here.
        /// </summary>
        public override string Key { get; } = "StkTask_StkTransfer_SCYLQD";
        /// <summary>
        /// Built per instance from the nested PdaSchema; Initialization later changes this schema's
        /// floor column in place.
        /// </summary>
        public override PdaLocalBillModelConfig Config { get; set; } = new()
        {
            BillSchema = new PdaSchema(),
            BillParams = new PdaLocalBillModelParams()
            {
                SummaryBillFields = new()
                {
                    new PdaLocalBillSummaryBillField()
                    {
                        // Summary bill fields cover material, unit, batch and expiry data, source
                        // and destination area and location, the source bill references and the
                        // auxiliary property value.
                        FieldName = "MaterialId",
                    },
                   new PdaLocalBillSummaryBillField()
                    {
                        FieldName = "MaterialNumber",
                    },
                   new PdaLocalBillSummaryBillField()
                    {
                        FieldName = "MaterialName",
                    },
                   new PdaLocalBillSummaryBillField()
                    {
                        FieldName = "UnitId",
                    },
                   new PdaLocalBillSummaryBillField()
                    {
                        FieldName = "UnitNumber",
                    },
                   new PdaLocalBillSummaryBillField()
                    {
                        FieldName = "UnitName",
                    },
                   new PdaLocalBillSummaryBillField()
                    {
                        FieldName = "BatchNo",
                    },
                   new PdaLocalBillSummaryBillField()
                    {
                        FieldName = "ProduceDate",
                    },
                   new PdaLocalBillSummaryBillField()
                    {
                        FieldName = "ExpPeriod",
                    },
                   new PdaLocalBillSummaryBillField()
                    {
                        FieldName = "ExpUnit",
                    },
                   new PdaLocalBillSummaryBillField()
                    {
                        FieldName = "ExpiryDate",
                    },
                   new PdaLocalBillSummaryBillField()
                    {
                        FieldName = "SrcWhAreaId",
                    },
                   new PdaLocalBillSummaryBillField()
                    {
                        FieldName = "SrcWhAreaNumber",
                    },
                   new PdaLocalBillSummaryBillField()
                    {
                        FieldName = "SrcWhAreaName",
                    },
                   new PdaLocalBillSummaryBillField()
                    {
                        FieldName = "SrcWhLocId",
                    },
                   new PdaLocalBillSummaryBillField()
                    {
                        FieldName = "SrcWhLocNumber",
                    },
                   new PdaLocalBillSummaryBillField()
                    {
                        FieldName = "SrcWhLocName",
                    },
                   new PdaLocalBillSummaryBillField()
                    {
                        FieldName = "DestWhAreaId",
                    },
                   new PdaLocalBillSummaryBillField()
                    {
                        FieldName = "DestWhAreaNumber",
                    },
                   new PdaLocalBillSummaryBillField()
                    {
                        FieldName = "DestWhAreaName",
                    },
                   new PdaLocalBillSummaryBillField()
                    {
                        FieldName = "DestWhLocId",
                    },
                   new PdaLocalBillSummaryBillField()
                    {
                        FieldName = "DestWhLocNumber",
                    },
                   new PdaLocalBillSummaryBillField()
                    {
                        FieldName = "DestWhLocName",
                    },
                   new PdaLocalBillSummaryBillField()
                    {
                        FieldName = "SrcBillId",
                    },
                    new PdaLocalBillSummaryBillField()
                    {
                        FieldName = "SourceBillEntryId"
                    },
                    new PdaLocalBillSummaryBillField()
                    {
                        FieldName = "SrcBillKey",
                    },
                   new PdaLocalBillSummaryBillField()
                    {
                        FieldName = "AuxPropValueId",
                    },
                },
                SummaryOperationFields = new List<PdaLocalBillSummaryOperationField>()
                {
                    new PdaLocalBillSummaryOperationField()
                    {
                        // Each entry pairs a bill field path with a scan field of the same
                        // meaning, so the bill's WhLocId is matched against the scan's SrcWhLocId.
                        FieldName = "Material.Number",
                        ScanFieldName = "MaterialNumber"
                    },
                   new PdaLocalBillSummaryOperationField()
                    {
                        FieldName = "BatchNo",
                        ScanFieldName = "BatchNo"
                    },
                   new PdaLocalBillSummaryOperationField()
                    {
                        FieldName = "WhLocId",
                        ScanFieldName = "SrcWhLocId"
                    },
                },
                SummaryDetailShowFields = new List<PdaLocalBillSummaryDetailShowField>()
                {
                    new PdaLocalBillSummaryDetailShowField()
                    {
                        // Material number, batch and source location shown in the summary detail,
                        // the same three values GetTotalShowDetails groups by, though grouping
                        // uses the location number.
                        FieldName = "MaterialNumber",
                    },
                    new PdaLocalBillSummaryDetailShowField()
                    {
                        FieldName = "BatchNo",
                    },
                    new PdaLocalBillSummaryDetailShowField()
                    {
                        FieldName = "SrcWhLocId",
                    }
                }
            }
        };

        /// <summary>
        /// Takes no state of its own; the base model keeps the service provider that App.GetService
        /// uses in DeleteBarcode.
        /// </summary>
        public PdaLocalBillStkTask_StkTransfer_SCYLQDModel(IServiceProvider serviceProvider) : base(serviceProvider)
        {
        }

        /// <summary>
        /// Replaces the floor column's options on every call, so calling it again does not add
        /// duplicate entries.
        /// </summary>
        public override void Initialization()
        {
            base.Initialization();
            // Reads the label and value of every dictionary entry under the dictionary type whose
            // code is "Floor".
            var floors = Rep.Change<SysDictType>()
                .AsQueryable()
                .LeftJoin<SysDictData>((t1, t2) => t1.Id == t2.DictTypeId)
                .Where((t1, t2) => t1.Code == "Floor")
                .Select((t1, t2) => new { Label = t2.Label, Value = t2.Value })
                .ToList();
            // First throws if the schema has no column named "floor"; the nested PdaSchema always
            // defines one.
            var floor = Config.BillSchema.DestHead.First(r => r.Fieldname == "floor");
            floor.Options = new();
            // The leading empty option lets the user pick no floor, which GetTotalShowDetails
            // treats as no floor filter.
            floor.Options.Add(new PdaColumnOption("", ""));
            foreach (var f in floors)
            {
                floor.Options.Add(new PdaColumnOption(f.Value, f.Label));
            }
        }
        /// <summary>
        /// Runs after the base has set up the transaction, then presets head values and refreshes
        /// the display so they appear at once.
        /// </summary>
        public override void BillDataInitialization(IPdaData pdaData)
        {
            base.BillDataInitialization(pdaData);
            var pda = GetPdaData(pdaData.TranId);
            // Stores today's date with the time part set to midnight.
            SetScanHeadValue(pda.TranId, "date", DateTime.Now.Date);
            // Looks up the location whose Number is "JJKW"; SqlSugar's First returns null when no
            // row matches, so the preset is then skipped.
            var defaultLoc = Rep.Change<BdWhLoc>().AsQueryable().IncludeNavCol(false).Where(t => t.Number == "JJKW").First();
            // When the location exists, its area and location id, number and name fill the Dest*
            // head fields that the destWhAreaLoc lookup would otherwise set, which also meets the
            // check in VerifySubmit.
            if (defaultLoc != null)
            {
                SetScanHeadValue(pda.TranId, "DestWhAreaId", defaultLoc.WhAreaId);
                SetScanHeadValue(pda.TranId, "DestWhAreaNumber", defaultLoc.WhArea.Number);
                SetScanHeadValue(pda.TranId, "DestWhAreaName", defaultLoc.WhArea.Name);
                SetScanHeadValue(pda.TranId, "DestWhLocId", defaultLoc.Id);
                SetScanHeadValue(pda.TranId, "DestWhLocNumber", defaultLoc.Number);
                SetScanHeadValue(pda.TranId, "DestWhLocName", defaultLoc.Name);
                // Builds the combined display text, for example area name A1 and location name L3
                // give "A1[L3]".
                SetScanHeadValue(pda.TranId, "DestWhAreaLoc", $"{defaultLoc.WhArea.Name}[{defaultLoc.Name}]");
            }
            RefreshShow(pdaData.TranId);
        }
        /// <summary>
        /// Throws Pda1029 when no barcode has the given detailId; otherwise it drops every barcode
        /// with that detailId and rebuilds all scan counts from the barcodes that remain.
        /// </summary>
        public override Task DeleteBarcode(long tranId, string detailId)
        {
            var pda = GetPdaData(tranId);
            var detail = pda.BarcodeList.Find(r => r.DetailId == detailId);
            if (detail == null)
                throw Oops.Bah(PdaErrorCode.Pda1029, detailId);
            // Collects the barcodes to keep. With A, B and C scanned and B's detail deleted, only
            // A and C are collected and replayed below.
            List<PdaLocalBillBarcode> tmpPdaBarcodes = new List<PdaLocalBillBarcode>();
            pda.BarcodeList.ForEach(b =>
            {
                if (b.DetailId != detailId)
                {
                    tmpPdaBarcodes.Add(b);
                }
            });
            // The barcode list, the detail-barcode links and every ScanQty are reset before the
            // replay, so the replayed barcodes count from zero and nothing is counted twice.
            pda.BarcodeList.Clear();
            pda.DetailIncludeBarcodes.Clear();
            pda.ScanDetails.ForEach(r =>
            {
                r.ScanQty = 0m;
            });
            // Replays the barcodes in their original order, so quantities land on the scan details
            // as they did the first time.
            foreach (var barcode in tmpPdaBarcodes)
            {
                // IsRepeat is true so the replay is not refused as a repeat scan, and IsResult is
                // false for each of these replay calls.
                App.GetService<ProjPdaLocalBillTaskBarcodeOperation>(ServiceProvider)
                    .Operation(new PdaLocalBillScanBarcodeArgs()
                    {
                        TranId = tranId,
                        Key = Key,
                        BarcodeString = barcode.Barcode.Barcode,
                        Barcodes = new List<BdBarcode>(), 
                        IsResult = false,
                        IsRepeat = true,
                        Properties = new()
                    });
            }
            // Shows the rebuilt state once, after all barcodes have been replayed.
            RefreshShow(tranId);
            return Task.CompletedTask;
        }
        /// <summary>
        /// Lists audited stock tasks that are not finished and whose bill number, source bill
        /// number or linked out-notice EsBillNo equals the keyword; the match is exact, not
        /// partial.
        /// </summary>
        public override async Task<SqlSugarPagedList<PdaLookupOutput>> QueryBillList(PdaLocalBillPageInput input)
        {
            // Joins the out-notice named by the task's SrcBillId; the left join keeps tasks that
            // have no matching notice.
            var query =
            await Rep
                .Change<StkTask>()
                .AsQueryable()
                .LeftJoin<StkOutNotice>((t1, t2) => t1.SrcBillId == t2.Id)
                .Where((t1, t2) => t1.DocumentStatus == DocumentStatus.Audit)
                .Where((t1, t2) => t1.Status != StkTaskStatus.Finished)
                .Where((t1, t2) =>
                    t1.BillNo == input.Keyword ||
                    t2.EsBillNo == input.Keyword ||
                    t1.SrcBillNo == input.Keyword
                    )
                .Select((t1, t2) => new
                {
                    Id = t1.Id,
                    BillNo = t1.BillNo,
                    SrcBillNo = t1.SrcBillNo,
                    Date = t1.Date,
                    EsBillNo = t2.EsBillNo
                })
                .ToPagedListAsync(input.Page, input.PageSize);
            // Maps each row to a lookup entry. Bill T001 with source S9 gets the title "T001[S9]".
            // The subtitle puts the yyyy-MM-dd date, which is blank when Date is null, on one line
            // and the EsBillNo on the next. Paging values are copied from the query.
            return new SqlSugarPagedList<PdaLookupOutput>()
            {
                Items = query.Items
                    .Select(r => new PdaLookupOutput()
                    {
                        Key = r.Id.ToString() ?? "",
                        Title = $"{r.BillNo}[{r.SrcBillNo}]",
                        SubTitle = $"{r.Date?.ToString("yyyy-MM-dd")}\r\n生产用料清单: {r.EsBillNo}"
                    })
                ?.ToList(),
                HasNextPage = query.HasNextPage,
                HasPrevPage = query.HasPrevPage,
                TotalPages = query.TotalPages,
                Page = query.Page,
                PageSize = query.PageSize,
                Total = query.Total
            };
        }

        /// <summary>
        /// Does nothing beyond the base when no source heads are given.
        /// </summary>
        public override void AfterSetSourceInfo(long tranId, List<PdaLocalBillSourceHead> hands,
            List<PdaLocalBillSourceDetail> sourceDetails, BdBarcode barcode)
        {
            base.AfterSetSourceInfo(tranId, hands, sourceDetails, barcode);
            if (hands == null || hands.Count <= 0)
            {
                return;
            }
            // Only the first head is used; long.Parse throws if its SrcBillId is not a whole
            // number.
            long billId = long.Parse(hands[0].SrcBillId);
            // Looks up that task under the same audited and not-finished conditions as
            // QueryBillList; SqlSugar's First returns null when nothing matches.
            var detail = SourceRep.AsQueryable()
                .LeftJoin<StkOutNotice>((t1, t2) => t1.SrcBillId == t2.Id)
                .Where((t1, t2) => t1.DocumentStatus == DocumentStatus.Audit)
                .Where((t1, t2) => t1.Status != StkTaskStatus.Finished)
                .Where((t1, t2) => t1.Id == billId)
                .Select((t1, t2) => new
                {
                    Id = t1.Id, 
                    BillNo = t1.BillNo,
                    SrcBillNo = t1.SrcBillNo, 
                    Date = t1.Date,
                }).First();
        }

        /// <summary>
        /// Adds one source-bill line per source head after the base refresh.
        /// </summary>
        public override void RefreshShow(long tranId)
        {
            base.RefreshShow(tranId);
            var pda = GetPdaData(tranId);
            var show = GetPdaShow(tranId);
            // Each line is SrcBillNo, a dash and the head's EsSrcBillNo value, for example "S9 -
            // ES01".
            show.SourceBill = pda.SourceHeads.Select(r => $"{r.SrcBillNo} - {r["EsSrcBillNo"]}").ToList();
        }

        /// <summary>
        /// Loads into the transaction every stock task whose type is allowed by the link parameters
        /// and whose bill number, source bill number or out-notice EsBillNo equals the input.
        /// Returns null when none match, otherwise the transaction data.
        /// </summary>
        public override async Task<object> GetBillForBillNo(PdaLocalBillGetBillForBillNoInput input)
        {
            // Wraps the source context with warehouse, source area, destination area and owner
            // filters for the current operator.
            var operatorWhs = StkSqlSugarExtension.AddOwnerFilter<StkTaskEntry>(StkSqlSugarExtension.AddWhAreaFilter<StkTaskEntry>(StkSqlSugarExtension.AddWhAreaFilter<StkTaskEntry>(StkSqlSugarExtension.AddWarehouseFilter<StkTask>(
                SourceRep.Context
                , ServiceProvider, u => u.WarehouseId)
                , ServiceProvider, u => u.SrcWhAreaId)
                , ServiceProvider, u => u.DestWhAreaId), ServiceProvider, u => u.OwnerId);
            // The link parameters give the allowed source bill types, so tasks of other types are
            // never loaded here.
            var linkParam = GetLinkParam(input.TranId);
            List<StkTask> ids =
                await
                SourceRep.AsQueryable()
                    .LeftJoin<StkOutNotice>((t1, t2) => t1.SrcBillId == t2.Id)
                    .Where((t1, t2) => linkParam.SourceBillTypes.Contains(t1.SrcBillType) && (t1.BillNo == input.BillNo || t2.EsBillNo == input.BillNo || t1.SrcBillNo == input.BillNo))
                    .ToListAsync();
            // A null or empty result returns null before any transaction state is touched.
            if (ids == null || ids.Count <= 0)
            {
                return null;
            }

            // Several tasks may match one number, for example when they share a source bill; each
            // is loaded into the same transaction in list order.
            foreach (var id in ids)
            {
                await GetBill(
                new PdaLocalBillLookSelectInput()
                {
                    Key = input.Key,
                    TranId = input.TranId,
                    LookupDataKey = null,
                    LookupKey = null,
                    Id = id.Id.ToString() ?? "",
                    DetailIndex = null,
                    IsLocalBill = false
                }, true);
            }

            // Returns the whole transaction data rather than a single bill.
            return GetPdaData(input.TranId);
        }

        /// <summary>
        /// Merges scan details that share material number, batch and source location number, then
        /// hides rows filtered out by floor or already fully scanned.
        /// </summary>
        public override List<PdaLocalBillScanDetail> GetTotalShowDetails(long tranId,
            List<PdaLocalBillScanDetail> scanDetails)
        {
            List<PdaLocalBillScanDetail> total = new List<PdaLocalBillScanDetail>();
            foreach (var scanDetail in scanDetails)
            {
                // A null source location number counts as an empty string here, so two details
                // without one merge. Two details for M1, B1, L1 with Qty 5 and ScanQty 2, and with
                // Qty 3 and ScanQty 1, end up as one row with Qty 8 and ScanQty 3.
                if (total.Exists(r => r.MaterialNumber == scanDetail.MaterialNumber && r.BatchNo == scanDetail.BatchNo && (r["SrcWhLocNumber"]?.ToString()??"") == (scanDetail["SrcWhLocNumber"]?.ToString()??"")))
                {
                    var detail = total.FirstOrDefault(r => r.MaterialNumber == scanDetail.MaterialNumber && r.BatchNo == scanDetail.BatchNo && (r["SrcWhLocNumber"]?.ToString()??"") == (scanDetail["SrcWhLocNumber"]?.ToString()??""));
                    detail.Qty += scanDetail.Qty;
                    detail.ScanQty += scanDetail.ScanQty;
                }
                else
                {
                    // The first occurrence is added as a new instance made by Mapster, so the sums
                    // added into it leave the scan detail's own Qty and ScanQty as they were.
                    total.Add(scanDetail.Adapt<PdaLocalBillScanDetail>());
                }
            }
            var pda = GetPdaData(tranId);
            // The floor filter applies only when the head has a floor key with a non-empty value.
            // The empty option added in Initialization therefore shows rows from every floor.
            if (pda.ScanHead.Properties.ContainsKey("floor"))
            {
                if (!string.IsNullOrEmpty(pda.ScanHead.Properties["floor"]?.ToString()??""))
                {
                    // Drops merged rows whose floor property differs from the head's floor; a
                    // missing value compares as an empty string.
                    total.Where(detail => (detail.Properties["floor"]?.ToString()??"") != (pda.ScanHead.Properties["floor"]?.ToString()??"")).ToList()
                    .ForEach(r =>
                    {
                        total.Remove(r);
                    });
                }
            }
            // With IsHideFinishScanQty set, rows whose ScanQty has reached or passed Qty are
            // hidden; for example Qty 8 with ScanQty 8 is removed.
            if (pda.IsHideFinishScanQty)
            {
                total.Where(detail => detail.ScanQty >= detail.Qty).ToList()
                    .ForEach(r =>
                    {
                        total.Remove(r);
                    });
            }
            return total;
        }

        /// <summary>
        /// Needs at least one scan detail, since the first detail's DestBillType is what the bill
        /// type table is searched by.
        /// </summary>
        protected override async Task<string> GetBillType(long tranId)
        {
            var billData = GetPdaData(tranId);
            // Reads the next bill type number configured for a StkTask bill type that leads to a
            // StkTransfer; FirstAsync gives null when no row matches.
            var billType = await Rep.Change<StkBillType>()
                .AsQueryable()
                .LeftJoin<StkBillTypeNextEntry>((t1, t2) => t1.Id == t2.Id)
                .Where((t1, t2) => t1.Number == billData.ScanDetails[0].DestBillType)
                .Where((t1, t2) => t1.EntityName == "StkTask")
                .Where((t1, t2) => t2.NextEntityName == "StkTransfer")
                .Select((t1, t2) => t2.NextBillTypeNumber)
                .FirstAsync();
            // A null or empty result throws a localized error naming the source and destination
            // entities and the first detail's SrcBillKey.
            if (string.IsNullOrEmpty(billType))
            {
                throw Oops.Bah(L.Text["没有找到单据类型配置: 源单类型[{0}], 目标单类型[{1}], 源单单据类型[{2}]", "StkTask", "StkTransfer",
                    billData.ScanDetails[0].SrcBillKey]);
            }

            return billType;
        }

        /// <summary>
        /// Runs the base checks first and then refuses the submit when DestWhAreaId is null or
        /// empty.
        /// </summary>
        protected override void VerifySubmit(long tranId)
        {
            base.VerifySubmit(tranId);
            var pda = GetPdaData(tranId);
            // Passes when BillDataInitialization found the default location or the user picked a
            // destination through the destWhAreaLoc lookup.
            if (string.IsNullOrEmpty(pda.ScanHead["DestWhAreaId"]?.ToString() ?? ""))
            {
                throw Oops.Bah(L.Text["请先选择目标库区"]);
            }
        }

        /// <summary>
        /// Describes the columns the PDA client shows: head fields for the destination bill,
        /// barcode grid columns and the source-to-destination bill link.
        /// </summary>
        public class PdaSchema : IPdaLocalBillSchema, IPdaSchema
        {
            public List<PdaLocalBillColumn> BillDetail { get; set; }
            /// <summary>
            /// Date, destination area and location, and floor. The floor column starts with no
            /// options; Initialization fills them.
            /// </summary>
            public List<PdaLocalBillColumn> DestHead { get; set; } = new()
            {
                new PdaLocalBillColumn()
                {
                    Fieldname = "date",
                    Caption = @"日期".L(),
                    Type = "date",
                    Readonly = false,
                    IsShow = true,
                    Lookup = null,
                    FieldDataKey = "ScanHead.Date"
                },
                new PdaLocalBillColumn()
                {
                    Fieldname = "destWhAreaLoc",
                    Caption = @"调入库区库位".L(),
                    Type = "lookup",
                    Readonly = false,
                    IsShow = true,
                    Lookup = new PdaLocalBillLookup()
                    {
                        LookupKey = "BdWhAreaLocModel",
                        LookupDataKey = "ScanHead.DestWhAreaLoc",
                        LookupMappings = new List<PdaLookupMapping>()
                        {
                            new PdaLookupMapping("DestWhAreaId", "WhAreaId"),
                            new PdaLookupMapping("DestWhAreaNumber", "WhAreaNumber"),
                            new PdaLookupMapping("DestWhAreaName", "WhAreaName"),
                            new PdaLookupMapping("DestWhLocId", "WhLocId"),
                            new PdaLookupMapping("DestWhLocNumber", "WhLocNumber"),
                            new PdaLookupMapping("DestWhLocName", "WhLocName"),
                            new PdaLookupMapping("DestWhAreaLoc", "WhAreaLoc")
                        }
                    }
                },
                new PdaLocalBillColumn()
                {
                    Fieldname = "floor",
                    Caption = @"楼层".L(),
                    Type = "select",
                    Readonly = false,
                    IsShow = true,
                    Lookup = null,
                    FieldDataKey = "ScanHead.floor"
                }
            };
            /// <summary>
            /// In the barcode grid only scanQty is editable, bound through FieldDataKey, and the
            /// internal id column is hidden.
            /// </summary>
            public List<PdaLocalBillColumn> Barcode { get; set; } = new()
            {
                new()
                {
                    Fieldname = "id",
                    Caption = @"条形码内码".L(),
                    Type = "string",
                    Readonly = true,
                    IsShow = false,
                    Lookup = null
                },
                new()
                {
                    Fieldname = "barcode",
                    Caption = @"条形码".L(),
                    Type = "string",
                    Readonly = true,
                    IsShow = true,
                    Lookup = null
                },
                new()
                {
                    Fieldname = "material.Number",
                    Caption = @"物料代码".L(),
                    Type = "string",
                    Readonly = true,
                    IsShow = true,
                    Lookup = null
                },
                new()
                {
                    Fieldname = "material.Name",
                    Caption = @"物料名称".L(),
                    Type = "string",
                    Readonly = true,
                    IsShow = true,
                    Lookup = null
                },
                new()
                {
                    Fieldname = "whAreaName",
                    Caption = @"库区名称".L(),
                    Type = "string",
                    Readonly = true,
                    IsShow = true,
                    Lookup = null
                },
                new()
                {
                    Fieldname = "whLocName",
                    Caption = @"仓位名称".L(),
                    Type = "string",
                    Readonly = true,
                    IsShow = true,
                    Lookup = null
                },
                new()
                {
                    Fieldname = "scanQty",
                    Caption = @"数量".L(),
                    Type = "number",
                    Readonly = false,
                    IsShow = true,
                    Lookup = null,
                    FieldDataKey = "ScanQty"
                },
                new()
                {
                    Fieldname = "qty",
                    Caption = @"条码数量".L(),
                    Type = "number",
                    Readonly = true,
                    IsShow = true,
                    Lookup = null
                },
            };
            /// <summary>
            /// Links StkTask source bills to StkTransfer destination bills, the same pair
            /// GetBillType looks up.
            /// </summary>
            public PdaBillLink BillLink { get; set; } = new PdaBillLink()
            {
                SourceKey = "StkTask",
                SourceTitle = @"任务单".L(),
                DestKey = "StkTransfer",
                DestTitle = @"调拨单".L(),
                Rob = 1
            };
        }
    }
}
