/*
 * Pulls stock transfer bills from an external system into local StkTransfer records with
 * StkTransferEntry lines, by hooking into the stages of the base pull service. An existing local
 * bill is rejected unless it is still in Created status, and new bills default to Created. After
 * mapping, the bill type comes from the subclass's GetBillTypeNumber, and each line's weight,
 * volume and carton count are derived from its material. After saving, the bill is optionally
 * audited, and a failed audit raises an error.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

using SqlSugar;
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.ExceptionServices;
using System.Security.Policy;
using Admin.NET.Core;

using Furion.FriendlyException;

using Microsoft.Extensions.DependencyInjection;

using Newtonsoft.Json;

using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;

namespace Lanvirex.Application.ExternalSystem.K3Cloud.Pull {
    public abstract class K3CloudStkTransferDirectPullService : K3CloudBasePullService<StkTransfer, StkTransferEntry> {

        /// <summary>
        /// Subclasses decide the bill type from a source row; only the first row of each bill is
        /// passed in.
        /// </summary>
        protected abstract string GetBillTypeNumber(Dictionary<string, object> esBillRow);

        /// <summary>
        /// When true, each saved bill is audited right after saving; subclasses can override this
        /// to skip the audit.
        /// </summary>
        protected virtual bool IsAutoAudit { get; set; } = true;

        public K3CloudStkTransferDirectPullService(IServiceScopeFactory scopeFactory, IServiceProvider serviceProvider) : base(scopeFactory, serviceProvider) {
        }

        protected override ILanvirexService<StkTransfer> GetEntityService() {
            return ServiceProvider.GetService<StkTransferService>();
        }

        protected override async Task AfterLocalObjectQuery(ISugarQueryable<StkTransfer> query, StkTransfer localObject) {
            await base.AfterLocalObjectQuery(query, localObject);

            // A null localObject means no matching local bill exists, so new bills pass. An
            // existing bill past Created throws, which aborts processing of that bill.
            if (localObject != null) {
                if (localObject.DocumentStatus != DocumentStatus.Created) {
                    throw Oops.Bah($"单号：{localObject.BillNo} 非创建状态，跳过处理");
                }
            }
        }

        protected override async Task OnLocalObjectDefaultValue(StkTransfer localObject, Dictionary<string, object> esBillFirstRow) {
            await base.OnLocalObjectDefaultValue(localObject, esBillFirstRow);

            localObject.DocumentStatus = DocumentStatus.Created;
        }

        protected override async Task OnLocalObjectMapped(StkTransfer localObject, List<Dictionary<string, object>> esBillRows, bool isAdd) {
            await base.OnLocalObjectMapped(localObject, esBillRows, isAdd);

            // Header fields are taken from the first row, so esBillRows must hold at least one row
            // here.
            var esBillRow = esBillRows[0];

            localObject.BillType = GetBillTypeNumber(esBillRow);
        }

        protected override async Task OnLocalDetailObjectDefaultValue(StkTransferEntry localDetailObject, StkTransfer localObject) {
            await base.OnLocalDetailObjectDefaultValue(localDetailObject, localObject);
        }

        protected override async Task OnLocalDetailObjectMapped(StkTransferEntry localDetailObject, Dictionary<string, object> esBillRow) {
            await base.OnLocalDetailObjectMapped(localDetailObject, esBillRow);

            // The material lookup uses SqlSugar's cache for 10 seconds. A missing material leaves
            // the derived fields unset.
            var material = await Rep.Context.Queryable<BdMaterial>().WithCache(10).FirstAsync(u => u.Id == localDetailObject.MaterialId);
            if (material != null) {

                localDetailObject.GrossWeight = localDetailObject.Qty * material.GrossWeight; // 毛重
                localDetailObject.PackingVolume = localDetailObject.Qty * material.PackingVolume;// 体积
                // For example, Qty 25 with StdPackingQty 0.1 gives 2.5, which rounds up to 3, so a
                // partial carton counts as a whole one.
                localDetailObject.PackingQty = Math.Ceiling(localDetailObject.Qty * material.StdPackingQty);// 箱数
            }
        }

        protected override async Task OnLocalObjectSaved(StkTransfer localObject, List<Dictionary<string, object>> esBillRows) {
            await base.OnLocalObjectSaved(localObject, esBillRows);

            if (IsAutoAudit) {
                // The StkTransferService is cast to IBillService to reach AuditAsync, and only
                // this bill's Id is sent.
                var result = await ((IBillService<StkTransfer>)GetEntityService()).AuditAsync(new IdsInput() {
                    Ids = new() { localObject.Id }
                });

                // Only the first result is checked, which matches the single Id sent; its message
                // becomes the thrown error.
                if (!result.First().IsSuccess) {
                    throw Oops.Bah(result.First().Message);
                }
            }
        }
    }
}
