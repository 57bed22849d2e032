/*
 * Builds stock transfer bills (StkTransfer) on the PDA from stock task bills (StkTask) by
 * specializing the generic local bill model with the two head types and their entry types. The
 * nested schema describes the editable header fields, the barcode grid columns and the
 * task-to-transfer link, and Config adds a list of summary field names. On initialization the
 * header date is set to today and the display is refreshed. Lookups search tasks by page or by
 * number and hand the found Id to the base GetBill. Before submit, a destination area is required,
 * and the destination bill type is read from bill type configuration using the first scanned
 * detail.
 */
using Lanvirex.Application.Bd.Model;
using Admin.NET.Core;
using Admin.NET.Core.Service;
using Furion.DatabaseAccessor;
using Furion.FriendlyException;
using Furion.Localization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Lanvirex.Application.Pda.Base;
using Lanvirex.Application.Pda.Bill;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Application.Pda.Dto;
using Lanvirex.Application.Pda.LocalBill;
using Lanvirex.Application.Pda.LocalBill.LocalBillDto;
using Lanvirex.Application.Service.Pda.Bill.Interface;
using Lanvirex.Application.Service.Pda.Bill.Interface.Bill;
using Lanvirex.Core.Entity;

namespace Lanvirex.Application.Pda.LocalBill.Bill.StkTask_StkTransfer
{
    /// <summary>
    /// Type arguments are, in order, the task head, the transfer head, the task entry and the
    /// transfer entry.
    /// </summary>
    public class PdaLocalBillStkTask_StkTransferModel : PdaLocalBillModel<StkTask, StkTransfer, StkTaskEntry, StkTransferEntry>
    {
        /// <summary>
        /// Key is the source and destination entity names joined by an underscore.
        /// </summary>
        public override string Key { get; } = "StkTask_StkTransfer";
        /// <summary>
        /// SummaryBillFields lists material, unit, batch and expiry fields, source and destination
        /// area and location fields, the source bill references and the auxiliary property id.
        /// </summary>
        public override PdaLocalBillModelConfig Config { get; set; } = new()
        {
            BillSchema = new PdaSchema(),
            BillParams = new PdaLocalBillModelParams
            {
                SummaryBillFields = new()
                {
                    new() { FieldName = "MaterialId" },
                    new() { FieldName = "MaterialNumber" },
                    new() { FieldName = "MaterialName" },
                    new() { FieldName = "UnitId" },
                    new() { FieldName = "UnitNumber" },
                    new() { FieldName = "UnitName" },
                    new() { FieldName = "BatchNo" },
                    new() { FieldName = "ProduceDate" },
                    new() { FieldName = "ExpPeriod" },
                    new() { FieldName = "ExpUnit" },
                    new() { FieldName = "ExpiryDate" },
                    new() { FieldName = "SrcWhAreaId" },
                    new() { FieldName = "SrcWhAreaNumber" },
                    new() { FieldName = "SrcWhAreaName" },
                    new() { FieldName = "SrcWhLocId" },
                    new() { FieldName = "SrcWhLocNumber" },
                    new() { FieldName = "SrcWhLocName" },
                    new() { FieldName = "DestWhAreaId" },
                    new() { FieldName = "DestWhAreaNumber" },
                    new() { FieldName = "DestWhAreaName" },
                    new() { FieldName = "DestWhLocId" },
                    new() { FieldName = "DestWhLocNumber" },
                    new() { FieldName = "DestWhLocName" },
                    new() { FieldName = "SrcBillId" },
                    new() { FieldName = "SourceBillEntryId" },
                    new() { FieldName = "SrcBillKey" },
                    new() { FieldName = "AuxPropValueId" },
                }
            }
        };

        /// <summary>
        /// The service provider goes straight to the base model.
        /// </summary>
        public PdaLocalBillStkTask_StkTransferModel(IServiceProvider serviceProvider) : base(serviceProvider)
        {
        }

        /// <summary>
        /// Base initialization runs first so that GetPdaData returns this transaction's data. The
        /// header key "date" matches the schema's date column, and RefreshShow runs last so the
        /// display shows the new value.
        /// </summary>
        public override void BillDataInitialization(IPdaData pdaData)
        {
            base.BillDataInitialization(pdaData);

            var billData = GetPdaData(pdaData.TranId);

            // DateTime.Now.Date drops the time, so a bill opened at 14:30 stores midnight of that
            // day.
            SetScanHeadValue(billData.TranId, "date", DateTime.Now.Date);

            RefreshShow(pdaData.TranId);
        }

