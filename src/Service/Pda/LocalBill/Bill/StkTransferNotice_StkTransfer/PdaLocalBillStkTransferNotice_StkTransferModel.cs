/*
 * Configures the mobile scanning flow that turns transfer notices into transfer bills, by
 * overriding hooks of the generic local-bill model. The nested schema defines the scanned-barcode
 * grid, the editable header with the destination area/location, department and note, and the link
 * from notice to transfer bill. Initialization stamps today's date into the scan header. Each
 * barcode is checked against the chosen destination before it is matched, and afterwards the
 * destination fields are copied from the scan header onto the matched barcode. Submission is
 * refused until a destination area is set, and the target bill type is resolved from bill-type
 * configuration.
 */
using Lanvirex.Application.Bd.Model;
using Admin.NET.Core;
using Furion.DatabaseAccessor;
using Furion.FriendlyException;
using Furion.Localization;
using Mapster;
using Lanvirex.Application.Pda.Base;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Application.Pda.Dto;
using Lanvirex.Application.Pda.LocalBill;
using Lanvirex.Application.Pda.LocalBill.LocalBillDto;
using Lanvirex.Application.Pda.Localization;
using Lanvirex.Application.Service.Pda.Bill.Interface.Bill;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Extension;
using System.Linq.Expressions;

namespace Lanvirex.Application.Service.Pda.LocalBill.Bill.StkTransferNotice_StkTransfer
{
    /// <summary>
    /// 调拨通知单-调拨单-本地单据/手机单据
    /// </summary>
    public class PdaLocalBillStkTransferNotice_StkTransferModel : PdaLocalBillModel<StkTransferNotice, StkTransfer, StkTransferNoticeEntry, StkTransferEntry>
    {
        // 初始化本地单据 核心参数
        public override string Key => "StkTransferNotice_StkTransfer";
        // 单据保存操作配置
        public override PdaLocalBillModelConfig Config { get; set; } = new PdaLocalBillModelConfig
        {
            // 单据配置
            BillSchema = new PdaSchema(),
            // 操作参数
            BillParams = new PdaLocalBillModelParams
            {
                // 分录需要合并下推的字段
                SummaryBillFields = new List<PdaLocalBillSummaryBillField>
                {
                    new PdaLocalBillSummaryBillField{FieldName = "MaterialId"},
                    new PdaLocalBillSummaryBillField{FieldName = "MaterialNumber"},
                    new PdaLocalBillSummaryBillField{FieldName = "MaterialName"},
                    new PdaLocalBillSummaryBillField{FieldName = "UnitId"},
                    new PdaLocalBillSummaryBillField{FieldName = "UnitNumber"},
                    new PdaLocalBillSummaryBillField{FieldName = "UnitName"},
                    new PdaLocalBillSummaryBillField{FieldName = "BatchNo"},
                    new PdaLocalBillSummaryBillField{FieldName = "ProduceDate"},
                    new PdaLocalBillSummaryBillField{FieldName = "ExpPeriod"},
                    new PdaLocalBillSummaryBillField{FieldName = "ExpUnit"},
                    new PdaLocalBillSummaryBillField{FieldName = "ExpiryDate"},
                    new PdaLocalBillSummaryBillField{FieldName = "WhAreaId"},
                    new PdaLocalBillSummaryBillField{FieldName = "WhAreaNumber"},
                    new PdaLocalBillSummaryBillField{FieldName = "WhAreaName"},
                    new PdaLocalBillSummaryBillField{FieldName = "WhLocId"},
                    new PdaLocalBillSummaryBillField{FieldName = "WhLocNumber"},
                    new PdaLocalBillSummaryBillField{FieldName = "WhLocName"},
                    new PdaLocalBillSummaryBillField{FieldName = "DestWhAreaId"},
                    new PdaLocalBillSummaryBillField{FieldName = "DestWhAreaNumber"},
                    new PdaLocalBillSummaryBillField{FieldName = "DestWhAreaName"},
                    new PdaLocalBillSummaryBillField{FieldName = "DestWhLocId"},
                    new PdaLocalBillSummaryBillField{FieldName = "DestWhLocNumber"},
                    new PdaLocalBillSummaryBillField{FieldName = "DestWhLocName"},
                    new PdaLocalBillSummaryBillField{FieldName = "SrcBillId"},
                    new PdaLocalBillSummaryBillField{FieldName = "SourceBillEntryId"},
                    new PdaLocalBillSummaryBillField{FieldName = "SrcBillKey"},
                    new PdaLocalBillSummaryBillField{FieldName = "AuxPropValueId"}
                }
            }
        };

