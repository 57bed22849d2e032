/*
 * Handles PDA outbound stock tasks whose source bill type is QTCKSQ, building on the general
 * stock-task outbound model. QueryBillList and GetBillForBillNo first add warehouse, area and
 * owner filters to the shared repository context. They then join each task with its outbound
 * notice to list or locate approved, unfinished tasks. GetBillForBillNo passes a matching task id
 * to GetBill. GetBill loads the bill through the base class, then records the handling user in a
 * ProjIngredient row and in the task's IngredientUserName.
 */
using Lanvirex.Application.Service.Common.Dto;
using System.Linq.Expressions;
using Admin.NET.Core;
using Furion;
using Mapster;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Application.Pda.LocalBill.Bill.StkTask_StkOutStock;
using Lanvirex.Application.Pda.LocalBill.LocalBillDto;
using Lanvirex.Application.Pda.Scan.LocalBill;
using Lanvirex.Application.Pda.Scan.Proj;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Entity.Proj;
using Lanvirex.Core.Extension;
using SqlSugar;

namespace Lanvirex.Application.Pda.LocalBill.Bill.StkTask_StkOutStock_QTCKSQ
{
    public class PdaLocalBillStkTask_StkOutStock_QTCKSQModel : PdaLocalBillStkTask_StkOutStockModel
    {
        /// <summary>
        /// Identifier string for this bill model.
        /// </summary>
        public override string Key => "StkTask_StkOutStock_QTCKSQ";

        public PdaLocalBillStkTask_StkOutStock_QTCKSQModel(IServiceProvider serviceProvider) : base(serviceProvider)
        {
        }


        public override async Task<SqlSugarPagedList<PdaLookupOutput>> QueryBillList(PdaLocalBillPageInput input)
        {
            // The filters go on the repository context before the query is built so they apply to
            // it. Area filters cover both the source and destination areas of task entries.
            SourceRep.Context
                .AddWarehouseFilter<StkTask>(ServiceProvider, u => u.WarehouseId)
                .AddWhAreaFilter<StkTaskEntry>(ServiceProvider, u => u.SrcWhAreaId)
                .AddWhAreaFilter<StkTaskEntry>(ServiceProvider, u => u.DestWhAreaId)
                .AddOwnerFilter<StkTaskEntry>(ServiceProvider, u => u.OwnerId);
            // The link parameters for the transaction give the allowed source bill types for the
            // list.
            var linkParam = GetLinkParam(input.TranId);
            var results = await SourceRep
                .AsQueryable()
                .LeftJoin<StkOutNotice>((t1, t2) => t1.SrcBillId == t2.Id)
                .LeftJoin<ProjIngredient>((t1, t2, t3) => t1.Id == t3.BillId)
                .LeftJoin<BdDepartment>((t1, t2, t3, t4) => t2.DepartmentId == t4.Id)//部门id
                .Where((t1, t2) => linkParam.SourceBillTypes.Contains(t1.SrcBillType) && (int)t1.DocumentStatus == (int)DocumentStatus.Approved && (int)t1.Status != (int)StkTaskStatus.Finished)
                .Where((t1, t2) => t1.BillNo.Contains(input.Keyword) || t1.SrcBillNo.Contains(input.Keyword) || t2.EsBillNo.Contains(input.Keyword))
                .OrderBy((t1) => t1.CreateTime, OrderByType.Desc)
                .Select((t1, t2, t3, t4) => new
                {
                    Id = t1.Id,
                    BillNo = t1.BillNo,
                    SrcBillNo = t1.SrcBillNo,
                    Date = t1.Date,
                    UserName = t3.UserName,
                    Name = t4.Name,
                    EsBillNo = t2.EsBillNo,
                })
                .ToPagedListAsync(input.Page, input.PageSize);
            // Adapt carries over the paging totals, and Items is then rebuilt in display form.
            var data = results.Adapt<SqlSugarPagedList<PdaLookupOutput>>();
            data.Items = results.Items.Select(r => new PdaLookupOutput
            {
                Key = r.Id.ToString() ?? "",
                Title = r.BillNo + "[" + r.SrcBillNo + "]",
                SubTitle =
                    $"{r.Date:yyyy-MM-dd}\r\nKC8NO: {r.EsBillNo}\r\n部门: {r.Name}\r\n配料人: {r.UserName}"
            }).ToArray();
            return data;
        }