        /// <summary>
        /// 查询单据列表
        /// </summary>
        public override async Task<SqlSugarPagedList<PdaLookupOutput>> QueryBillList(PdaLocalBillPageInput input)
        {
            // No filter is applied, so every task row can appear, paged by input.Page and
            // input.PageSize.
            var result = await SourceRep.AsQueryable().ToPagedListAsync(input.Page, input.PageSize);

            // The paging figures are copied as they are. Only the items are projected: Key is the
            // Id as a string, Title is BillNo with SrcBillNo in brackets (for example "T001[S9]"),
            // and SubTitle is null when Date is null.
            return new SqlSugarPagedList<PdaLookupOutput>()
            {
                Items = result.Items.Select(r => new PdaLookupOutput()
                {
                    Key = r.Id + "",
                    Title = r.BillNo + "[" + r.SrcBillNo + "]",
                    SubTitle = r.Date?.ToString("yyyy-MM-dd"),
                }).ToList(),
                Page = result.Page,
                PageSize = result.PageSize,
                Total = result.Total,
                TotalPages = result.TotalPages,
                HasPrevPage = result.HasPrevPage,
                HasNextPage = result.HasNextPage,
            };
        }

        /// <summary>
        /// The base refresh runs before the source bill lines are rebuilt.
        /// </summary>
        public override void RefreshShow(long tranId)
        {
            base.RefreshShow(tranId);

            var billData = GetPdaData(tranId);

            // 刷新
            var billShow = GetPdaShow(tranId);
            // There is one display line per source head, formed as "SrcBillNo - EsSrcBillNo", with
            // the second part read through the head's indexer.
            billShow.SourceBill = billData.SourceHeads.Select(r => $"{r.SrcBillNo} - {r["EsSrcBillNo"]}").ToList();
        }

        /// <summary>
        /// 通过单据编号获取对应的单据
        /// </summary>
        public override async Task<object> GetBillForBillNo(PdaLocalBillGetBillForBillNoInput input)
        {
            // The entered text is compared with three columns: BillNo, SrcBillKey and SrcBillNo.
            // If more than one row matches, FirstAsync returns a single one of them.
            var sourceOne = await SourceRep.AsQueryable().FirstAsync(r => r.BillNo == input.BillNo || r.SrcBillKey == input.BillNo || r.SrcBillNo == input.BillNo);

            // When nothing matches, null goes back to the caller and no bill is loaded.
            if (sourceOne == null) return null;

            // Only the Id of the found task is passed on, as a string, with IsLocalBill false and
            // the lookup keys and detail index left null.
            return await GetBill(new PdaLocalBillLookSelectInput()
            {
                Key = input.Key,
                TranId = input.TranId,
                LookupDataKey = null,
                LookupKey = null,
                Id = sourceOne.Id + "",
                DetailIndex = null,
                IsLocalBill = false
            }, true);
        }

        /// <summary>
        /// ScanDetails must hold at least one entry, because only ScanDetails[0].DestBillType is
        /// read. The query finds the StkBillType with that number for entity StkTask, joins its
        /// next-entry rows on Id, keeps the row whose next entity is StkTransfer, and returns
        /// NextBillTypeNumber.
        /// </summary>
        protected override async Task<string> GetBillType(long tranId)
        {
            var billData = GetPdaData(tranId);

            var destBillTypeId = await Rep.Change<StkBillType>().AsQueryable()
                .LeftJoin<StkBillTypeNextEntry>((t1, t2) => t1.Id == t2.Id)
                .Where((t1, t2) => t1.Number == billData.ScanDetails[0].DestBillType && t1.EntityName == nameof(StkTask) && t2.NextEntityName == nameof(StkTransfer))
                .Select((t1, t2) => t2.NextBillTypeNumber).FirstAsync();

            // A null or empty result means no configuration was found, and a localized error is
            // raised instead of returning a blank type.
            if (string.IsNullOrEmpty(destBillTypeId))
            {
                throw Oops.Bah(L.Text["没有找到单据类型配置: 源单类型[{0}], 目标单类型[{1}], 源单单据类型[{2}]", nameof(StkTask), nameof(StkTransfer),
                     billData.ScanDetails[0].SrcBillKey]);
            }

            return destBillTypeId;
        }

        /// <summary>
        /// Base checks run before the destination area check.
        /// </summary>
        protected override void VerifySubmit(long tranId)
        {
            base.VerifySubmit(tranId);

            var billData = GetPdaData(tranId);

            // A missing DestWhAreaId and an empty one are both rejected. The destWhAreaLoc lookup
            // in the schema is what maps DestWhAreaId into the header.
            if (string.IsNullOrEmpty(billData.ScanHead["DestWhAreaId"]?.ToString() ?? ""))
            {
                throw Oops.Bah(L.Text["请先选择目标库区"]);
            }
        }

        /// <summary>
        /// BillDetail has no initializer and starts as null, while the other three members are
        /// filled in when the schema is constructed.
        /// </summary>
        public class PdaSchema : IPdaLocalBillSchema
        {
            public List<PdaLocalBillColumn> BillDetail { get; set; }