        public PdaLocalBillStkTransferNotice_StkTransferModel(IServiceProvider serviceProvider) : base(serviceProvider)
        {
        }

        /// <summary>
        ///  调拨通知单-调拨单-单据 Schema
        /// </summary>
        public class PdaSchema : IPdaLocalBillSchema, IPdaSchema
        {
            /// <summary>
            /// Columns of the scanned-barcode grid; only scanQty is editable, and it writes back to
            /// ScanQty, while the others only display barcode, material and location data.
            /// </summary>
            public List<PdaLocalBillColumn> Barcode { get; set; } = new List<PdaLocalBillColumn>
            {
                new PdaLocalBillColumn{
                    // Hidden, read-only key column that carries the barcode's internal id with
                    // each row.
                    Fieldname = "id",
                    Caption = L.Text["条形码内码"],
                    Type = "string",
                    Readonly = true,
                    IsShow = false,
                    Lookup = default,
                },
                new PdaLocalBillColumn{
                    Fieldname = "barcode",
                    Caption = L.Text["条形码"],
                    Type = "string",
                    Readonly = true,
                    IsShow = true,
                    Lookup = default
                },
                new PdaLocalBillColumn
                {
                    Fieldname = "material.Number",
                    Caption = L.Text["物料代码"],
                    Type = "string",
                    Readonly = true,
                    IsShow = true,
                    Lookup = default,
                },
                new PdaLocalBillColumn
                {
                    Fieldname = "material.Name",
                    Caption = L.Text["物料名称"],
                    Type = "string",
                    Readonly = true,
                    IsShow = true,
                    Lookup = default,
                },
                new PdaLocalBillColumn{
                    Fieldname = "whAreaName",
                    Caption = L.Text["库区名称"],
                    Type = "string",
                    Readonly = true,
                    IsShow = true,
                    Lookup = default
                },
                new PdaLocalBillColumn{
                    Fieldname = "whLocName",
                    Caption = L.Text["仓位名称"],
                    Type = "string",
                    Readonly = true,
                    IsShow = true,
                    Lookup = default
                },
                new PdaLocalBillColumn
                {
                    Fieldname = "scanQty",
                    Caption = L.Text["数量"],
                    Type = "number",
                    Readonly = false,
                    IsShow = true,
                    Lookup = default,
                    FieldDataKey  = "ScanQty"
                },
                new PdaLocalBillColumn
                {
                    Fieldname = "qty",
                    Caption = L.Text["条码数量"],
                    Type = "number",
                    Readonly = true,
                    IsShow = true,
                    Lookup = default,
                },
            };
            /// <summary>
            /// Header fields of the transfer bill being built; each FieldDataKey or LookupDataKey
            /// points at a path under ScanHead, which is where the other methods later read values
            /// such as DestWhAreaId.
            /// </summary>
            public List<PdaLocalBillColumn> DestHead { get; set; } = new List<PdaLocalBillColumn>
            {
                new PdaLocalBillColumn
                {
                    // Bound to ScanHead.Date, which BillDataInitialization fills with the current
                    // date when a session starts.
                    Fieldname = "date",
                    Caption = L.Text["日期"],
                    Type = "date",
                    Readonly = false,
                    IsShow = true,
                    Lookup = default,
                    FieldDataKey  = "ScanHead.Date"
                },
                new PdaLocalBillColumn
                {
                    Fieldname = "destWhAreaLoc",
                    Caption = L.Text["调入库区库位"],
                    Type = "lookup",
                    Readonly = false,
                    IsShow = true,
                    Lookup = new PdaLocalBillLookup{
                        LookupKey = nameof(BdWhAreaLocModel),
                        LookupDataKey = "ScanHead.DestWhAreaLoc",
                        LookupMappings = new List<PdaLookupMapping>
                        {
                            new PdaLookupMapping("DestWhAreaId","WhAreaId"),
                            new PdaLookupMapping("DestWhAreaNumber","WhAreaNumber"),
                            new PdaLookupMapping("DestWhAreaName","WhAreaName"),
                            new PdaLookupMapping("DestWhLocId","WhLocId"),
                            new PdaLookupMapping("DestWhLocNumber","WhLocNumber"),
                            new PdaLookupMapping("DestWhLocName","WhLocName"),
                            new PdaLookupMapping("DestWhAreaLoc","WhAreaLoc"),
                        }
                    }
                },
                new PdaLocalBillColumn
                {
                    Fieldname = "departmentName",
                    Caption = L.Text["部门"],
                    Type = "lookup",
                    Readonly = false,
                    IsShow = true,
                    Lookup = new PdaLocalBillLookup{
                        LookupKey = nameof(BdDepartmentModel),
                        LookupDataKey = "ScanHead.Department",
                        LookupMappings = new List<PdaLookupMapping>
                        {
                            new PdaLookupMapping("DepartmentId",nameof(BdDepartment.Id)),
                            new PdaLookupMapping("DepartmentNumber",nameof(BdDepartment.Number)),
                            new PdaLookupMapping("DepartmentName",nameof(BdDepartment.Name)),
                        }
                    }
                },
                new PdaLocalBillColumn{
                    Fieldname = "note",
                    Caption = L.Text["备注"],
                    Type = "string",
                    Readonly = false,
                    IsShow = true,
                    Lookup = default,
                    FieldDataKey  = $"ScanHead.{nameof(StkOutBillHead.Note)}",
                    IsRequired = true
                },
            };

