/*
 * Resolves lookups for combined storage-area and location keys, and submits a prepared target bill
 * through a bill service resolved at runtime. LocalBillLookUp splits an "area_location" id, joins
 * area to location and returns the matching names, passing every other key to the base lookup.
 * InLocalCommit resolves the service named by the link's SubmitBillType and adds the bill. It then
 * copies the session's document data into the user config and reads the saved bill back to report
 * its number. The config copy and the readback run only after AddAsync succeeds, since a failed
 * add rethrows first.
 */
using Admin.NET.Core;
using Furion;
using Furion.DatabaseAccessor;
using Furion.DependencyInjection;
using Furion.DynamicApiController;
using Furion.FriendlyException;
using Furion.Localization;
using Mapster;
using MapsterMapper;
using Microsoft.AspNetCore.Mvc;
using Lanvirex.Application.Extension;
using Lanvirex.Application.Pda.Bill;
using Lanvirex.Application.Pda.Bill.Model.Bill;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Application.Pda.LocalBill;
using Lanvirex.Application.Pda.LocalBill.Link;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Entity.Pda;
using Lanvirex.Core.Entity.Pda.Erp;
using SqlSugar;
using System.Linq.Expressions;

namespace Lanvirex.Application.Pda.LocalBill;

#nullable disable
/// <summary>
/// 单据类
/// </summary>
public abstract partial class PdaLocalBillModel<TS, TT, TSE, TTE> : PdaLocalBillModelBillBase<PdaLocalBillShow, PdaLocalBillData>, IPdaLocalBillModel
    where TS : BillEntityBase, new() where TT : BillEntityBase, new() where TSE : EntryEntityBase, new() where TTE : EntryEntityBase, new()
{
    /// <summary>
    /// 实现查找
    /// </summary>
    /// <param name="input"></param>
    /// <returns></returns>
    public override async Task<object> LocalBillLookUp(LocalBillDto.PdaLocalBillLookSelectInput input)
    {
        // Only the two storage-area/location keys use the combined id; every other key falls
        // through to the base lookup.
        if (new string[] { "ScanHead.DestWhAreaLoc", "ScanHead.SrcWhAreaLoc" }.Contains(input.LookupDataKey))
        {
            // 库区库位特殊处理
            var whAreaLoc = input.Id.Split("_");
            // The id must split on "_" into exactly two parts. For example, "12_34" gives area 12
            // and location 34, while "12" or "1_2_3" throws here.
            if (whAreaLoc.Length != 2)
            {
                throw Oops.Bah(L.Text["Id[{0}]格式错误", input.Id]);
            }

            // A part that is not a number, as in "a_34", makes Convert.ToInt64 throw before any
            // query runs.
            var whAreaId = Convert.ToInt64(whAreaLoc[0]);
            var whLocId = Convert.ToInt64(whAreaLoc[1]);
            // 库区库位特殊处理
            var result = await Rep.Change<BdWhArea>().AsQueryable().InnerJoin<BdWhLoc>((t1, t2) => t1.Id == t2.WhAreaId)
            .Where((t1, t2) => t1.Id == whAreaId && t2.Id == whLocId)
            .Select((t1, t2) => new
            {
                WhAreaId = t1.Id,
                WhAreaNumber = t1.Number,
                WhAreaName = t1.Name,
                WhLocId = t2.Id,
                WhLocNumber = t2.Number,
                WhLocName = t2.Name,
                WhAreaLoc = string.Format("{0}[{1}]", t1.Name, t2.Name)
            }).FirstAsync();
            // The inner join also requires the location to belong to that area, so a valid
            // location under another area gives null here.
            if (result == null)
            {
                throw Oops.Bah(L.Text["没有找到库位[{0}_{1}]", whAreaId, whLocId]);
            }

            // The returned object carries the area and location ids, numbers and names, and
            // WhAreaLoc shows the area name followed by the location name in brackets.
            return result;
        }
        return await base.LocalBillLookUp(input);
    }

    protected async Task<PdaSubmitMessage> InLocalCommit(string no, long tranId, string tableName, ILocalBillLinkParam linkParam, TT submitObj)
    {
        var linkBillType = linkParam.SubmitBillType;
        // This is a direct cast, so a resolved service that does not implement ILanvirexService
        // throws here.
        ILanvirexService billService = (ILanvirexService)App.GetService(linkBillType, this.ServiceProvider);
        var submitMessage = new PdaSubmitMessage();
        try
        {
            // The new internal id is stored as a string and parsed back to a long for the GetAsync
            // readback below.
            var interid = await billService.AddAsync(submitObj);
            submitMessage.ErrCode = 0;
            submitMessage.InterId = interid.ToString();
        }
        catch (Exception ex)
        {
            submitMessage.ErrCode = -1;
            submitMessage.Message = ex.Message;
            // The caller receives the exception itself, because submitMessage is not returned on
            // this path.
            throw;
        }
        // Reached only with ErrCode 0, because a failed AddAsync rethrows in the catch; the else
        // branch is kept for any other non-zero code.
        if (submitMessage.ErrCode == 0)
        {
            // 成功
            PdaLocalBillData model = this.GetPdaData(tranId);
            var userConcfig = new PdaBillDataUserConfig();
            // Copies every property whose name also exists on the document data into the user
            // config, so the user's choices carry into the next document. A same-named property
            // whose value cannot be converted by Convert.ChangeType throws here, after the bill is
            // already saved.
            var nProp = userConcfig.GetType().GetProperties();
            var oProp = model.GetType().GetProperties();
            foreach (var property in nProp)
            {
                // Property names are matched exactly, including case.
                var oldProperty = oProp.FirstOrDefault(r => r.Name == property.Name);
                if (oldProperty != null)
                {
                    object value = oldProperty.GetValue(model);
                    property.SetValue(userConcfig, Convert.ChangeType(value, property.PropertyType));
                }
            }

            // Blocks until the user config is stored, before the bill is read back.
            SetUserConfig(userConcfig).GetAwaiter().GetResult();

            // 获取主键
            var bill = await (Task<TT>)billService.GetType().GetMethod("GetAsync").Invoke(billService, new object[] { new IdInput() { Id = Convert.ToInt64(submitMessage.InterId) } });
            // GetAsync is found by name on the service's runtime type, and BillNo is looked up on
            // the returned bill's runtime type.
            var billNo = bill.GetType().GetProperty("BillNo");
            // Without a BillNo property, BillNo is empty and Message stays unset.
            if (billNo == null)
            {
                submitMessage.BillNo = "";
            }
            else
            {
                // A null bill number becomes an empty string.
                submitMessage.BillNo = billNo.GetValue(bill)?.ToString() ?? "";
                submitMessage.Message = L.Text["单据编号:[{0}]", submitMessage.BillNo];
            }
        }
        else
        {
            throw Oops.Bah(submitMessage.Message);
        }
        // On success the message holds ErrCode 0, the new InterId and the bill number.
        return submitMessage;
    }
}
