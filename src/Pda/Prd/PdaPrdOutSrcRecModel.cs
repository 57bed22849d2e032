/*
 * Drives a handheld-terminal screen for recording goods received back from an outsourced operation
 * bill. The user picks a bill by scanning its number or through the head lookup, and its entries
 * that still have quantity outstanding are loaded into the per-transaction data object from
 * GetPdaData. Detail fields are then edited one by one through reflection. Submit maps the rows to
 * PrdDispatchSaveOutSrcRecDetailInput and saves them through PrdDispatchService.SaveOutSrcRec.
 * Each successful scan, lookup selection, field edit and submit ends with RefreshShow, so a bill
 * must be selected before Submit or it fails with no rows.
 */
using Admin.NET.Core;
using Furion;
using Furion.FriendlyException;
using Mapster;
using Lanvirex.Application.Pda.Base;
using Lanvirex.Application.Pda.Bill.Interface.Bill;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Application.Service.Pda.Bill.Interface.Bill;
using Lanvirex.Core.Entity;
using System.Reflection;

namespace Lanvirex.Application.Pda.Prd
{
    /// <summary>
    /// pda生产派工外协回收单
    /// </summary>
    public class PdaPrdOutSrcRecModel : PdaModelBillBase<PdaPrdOutSrcRecShow, PdaPrdOutSrcRecData>
    {
        /// <summary>
        /// 键
        /// </summary>
        public override string Key => "PdaPrdOutSrcRecModel";

        /// <summary>
        /// 模型表
        /// </summary>
        public override IPdaSchema BillSchema { get; } = new PdaBillSchema();

        /// <summary>
        /// The provider goes to the base class and is later used as ServiceProvider to resolve
        /// repositories and services through App.GetService.
        /// </summary>
        public PdaPrdOutSrcRecModel(IServiceProvider serviceProvider) : base(serviceProvider)
        {
        }

        /// <summary>
        /// Nothing is prepared here; the bill data stays empty until a bill is scanned or selected.
        /// </summary>
        public override void Initialization()
        {
        }

        /// <summary>
        /// 刷新显示数据
        /// </summary>
        /// <param name="tranId"></param>
        public override void RefreshShow(long tranId)
        {
            PdaPrdOutSrcRecData pdaData = GetPdaData(tranId);
            PdaPrdOutSrcRecShow pdaShow = GetPdaShow(tranId);
            // The head cells are copied into a new dictionary, so later writes to the data's
            // HeadCells reach the show only on the next refresh.
            pdaShow.HeadCells = new Dictionary<string, string>(pdaData.HeadCells);
            // The details list is assigned by reference, so the show and the data share the same
            // row objects.
            pdaShow.Details = pdaData.Details;
            pdaShow.SubmitMessage = pdaData.SubmitMessage;
        }

        public override void BillDataInitialization(IPdaData pdaData)
        {
        }

        /// <summary>
        /// 查找外协单
        /// </summary>
        /// <param name="tranId"></param>
        /// <param name="lookupValue"></param>
        /// <returns></returns>
        private async Task<List<PdaLookupOutput>> LookupQueryOperOut(long tranId, string lookupValue)
        {
            // The query joins bill headers to their operation, entries and PrdMi record. It
            // matches the text as a substring of BillNo, EsBillNo or the order bill number, and
            // keeps only entries whose Qty exceeds RecQualifiedQty. Take and Distinct cap the list
            // at 20 rows.
            List<PdaLookupOutput> rows = new List<PdaLookupOutput>();

            (await App.GetService<SqlSugarRepository<PrdOperOutSrc>>(ServiceProvider).AsQueryable()
                .LeftJoin<EngOper>((t1, t2) => t1.OperId == t2.Id)
                .InnerJoin<PrdOperOutSrcEntry>((t1, t2, t3) => t1.Id == t3.Id)
                .LeftJoin<PrdMi>((t1, t2, t3, t4) => t4.Id == t3.MiId)
                .Where((t1, t2, t3, t4) => (t1.BillNo.Contains(lookupValue) || t1.EsBillNo.Contains(lookupValue) || t4.OrderBillNo.Contains(lookupValue)) && t3.Qty > t3.RecQualifiedQty)
                .Select((t1, t2, t3, t4) => new
                {
                    Id = t1.Id,
                    BillNo = t1.BillNo,
                    EsBillNo = t1.EsBillNo,
                    OrderBillNo = t4.OrderBillNo,
                    CreateTime = t1.CreateTime,
                    Name = t2.Name,
                }).Take(20).Distinct()
                .ToListAsync()).ForEach(r =>
                {
                    // Key carries the bill Id as text, which SelectLookupDataOperOut parses back
                    // with Convert.ToInt64. Title shows "BillNo - [EsBillNo]" and SubTitle shows
                    // the creation date as yyyy-MM-dd with the order number.
                    rows.Add(new PdaLookupOutput
                    {
                        Key = $"{r.Id}",
                        Title = $"{r.BillNo} - [{r.EsBillNo}]",
                        SubTitle = $"{r.CreateTime:yyyy-MM-dd} - [{r.OrderBillNo}]"
                    });
                });

            return rows;
        }