            /// <summary>
            /// No detail columns are set here, so this stays null unless assigned elsewhere.
            /// </summary>
            public List<PdaLocalBillColumn> BillDetail { get; set; }

            /// <summary>
            /// Links the source type StkTransferNotice to the destination type StkTransfer, the
            /// same pair GetBillType uses in its configuration lookup.
            /// </summary>
            public PdaBillLink BillLink { get; set; } = new PdaBillLink
            {
                SourceKey = nameof(StkTransferNotice),
                SourceTitle = L.Text["调拨通知"],
                DestKey = nameof(StkTransfer),
                DestTitle = L.Text["调拨单"],
                Rob = 1
            };
        }

        /// <summary>
        /// Prepares a new scan session by letting the base set up the data, then putting today's
        /// date (time part dropped) into the header's date field.
        /// </summary>
        public override void BillDataInitialization(IPdaData pdaData)
        {
            base.BillDataInitialization(pdaData);

            // Reads the session data after the base call so the scan head it created is available.
            var billData = GetPdaData(pdaData.TranId);
            SetScanHeadValue(billData.TranId, "date", DateTime.Now.Date);

            // Rebuilds the display so the new date and the source-bill labels are shown.
            RefreshShow(pdaData.TranId);
        }

        /// <summary>
        /// Lists recent transfer notices for the picker, newest id first, as key/title/subtitle
        /// items.
        /// </summary>
        public override async Task<SqlSugarPagedList<PdaLookupOutput>> QueryBillList(PdaLocalBillPageInput input)
        {
            // The inner join on Id returns the StkTransferNotice row for each source record, and
            // Take(50) caps the query at fifty bills.
            var query = this.SourceRep.AsQueryable()
                .InnerJoin<StkTransferNotice>((ld, le) => ld.Id == le.Id)
                .Select((ld, le) => le)
                .OrderByDescending(r => r.Id)
                .Take(50);

            // A null or empty keyword leaves the bill-number filter off.
            if (!string.IsNullOrEmpty(input.Keyword))
            {
                query.Where(r => r.BillNo.Contains(input.Keyword));
            }

            // Always asks for the first page, using the caller's page size.
            var bills = await query.ToPagedListAsync(1, input.PageSize);

            // Maps each bill to the lookup shape: its id as a string for Key, its bill number or
            // "" for Title, and the date as yyyy-MM-dd for SubTitle, or null when the bill has no
            // date.
            return new SqlSugarPagedList<PdaLookupOutput>
            {
                Page = bills.Page, PageSize = bills.PageSize, Total = bills.Total, TotalPages = bills.TotalPages,
                Items = bills.Items.Select(r => new PdaLookupOutput
                {
                    Key = r.Id.ToString() ?? "",
                    Title = r.BillNo ?? "",
                    SubTitle = r.Date?.ToString("yyyy-MM-dd")
                }).ToList(),
            };
        }

