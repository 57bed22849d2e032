/*
 * Sets up a handheld-terminal local bill that turns a StkOutNotice source bill into a StkOutStock
 * bill, on top of the generic PdaLocalBillModel base. Initialization fills the head "floor" select
 * with entries from the "Floor" dictionary type. BillDataInitialization stamps today's date into
 * the scan head and then refreshes the display. QueryBillList and GetBillForBillNo find notices
 * for the user to pick, and the second one loads its match through GetBill. GetTotalShowDetails
 * trims the summary to the floor chosen in the scan head, and the nested PdaSchema supplies the
 * head columns, barcode columns and source-to-destination link.
 */
using Admin.NET.Core;
using Admin.NET.Core.Service;
using Furion.Localization;
using Magicodes.IE.Core;
using Lanvirex.Application.Pda.Base;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Application.Pda.LocalBill.LocalBillDto;
using Lanvirex.Application.Service.Pda.Bill.Interface.Bill;
using Lanvirex.Application.Service.Pda.Bill.Model;
using Lanvirex.Core.Entity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Lanvirex.Application.Pda.LocalBill.Bill.StkOutNotice_StkOutStock_JJ
{
    public class PdaLocalBillStkOutNotice_StkOutStock_JJModel
        : PdaLocalBillModel<
            StkOutNotice,
            StkOutStock,
            StkOutNoticeEntry,
            StkOutStockEntry
        >
    {
        /// <summary>
        /// Identifier for this bill model.
        /// </summary>
        public override string Key { get; } = "StkOutNotice_StkOutStock_JJ";

        /// <summary>
        /// Each instance builds its own PdaSchema, so the floor options that Initialization writes
        /// into DestHead belong to this model's config.
        /// </summary>
        public override PdaLocalBillModelConfig Config { get; set; } = new()
        {
            BillSchema = new PdaSchema(),
            BillParams = new PdaLocalBillModelParams(),
        };

        public PdaLocalBillStkOutNotice_StkOutStock_JJModel(IServiceProvider serviceProvider)
            : base(serviceProvider)
        { }

        public override void Initialization()
        {
            // The base initialization runs first, and the floor options are filled in after it.
            base.Initialization();

            //初始化列表楼层数据
            var floors = Rep.Change<SysDictType>().AsQueryable()
               .LeftJoin<SysDictData>((t1, t2) => t1.Id == t2.DictTypeId)
               .Where((t1, t2) => t1.Code == "Floor")
               .Select((t1, t2) => new { Label = t2.Label, Value = t2.Value })
               .ToList();

            // First throws if DestHead has no "floor" column, so the "floor" entry in
            // PdaSchema.DestHead must stay.
            var floorCol = Config.BillSchema.DestHead.First(r => r.Fieldname == "floor");
            // The list is replaced rather than appended to, so calling Initialization again does
            // not duplicate options.
            floorCol.Options = new();
            foreach (var floor in floors)
            {
                // The dictionary Value becomes the stored option value and the Label becomes the
                // text the user sees.
                floorCol.Options.Add(new PdaColumnOption(floor.Value, floor.Label));
            }
        }

        public override void BillDataInitialization(IPdaData pdaData)
        {
            base.BillDataInitialization(pdaData);
            // Fetches the transaction state so the head value below is set on the same
            // transaction.
            var data = GetPdaData(pdaData.TranId);

            // DateTime.Now.Date is the local date with the time cut to midnight, so 14:35 on any
            // day is stored as 00:00 of that day.
            SetScanHeadValue(data.TranId, "date", DateTime.Now.Date);

            // Refreshing after the date is set makes the display show the new head value and the
            // source bill list.
            RefreshShow(pdaData.TranId);
        }

        public override async Task<SqlSugarPagedList<PdaLookupOutput>> QueryBillList(PdaLocalBillPageInput input)
        {
            // The keyword filters on BillNo only. Sorting uses input.Field, or Id when it is null,
            // and is descending only when Order equals DescStr; any other value sorts ascending.
            var records = await SourceRep.AsQueryable()
                .WhereIF(!string.IsNullOrEmpty(input.Keyword), t => t.BillNo.Contains(input.Keyword))
                .OrderByPropertyName(input.Field ?? nameof(StkOutNotice.Id), input.Order == input.DescStr ? OrderByType.Desc : OrderByType.Asc)
                .ToPagedListAsync(input.Page, input.PageSize);
            // The paging fields are copied unchanged. Each notice becomes a lookup row keyed by
            // its Id as a string, with a title like "SO001[E123]" built from BillNo and EsBillNo,
            // and a date subtitle that is null when Date is null.
            return new SqlSugarPagedList<PdaLookupOutput>
            {
                Page = records.Page,
                PageSize = records.PageSize,
                Total = records.Total,
                TotalPages = records.TotalPages,
                HasPrevPage = records.HasPrevPage,
                HasNextPage = records.HasNextPage,
                Items = records.Items.Select(r => new PdaLookupOutput
                {
                    Key = r.Id + "",
                    Title = r.BillNo + "[" + r.EsBillNo + "]",
                    SubTitle = r.Date?.ToString("yyyy-MM-dd"),
                }).ToList(),
            };
        }

        public override void RefreshShow(long tranId)
        {
            base.RefreshShow(tranId);
            var data = GetPdaData(tranId);
            // Builds one line per source head, pairing SrcBillNo with the EsSrcBillNo property,
            // for example "SO001 - E123", and replaces the previous list.
            GetPdaShow(tranId).SourceBill = data.SourceHeads.Select(r => $"{r.SrcBillNo} - {r["EsSrcBillNo"]}").ToList();
        }

        public override async Task<object> GetBillForBillNo(PdaLocalBillGetBillForBillNoInput input)
        {
            // A scanned number matches a notice by either BillNo or EsBillNo, and when nothing
            // matches the method returns null without loading anything.
            var bill = await SourceRep.AsQueryable().FirstAsync(r => r.BillNo == input.BillNo || r.EsBillNo == input.BillNo);
            if (bill == null)
                return null;
            // Passes the found Id as a string with IsLocalBill false and no lookup or detail
            // index, so loading goes through GetBill.
            var result = await GetBill(new PdaLocalBillLookSelectInput()
            {
                Key = input.Key,
                Id = bill.Id + "",
                TranId = input.TranId,
                LookupDataKey = null ,
                LookupKey = null ,
                DetailIndex = null,
                IsLocalBill = false
            });
            return result;
        }


        #region 表头明细扫描转换，扫描结果逻辑

        /// <summary>
        /// 获取明细的汇总显示; 因为这里需要增加指定楼层判断，所以这里重载了
        /// </summary>
        /// <param name="tranId"></param>
        /// <param name="scanDetails"></param>
        /// <returns></returns>
        public override List<PdaLocalBillScanDetail> GetTotalShowDetails(long tranId, List<PdaLocalBillScanDetail> scanDetails)
        {
            // Starts from the base summary and then narrows it only when the scan head holds a
            // floor.
            var total = base.GetTotalShowDetails(tranId, scanDetails);
            var data = GetPdaData(tranId);
            // When the head has no "floor" property, or its value is null or empty, the base
            // summary is returned unchanged.
            if (data.ScanHead.Properties.ContainsKey("floor"))
            {
                // With head floor "3F", a detail whose floor is "2F" is removed and one with "3F"
                // is kept. A detail whose floor is null is compared as "" and is also removed.
                if (!string.IsNullOrEmpty(data.ScanHead.Properties["floor"]?.ToString() ?? ""))
                {
                    //获取非指定楼层的数据
                    total.Where(detail => (detail.Properties["floor"]?.ToString() ?? "") != (data.ScanHead.Properties["floor"]?.ToString() ?? "")).ToList().ForEach(r =>
                    {
                        // The Where result is first copied with ToList, so removing from total
                        // does not change the sequence being iterated; removing while enumerating
                        // total directly would throw.
                        total.Remove(r);
                    });
                }
            }
            return total;
        }

        #endregion


        /// <summary>
        /// 单据配置，这里的配置，最终是保存在后端的，也就是参数设置器返回的值一样的
        /// </summary>
        public class PdaSchema : IPdaLocalBillSchema, IPdaSchema
        {
            /// <summary>
            /// 扫描明细
            /// </summary>
            public List<PdaLocalBillColumn> BillDetail { get; set; }

            /// <summary>
            /// 扫描表头
            /// </summary>
            public List<PdaLocalBillColumn> DestHead { get; set; } = new List<PdaLocalBillColumn>()
            {
                new PdaLocalBillColumn()
                {
                    // FieldDataKey binds these head columns to ScanHead.Date and ScanHead.floor.
                    // "floor" is the property key that GetTotalShowDetails reads.
                    Fieldname="date",
                    Caption = L.Text["日期"],
                    Range = null,
                    Type="date",
                    Readonly=false,
                    IsShow = true,
                    Lookup = null,
                    FieldDataKey = "ScanHead.Date",
                },
                new PdaLocalBillColumn()
                {
                    Fieldname="floor",
                    Caption = L.Text["楼层"],
                    Range = null,
                    Type="select",
                    Readonly=false,
                    IsShow = true,
                    Lookup = null,
                    FieldDataKey = "ScanHead.floor",
                }
            };

            /// <summary>
            /// 条形码信息
            /// </summary>
            public List<PdaLocalBillColumn> Barcode { get; set; } = new List<PdaLocalBillColumn>()
            {
                new PdaLocalBillColumn()
                {
                    // Of these barcode columns, scanQty is the only editable one and it binds to
                    // ScanQty. qty shows the barcode's own quantity read-only, and id is hidden.
                    Fieldname="id",
                    Caption = L.Text["条形码内码"],
                    Range = null,
                    Type="string",
                    Readonly=true,
                    IsShow = false,
                    Lookup = null,
                },
                new PdaLocalBillColumn()
                {
                    Fieldname="barcode",
                    Caption = L.Text["条形码"],
                    Range = null,
                    Type="string",
                    Readonly=true,
                    IsShow = true,
                    Lookup = null,
                },
                new PdaLocalBillColumn()
                {
                    Fieldname="material.Number",
                    Caption = L.Text["物料代码"],
                    Range = null,
                    Type="string",
                    Readonly=true,
                    IsShow = true,
                    Lookup = null,
                },
                new PdaLocalBillColumn()
                {
                    Fieldname="material.Name",
                    Caption = L.Text["物料名称"],
                    Range = null,
                    Type="string",
                    Readonly=true,
                    IsShow = true,
                    Lookup = null,
                },
                new PdaLocalBillColumn()
                {
                    Fieldname="whAreaName",
                    Caption = L.Text["库区名称"],
                    Range = null,
                    Type="string",
                    Readonly=true,
                    IsShow = true,
                    Lookup = null,
                },
                new PdaLocalBillColumn()
                {
                    Fieldname="whLocName",
                    Caption = L.Text["仓位名称"],
                    Range = null,
                    Type="string",
                    Readonly=true,
                    IsShow = true,
                    Lookup = null,
                },
                new PdaLocalBillColumn()
                {
                    Fieldname="scanQty",
                    Caption = L.Text["数量"],
                    Range = null,
                    Type="number",
                    Readonly=false,
                    IsShow = true,
                    Lookup = null,
                    FieldDataKey="ScanQty"
                },
                new PdaLocalBillColumn()
                {
                    Fieldname="qty",
                    Caption = L.Text["条码数量"],
                    Range = null,
                    Type="number",
                    Readonly=true,
                    IsShow = true,
                    Lookup = null,
                }
            };

            //指定源单，来源单据单据KEY(不是来源单据的表名)，在单据列表查询需求源单数据
            public PdaBillLink BillLink { get; set; } = new PdaBillLink()
            {
                SourceKey = "StkOutNotice",  //这里需要填写单据标识，而不是表头所在的实体名称
                SourceTitle = L.Text["发货通知单"],
                DestKey = "StkOutStock", //这里需要填写单据标识，而不是表头所在的实体名称
                DestTitle = L.Text["出库单"],
                Rob = 1,
            };
        }
    }
}
