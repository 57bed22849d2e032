/*
 * Loads an approved source bill for a PDA scan transaction and turns it into one source head plus
 * a list of source detail rows. The link parameter's mappings, calculated mappings and filters
 * drive that conversion. GetBill by bill number resolves the bill's Id and hands off to the
 * lookup-input overload of GetBill. CreateDetail checks the transaction data for repeat or
 * multi-source selection, then loads the bill under warehouse, area and owner filters. It maps and
 * filters each entry row and passes the rows through VerifyScanDetails. GetTargetBillTypeNumber
 * finds the target bill type number from the first scan detail's source bill key.
 */
#region
using Admin.NET.Core;
using Furion.FriendlyException;
using Furion.Localization;
using Newtonsoft.Json.Linq;
using NewLife.Caching;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Application.Pda.Dto;
using Lanvirex.Application.Pda.Interface;
using Lanvirex.Application.Pda.Helper;
using Lanvirex.Application.Pda.LocalBill.LocalBillDto;
using Lanvirex.Application.Pda.LocalBill.Link;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Extension;
using Newtonsoft.Json;
using SqlSugar;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Threading.Tasks;
using Mapster;
#endregion

namespace Lanvirex.Application.Pda.LocalBill;

public abstract partial class PdaLocalBillModel<TS, TT, TSE, TTE> : PdaLocalBillModelBillBase<PdaLocalBillShow, PdaLocalBillData>, IPdaLocalBillModel
    where TS : BillEntityBase, new()
    where TT : BillEntityBase, new()
    where TSE : EntryEntityBase, new()
    where TTE : EntryEntityBase, new()
{
    public async Task<object> GetBill(PdaLocalBillGetBillForBillNoInput input)
    {
        // The bill number lookup applies no status or permission filter; those checks happen later
        // in CreateDetail.
        var entity = await SourceRep.AsQueryable().FirstAsync(r => r.BillNo == input.BillNo);
        if (entity == null) return null;

        // Only the key, transaction and bill Id are carried over, with the Id passed as a string.
        return await GetBill(new LocalBillDto.PdaLocalBillLookSelectInput()
        {
            Key = input.Key,
            TranId = input.TranId,
            LookupDataKey = null,
            LookupKey = null,
            Id = entity.Id.ToString() ?? "",
            DetailIndex = null,
            IsLocalBill = false
        }, true);
    }


    public async Task<(PdaLocalBillSourceHead, List<PdaLocalBillSourceDetail>)> CreateDetail(LocalBillDto.PdaLocalBillLookSelectInput input,
        bool isException)
    {
        var billData = GetPdaData(input.TranId);

        //判断是否来过
        if (billData.SourceHeads.Select(r => r.SrcBillId).Contains(input.Id))
        {
            // A bill already in the transaction is skipped silently, even when isException is
            // true.
            return (null, null);
        }


        //不是多源单,并且有值就报错
        if (!Config.BillParams.IsMultiSource &&
            billData.SourceHeads.Count > 0
           )
        {
            // isException only decides between throwing and returning the empty pair; either way
            // nothing is added.
            if (isException)
                throw Oops.Bah(L.Text["不能选择多源单"]);
            return (null, null);
        }


        // Convert.ToInt64 throws on an Id that is not numeric, before any isException handling.
        var id = Convert.ToInt64(input.Id);
        // Only approved bills match, and the added filter limits them to the user's warehouses,
        // areas and owners, so a missing permission looks the same as a missing bill.
        var bill = await SourceRep.Context.AddPdaFilter<TS,TSE>(ServiceProvider, "WarehouseId", "WhAreaId", "OwnerId").Queryable<TS>(SourceRep.AsQueryable().Where(r =>
                r.Id == id && r.DocumentStatus == DocumentStatus.Approved))
            .IncludeNavCol(false).FirstAsync();
        if (bill == null)
        {
            if(isException)
                throw Oops.Bah(L.Text["没有找到源单, 可能没有仓库,库区或者货主权限"]);
            return (null, null);
        }

        var linkParam = GetLinkParam(input.TranId);
        var mapping = linkParam.Mappings;

        var sourceDetails = new List<PdaLocalBillSourceDetail>();
        // The entry collection is found by the property name from the link parameter; if no such
        // property exists, no detail rows are built.
        var entrys = bill.GetType().GetProperty(linkParam.SourceEntryName);
        object list = null;

        if (entrys != null)
        {
            list = entrys.GetValue(bill);
            var count = typeof(List<TSE>).GetProperty("Count")?.GetValue(list) is int _count ? _count : 0;
            for (int i = 0; i < count; i++)
            {
                var detail = new PdaLocalBillSourceDetail();
                foreach (var bL in mapping.Where(r => r.ScanType == LocalBillLinkMappingScanType.Detail).ToList())
                {
                    // A mapping with no local field name writes its default value instead of
                    // reading the bill.
                    var val = string.IsNullOrEmpty(bL.LocalBillFiledName)
                        ? bL.DefaultValue
                        : GetLocalBillValue(linkParam, bL.LocalBillFiledName, bill, list, i);
                    detail[bL.ScanFiledName] = val;
                }

                foreach (var calcBarcode in linkParam.CalcMappings.Where(r => r.ScanType == LocalBillLinkMappingScanType.Detail))
                {
                    detail[calcBarcode.ScanFiledName] = GetLocalBillCalcQty(linkParam, calcBarcode, bill, list, i);
                }

                // Filters are combined with AND: the first failed filter drops the row. If a
                // mapped value is null, checking stops and the row is kept.
                var bo = true;
                foreach (var bLScanFilter in linkParam.Filters)
                {
                    if (!bo) break;
                    var obj = detail[bLScanFilter.ScanFiledName];
                    if (obj == null) break;
                    switch (bLScanFilter.Condition)
                    {
                        case LocalBillFilterCondition.Equals:
                            // The comparison uses object.Equals, so a value of a different boxed
                            // type than the filter value never counts as equal, e.g. an int 1
                            // against a string "1".
                            if (!obj.Equals(bLScanFilter.Value))
                            {
                                bo = false;
                            }

                            break;
                        case LocalBillFilterCondition.NotEquals:
                            if (obj.Equals(bLScanFilter.Value))
                            {
                                bo = false;
                            }

                            break;
                    }
                }


                if (bo)
                {
                    sourceDetails.Add(detail);
                }
            }
        }


        var sourceHead = new PdaLocalBillSourceHead();

        // Head fields are read with row index 0, so any head mapping that points into the entry
        // list takes the first entry's value.
        foreach (var bL in mapping)
        {
            if (bL.ScanType != LocalBillLinkMappingScanType.Detail)
            {
                var val = string.IsNullOrEmpty(bL.LocalBillFiledName)
                    ? bL.DefaultValue
                    : GetLocalBillValue(linkParam, bL.LocalBillFiledName, bill, list, 0);
                sourceHead[bL.ScanFiledName] = val;
            }
        }
        
        foreach (var calcBarcode in linkParam.CalcMappings.Where(r => r.ScanType != LocalBillLinkMappingScanType.Detail))
        {
            sourceHead[calcBarcode.ScanFiledName] = GetLocalBillCalcQty(linkParam, calcBarcode, bill, list, 0);
        }

        sourceDetails = VerifyScanDetails(input.TranId, sourceDetails, isException);
        
        // Returns an empty pair when verification leaves no rows, so a bill whose rows are all
        // filtered out adds nothing.
        return sourceDetails.Count == 0 ? (null, null) : (sourceHead, sourceDetails);
    }

    //获取目标单据类型编码
    protected async Task<string> GetTargetBillTypeNumber(long tranId)
    {
        var billData = GetPdaData(tranId);

        // The first scan detail's SrcBillKey is matched against the source bill type number, so
        // all scanned rows are assumed to share it; an empty ScanDetails list throws here.
        var billTypeNumber = await Rep.Change<StkBillType>().AsQueryable()
            .LeftJoin<StkBillTypeNextEntry>((t1, t2) => t1.Id == t2.Id)
            .Where((t1, t2) => t1.Number == billData.ScanDetails[0].SrcBillKey &&
                               t1.EntityName == typeof(TS).Name &&
                               t2.NextEntityName == typeof(TT).Name)
            .Select((t1, t2) => t2.NextBillTypeNumber)
            .FirstAsync();

        // A missing source-to-target type link is always an error here, with no isException
        // option.
        if (string.IsNullOrEmpty(billTypeNumber))
            throw Oops.Bah(L.Text["没有找到单据类型配置: 源单类型[{0}], 目标单类型[{1}], 源单单据类型[{2}]",
                typeof(TS).Name, typeof(TT).Name, billData.ScanDetails[0].SrcBillKey]);

        return billTypeNumber;
    }
}