        /// <summary>
        /// Adds the source-bill labels on top of the base display refresh.
        /// </summary>
        public override void RefreshShow(long tranId)
        {
            base.RefreshShow(tranId);
            var billData = GetPdaData(tranId);
            var billShow = GetPdaShow(tranId);
            // Builds one label per source head by joining SrcBillNo and the head's EsSrcBillNo
            // value with " - ", e.g. "TN001 - X9".
            billShow.SourceBill = billData.SourceHeads.Select(r => $"{r.SrcBillNo} - {r["EsSrcBillNo"]}").ToList();
        }

        /// <summary>
        /// Loads a source notice from a typed or scanned bill number; an exact match is required,
        /// and when nothing matches it returns default instead of throwing.
        /// </summary>
        public override async Task<object> GetBillForBillNo(PdaLocalBillGetBillForBillNoInput input)
        {
            var bill = await SourceRep.AsQueryable()
                .FirstAsync(r => r.BillNo == input.BillNo);
            if (bill == null)
            {
                return default;
            }
            // Passes the found bill's id as a string to GetBill, with the lookup fields left at
            // default and IsLocalBill false, since the bill was found by number rather than
            // through a lookup.
            return await GetBill(new PdaLocalBillLookSelectInput
            {
                Key = input.Key,
                TranId = input.TranId,
                LookupDataKey = default,
                LookupKey = default,
                Id = bill.Id + "",
                DetailIndex = default,
                IsLocalBill = false
            }, true);
        }

        /// <summary>
        /// Resolves the bill-type number that the created transfer bill should use, from the
        /// bill-type configuration of the source notice.
        /// </summary>
        protected override async Task<string> GetBillType(long tranId)
        {
            var billData = GetPdaData(tranId);

            // Looks up the source bill type by the first scan detail's DestBillType (so at least
            // one scan detail must exist), restricted to notice types whose next-entry row targets
            // StkTransfer, and takes that row's NextBillTypeNumber.
            var destBillType = await Rep.Change<StkBillType>().AsQueryable()
                .LeftJoin<StkBillTypeNextEntry>((t1, t2) => t1.Id == t2.Id)
                .Where((t1, t2) => t1.Number == billData.ScanDetails[0].DestBillType && t1.EntityName == nameof(StkTransferNotice) && t2.NextEntityName == nameof(StkTransfer))
                .Select((t1, t2) => t2.NextBillTypeNumber)
                .FirstAsync();
            // A missing or empty configured type stops the push with a localized message naming
            // both entity types.
            if (string.IsNullOrEmpty(destBillType))
                throw Oops.Bah(L.Text["没有找到单据类型配置: 源单类型[{0}], 目标单类型[{1}], 源单单据类型[{2}]", nameof(StkTransferNotice), nameof(StkTransfer), billData.ScanDetails[0].SrcBillKey]);

            return destBillType;
        }

        /// <summary>
        /// Adds a header check to the base submit validation; submission needs a destination area
        /// even when barcodes were already scanned.
        /// </summary>
        protected override void VerifySubmit(long tranId)
        {
            base.VerifySubmit(tranId);
            var billData = GetPdaData(tranId);
            // A missing header value and a null value both become "", so either one fails the
            // check below.
            var destWhAreaId = billData.ScanHead["DestWhAreaId"]?.ToString() ?? "";
            if (string.IsNullOrEmpty(destWhAreaId))
            {
                throw Oops.Bah(L.Text["请先选择目标库区"]);
            }
        }

