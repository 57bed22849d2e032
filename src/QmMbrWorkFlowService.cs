/*
 * Handles the review workflow of MRB bills: after each add or update, placeholder report rows are
 * rebuilt for department groups that no listed judge belongs to, and JudgeAsync records one
 * verdict row per reviewer. Verdicts from users in the judge list move the bill to ToBeConfirmed
 * once every listed judge has one; a user in the final judge list can then approve, which writes
 * the result to the linked inspection report, the matching receive entries and their barcodes.
 * Un-audit cancels the current user's own verdict rows after the OnBeforeUnAudit checks and rolls
 * the status back. Reads also shape their output: paging picks a query type from the user's QC
 * flag, and detail reads flatten judge names and drop placeholder rows. The writes in JudgeAsync
 * and UnAuditAction run inside a unit of work that commits only after every step has succeeded.
 */
using Yitter.IdGenerator;
using OnceMi.AspNetCore.OSS;
using Lanvirex.Core.Extension;
namespace Lanvirex.Application;

/// <summary>
/// MRB申请单服务
/// </summary>
[ApiDescriptionSettings("默认业务分组", Name = "QmMbrWorkFlow", Order = 100)]
public class QmMbrWorkFlowService : StkBaseBillService<QmMrbWorkFlow, QmMbrWorkFlowInput, Dictionary<string, object?>>,
    IDynamicApiController, ITransient
{
    private readonly OSSProviderOptions _OSSProviderOptions;
    /// <summary>
    /// Supplies the current user's id, which every judge and un-audit check compares against the
    /// bill's judge lists and report rows.
    /// </summary>
    private readonly UserManager _userManager;

    //部门的优先级，越靠前的优先级越高依次为车间、仓储、质量、采购、 研发部、生产部
    private readonly List<List<string>> DepartmentList = new()
    {
        new List<string>()
        {
            "10006000-100", //车间
        },
        new List<string>()
        {
            "10007999-100", //仓储
            "10007000-100",
        },
        new List<string>()
        {
            "10008200-100", //质量
            "10008000-100"
        },
        new List<string>()
        {
            "10004000-100", //采购
            "10004100-100"
        },
        new List<string>()
        {
            "10005100-100", //研发部
            "10005000-100"
        },
        new List<string>()
        {
            "10003000-100", //生产部
        }
    };

    /// <summary>
    /// Only the user manager is stored here; the repository and service provider go to the base
    /// bill service.
    /// </summary>
    public QmMbrWorkFlowService(IServiceProvider serviceProvider,
        SqlSugarRepository<QmMrbWorkFlow> rep, UserManager userManager) :
        base(serviceProvider, rep)
    {
        _userManager = userManager;
    }

    public override async Task<SqlSugarPagedList<Dictionary<string, object?>>> PageAsync(
        QmMbrWorkFlowInput input)
    {
        // The QC flag is read first so the query type can be set on the rebuilt input.
        var isQcDepartment = await IsQcDepartment();

        // A new input is built, so only the search key, select keys and paging fields are carried
        // over; QueryType becomes 0 for QC department users and 1 for everyone else.
        return await base.PageAsync(new QmMbrWorkFlowInput()
        {
            SearchKey = input.SearchKey,
            SelectKeyList = input.SelectKeyList,
            Page = input.Page,
            PageSize = input.PageSize,
            QueryType = isQcDepartment ? 0 : 1
        });
    }

    /// <summary>
    /// Rebuilds the placeholder report rows so that Seq matches the position of each group in
    /// DepartmentList plus one, which is the same Seq that JudgeAsync gives a real verdict from
    /// that group.
    /// </summary>
    private void AddDefaultDepartment(QmMrbWorkFlow entity)
    {
        // Placeholder rows are the ones with no JudgeUserId; they are deleted first so repeated
        // updates do not pile up duplicates, while real verdict rows are kept.
        Rep.Change<QmMrbWorkFlowReportEntry>().AsDeleteable()
            .Where(f => f.Id == entity.Id && f.JudgeUserId == null).ExecuteCommand();
        // Department ids of the employees bound to the judge users in the entity's in-memory judge
        // entry list.
        var judgeDepIds = Rep.Change<BdEmployee>().AsQueryable()
            .Where(u => entity.QmMrbWorkFlowJudgeUserEntry.Select(x => x.JudgeUserId).Contains(u.BindUserId))
            .Select(s => s.DepartmentId).ToList();
        var seq = 0;
        // Seq is increased for every group, whether a row is inserted or not. Example: if the only
        // judge sits in the 仓储 group, rows are inserted with Seq 1, 3, 4, 5 and 6, and slot 2 is
        // left for that judge's verdict.
        foreach (var deps in DepartmentList)
        {
            // Each group must resolve to at least one department row, because the first match
            // supplies the placeholder's DepartmentId.
            var depIdList = Rep.Change<BdDepartment>().AsQueryable().Where(f => deps.Contains(f.Number))
                .Select(f => (long?)f.Id).ToList();
            if (!judgeDepIds.Any(id => depIdList.Contains(id)))
            {
                var e = new QmMrbWorkFlowReportEntry()
                {
                    Id = entity.Id,
                    EntryId = YitIdHelper.NextId(),
                    DepartmentId = depIdList[0],
                    IsFinal = false,
                    Seq = ++seq
                };
                Rep.Change<QmMrbWorkFlowReportEntry>().Insert(e);
            }
            else
            {
                seq++;
                continue;
            }
        }

        // Flat list of every department number found in any priority group.
        var depNumberList = DepartmentList.SelectMany(x => x).ToList();
        // Despite its name, this holds the department numbers of the judges themselves.
        var noJudgeDepartment = Rep.Change<BdDepartment>().AsQueryable().Where(f => judgeDepIds.Contains(f.Id))
            .Select(x => x.Number).ToList();
        // An extra row is added when no judge's department falls outside the priority groups,
        // which includes the case of no judges at all; it takes Seq 7 after the six groups.
        if (!noJudgeDepartment.Any(f => !depNumberList.Contains(f)))
        {
            // Takes the first department whose number is in no group; when none exists,
            // DepartmentId is left null.
            var dep = Rep.Change<BdDepartment>().GetFirst(f => !depNumberList.Contains(f.Number));
            var add = new QmMrbWorkFlowReportEntry()
            {
                Id = entity.Id,
                EntryId = YitIdHelper.NextId(),
                DepartmentId = dep?.Id,
                IsFinal = false,
                Seq = ++seq
            };
            Rep.Change<QmMrbWorkFlowReportEntry>().Insert(add);
        }
    }

    /// <summary>
    /// Placeholders are built after the insert so that entity.Id already refers to the saved bill.
    /// </summary>
    protected override void OnAfterAdd(QmMrbWorkFlow entity)
    {
        AddDefaultDepartment(entity);
        base.OnAfterAdd(entity);
    }

    protected override void OnBeforeUpdate(QmMrbWorkFlow entity)
    {
        base.OnBeforeUpdate(entity);
    }

    protected override void OnAfterUpdate(QmMrbWorkFlow entity)
    {
        // Runs again after each update, so any change to the judge list reshapes the placeholder
        // rows.
        AddDefaultDepartment(entity);
        base.OnAfterUpdate(entity);
    }

    protected override void OnBeforeAudit(QmMrbWorkFlow entity)
    {
        base.OnBeforeAudit(entity);
    }

    /// <summary>
    /// Reloads the bill so the checks use the stored JudgeStatus and report id rather than the
    /// values passed in.
    /// </summary>
    protected override void OnBeforeUnAudit(QmMrbWorkFlow entity)
    {
        var billObj = Rep.GetById(entity.Id);

        var isFinalJudge = Rep.Change<QmMrbWorkFlowFinalJudgeUserEntry>()
            .IsAny(f => f.Id == billObj.Id && f.JudgeUserId == _userManager.UserId);
        // A user who is not in the final judge list cannot un-audit once the bill is Approved.
        if (!isFinalJudge)
        {
            if (billObj.JudgeStatus == JudgeStatus.Approved)
            {
                throw Oops.Bah("单据已完成最终审核，不允许反审核");
            }
        }

        // A final judge needs the linked inspection report to exist and to be not yet approved,
        // because final approval wrote its MRB result into that report.
        if (isFinalJudge)
        {
            var report = Rep.Change<QmInspectionReport>().GetById(billObj.QmInspectReportId);
            if (report == null)
            {
                throw Oops.Bah("未找到关联质检报告，不允许反审核");
            }

            if (report.DocumentStatus == DocumentStatus.Approved)
            {
                throw Oops.Bah("质检报告已经审核，不允许反审核");
            }
        }
    }


    /// <summary>
    /// The per-id un-audit work is done by UnAuditAction through ExecActions, which produces one
    /// ExecResult for each id.
    /// </summary>
    public override Task<List<ExecResult>> UnAuditAsync(IdsInput input)
    {
        base.UnAuditAsync(input);
        return Task.FromResult(ExecActions(input.Ids, UnAuditAction));
    }

    protected override void OnAfterAudit(QmMrbWorkFlow entity)
    {
        base.OnAfterAudit(entity);
    }

    /// <summary>
    /// 非最终审核：更新对应的MRB报告单的中的指定评审人的评审结果和状态，
    /// 最终审核：1、处理未审核的中的指定评审人  2、更新对应的MRB报告单的中的指定评审人的评审结果和MRB结果 3、更新质量检验报告状态的MRB结果
    /// 4、条码使用标识为不合格   
    /// </summary>
    /// <param name="input"></param>
    /// <exception cref="Exception"></exception>
    [HttpPost("judge")]
    public async Task JudgeAsync([FromBody] QmMbrWorkFlowJudgeInput input)
    {
        //先查询员工

        var user = await Rep.Change<BdEmployee>().GetFirstAsync(u =>
            u.BindUserId == _userManager.UserId);
        if (user == null)
        {
            throw Oops.Bah("当前用户未绑定员工");
        }

        // All bills in the request share this unit of work; any exception thrown in the loop
        // leaves it uncommitted.
        using var unitOfWork = Rep.RootContext.CreateContext(Rep.Context.Ado.IsNoTran());
        foreach (var id in input.Ids)
        {
            var billObj = await Rep.GetByIdAsync(id) ?? throw Oops.Bah("单据不存在");
            // A bill with no JudgeStatus counts as not approved because GetValueOrDefault is used.
            if (billObj.JudgeStatus.GetValueOrDefault() == JudgeStatus.Approved)
            {
                throw Oops.Bah("单据已完成审核");
            }

            //非最终审核者
            var isFinalJudgeUser = await Rep.Change<QmMrbWorkFlowJudgeUserEntry>().IsAnyAsync(f =>
                f.Id == billObj.Id && f.JudgeUserId == _userManager.UserId);

            //已有审核记录数
            var thisUserCount = await Rep.Change<QmMrbWorkFlowReportEntry>()
                .AsQueryable()
                .Where(f =>
                    f.Id == billObj.Id)
                .Select(x => x.JudgeUserId)
                .CountAsync();
            var thisUser = await Rep.Change<SysUser>().GetByIdAsync(_userManager.UserId);
            // Cancelled rows are excluded, so a user whose earlier verdict was un-audited may
            // judge again.
            var entry = await Rep.Change<QmMrbWorkFlowReportEntry>().AsQueryable()
                .Where(f =>
                    f.Id == billObj.Id && f.IsCancel == false)
                .ToListAsync();
            var judgeUserIds = entry.Select(x => x.JudgeUserId).ToList();
            if (entry.Any(a => a.JudgeUserId == thisUser.Id))
            {
                throw Oops.Bah("当前用户已审核，不允许重复审核");
            }

            var judgeDep = await Rep.Change<BdEmployee>()
                .AsQueryable()
                .Includes(i => i.Department)
                .Where(f => f.BindUserId == thisUser.Id)
                .FirstAsync();
            //部门优先级
            var dep = thisUserCount;
            if (judgeDep != null)
            {
                // FindIndex returns the group position, or -1 when the department is in no group,
                // which gives Seq 0. Example: a user in the 质量 group gets index 2 and Seq 3.
                dep = DepartmentList.FindIndex(f => f.Contains(judgeDep.Department?.Number));
            }

            //添加审核记录
            var add = new QmMrbWorkFlowReportEntry()
            {
                Id = billObj.Id,
                IsFinal = !isFinalJudgeUser,
                JudgeUserId = _userManager.UserId,
                JudgeResult = input.Result,
                JudgeTime = DateTime.Now,
                Memo = input.Comment,
                Signature = thisUser.Signature,
                Seq = dep + 1,
                DepartmentId = user.DepartmentId
            };
            // The new row is inserted before the re-query below, so the completion checks include
            // the current verdict.
            await Rep.Change<QmMrbWorkFlowReportEntry>().InsertAsync(add);
            //如果审核的是非最终审核报告 更新状态
            var result = await Rep.Change<QmMrbWorkFlowReportEntry>()
                .AsQueryable()
                .Where(f =>
                    f.Id == billObj.Id && f.IsCancel == false)
                .ToListAsync();

            // The list can contain null ids from placeholder rows; those never match a judge and
            // do not affect the checks.
            judgeUserIds = result.Select(x => x.JudgeUserId).ToList();
            if (isFinalJudgeUser)
            {
                if (judgeUserIds.Count > 0)
                {
                    //判断裁决人是否全部审批完成 
                    var users = judgeUserIds.Distinct().ToList();
                    var checkResult = await Rep.Change<QmMrbWorkFlowJudgeUserEntry>()
                        .AsQueryable()
                        .Where(x => x.Id == billObj.Id)
                        .Select(x => x.JudgeUserId)
                        .ToListAsync();
                    // Every listed judge must have a live verdict row. All on an empty list is
                    // true, so a bill with no listed judges moves to ToBeConfirmed at the first
                    // verdict.
                    if (checkResult.All(a => users.Contains(a.GetValueOrDefault())))
                    {
                        await Rep.Change<QmMrbWorkFlow>().AsUpdateable()
                            .SetColumns(f => f.JudgeStatus == JudgeStatus.ToBeConfirmed).Where(f => f.Id == billObj.Id)
                            .ExecuteCommandAsync();
                    }
                }
            }
            else
            {
                // A user who is in neither judge list is rejected here.
                var isFinalJudge = await Rep.Change<QmMrbWorkFlowFinalJudgeUserEntry>()
                    .IsAnyAsync(f => f.Id == billObj.Id && f.JudgeUserId == _userManager.UserId);
                if (!isFinalJudge)
                {
                    throw Oops.Bah("当前用户不处于审批流裁决人列表");
                }

                var userIds = judgeUserIds.Distinct().ToList();

                //如果最终裁决人审批之前 有裁决人没有审批成功则不允许最终审批 
                var checkResult = await Rep.Change<QmMrbWorkFlowJudgeUserEntry>()
                    .AsQueryable()
                    .Where(x => x.Id == billObj.Id)
                    .Select(x => x.JudgeUserId)
                    .ToListAsync();
                // Final approval is blocked while any listed judge lacks a live verdict, and the
                // error names those judges by their real names.
                if (!checkResult.All(a => userIds.Contains(a.GetValueOrDefault())))
                {
                    var notJudge = await Rep.Change<QmMrbWorkFlowJudgeUserEntry>()
                        .AsQueryable()
                        .IncludesAllFirstLayer()
                        .Where(x => x.Id == billObj.Id && !userIds.Contains(x.JudgeUserId)).ToListAsync();
                    throw Oops.Bah(
                        $"裁决人 [{string.Join(',', notJudge.Select(x => x.JudgeUser.RealName))}] 未审批完，不允许最终审批");
                }

                // The status becomes Approved within the same unit of work, so a failure in the
                // receive or barcode update below means nothing is committed.
                await Rep.Change<QmMrbWorkFlow>().AsUpdateable()
                    .SetColumns(f => f.JudgeStatus == JudgeStatus.Approved).Where(f => f.Id == billObj.Id)
                    .ExecuteCommandAsync();
                // The update is only set up here; it is filtered to the bill's inspection report
                // and executed inside UpdateReceiveBillEntry.
                var updateQuery = Rep.Change<QmInspectionReport>().AsUpdateable()
                    .Where(f => f.Id == billObj.QmInspectReportId);
                //查出相关质检报告单
                var report = await Rep.Change<QmInspectionReport>().GetByIdAsync(billObj.QmInspectReportId);

                report = report ?? throw Oops.Bah("关联质量报告单不存在");

                //处理MRB判定和以及条码是否生效
                await UpdateReceiveBillEntry(report, updateQuery, input.Result);
            }
        }

        unitOfWork.Commit();
    }

    /// <summary>
    /// Writes the final MRB result to the inspection report, then sets the quantities of the
    /// matching receive entries and the status of their barcodes.
    /// </summary>
    private async Task UpdateReceiveBillEntry(QmInspectionReport report, IUpdateable<QmInspectionReport> updateQuery,
        MRBAdjudicationResult result)
    {
        // These two conditional release results count as unqualified; every other result gives
        // zero defective quantity and keeps barcodes in use.
        var unQulifiedResultList = new List<MRBAdjudicationResult>()
        {
            MRBAdjudicationResult.ConditionalReleaseAcceptance,
            MRBAdjudicationResult.ConditionalReleaseRework
        };
        // Example: IncomingQty 40 with ConditionalReleaseRework gives 40; any other result gives
        // 0.
        decimal? unqualifiedQty = unQulifiedResultList.Contains(result)
            ? report.IncomingQty
            : 0;
        await updateQuery
            .SetColumns(f => f.MRBAdjudicationResult == result)
            .SetColumns(f => f.DefectiveQty == unqualifiedQty)
            .ExecuteCommandAsync();
        //假如收料单
        var sa = Rep.Change<StkReceive>().AsQueryable()
            .InnerJoin<StkReceiveEntry>((t1, t2) => t2.Id == t1.Id);
        // Entries are matched on receive bill number, material and receive entry id all at once;
        // Distinct drops the duplicate rows that the join can produce.
        var recieveEntry = await sa.Where((t1, t2) =>
                t1.BillNo == report.StkReceiveBillNo && t2.MaterialId == report.MaterialId &&
                t2.EntryId == report.ReceiveEntryId)
            .Select((t1, t2) => t2).Distinct().ToListAsync();
        if (recieveEntry.Count() <= 0)
        {
            throw Oops.Oh("未找到相对应的收料单");
        }

        // Example: Qty 100 and an unqualified quantity of 40 give CheckQty 100, RefuseQty 40 and
        // ReceiveQty 60. Convert.ToDecimal turns a null quantity into 0.
        foreach (var item in recieveEntry)
        {
            //检验数量
            item.CheckQty = item.Qty;
            //退货数量
            item.RefuseQty = Convert.ToDecimal(unqualifiedQty);
            //实收数量
            item.ReceiveQty = item.Qty - item.RefuseQty;
        }

        await Rep.Change<StkReceiveEntry>().UpdateRangeAsync(recieveEntry);

        var relEntryIds = recieveEntry.Select(x => x.EntryId).Distinct().ToList();


        // Barcodes are found through the barcode link rows whose RelEntryId is one of the updated
        // receive entries.
        var relBarcodes = await Rep.Change<StkReceiveBarcodeEntry>().AsQueryable().Where(f => relEntryIds.Contains(f.RelEntryId))
            .Select(f=>f.BarcodeId).Distinct().ToListAsync();
       
        var barcodes = await Rep.Change<BdBarcode>().AsQueryable().Where(f => relBarcodes.Contains(f.Id))
            .ToListAsync();

        // Every linked barcode gets the same status, chosen by the same conditional release test
        // that set the quantities.
        barcodes.ForEach(f =>
        {
            f.Status = unQulifiedResultList.Contains(result)
                ? BdBarcodeStatus.UnQualified
                : BdBarcodeStatus.InUse;
        });
        //处理条码状态
        await Rep.Change<BdBarcode>().UpdateRangeAsync(barcodes);
    }

    protected override void OnBeforeCancel(QmMrbWorkFlow entity)
    {
        base.OnBeforeCancel(entity);
    }

    public override async Task<QmMrbWorkFlow> GetAsync([FromQuery] IdInput input)
    {
        // Loads the bill with its report, material, group, supplier, judge users and report row
        // departments in one query.
        var obj = await Rep.Change<QmMrbWorkFlow>().AsQueryable()
            .IncludesAllFirstLayer()
            .Includes(x => x.QmInspectReport.Material)
            .Includes(x => x.QmInspectReport.Material.MaterialGroup)
            .Includes(x => x.QmInspectReport.Supplier)
            .Includes(x => x.QmMrbWorkFlowJudgeUserEntry, y => y.JudgeUser)
            .Includes(x => x.QmMrbWorkFlowFinalJudgeUserEntry, y => y.JudgeUser)
            .Includes(x => x.QmMrbWorkFlowReportEntry, y => y.JudgeUser)
            .Includes(x => x.QmMrbWorkFlowReportEntry, y => y.Department)
            .FirstAsync(f => f.Id == input.Id);

        //给名字赋值
        foreach (var en in obj.QmMrbWorkFlowFinalJudgeUserEntry)
        {
            // The judge's real name is copied into Name and the navigation is cleared, so the
            // response carries only the name.
            en.Name = en.JudgeUser.RealName;
            en.JudgeUser = null;
        }

        foreach (var en in obj.QmMrbWorkFlowJudgeUserEntry)
        {
            en.Name = en.JudgeUser.RealName;
            en.JudgeUser = null;
        }

        // Drops cancelled rows and placeholder rows, leaving only live verdicts.
        obj.QmMrbWorkFlowReportEntry = obj.QmMrbWorkFlowReportEntry.Where(f => f.IsCancel == false && f.JudgeUserId != null).ToList();
        return obj;
    }

    /// <summary>
    /// 用于判断当前登录人是否是本单据的指定判定人，如果不是则无法显示MRB判定结果内容
    /// </summary>
    /// <param name="input">IdInput</param>
    /// <returns>Boolean</returns>
    [HttpPost("checkJudgeUserIsAudit")]
    public async Task<bool> CheckJudgeUserIsAudit(IdInput input)
    {
        // Returns true when any report row belongs to a listed judge or when the current user is a
        // listed judge.
        var entity = await Rep.AsQueryable().IncludeNavCol().FirstAsync(u => u.Id == input.Id);
        return entity.QmMrbWorkFlowReportEntry.Any(u =>
                   entity.QmMrbWorkFlowJudgeUserEntry.Any(x => x.JudgeUserId == u.JudgeUserId)) ||
               entity.QmMrbWorkFlowJudgeUserEntry.Any(u => u.JudgeUserId == _userManager.UserId);
    }

    public async Task<bool> IsQcDepartment()
    {
        var user = await Rep.Change<BdEmployee>().AsQueryable()
            .IncludeNavCol()
            .FirstAsync(u => u.BindUserId == _userManager.UserId);
        // Users with no bound employee count as not in the QC department.
        return user?.Department.IsQcDepartment ?? false;
    }

    /// <summary>
    /// Adds related data to each bill for report output, issuing separate queries for every bill
    /// and every judge.
    /// </summary>
    protected override void OnAfterQueryReportData(List<QmMrbWorkFlow> result)
    {
        foreach (var item in result)
        {
            //关联检验单  
            var report = Rep.Change<QmInspectionReport>().AsQueryable().IncludesAllFirstLayer()
                .First(f => f.Id == item.QmInspectReportId);
            item.QmInspectReport = report;
            foreach (var judgesItem in item.QmMrbWorkFlowJudgeUserEntry)
            {
                // Each judge user gets its organization attached by OrgId.
                var sysOrg = Rep.Change<SysOrg>().GetFirst(f => f.Id == judgesItem.JudgeUser.OrgId);
                judgesItem.JudgeUser.SysOrg = sysOrg;
            }

            foreach (var judgesItem in item.QmMrbWorkFlowFinalJudgeUserEntry)
            {
                var sysOrg = Rep.Change<SysOrg>().GetFirst(f => f.Id == judgesItem.JudgeUser.OrgId);
                judgesItem.JudgeUser.SysOrg = sysOrg;
            }

            // The inspector's organization is attached to the inspection report only when the
            // inspector user exists.
            var _inspector =
                Rep.Change<SysUser>().GetFirst(f => f.Id == report.InspectorId);

            if (_inspector != null)
            {
                report.SysOrg = Rep.Change<SysOrg>().GetFirst(f => f.Id == _inspector.OrgId);
            }
        }

        base.OnAfterQueryReportData(result);
    }

    /// <summary>
    /// Un-audits a single bill for the current user and returns a localized success message for
    /// that bill's number.
    /// </summary>
    private string UnAuditAction(long id)
    {
        var entity = InnerGetAsync(u => u.Id == id).GetAwaiter().GetResult();
        using var unitOfWork = Rep.RootContext.CreateContext(Rep.Context.Ado.IsNoTran());
        // The checks run inside the unit of work, so a rejection throws before any row is changed.
        OnBeforeUnAudit(entity);
        //先判断是否是最终审核人
        var isFinalJudge = Rep.Change<QmMrbWorkFlowFinalJudgeUserEntry>()
            .IsAny(f => f.Id == entity.Id && f.JudgeUserId == _userManager.UserId);
        // Cancels only the current user's rows whose IsFinal flag matches that user's final-judge
        // status, so a final judge withdraws only a final verdict.
        Rep.Change<QmMrbWorkFlowReportEntry>().AsUpdateable().SetColumns(f => f.IsCancel == true)
            .Where(f => f.Id == entity.Id && f.JudgeUserId == _userManager.UserId && f.IsFinal == isFinalJudge)
            .ExecuteCommand();
        // A final judge's withdrawal returns the bill to ToBeConfirmed, since the ordinary
        // verdicts still stand.
        if (isFinalJudge)
        {
            Rep.Change<QmMrbWorkFlow>().AsUpdateable().SetColumns(c => c.JudgeStatus == JudgeStatus.ToBeConfirmed)
                .Where(c => c.Id == entity.Id)
                .ExecuteCommand();
        }
        else if (!Rep.Change<QmMrbWorkFlowReportEntry>().IsAny(f => f.Id == id && f.IsCancel == false && f.JudgeUserId != null))
        {
            //处理单据状态
            Rep.Change<QmMrbWorkFlow>().AsUpdateable().SetColumns(c => c.JudgeStatus == JudgeStatus.New)
                .Where(c => c.Id == entity.Id)
                .ExecuteCommand();
        }

        // The after-un-audit hook runs before the commit, so its writes belong to the same unit of
        // work.
        OnAfterUnAudit(entity);
        unitOfWork.Commit();

        return L.Text["单据: {0} 反审核成功", entity.BillNo];
    }
}
