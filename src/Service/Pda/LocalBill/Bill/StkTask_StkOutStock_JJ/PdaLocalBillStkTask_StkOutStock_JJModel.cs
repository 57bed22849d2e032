/*
 * Configures a PDA local bill that turns approved StkTask source bills into a StkOutStock outbound
 * bill, with a header date and a floor selection. Initialization fills the floor column's options
 * from the "Floor" dictionary, and BillDataInitialization stamps today's date on the scan head.
 * Source bills are listed or looked up by number through a join to StkOutNotice. The chosen floor,
 * kept in the scan head properties, filters the displayed total details and, before the base
 * submit runs, the stored scan details; an empty floor leaves all of them. GetBillType resolves
 * the destination bill type from the first scan detail.
 */
using Admin.NET.Core;
using Furion.FriendlyException;
using Furion.Localization;
using Mapster;
using Microsoft.Extensions.DependencyInjection;
using Lanvirex.Application.ErrorCodes;
using Lanvirex.Application.Pda.Base;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Application.Pda.Dto;
using Lanvirex.Application.Pda.LocalBill;
using Lanvirex.Application.Pda.LocalBill.LocalBillDto;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Extension;
using SqlSugar;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Lanvirex.Application.Service.Pda.LocalBill.Bill.StkTask_StkOutStock_JJ
{
    /// <summary>
    /// Binds the base local-bill pipeline to StkTask/StkTaskEntry as source and
    /// StkOutStock/StkOutStockEntry as destination; per-transaction state is read through
    /// GetPdaData by tranId.
    /// </summary>
    public class PdaLocalBillStkTask_StkOutStock_JJModel : PdaLocalBillModel<StkTask, StkOutStock, StkTaskEntry, StkOutStockEntry>
    {
        public override string Key { get; } = "StkTask_StkOutStock_JJ";
        /// <summary>
        /// Single-source bill whose summary details show the material number, batch number and
        /// location id columns.
        /// </summary>
        public override PdaLocalBillModelConfig Config { get; set; } = new()
        {
            BillSchema = new PdaSchema(),
            BillParams = new()
            {
                IsMultiSource = false,
                SummaryDetailShowFields = new()
                {
                    new PdaLocalBillSummaryDetailShowField() { FieldName = "MaterialNumber" },
                    new PdaLocalBillSummaryDetailShowField() { FieldName = "BatchNo" },
                    new PdaLocalBillSummaryDetailShowField() { FieldName = "WhLocId" }
                }
            }
        };

        public PdaLocalBillStkTask_StkOutStock_JJModel(IServiceProvider serviceProvider) : base(serviceProvider)
        {
        }
        public override void Initialization()
        {
            base.Initialization();

            var floor = Rep.Change<SysDictType>().AsQueryable()
                .LeftJoin<SysDictData>((t1, t2) => t1.Id == t2.DictTypeId)
                    .Where((t1, t2) => t1.Code == "Floor")
                        .Select((t1, t2) => new { t2.Label, t2.Value })
                            .ToList();

            // First throws if the schema has no "floor" head column; PdaSchema.DestHead defines
            // one. The options are rebuilt from scratch on each call.
            var column = Config.BillSchema.DestHead.First(r => r.Fieldname == "floor");

            column.Options = new();

            // The blank option lets the user pick no floor, which turns off the floor filter in
            // GetTotalShowDetails and Submit.
            column.Options.Add(new PdaColumnOption("", ""));

            foreach (var item in floor)
            {
                column.Options.Add(new PdaColumnOption(item.Value, item.Label));
            }
        }
        public override void BillDataInitialization(IPdaData pdaData)
        {
            base.BillDataInitialization(pdaData);
            var billData = GetPdaData(pdaData.TranId);
            // Stores today's date with the time zeroed as the head date; RefreshShow follows so
            // the display picks up the value.
            SetScanHeadValue(billData.TranId, "date", DateTime.Now.Date);
            RefreshShow(pdaData.TranId);
        }
        public override Dictionary<string, PdaLocalBillSummaryInfo> GetSummaryDetails(long tranId, string billType)
        {
            var scanDetails = GetPdaData(tranId).ScanDetails;
            // An empty scan list stops summary building with error Pda1022.
            if (scanDetails.Count <= 0)
            {
                throw Oops.Bah(PdaErrorCode.Pda1022);
            }
            var orderBys = new string[] { "SrcBillId", "SrcBillNo", "SrcBillEntryId", "SrcBillEntrySeq", "SrcBillKey", };

            var summaryDetails = new Dictionary<string, PdaLocalBillSummaryInfo>(StringComparer.OrdinalIgnoreCase);

            foreach (var item in scanDetails)
            {
                var detailId = item.DetailId;
                // Each scan detail becomes its own summary entry keyed by its DetailId alone, so
                // rows are never merged; a repeated DetailId makes Dictionary.Add throw, and keys
                // compare case-insensitively.
                var info = new List<string>() { detailId };
                var summaryDetail = item.Adapt<PdaLocalBillScanDetail>();
                // ScanQty and Qty are both set to the scanned quantity of the row.
                summaryDetail.ScanQty = item.Qty;
                summaryDetail.Qty = item.Qty;
                var key = string.Join("|", info);
                summaryDetails.Add(key, new PdaLocalBillSummaryInfo());
                summaryDetails[key].Values = summaryDetail;
            }
            return summaryDetails;
        }
        public override async Task<SqlSugarPagedList<PdaLookupOutput>> QueryBillList(PdaLocalBillPageInput input)
        {
            // Lists approved tasks joined to their outbound notice. For the "StkOutStock_Select"
            // key, a task is kept when either its own or the notice's workshop number equals the
            // user's dept number or org id. On pages other than 1 and 2, only tasks dated today or
            // later are paged, so page 3 skips yesterday's tasks.
            var result = await SourceRep.AsQueryable()
                .LeftJoin<StkOutNotice>((t1, t2) => t1.SrcBillId == t2.Id)
                    .Where((t1, t2) => t1.DocumentStatus == DocumentStatus.Approved)
                        .WhereIF(input.Key == "StkOutStock_Select", (t1, t2) => (t1.Workshop.Number == UserInfo.deptNumber || t1.Workshop.Number == UserInfo.OrgId.ToString())||(t2.Workshop.Number == UserInfo.deptNumber || t2.Workshop.Number == UserInfo.OrgId.ToString()))
                .WhereIF(input.Page != 1 && input.Page != 2, (t1,t2) => t1.Date >= DateTime.Today)
                    .Select((t1, t2) => t1)
                        .ToPagedListAsync(input.Page, input.PageSize);
            var output = result.Adapt<SqlSugarPagedList<PdaLookupOutput>>();
            // Each item shows as "BillNo[SrcBillNo]" with the date as yyyy-MM-dd; a null date
            // gives a null subtitle.
            output.Items = result.Items.Select(r => new PdaLookupOutput()
            {
                Key = r.Id + "",
                Title = $"{r.BillNo}[{r.SrcBillNo}]",
                SubTitle = r.Date?.ToString("yyyy-MM-dd")
            }).ToList();
            return output;
        }
        public override void RefreshShow(long tranId)
        {
            base.RefreshShow(tranId);
            var pdaData = GetPdaData(tranId);
            // One line per source head, such as "T001 - E002", built from SrcBillNo and the
            // EsSrcBillNo property.
            GetPdaShow(tranId).SourceBill = pdaData.SourceHeads.Select(r => $"{r.SrcBillNo} - {r["EsSrcBillNo"]}").ToList();
        }
        public override async Task<object> GetBillForBillNo(PdaLocalBillGetBillForBillNoInput input)
        {
            // The typed number may match the task's bill number or source number, or the notice's
            // EsBillNo or OrderBillNo; the first approved match is taken.
            var billOutput = await SourceRep.AsQueryable()
                .LeftJoin<StkOutNotice>((t1, t2) => t1.SrcBillId == t2.Id)
                    .Where((t1, t2) => t1.DocumentStatus == DocumentStatus.Approved)
                        .Where((t1, t2) => t1.BillNo == input.BillNo || t1.SrcBillNo == input.BillNo || t2.EsBillNo == input.BillNo || t2.OrderBillNo == input.BillNo)
                            .Select((t1, t2) => t1)
                                .IncludeNavCol()
                                    .FirstAsync();

            // No match returns null instead of throwing.
            if (billOutput == null)
            {
                return null;
            }

            // Loads the found task through GetBill as a non-local source bill, by its id as a
            // string.
            var output = await GetBill(new PdaLocalBillLookSelectInput() { Key = input.Key, Id = billOutput.Id + "", TranId = input.TranId, DetailIndex = null, LookupDataKey = null, LookupKey = null, IsLocalBill = false }, true);

            return output;
        }
        protected override async Task<string> GetBillType(long tranId)
        {
            var billData = GetPdaData(tranId);
            // Reads the next bill type from the bill type config for the first scan detail's
            // DestBillType and SrcBillKey where the next entity is StkOutStock; at least one scan
            // detail is needed because ScanDetails[0] is indexed.
            var nextBillType = await Rep.Change<StkBillType>().AsQueryable()
                .LeftJoin<StkBillTypeNextEntry>((t1, t2) => t1.Id == t2.Id)
                    .Where((t1, t2) => t1.Number == billData.ScanDetails[0].DestBillType && t1.EntityName == billData.ScanDetails[0].SrcBillKey && t2.NextEntityName == "StkOutStock")
                        .Select((t1, t2) => t2.NextBillTypeNumber)
                            .FirstAsync();

            // A missing config row yields null or empty and stops with a localized error.
            if (string.IsNullOrEmpty(nextBillType))
            {
                throw Oops.Bah((string)L.Text["没有找到单据类型配置: 源单类型[{0}], 目标单类型[{1}], 源单单据类型[{2}]", billData.ScanHead.DestBillType, "StkOutStock", billData.ScanDetails[0].SrcBillKey]);
            }
            return nextBillType;
        }

        public override List<PdaLocalBillScanDetail> GetTotalShowDetails(long tranId, List<PdaLocalBillScanDetail> scanDetails)
        {
            // Works on a mapped copy, so the filter below hides rows from the total view without
            // removing them from the stored scan details.
            var result = scanDetails.Adapt<List<PdaLocalBillScanDetail>>();

            var pdaData = GetPdaData(tranId);

            if (pdaData.ScanHead.Properties.ContainsKey("floor"))
            {
                if (!string.IsNullOrEmpty("" + pdaData.ScanHead.Properties["floor"]))
                {
                    // Keeps only rows whose floor text equals the head floor, with "" + value
                    // turning null into an empty string; a head floor of "3" drops a detail with
                    // floor "2". ToList snapshots the matches so removing from result does not
                    // break the enumeration.
                    result
                        .Where(detail => ("" + detail.Properties["floor"]) != ("" + pdaData.ScanHead.Properties["floor"]))
                            .ToList()
                                .ForEach(r => { result.Remove(r); });
                }
            }
            return result;
        }
        public override async Task Submit(long tranId, string submitKey, object submitData, bool isRepeat)
        {
            var pdaData = GetPdaData(tranId);

            // Unlike GetTotalShowDetails, this removes non-matching floors from the stored scan
            // details themselves, so base.Submit only sees rows of the chosen floor; an empty
            // floor submits every row.
            if (pdaData.ScanHead.Properties.ContainsKey("floor"))
            {
                if (!string.IsNullOrEmpty("" + pdaData.ScanHead.Properties["floor"]))
                {
                    pdaData.ScanDetails
                        .Where(detail => ("" + detail.Properties["floor"]) != ("" + pdaData.ScanHead.Properties["floor"]))
                            .ToList()
                                .ForEach(r => { pdaData.ScanDetails.Remove(r); });
                }
            }
            await base.Submit(tranId, submitKey, submitData, isRepeat);
        }
        /// <summary>
        /// Screen schema holding the head fields date and floor, the barcode list columns and the
        /// StkTask to StkOutStock link; BillDetail starts null.
        /// </summary>
        public class PdaSchema : IPdaLocalBillSchema
        {
            public List<PdaLocalBillColumn> BillDetail { get; set; }
            /// <summary>
            /// FieldDataKey binds these head fields to ScanHead; the floor select gets its options
            /// in Initialization.
            /// </summary>
            public List<PdaLocalBillColumn> DestHead { get; set; } = new()
            {
                new PdaLocalBillColumn() { Fieldname="date", Caption = L.Text["日期"], Type = "date", Readonly = false, IsShow = true, Lookup = null, FieldDataKey="ScanHead.Date"},
                new PdaLocalBillColumn() { Fieldname="floor", Caption = L.Text["楼层"], Type = "select", Readonly = false, IsShow = true, Lookup = null, FieldDataKey="ScanHead.floor"},
            };
            /// <summary>
            /// Only scanQty is editable and bound to ScanQty, while qty shows the barcode's own
            /// quantity.
            /// </summary>
            public List<PdaLocalBillColumn> Barcode { get; set; } = new()
            {
                new PdaLocalBillColumn(){ Fieldname="id",  Caption = L.Text["条形码内码"], Type = "string",  Readonly = true, IsShow=false, Lookup = null},
                new PdaLocalBillColumn(){ Fieldname="barcode", Caption = L.Text["条形码"],Type = "string",  Readonly = true, IsShow=true, Lookup = null},
                new PdaLocalBillColumn(){ Fieldname="material.Number",  Caption = L.Text["物料代码"],Type = "string",  Readonly = true, IsShow=true, Lookup = null},
                new PdaLocalBillColumn(){ Fieldname="material.Name",  Caption = L.Text["物料名称"],Type = "string",  Readonly = true, IsShow=true, Lookup = null},
                new PdaLocalBillColumn(){ Fieldname="whAreaName", Caption = L.Text["库区名称"],  Type = "string",  Readonly = true, IsShow=true, Lookup = null},
                new PdaLocalBillColumn(){ Fieldname="whLocName", Caption = L.Text["仓位名称"],  Type = "string",  Readonly = true, IsShow=true, Lookup = null},
                new PdaLocalBillColumn(){ Fieldname="scanQty", Caption = L.Text["数量"],  Type = "number",  Readonly = false, IsShow=true, Lookup = null, FieldDataKey="ScanQty"},
                new PdaLocalBillColumn(){ Fieldname="qty", Caption = L.Text["条码数量"],Type = "number",  Readonly = true, IsShow=true, Lookup = null},
            };
            public PdaBillLink BillLink { get; set; } = new PdaBillLink()
            {
                SourceKey = "StkTask",
                SourceTitle = L.Text["任务单"],
                DestKey = "StkOutStock",
                DestTitle = L.Text["出库单"],
                Rob = 1
            };
        }
    }
}