        /// <summary>
        /// Guards each scan: a destination area must already be chosen, and the destination may not
        /// equal the barcode's current stock location.
        /// </summary>
        protected override void BeforeMatchingBarcode(long tranId, BdBarcode barcode)
        {
            base.BeforeMatchingBarcode(tranId, barcode);
            var billData = GetPdaData(tranId);
            // Checked before any barcode is accepted, because AfterMatchingBarcode copies the
            // destination from this header onto the matched rows.
            if (IsEmptyValue(billData.ScanHead["DestWhAreaId"]))
            {
                throw Oops.Bah(L.Text["请先选择调入库区"]);
            }
            // Both sides are compared as strings; a missing destination location becomes "".
            var destWhAreaId = billData.ScanHead["DestWhAreaId"]?.ToString() ?? "";
            var whAreaId = billData.StockInfo.WhAreaId;
            var destWhLocId = billData.ScanHead["DestWhLocId"]?.ToString() ?? "";
            var whLocId = billData.StockInfo.WhLocId;
            // Scanning is rejected only when both the area and the location match. For example,
            // dest area "5" with location "12" against stock area "5" with location "12" throws,
            // while the same area with stock location "13" is allowed.
            if (destWhAreaId == whAreaId)
            {
                if (destWhLocId == whLocId)
                {
                    throw Oops.Bah(L.Text["调拨单调入调出库位相同,请重新选择调入库位"]);
                }
            }
        }

        /// <summary>
        /// Stamps the header's current destination area and location onto the matched barcode and
        /// onto every barcode included under the same detail.
        /// </summary>
        protected override void AfterMatchingBarcode(long tranId, PdaLocalBillBarcode pdaBarcode)
        {
            base.AfterMatchingBarcode(tranId, pdaBarcode);
            var billData = GetPdaData(tranId);
            // First throws when the barcode list holds no entry with the matched DetailId, so the
            // base matching must have added it.
            var curBarcode = billData.BarcodeList.First(r => r.DetailId == pdaBarcode.DetailId);
            var includeBillBarcodes = new List<PdaLocalBillBarcode>();
            // Walks every detail's included barcodes and gathers those that carry the same
            // DetailId as the matched barcode.
            foreach (var item in billData.DetailIncludeBarcodes)
            {
                foreach (var barcode in item.Value)
                {
                    if (barcode.PdaBarcode.DetailId == pdaBarcode.DetailId)
                    {
                        includeBillBarcodes.Add(barcode.PdaBarcode);
                    }
                }
            }
            // Each gathered barcode gets all six destination fields, with missing header values
            // written as "", so they share the header's destination at the time of this scan.
            foreach (var item in includeBillBarcodes)
            {
                item.CalcBarcode.DestWhAreaId = billData.ScanHead["DestWhAreaId"]?.ToString() ?? "";
                item.CalcBarcode.DestWhAreaNumber = billData.ScanHead["DestWhAreaNumber"]?.ToString() ?? "";
                item.CalcBarcode.DestWhAreaName = billData.ScanHead["DestWhAreaName"]?.ToString() ?? "";
                item.CalcBarcode.DestWhLocId = billData.ScanHead["DestWhLocId"]?.ToString() ?? "";
                item.CalcBarcode.DestWhLocNumber = billData.ScanHead["DestWhLocNumber"]?.ToString() ?? "";
                item.CalcBarcode.DestWhLocName = billData.ScanHead["DestWhLocName"]?.ToString() ?? "";
            }
            // The matched barcode from BarcodeList is updated separately, with the same six
            // values.
            curBarcode.CalcBarcode.DestWhAreaId = billData.ScanHead["DestWhAreaId"]?.ToString() ?? "";
            curBarcode.CalcBarcode.DestWhAreaNumber = billData.ScanHead["DestWhAreaNumber"]?.ToString() ?? "";
            curBarcode.CalcBarcode.DestWhAreaName = billData.ScanHead["DestWhAreaName"]?.ToString() ?? "";
            curBarcode.CalcBarcode.DestWhLocId = billData.ScanHead["DestWhLocId"]?.ToString() ?? "";
            curBarcode.CalcBarcode.DestWhLocNumber = billData.ScanHead["DestWhLocNumber"]?.ToString() ?? "";
            curBarcode.CalcBarcode.DestWhLocName = billData.ScanHead["DestWhLocName"]?.ToString() ?? "";
        }
    }
}