        /// <summary>
        /// 查询外协单数据
        /// </summary>
        /// <param name="tranId"></param>
        /// <param name="valueKey"></param>
        /// <returns></returns>
        /// <exception cref="Oops"></exception>
        private async Task SelectLookupDataOperOut(long tranId, string valueKey)
        {
            // A key that is not numeric text makes Convert.ToInt64 throw before any query runs.
            long id = Convert.ToInt64(valueKey);

            // One row comes back per entry of the chosen bill. Cancelled bills and entries already
            // fully received are filtered out, so such bills produce the not-found error below.
            var rows = await App.GetService<SqlSugarRepository<PrdOperOutSrc>>(ServiceProvider)
                .AsQueryable()
                .LeftJoin<EngOper>((t1, t2) => t1.OperId == t2.Id)
                .LeftJoin<BdSupplier>((t1, t2, t3) => t1.SupplierId == t3.Id)
                .InnerJoin<PrdOperOutSrcEntry>((t1, t2, t3, t4) => t1.Id == t4.Id)
                .LeftJoin<PrdDispatch>((t1, t2, t3, t4, t5) => t4.DispatchId == t5.Id)
                .LeftJoin<BdMaterial>((t1, t2, t3, t4, t5, t6) => t4.MaterialId == t6.Id)
                .LeftJoin<PrdMi>((t1, t2, t3, t4, t5, t6, t7) => t4.MiId == t7.Id)
                .Where((t1, t2, t3, t4, t5, t6, t7) => t1.Id == id && t1.IsCancel == false && t4.Qty > t4.RecQualifiedQty)
                .Select((t1, t2, t3, t4, t5, t6, t7) => new
                {
                    EntryId = t4.EntryId,
                    DispatchBillNo = t4.DispatchBillNo,
                    BillNo = t1.BillNo,
                    OutSrcId = t1.Id,
                    SupplierName = t3.Name,
                    OperName = t2.Name,
                    EsBillNo = t1.EsBillNo,
                    MaterialNumber = t6.Number,
                    MaterialName = t6.Name,
                    Specification = t6.Specification,
                    TotalRealWeight = t4.TotalRealWeight,
                    Qty = t4.Qty, //委外商需归还数量
                    RecQty = t4.RecQty, //实际归还数量
                    Weight = t6.GrossWeight,
                    TotalWeight = t4.TotalWeight,
                }).ToListAsync();

            // An empty result covers a missing Id, a cancelled bill, or a bill whose entries have
            // no outstanding quantity left.
            if (rows.Count <= 0)
            {
                throw Oops.Bah("没有找到外协单");
            }

            PdaPrdOutSrcRecData pdaData = GetPdaData(tranId);
            // Clearing first makes a new selection replace the previous bill's rows instead of
            // appending to them.
            pdaData.Details.Clear();
            foreach (var row in rows)
            {
                // ExecQty and CanQty both start at the outstanding amount Qty minus RecQty. For
                // example, Qty 100 and RecQty 30 give 70 for each, and CanQty later caps edits of
                // ExecQty. A null GrossWeight becomes 0.
                pdaData.Details.Add(new PrdDispatchSaveOutSrcRecDetailExInput
                {
                    OutSrcEntryId = row.EntryId,
                    ExecQty = row.Qty - row.RecQty,
                    Weight = row.Weight ?? 0,
                    TotalWeight = row.TotalWeight,
                    TotalRealWeight = row.TotalRealWeight,
                    BillNo = row.DispatchBillNo,
                    CanQty = row.Qty - row.RecQty,
                    EsBillNo = row.EsBillNo,
                    MaterialNumber = row.MaterialNumber,
                    MaterialName = row.MaterialName,
                    Specification = row.Specification,
                    Qty = row.Qty,
                    OutSrcId = row.OutSrcId,
                });
            }

            // Every row belongs to the same bill, operation and supplier, so the first row
            // supplies the head values. Null names become empty strings.
            pdaData.HeadCells["operOut"] = rows[0].BillNo ?? "";
            pdaData.HeadCells["oper"] = rows[0].OperName ?? "";
            pdaData.HeadCells["supplier"] = rows[0].SupplierName ?? "";
        }