            /// <summary>
            /// Captions come from L.Text when the schema object is built. Each lookup mapping pairs
            /// a header field with a property of the picked record; for example, DestWhAreaId takes
            /// BdWhAreaLoc.WhAreaId. The note field is the only header column marked IsRequired.
            /// </summary>
            public List<PdaLocalBillColumn> DestHead { get; set; } = new()
            {
                new PdaLocalBillColumn { Fieldname = "date", Caption = L.Text["日期"], Type = "date", Readonly = false, IsShow = true, Lookup = null, FieldDataKey = "ScanHead.Date" },
                new PdaLocalBillColumn { Fieldname = "destWhAreaLoc", Caption = L.Text["调入库区库位"], Type = "lookup", Readonly = false, IsShow = true,
                    Lookup = new PdaLocalBillLookup
                    {
                        LookupKey = nameof(BdWhAreaLocModel),
                        LookupDataKey = "ScanHead.DestWhAreaLoc",
                        LookupMappings = new()
                        {
                            new("DestWhAreaId", nameof(BdWhAreaLoc.WhAreaId)),
                            new("DestWhAreaNumber", nameof(BdWhAreaLoc.WhAreaNumber)),
                            new("DestWhAreaName", nameof(BdWhAreaLoc.WhAreaName)),
                            new("DestWhLocId", nameof(BdWhAreaLoc.WhLocId)),
                            new("DestWhLocNumber", nameof(BdWhAreaLoc.WhLocNumber)),
                            new("DestWhLocName", nameof(BdWhAreaLoc.WhLocName)),
                            new("DestWhAreaLoc", nameof(BdWhAreaLoc.WhAreaLoc))
                        }
                    }
                },
                new PdaLocalBillColumn { Fieldname = "departmentName", Caption = L.Text["部门"], Type = "lookup", Readonly = false, IsShow = true,
                    Lookup = new PdaLocalBillLookup
                    {
                        LookupKey = nameof(BdDepartmentModel),
                        LookupDataKey = "ScanHead.Department",
                        LookupMappings = new()
                        {
                            new("DepartmentId", nameof(BdDepartment.Id)),
                            new("DepartmentNumber", nameof(BdDepartment.Number)),
                            new("DepartmentName", nameof(BdDepartment.Name))
                        }
                    }
                },
                new PdaLocalBillColumn { Fieldname = "note", Caption = L.Text["备注"], Type = "string", Readonly = false, IsShow = true, Lookup = null, FieldDataKey = "ScanHead.Note", IsRequired = true },
            };

            /// <summary>
            /// Only scanQty is editable, and it is bound to ScanQty. The id column is hidden, and
            /// qty shows the barcode's own quantity next to the scanned one.
            /// </summary>
            public List<PdaLocalBillColumn> Barcode { get; set; } = new()
            {
                new PdaLocalBillColumn { Fieldname = "id", Caption = L.Text["条形码内码"], Type = "string", Readonly = true, IsShow = false, Lookup = null },
                new PdaLocalBillColumn { Fieldname = "barcode", Caption = L.Text["条形码"], Type = "string", Readonly = true, IsShow = true, Lookup = null },
                new PdaLocalBillColumn { Fieldname = "material.Number", Caption = L.Text["物料代码"], Type = "string", Readonly = true, IsShow = true, Lookup = null },
                new PdaLocalBillColumn { Fieldname = "material.Name", Caption = L.Text["物料名称"], Type = "string", Readonly = true, IsShow = true, Lookup = null },
                new PdaLocalBillColumn { Fieldname = "whAreaName", Caption = L.Text["库区名称"], Type = "string", Readonly = true, IsShow = true, Lookup = null },
                new PdaLocalBillColumn { Fieldname = "whLocName", Caption = L.Text["仓位名称"], Type = "string", Readonly = true, IsShow = true, Lookup = null },
                new PdaLocalBillColumn { Fieldname = "scanQty", Caption = L.Text["数量"], Type = "number", Readonly = false, IsShow = true, Lookup = null, FieldDataKey = "ScanQty" },
                new PdaLocalBillColumn { Fieldname = "qty", Caption = L.Text["条码数量"], Type = "number", Readonly = true, IsShow = true, Lookup = null },
            };

            /// <summary>
            /// The link names StkTask as the source and StkTransfer as the destination, with
            /// localized titles for each.
            /// </summary>
            public PdaBillLink BillLink { get; set; } = new()
            {
                SourceKey = nameof(StkTask),
                SourceTitle = L.Text["任务单"],
                DestKey = nameof(StkTransfer),
                DestTitle = L.Text["调拨单"],
                Rob = 1
            };
        }
    }
}
