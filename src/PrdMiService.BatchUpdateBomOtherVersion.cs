/*
 * Replaces the stored PrdMi rows for each requested bill number with rows built from that bill's
 * K3 Cloud query result, deleting and bulk-inserting inside one transaction per number.
 */
using System.Collections.Concurrent;
using Microsoft.AspNetCore.Mvc;
using Lanvirex.Application.Adapter.K3Cloud;
using Lanvirex.Application.ExternalSystem.Dto;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Entity.Prd;
using Lanvirex.Core.Enum;
using SqlSugar;

namespace Lanvirex.Application;

/// <summary>
/// 生产管理服务
/// </summary>
[ApiDescriptionSettings("默认业务分组", Name = "PrdMi", Order = 100)]
public partial class PrdMiService : PrdBaseBillService<PrdMi>
{
    /// <summary>
    /// 批量主动回写物料BOM将下推的结果
    /// </summary>
    /// <returns></returns>
    public async Task BatchUpdateBomByBillAsync(PrdUpdateBomInput input)
    {
        var k3Client = new K3CloudClient(input.DocumentStatus, input.IsIdAsString);
        // Numbers are handled one at a time, and an exception stops the loop, so numbers already
        // handled stay committed.
        foreach (var billNo in input.BillNos)
        {
            var bills = await k3Client.QueryBillByBillNo(new QueryBillParam
            {
                Keyword = input.FormId,
                BillNo = billNo
            });
            using var tran = FsqlClient.CreateContext();
            try
            {
                var tranResult = await FsqlClient.Ado.UseTranAsync(async () =>
                {
                    // Matching on SourceApplyBillNo removes every earlier row for this number
                    // first, so reruns don't duplicate rows.
                    var prdMis = await FsqlClient.Queryable<PrdMi>().Where(a=>a.SourceApplyBillNo == billNo).ToListAsync();
                    await FsqlClient.Deleteable(prdMis).ExecuteCommandAsync();

                    await FsqlClient.Fastest<PrdMi>().PageSize(100).BulkCopyAsync(PrdMis(bills));
                });
                // UseTranAsync reports failure in its result, so the exception is rethrown to
                // reach the rollback below.
                if (!tranResult.IsSuccess)
                    throw tranResult.ErrorException;
                tran.Commit();
            }
            catch
            {
                tran.Tenant.RollbackTran();
                throw;
            }
        }
    }
}