        /// <summary>
        /// 扫描条码
        /// </summary>
        public override async Task ScanBarcode(long tranId, string barcode, bool isRepeat, ExtensionObject ext)
        {
            // A barcode can match either BillNo or EsBillNo. Cancelled status is not checked here,
            // but the selection step below rejects such bills.
            var operOut = await App.GetService<SqlSugarRepository<PrdOperOutSrc>>(ServiceProvider).AsQueryable().FirstAsync(r => r.BillNo == barcode || r.EsBillNo == barcode);
            if (operOut == null)
            {
                throw Oops.Bah($"没有找到外协单号[{barcode}]");
            }

            // The found Id is passed as text so scanning reuses the same loading path as a lookup
            // selection.
            await SelectLookupDataOperOut(tranId, operOut.Id.ToString() ?? "");

            RefreshShow(tranId);
        }

        public override async Task<List<PdaLookupOutput>> LookupQuery(long tranId, string lookupKey, string lookupValue)
        {
            // Only "head.operOut" is answered, matching the LookupKey declared in PdaBillSchema.
            if (lookupKey == "head.operOut")
            {
                return await LookupQueryOperOut(tranId, lookupValue);
            }
            else
            {
                // Any other lookup key throws.
                throw new NotImplementedException();
            }
        }

        public override async Task SelectLookupData(long tranId, string lookupKey, string valueKey)
        {
            if (lookupKey == "head.operOut")
            {
                await SelectLookupDataOperOut(tranId, valueKey);
            }
            else
            {
                throw new NotImplementedException();
            }

            // This refresh is reached only when the selection succeeded; any exception above skips
            // it.
            RefreshShow(tranId);
        }

        /// <summary>
        /// The field key has the form "details[index].property", for example "details[0].execQty".
        /// </summary>
        private async Task SelectFieldDataDetail(long tranId, string fieldKey, string fieldValue)
        {
            // details[0].tareQty
            var fields = fieldKey.Split(".");
            // Keys that do not split into exactly three parts are ignored without error.
            if (fields.Length != 3)
            {
                return;
            }

            // Stripping the brackets turns "[0]" into 0. An index outside the details list makes
            // the indexer below throw.
            int index = Convert.ToInt32(fields[1].Replace("[", "").Replace("]", ""));

            PdaPrdOutSrcRecData pdaData = GetPdaData(tranId);
            var rowData = pdaData.Details[index];

            // The lookup ignores case, so "execQty" finds the ExecQty property.
            var p = typeof(PrdDispatchSaveOutSrcRecDetailExInput).GetProperty($"{fields[2]}",
                BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);

            // 扩展类中的字段及外协分录ID由服务端加载，不允许通过录入修改
            if (p == null || !p.CanWrite
                || p.DeclaringType == typeof(PrdDispatchSaveOutSrcRecDetailExInput)
                || p.Name == nameof(PrdDispatchSaveOutSrcRecDetailExInput.OutSrcEntryId))
            {
                // Only writable properties declared on the base input type, other than
                // OutSrcEntryId, pass this check.
                throw Oops.Bah($"字段[{fields[2]}]不允许修改");
            }

            // Text that cannot be converted to the property's type makes ChangeType throw, leaving
            // the row unchanged.
            var val = Convert.ChangeType(fieldValue, p.PropertyType);

            // The limit is checked before assignment, so a rejected value never reaches the row.
            // For example, with CanQty 70, entering 80 raises the error.
            if (fields[2].Equals("execQty", StringComparison.OrdinalIgnoreCase) && Convert.ToDecimal(val) > rowData.CanQty)
            {
                throw Oops.Bah("数量不能大于可派工数量");
            }
            p.SetValue(rowData, val);

            if (fields[2].Equals("execQty", StringComparison.OrdinalIgnoreCase) && Convert.ToDecimal(val) > rowData.CanQty)
            {
                throw Oops.Bah("数量不能大于可派工数量");
            }
            p.SetValue(rowData, val);

            // Unit weight is recomputed after every edit as TotalRealWeight divided by ExecQty.
            // For example, 140 divided by 70 gives 2. A zero ExecQty yields 0 instead of dividing
            // by zero, and the result replaces the GrossWeight loaded with the bill.
            rowData.Weight = rowData.ExecQty == 0 ? 0 : rowData.TotalRealWeight / rowData.ExecQty;
        }