        public override async Task<object> GetBillForBillNo(PdaLocalBillGetBillForBillNoInput input)
        {
            SourceRep.Context
                  .AddWarehouseFilter<StkTask>(ServiceProvider, u => u.WarehouseId)
                  .AddWhAreaFilter<StkTaskEntry>(ServiceProvider, u => u.SrcWhAreaId)
                  .AddWhAreaFilter<StkTaskEntry>(ServiceProvider, u => u.DestWhAreaId)
                  .AddOwnerFilter<StkTaskEntry>(ServiceProvider, u => u.OwnerId);
            var query = SourceRep
                  .AsQueryable()
                  .LeftJoin<StkOutNotice>((t1, t2) => t1.SrcBillId == t2.Id)
                  .Where((t1, t2) => (int)t1.DocumentStatus == (int)DocumentStatus.Approved && (int)t1.Status != (int)StkTaskStatus.Finished)
                  .Where((t1, t2) => t1.BillNo == input.BillNo || t1.SrcBillNo == input.BillNo || t2.EsBillNo == input.BillNo)
                  .IncludeNavCol(false);

            // There is no ordering, so if several tasks match, FirstAsync returns any one of them.
            var data = await query.FirstAsync();
            if (data == null)
                return null;
            // A task from another source bill type is treated the same as no match.
            if (data.SrcBillType != "QTCKSQ")
                return null;
            // Only the task id and the caller's key and transaction are passed on; GetBill parses
            // the id string back to a number.
            return await this.GetBill(new PdaLocalBillLookSelectInput { Key = input.Key, TranId = input.TranId, LookupDataKey = null, LookupKey = null, Id = data.Id.ToString(), DetailIndex = null, IsLocalBill = false });
        }


        public override void Initialization()
        {
            base.Initialization();
            // The inherited scan operations are cleared, so only these three are used, in this
            // order.
            Config.BillParams.ScanBarcodeOperations.Clear();
            Config.BillParams.ScanBarcodeOperations.Add(new ProjPdaScanLocalBillWhAreaOperation(ServiceProvider));
            Config.BillParams.ScanBarcodeOperations.Add(new ProjPdaLocalBillTaskToOutStockBarcodeOperation(ServiceProvider));
            Config.BillParams.ScanBarcodeOperations.Add(new PdaLocalBillScanSourceBillOperation(ServiceProvider));
        }

        public override async Task<object> GetBill(PdaLocalBillLookSelectInput input, bool isException = true)
        {
            var result = await base.GetBill(input, isException);
            // long.Parse throws if Id is not numeric.
            long billId = long.Parse(input.Id);
            var rep = App.GetService<SqlSugarRepository<ProjIngredient>>(ServiceProvider);
            var taskRep = SourceRep.Change<StkTask>().AsQueryable().Where(f => f.Id == billId).First();
            var ingredient = await rep.GetFirstAsync(f => f.BillId == billId);
            // If an ingredient record exists, its user's name is used; otherwise the current
            // user's name is used.
            long userId = ingredient?.UserId ?? CurUserId;
            var SysUser = await SourceRep.Change<SysUser>().AsQueryable().Where(f => f.Id == userId).FirstAsync();
            if (ingredient != null)
            {
                // The name is written only while it is blank, so a name already stored is kept.
                if(taskRep != null && string.IsNullOrWhiteSpace(taskRep.IngredientUserName))
                {
                    taskRep.IngredientUserName = SysUser.RealName;
                    await SourceRep.Change<StkTask>().UpdateAsync(taskRep);
                }
                
                return result;
            }
            // The first GetBill call on a task with no ingredient record creates one for the
            // current user. Later calls then reuse it.
            await rep.InsertAsync(new ProjIngredient()
            {
                BillId = billId,
                UserId = CurUserId,
                UserName = CurUserName
            });
            // SysUser here is the current user, so the task takes their real name if it has none.
            if (taskRep != null && string.IsNullOrWhiteSpace(taskRep.IngredientUserName))
            {
                taskRep.IngredientUserName = SysUser.RealName;
                await SourceRep.Change<StkTask>().UpdateAsync(taskRep);
            }
            return result;
        }
    }
}
