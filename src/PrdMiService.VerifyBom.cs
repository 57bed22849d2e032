/*
 * Reconciles local BOM verification entries for production pick-list bills with the material lines
 * the K3 Cloud PRD_PPBOM form reports. For each bill number in the input, it loads the local
 * verification entries through the production order and material tables, then polls K3 until the
 * stop condition holds or ten reads pass. It then deletes the unverified local entries and adds
 * entries built from the K3 rows, pulling any material missing locally from K3 first. Each
 * verification document is saved through PrdBOMVerificationService, and one bill's work is
 * committed before the next bill starts.
 */
using Lanvirex.Core.Extension;
using Furion;
using Furion.DependencyInjection;
using Furion.DynamicApiController;
using Mapster;
using Microsoft.AspNetCore.Mvc;
using Lanvirex.Application.Adapter.K3Cloud;
using Lanvirex.Application.ExternalSystem.Dto;
using Lanvirex.Application.ExternalSystem.K3Cloud.Pull;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Entity.Prd;
using Lanvirex.Core.Enum;
using SqlSugar;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Yitter.IdGenerator;

namespace Lanvirex.Application;

[ApiDescriptionSettings("默认业务分组", Name = nameof(PrdMi), Order = 100)]
public partial class PrdMiService : PrdBaseBillService<PrdMi>, IDynamicApiController, ITransient
{
    /// <summary>
    /// 校验BOM
    /// </summary>
    public async Task VerifyBom(PrdUpdateBomInput input)
    {
        var client = K3CloudInterface.GetK3CloudClient();

        // The ten-second pause runs once per call, before the first bill is read, so every call
        // takes at least ten seconds.
        await Task.Delay(10000);

        foreach (var ppBomBillNo in input.PPBomBillNo)
        {
            var queryBill = new QueryBillParam
            {
                FormId = "PRD_PPBOM",  // 使用 "PRD_PPBOM" 进行精准查询
                FieldKeys = new List<string>
                {
                    "FBillNo",              // 生产订单号
                    "FMaterialID2.FNumber", // 物料编码
                    "FQty",                 // 标准用量
                    "FMustQty"              // 必须用量
                },
                Filters = new List<QueryFilter>
                {
                    new QueryFilter("FBillNo", QueryType.Equals, ppBomBillNo)
                }
            };

            #region BOM校验 - 使用 InnerJoin + Where
            // Each row pairs one verification entry with its document and material; entries link
            // to their document by sharing its Id. The list is empty when no local verification
            // exists for the bill, and then the later delete and update steps touch nothing.
            var bomEntries = await Rep.Change<PrdMi>().AsQueryable()
                // 第1步: PrdMi INNER JOIN PrdBomVerification ON Id = PrdMiId
                .InnerJoin<PrdBomVerification>((a, b) => a.Id == b.PrdMiId)
                // 第2步: 添加第二层INNER JOIN PrdBomVerificationEntry ON Id = Id
                .InnerJoin<PrdBomVerificationEntry>((a, b, c) => c.Id == b.Id)
                // 第3步: 添加第二层INNER JOIN BdMaterial ON MaterialId = Id
                .InnerJoin<BdMaterial>((a, b, c, d) => d.Id == c.MaterialId)
                // 第4步: Where过滤条件
                .Where((a, b) => a.PpBomBillNo == ppBomBillNo)
                .Select((a, b, c, d) => new
                {
                    b.Id,                   // BOM校验单ID
                    c.EntryId,              // 明细ID
                    c.IsVerified,           // 是否已校验
                    MaterialNumber = d.EsNumber, // 物料编码
                    c.OrderQty,             // 生产数量
                    c.Qty                   // 必须用量
                })
                .ToListAsync();

            // K3方法调用（不在事务中）
            List<Dictionary<string, object>> k3Data = null;
            k3Data = await client.QueryBillData(queryBill);
            // K3 is read up to ten times, 2 seconds apart with no wait after the last read, so
            // about 18 seconds at most; k3Data keeps the last read however the loop ends.
            for (int attempt = 0; attempt < 10; attempt++)
            {
                k3Data = await client.QueryBillData(queryBill);

                // True only when K3 returns as many rows as there are local entries and at least
                // one K3 row has no local entry with the same material number, order quantity and
                // required quantity; e.g. 3 rows against 3 entries with one quantity different
                // ends the loop.
                var hasMismatch = k3Data.Count == bomEntries.Count && !k3Data.All(k3Item =>
                {
                    // The FMaterialID2.FNumber field is read back under this key without the dot;
                    // a null number becomes an empty string.
                    var k3MaterialNumber = k3Item["FMaterialID2FNumber"]?.ToString() ?? "";
                    var k3Qty = Convert.ToDecimal(k3Item["FQty"]);
                    var k3MustQty = Convert.ToDecimal(k3Item["FMustQty"]);

                    return bomEntries.Any(x =>
                        x.MaterialNumber == k3MaterialNumber &&
                        x.OrderQty == k3Qty &&
                        x.Qty == k3MustQty
                    );
                });

                if (hasMismatch) break;

                if (attempt < 9)
                    await Task.Delay(2000);
            }

            // The next step deletes only unverified entries, so verified ones survive and later
            // stop their materials from being added again.
            using var tran = Rep.RootContext.CreateContext(Rep.Context.Ado.IsNoTran());
            // 1. 删除原有的明细  使用SqlSugar的删除方法
            await Rep.Change<PrdBomVerificationEntry>().AsDeleteable().Where(f => bomEntries.Where(s => s.IsVerified == false).Select(x => x.EntryId).Contains(f.EntryId)).ExecuteCommandAsync();

            // 2. 获取BOM工单
            var prdBomVerifications = await Rep.Change<PrdBomVerification>().AsQueryable().IncludesAllFirstLayer().Where(f => bomEntries.Select(s => s.Id).Contains(f.Id)).ToListAsync();
            // The documents are loaded after the delete, so their Entries reflect it.
            foreach (var prdBomVerification in prdBomVerifications)
            {
                foreach (var k3Item in k3Data)
                {
                    var mtrlEsNumber = k3Item["FMaterialID2FNumber"]?.ToString() ?? "";

                    var material = await Rep.Change<BdMaterial>().GetFirstAsync(f => f.EsNumber == mtrlEsNumber);
                    // An unknown material is pulled from K3 and read again; if it is still
                    // missing, this K3 row adds nothing.
                    if (material == null)
                    {
                        await Furion.App.GetRequiredService<K3CloudBdMaterialPullService>().Pull(esNumbers: new List<string> { mtrlEsNumber });
                        material = await Rep.Change<BdMaterial>().GetFirstAsync(f => f.EsNumber == mtrlEsNumber);
                    }

                    // This check keeps one entry per material in each document: a repeated K3
                    // material, or one matching a kept verified entry, is skipped.
                    if (material != null && !prdBomVerification.Entries.Any(z => z.MaterialId == material.Id))
                    {
                        // 3. 根据方法读取的数据创建新的明细
                        var orderQty = Convert.ToDecimal(k3Item["FQty"]);
                        // PerQty is required quantity over order quantity, e.g. FQty 4 and
                        // FMustQty 10 give 2.5; an FQty of 0 gives 0 instead of dividing by zero.
                        var mustQty = Convert.ToDecimal(k3Item["FMustQty"]);

                        // 4. 插入新的明细
                        prdBomVerification.Entries.Add(new PrdBomVerificationEntry
                        {
                            EntryId = YitIdHelper.NextId(),
                            IsVerified = false,
                            Id = prdBomVerification.Id,
                            MaterialId = material.Id,
                            OrderQty = orderQty,      // 根据实际字段映射
                            Qty = mustQty,
                            PerQty = orderQty == 0 ? 0 : (mustQty / orderQty),
                            Status = BOMVerificationStatus.N
                        });
                    }
                }

                // Each document is saved with its Entries list, including the entries added above.
                await Furion.App.GetRequiredService<PrdBOMVerificationService>().UpdateAsync(prdBomVerification);
            }

            // The commit covers this bill's delete and the updates of all its documents.
            tran.Commit();
            #endregion
        }
    }
}