        public override async Task SelectFieldData(long tranId, string fieldKey, string fieldValue)
        {
            // The first key segment must be exactly "details" (case-sensitive); other prefixes
            // throw.
            if (fieldKey.Split(".")[0].Equals("details"))
            {
                await SelectFieldDataDetail(tranId, fieldKey, fieldValue);
            }
            else
            {
                throw new NotImplementedException();
            }

            RefreshShow(tranId);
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
            // Deleting rows is not supported on this screen.
            throw new NotImplementedException();
        }

        /// <summary>
        /// 提交
        /// </summary>
        /// <param name="tranId"></param>
        /// <param name="submitKey"></param>
        /// <param name="submitData"></param>
        /// <param name="isRepeat"></param>
        /// <returns></returns>
        public override async Task Submit(long tranId, string submitKey, dynamic? submitData, bool isRepeat)
        {
            PdaPrdOutSrcRecData billData = GetPdaData(tranId);
            // This guards against submitting before any bill has been selected.
            if (billData.Details.Count <= 0)
            {
                throw Oops.Bah("没有提交数据");
            }

            // All rows come from one bill, so the first row's OutSrcId identifies it. Mapster
            // copies the extended rows into the base input type, keeping only the members that
            // type has.
            var prd = await App.GetService<PrdDispatchService>(ServiceProvider)
                .SaveOutSrcRec(new PrdDispatchSaveOutSrcRecInput
                {
                    OutSrcId = billData.Details[0].OutSrcId,
                    Details = TypeAdapter.Adapt<List<PrdDispatchSaveOutSrcRecDetailInput>>(billData.Details),
                });

            // If the service returns null, the message shows empty brackets.
            billData.SubmitMessage = $"外协回收单[{prd?.BillNo}]保存成功";

            // The show is refreshed before the cache removal so the success message is copied into
            // it first.
            RefreshShow(tranId);

            DataCacheService.DelBillData(tranId);
        }

        public override Task<object> SubmitReturnData(long tranId, string submitKey, dynamic? submitData, bool isRepeat)
        {
            // Submitting with returned data is not supported here.
            throw new NotImplementedException();
        }

        /// <summary>
        /// 模型表
        /// </summary>
        public class PdaBillSchema : IPdaSchema
        {
            /// <summary>
            /// HeadCells is expression-bodied, so each read builds a new list. The Fieldname values
            /// match the HeadCells keys filled when a bill is selected.
            /// </summary>
            public virtual List<PdaColumn> HeadCells =>
            [
                new PdaColumn
                {
                    // This is the only editable head field; its LookupKey routes to LookupQuery
                    // and SelectLookupData.
                    Fieldname = "operOut",
                    Caption = "外协单",
                    Type = "lookup",
                    Readonly = false,
                    IsShow = true,
                    FieldDataKey = $"head.operOut",
                    Lookup = new PdaLookup
                    {
                        LookupKey = "head.operOut",
                    },
                },
                new PdaColumn
                {
                    Fieldname = "oper",
                    Caption = "工序",
                    Type = "lookup",
                    Readonly = true,
                    IsShow = true,
                    FieldDataKey = $"head.oper",
                },
                new PdaColumn
                {
                    Fieldname = "supplier",
                    Caption = "供应商",
                    Type = "lookup",
                    Readonly = true,
                    IsShow = true,
                    FieldDataKey = $"head.supplier",
                }
            ];
        }

        /// <summary>
        /// 派工单据详细录入类（扩展）
        /// </summary>
        public class PrdDispatchSaveOutSrcRecDetailExInput : PrdDispatchSaveOutSrcRecDetailInput
        {
            /// <summary>
            /// 派工单号
            /// </summary>
            public string BillNo { get; set; }

            /// <summary>
            /// 可派工数量(发送数量 - 已派工数量)
            /// </summary>
            public decimal CanQty { get; set; }

            /// <summary>
            /// 金蝶单号
            /// </summary>
            public string EsBillNo { get; set; }

            /// <summary>
            /// 物料编码
            /// </summary>
            public string MaterialNumber { get; set; }

            /// <summary>
            /// 物料名称
            /// </summary>
            public string MaterialName { get; set; }

            /// <summary>
            /// 物料规格
            /// </summary>
            public string Specification { get; set; }

            /// <summary>
            /// 发送数量
            /// </summary>
            public decimal Qty { get; set; }

            /// <summary>
            /// 委外单ID关联PrdOperOutSrc表（后端忽略使用）
            /// </summary>
            public long OutSrcId { get; set; }
        }
    }
}
