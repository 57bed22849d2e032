/*
 * Turns one handheld transaction's scanned lines and barcodes into a target bill, saves it through
 * an API bill service or a web service, optionally audits it, and records the outcome. All methods
 * reach the same per-transaction state through GetPdaData(tranId). In Submit, VerifySubmit checks
 * required fields first. GetSummaryDetails then groups barcodes into summary rows, SetSubmitObj
 * builds the TT object from those rows by reflection using the link mappings, and the save result
 * drives ERP mapping updates, the optional HandleAudit call and SubmitStatus. GetWarehouseId reads
 * the login warehouse from a request header; Submit and LookupBdQuery both use it.
 */
using Admin.NET.Core;
using Magicodes.IE.Core;
using Microsoft.AspNetCore.Http;
using Lanvirex.Application.Pda.Contract;
using Lanvirex.Application.Pda.Dto;
using Lanvirex.Application.Pda.Helper;
using Lanvirex.Application.Pda.LocalBill.LocalBillDto;
using Lanvirex.Application.Pda.LocalBill.Link;
using Lanvirex.Application.Pda.Model.BillParam;
using Lanvirex.Application.Service;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Entity.Pda.Erp;
using SqlSugar;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http.Abstractions;
using Furion;
using Furion.FriendlyException;
using Furion.Localization;
using NewLife.Model;
using Lanvirex.Application.ErrorCodes;
using Mapster;
using Newtonsoft.Json;
using Yitter.IdGenerator;
using NewLife;

namespace Lanvirex.Application.Pda.LocalBill
{
    /// <summary>
    /// 本地单据表单配置
    /// </summary>
    public abstract partial class PdaLocalBillModel<TS, TT, TSE, TTE> : PdaLocalBillModelBillBase<PdaLocalBillShow, PdaLocalBillData>, IPdaLocalBillModel
         where TS : BillEntityBase, new()
         where TT : BillEntityBase, new()
         where TSE : EntryEntityBase, new()
         where TTE : EntryEntityBase, new()
    {
        /// <summary>
        /// Convert.ToBoolean accepts "true" or "false" in any casing, treats a null string as false
        /// and throws on any other text. RefreshShow then rebuilds the display so hidden finished
        /// lines take effect at once.
        /// </summary>
        public virtual Task HideFinishScanQtyDetail(long tranId, string value)
        {
            var pdaData = GetPdaData(tranId);
            pdaData.IsHideFinishScanQty = Convert.ToBoolean(value);
            RefreshShow(tranId);
            return Task.CompletedTask;
        }
        /// <summary>
        /// Only writes the head value; unlike HideFinishScanQtyDetail it does not call RefreshShow,
        /// so the display changes only on a later refresh.
        /// </summary>
        public void SetScanHeadValue(long tranId, string fieldName, object value)
        {
            var pdaData = GetPdaData(tranId);
            pdaData.ScanHead[fieldName] = value;
        }
        #region 核心方法

        /// <summary>
        /// 获取统计明细
        /// </summary>
        public virtual Dictionary<string, PdaLocalBillSummaryInfo> GetSummaryDetails(long tranId, string billType)
        {
            // Builds one summary row per distinct group key from the barcodes linked to each scan
            // line. It throws Pda1022 when there are no scan lines and Pda1023 when no line has
            // linked barcodes.
            var pdaData = GetPdaData(tranId);
            var scanDetails = pdaData.ScanDetails;
            if (scanDetails.Count <= 0) { throw Oops.Bah(PdaErrorCode.Pda1022); }
            var includeBarcodes = pdaData.DetailIncludeBarcodes;
            if (includeBarcodes.Count <= 0) { throw Oops.Bah(PdaErrorCode.Pda1023); }

            // These source-bill fields are read from the scan line itself; every other summary
            // field is read from the barcode's calculated values.
            var baseFIelds = new string[] { "SrcBillId", "SrcBillNo", "SrcBillEntryId", "SrcBillEntrySeq", "SrcBillKey" };
            // Keys compare case-insensitively, so key parts that differ only in letter case fall
            // into the same group.
            var groupDetails = new Dictionary<string, PdaLocalBillSummaryInfo>(StringComparer.OrdinalIgnoreCase);
            foreach (var scanDetail in scanDetails)
            {
                var seq = scanDetail.DetailId;
                // A scan line with no linked barcodes adds nothing to the result.
                if (!includeBarcodes.ContainsKey(seq)) { continue; }
                foreach (var barcode in includeBarcodes[seq])
                {
                    // The key starts with the line's DetailId, so barcodes of different lines
                    // never merge. One part follows for each SummaryBillField in config order.
                    // Example: DetailId "3", fields SrcBillNo and Lot, line SrcBillNo "PO1",
                    // barcode Lot "L7" gives "3|PO1|L7"; a second barcode with Lot "L7" on that
                    // line joins the same row.
                    var groupKeys = new List<string>();
                    groupKeys.Add(seq);
                    #region 拼接统计键
                    foreach (var groupKey in Config.BillParams.SummaryBillFields)
                    {
                        if (baseFIelds.Contains(groupKey.FieldName))
                        {
                            // Interpolation turns null into an empty string, so a null value and
                            // an empty value give the same key part.
                            groupKeys.Add($"{scanDetail[groupKey.FieldName]}");
                        }
                        else
                        {
                            var groupValue = PdaLocalBillHelper.GetValue(barcode.PdaBarcode.CalcBarcode, groupKey.FieldName);
                            groupKeys.Add($"{groupValue}");
                        }
                    }
                    #endregion
                    var key = string.Join("|", groupKeys);
                    if (!groupDetails.ContainsKey(key))
                    {
                        // The first barcode for a key creates the row; its Values start as a
                        // mapped copy of the scan line.
                        groupDetails.Add(key, new PdaLocalBillSummaryInfo());
                        var keyValue = scanDetail.Adapt<PdaLocalBillScanDetail>();
                        #region 将需要快照的字段设置为null
                        foreach (var snapshotField in Config.BillParams.SummaryBillFields)
                        {
                            if (baseFIelds.Contains(snapshotField.FieldName))
                            {
                                // On lines flagged IsNew, the source-bill fields are set to null
                                // in the copy; existing lines keep them.
                                if (scanDetail.IsNew)
                                {
                                    keyValue[snapshotField.FieldName] = null;
                                }
                            }
                            else
                            {
                                var newFieldValue = PdaLocalBillHelper.GetValue(barcode.PdaBarcode.CalcBarcode, snapshotField.FieldName);
                                // When IsSummaryNull is false, an empty value or a numeric zero
                                // (int, decimal, float or double) from the barcode leaves the
                                // line's copied value in place. A string "0" is not numeric here,
                                // so it still overwrites.
                                if (!snapshotField.IsSummaryNull)
                                {
                                    if (string.IsNullOrEmpty($"{newFieldValue}") || newFieldValue != null && (newFieldValue is int || newFieldValue is decimal || newFieldValue is float || newFieldValue is double) && Convert.ToDecimal(newFieldValue) == 0m)
                                        continue;
                                }
                                keyValue[snapshotField.FieldName] = newFieldValue;
                            }
                        }
                        #endregion
                        // Quantities are zeroed so that only the barcodes grouped below add to
                        // them.
                        keyValue.ScanQty = 0m;
                        foreach (var qtyField in Config.BillParams.SummaryBillQtyFields)
                        {
                            keyValue[qtyField.FieldName] = 0;
                        }
                        keyValue.DestBillType = billType;
                        groupDetails[key].Values = keyValue;
                    }
                    // The summed scan quantity is kept on the summary, not in Values; Submit
                    // copies it into Values later.
                    groupDetails[key].ScanQty += Convert.ToDecimal(barcode.ScanQty);
                    foreach (var qtyField in Config.BillParams.SummaryBillQtyFields)
                    {
                        // A quantity field is added only when the barcode's calculated values
                        // contain it. Convert.ToDecimal turns a null value into 0.
                        if (barcode.PdaBarcode.CalcBarcode.Contains(qtyField.FieldName))
                        {
                            groupDetails[key].Values[qtyField.FieldName] = Convert.ToDecimal(groupDetails[key].Values[qtyField.FieldName]) + Convert.ToDecimal(barcode.PdaBarcode.CalcBarcode[qtyField.FieldName]);
                        }
                    }
                    // The grouped barcodes are kept so SetSubmitObj can build the barcode entries
                    // of each row.
                    groupDetails[key].PdaBarcodes.Add(barcode.PdaBarcode);
                }
            }

            return groupDetails;
        }
        /// <summary>
        /// 保存单据
        /// </summary>
        public override async Task Submit(long tranId, string submitKey, object submitData, bool isRepeat)
        {
            #region 验证表体是否为空
            // Runs before any grouping or saving, so a missing required header or barcode field
            // stops the submit with nothing written.
            VerifySubmit(tranId);
            #endregion
            #region 分组后的数据生成单据
            var pdaData = GetPdaData(tranId);
            // The target bill's warehouse is the handheld's login warehouse (header localwarehouse), as in SubmitSave.
            if (pdaData.ScanHead.WareHouseId == 0 && long.TryParse(GetWarehouseId(tranId), out var loginWarehouseId)) pdaData.ScanHead.WareHouseId = loginWarehouseId;
            var linkParam = GetLinkParam(tranId);
            // GetSummaryDetails' empty check comes first: the models' GetBillType reads the first scanned line.
            // The target bill type goes onto the head before the lines are grouped, as in SubmitSave.
            if (pdaData.ScanDetails.Count <= 0) { throw Oops.Bah(PdaErrorCode.Pda1022); }
            pdaData.ScanHead.DestBillType = await GetBillType(tranId);
            var summaryDetails = GetSummaryDetails(tranId, pdaData.ScanHead.DestBillType);
            // The summed scan quantity goes onto each summary's values before they are submitted, as in SubmitSave;
            // a model whose summaries carry no barcodes (the JJ task model) has set the values' quantity itself.
            foreach (var item in summaryDetails.Where(u => u.Value.PdaBarcodes.Count > 0)) item.Value.Values.ScanQty = item.Value.ScanQty;
            var submitObj = SetSubmitObj(tranId, linkParam, summaryDetails);
            var saveResult = await HandleSubmit(tranId, linkParam, submitObj, summaryDetails);
            // On a failed save the stored local bill row gets IsRepeatCommit = false,
            // synchronously, before Pda1033 is thrown with the save message.
            if (saveResult.ErrCode != 0)
            {
                //修改上传状态
                Db.Updateable<PdaLocalBill>().SetColumns(r => new PdaLocalBill { IsRepeatCommit = false }).Where(r => r.TranId == tranId).ExecuteCommand();
                throw Oops.Bah(PdaErrorCode.Pda1033, saveResult.Message);
            }

            var userTranId = 0L;
            // When the head carries UserTranId, the ERP mapping rows for it are marked used and
            // both TargetBillId and TargetBillEntryId receive the saved InterId. Convert.ToDecimal
            // parses InterId, which the save paths of OnHandleSave set from a parsed long.
            if (pdaData.ScanHead.ContainsKey("UserTranId"))
            {
                userTranId = Convert.ToInt64(pdaData.ScanHead["UserTranId"]);
                await Db.Updateable<ErpMapping>().EnableDiffLogEvent().Where(r => r.UserTranId == userTranId).SetColumns(r => new ErpMapping { TargetBillId = Convert.ToDecimal(saveResult.InterId), TargetBillEntryId = Convert.ToDecimal(saveResult.InterId), IsUsed = true, TargetBillNo = saveResult.BillNo }).ExecuteCommandAsync();
            }
            #endregion
            #region 审核单据
            // The audit runs after the bill is saved and the mapping is updated. If the audit
            // fails, Pda1034 is thrown and the saved bill and mapping stay as they are.
            if (Config.BillParams.IsAutoAudit)
            {
                var checkResult = await HandleAudit(tranId, linkParam, saveResult);
                if (checkResult.ErrCode != 0)
                {
                    throw Oops.Oh(PdaErrorCode.Pda1034, checkResult.Message);
                }


                // SubmitStatus is set to 2 after a successful audit whether or not the key already
                // exists.
                if (!pdaData.ScanHead.ContainsKey("SubmitStatus"))
                {
                    pdaData.ScanHead.Add("SubmitStatus", 2);
                }
                else
                {
                    pdaData.ScanHead["SubmitStatus"] = 2;
                }
                // The mapping's ProcessedInCount is set to 1 only when a UserTranId was read
                // above.
                if (userTranId > 0)
                {
                    await Db.Updateable<ErpMapping>().Where(r => r.UserTranId == userTranId).SetColumns(r => new ErpMapping { ProcessedInCount = 1 }).ExecuteCommandAsync();
                }


            }
            else
            {
                // With auto-audit off, SubmitStatus is set to 1 in the same way.
                if (!pdaData.ScanHead.ContainsKey("SubmitStatus"))
                {
                    pdaData.ScanHead.Add("SubmitStatus", 1);
                }
                else
                {
                    pdaData.ScanHead["SubmitStatus"] = 1;
                }
                if (userTranId > 0)
                {
                    await Db.Updateable<ErpMapping>().Where(r => r.UserTranId == userTranId).SetColumns(r => new ErpMapping { ProcessedInCount = 1 }).ExecuteCommandAsync();
                }
            }
            #endregion
        }
        /// <summary>
        /// 获取当前仓库ID
        /// </summary>
        public string GetWarehouseId(long tranId)
        {
            // Headers are copied into a case-insensitive dictionary so "localwarehouse" matches in
            // any casing. A header with several values becomes one string through the StringValues
            // conversion.
            var httpContextAccessor = App.GetService<IHttpContextAccessor>(ServiceProvider);
            var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (var key in httpContextAccessor.HttpContext.Request.Headers.Keys)
            {
                headers[key] = httpContextAccessor.HttpContext.Request.Headers[key];
            }
            // A missing header yields an empty string, which callers treat as "no warehouse".
            if (!headers.ContainsKey("localwarehouse")) { return ""; }
            return headers["localwarehouse"];
        }
        /// <summary>
        /// 获取单据类型
        /// </summary>
        protected virtual async Task<string> GetBillType(long tranId)
        {
            // The target bill type follows the source bill type (StkBillType next entries).
            var billType = await GetTargetBillTypeNumber(tranId);
            return billType;
        }
        /// <summary>
        /// 设置表体数据
        /// </summary>
        protected virtual TT SetSubmitObj(long tranId, ILocalBillLinkParam linkParam, Dictionary<string, PdaLocalBillSummaryInfo> summaryDetails)
        {
            // Builds a new TT: head properties come from head mappings, and one TTE entry is built
            // per summary row, each with its own barcode entries.
            var pdaData = GetPdaData(tranId);
            var submitObj = new TT();
            #region 表头配置
            foreach (var mapping in linkParam.SubmitMappings.Where(r => r.ScanType == LocalBillLinkMappingScanType.Head).ToList())
            {
                // Value order: a mapping with no scan field uses DefaultValue. Otherwise the head
                // value is used unless it is empty, in which case the first summary row's value is
                // taken, or null when there are no rows. Example: head Remark empty and first row
                // Remark "A" gives "A".
                var mapValue = string.IsNullOrEmpty(mapping.ScanFiledName) ? mapping.DefaultValue : IsEmptyValue(pdaData.ScanHead[mapping.ScanFiledName]) ? summaryDetails.Count <= 0 ? null : summaryDetails.First().Value.Values[mapping.ScanFiledName] : pdaData.ScanHead[mapping.ScanFiledName];
                SetObjectValue(submitObj, mapValue, mapping.LocalBillFiledName);
            }
            #endregion
            #region 表身配置
            // TargetEntryName must name a property of TT, otherwise a localized error is thrown.
            var entryProp = submitObj.GetType().GetProperty(linkParam.TargetEntryName) ?? throw Oops.Bah(L.Text["明细字段[{0}]没找到", linkParam.TargetEntryName]);
            // The entry collection is created with its parameterless constructor and attached
            // before rows are added. If it has no Add method, rows are still built but never
            // added.
            var submitEntryObj = Activator.CreateInstance(entryProp.PropertyType);
            entryProp.SetValue(submitObj, submitEntryObj);
            var addMethod = entryProp.PropertyType.GetMethod("Add");
            var seq = 0;
            foreach (var scanDetail in summaryDetails)
            {
                #region 行号 - 默认用Seq
                // Seq runs 1, 2, 3… in the dictionary's enumeration order, one per summary row,
                // and is set only if TTE has a Seq property.
                seq++;
                var entryObjType = typeof(TTE);
                // Rows are always created as TTE, whatever element type the collection declares.
                var entryObj = Activator.CreateInstance(entryObjType);
                var seqProp = entryObjType.GetProperty("Seq");
                if (seqProp != null)
                {
                    seqProp.SetValue(entryObj, seq);
                }
                #endregion



                #region 表身配置
                foreach (var mapping in linkParam.SubmitMappings.Where(r => r.ScanType == LocalBillLinkMappingScanType.Detail).ToList())
                {
                    // A mapping with no scan field uses DefaultValue. If the row's Values contain
                    // the field (case-insensitive), that value is used unless it is empty and the
                    // head value is not. Otherwise the head value is used. Example: row Lot empty,
                    // head Lot "L1" gives "L1".
                    var mapValue = string.IsNullOrEmpty(mapping.ScanFiledName) ? mapping.DefaultValue : scanDetail.Value.Values.Contains(mapping.ScanFiledName, true) ? IsEmptyValue(scanDetail.Value.Values[mapping.ScanFiledName]) && !IsEmptyValue(pdaData.ScanHead[mapping.ScanFiledName]) ? pdaData.ScanHead[mapping.ScanFiledName] : scanDetail.Value.Values[mapping.ScanFiledName] : pdaData.ScanHead[mapping.ScanFiledName];
                    // Only the last segment of a dotted target name is used, so "Entry.MaterialId"
                    // sets MaterialId.
                    var mapFieldName = mapping.LocalBillFiledName.Split(".").Last();
                    SetObjectValue(entryObj, mapValue, mapFieldName);
                }
                // The row is added before its barcode list is filled. Because the row is a
                // reference object, the later filling still shows in the collection.
                addMethod?.Invoke(submitEntryObj, new object[] { entryObj });
                #endregion
                #region 条码配置 - 一个表通用的条码配置
                {
                    PropertyInfo barcodeEntryProp = null;
                    // Barcode entries are built only when BarcodeEntryName is set and TTE has that
                    // property.
                    if (!string.IsNullOrEmpty(linkParam.BarcodeEntryName))
                    {
                        barcodeEntryProp = entryObj.GetType().GetProperty(linkParam.BarcodeEntryName);
                    }
                    if (barcodeEntryProp != null)
                    {
                        // The barcode element type is the property's first generic argument, so
                        // the property must be a generic collection type.
                        var barcodeMethod = barcodeEntryProp.PropertyType.GetGenericArguments()[0];
                        var addBarcodeMethod = barcodeEntryProp.PropertyType.GetMethod("Add");
                        // Without an Add method the property is set to null and the barcode
                        // objects built below are discarded.
                        var submitBarcodeEntryObj = barcodeEntryProp.PropertyType.GetMethod("Add") == null ? null : Activator.CreateInstance(barcodeEntryProp.PropertyType);
                        barcodeEntryProp.SetValue(entryObj, submitBarcodeEntryObj);
                        foreach (var barcode in scanDetail.Value.PdaBarcodes)
                        {
                            var barcodeObj = Activator.CreateInstance(barcodeMethod);
                            foreach (var mapping in linkParam.BarcodeMappings)
                            {
                                // DefaultValue is used when no scan name is given; otherwise the
                                // dotted ScanBarcodeName is split into a path that
                                // GetLocalBillValue resolves against the barcode's calculated
                                // values.
                                var mapBarcodeValue = string.IsNullOrEmpty(mapping.ScanBarcodeName) ? mapping.DefaultValue : GetLocalBillValue(mapping.ScanBarcodeName.Split("."), barcode.CalcBarcode);
                                var mapBarcodeFieldName = mapping.SaveBarcodeName.Split(".").Last();
                                SetObjectValue(barcodeObj, mapBarcodeValue, mapBarcodeFieldName);
                            }
                            if (addBarcodeMethod != null && submitBarcodeEntryObj != null)
                            {
                                addBarcodeMethod?.Invoke(submitBarcodeEntryObj, new object[] { barcodeObj });
                            }
                        }
                    }
                }
                #endregion
            }
            #endregion
            return submitObj;
        }
        /// <summary>
        /// 保存操作
        /// </summary>
        protected virtual async Task<PdaSubmitMessage> OnHandleSave(long tranId, ILocalBillLinkParam linkParam, TT submitObj, Dictionary<string, PdaLocalBillSummaryInfo> summaryDetails)
        {
            // Config checks and the OnVerifySubmit hook both run before anything is sent.
            VerifyConfigParameter(tranId, submitObj);
            await OnVerifySubmit(tranId, submitObj);
            // Failures are returned as ErrCode -500 messages rather than thrown; the one exception
            // is a missing web service config.
            async Task<PdaSubmitMessage> OnSubmit()
            {
                #region 接口模式
                if (linkParam.BillSaveMode == BillSaveMode.Api)
                {
                    // SubmitBillType is resolved from the service provider and cast to
                    // ILanvirexService.
                    var billService = (ILanvirexService)App.GetService(linkParam.SubmitBillType, ServiceProvider);
                    var baseResult = await billService.SaveBillAsync(submitObj);
                    if (!baseResult.IsSuccess)
                    {
                        return new PdaSubmitMessage
                        {
                            ErrCode = -500,
                            Message = L.Text["单据提交失败"] + baseResult.Message,
                        };
                    }
                    // An Id whose text does not parse as a long is reported as a failure, even
                    // though SaveBillAsync reported success.
                    if (!long.TryParse(baseResult.Id.ToString(), out var interId))
                    {
                        return new PdaSubmitMessage
                        {
                            ErrCode = -500,
                            Message = L.Text["单据提交失败"] + baseResult.Message,
                        };
                    }
                    return new PdaSubmitMessage
                    {
                        ErrCode = 0,
                        Message = L.Text["单据提交成功"],
                        InterId = $"{interId}",
                        BillNo = baseResult.BillNo
                    };
                }
                #endregion
                #region Webservice模式
                if (linkParam.BillSaveMode == BillSaveMode.Webservice)
                {

                    // The first K3SaveBillServiceConfig row supplies the URL; without one, Erp1001
                    // is thrown.
                    var savebillService = Db.Queryable<K3SaveBillServiceConfig>().First() ?? throw Oops.Oh(ErrorCodes.Erp.ErpErrorCode.Erp1001);
                    var baseResultString = await App.GetService<ICentralService>().StartAsync(savebillService.SubmitUrl, JsonConvert.SerializeObject(submitObj));
                    var baseResult = Newtonsoft.Json.Linq.JToken.Parse(baseResultString);
                    // The response's IsSuccess must read as an integer, and only 1 counts as
                    // success.
                    if (!int.TryParse($"{baseResult.Get("Result.ResponseStatus.IsSuccess", "")}", out var sucess))
                    {
                        return new PdaSubmitMessage
                        {
                            ErrCode = -500,
                            Message = L.Text["单据提交失败"] + baseResult.Get("Result.ResponseStatus.Errors[0].Message", ""),
                        };
                    }
                    if (sucess != 1)
                    {
                        string error = L.Text["单据提交失败"];
                        // Each error message is appended unless the text built so far already
                        // contains it, so repeated messages appear once.
                        foreach (var item in baseResult.Get<List<dynamic>>("Result.ResponseStatus.Errors", new List<dynamic>()))
                        {
                            if (error.Contains(item.Message))
                            {
                                continue;
                            }

                            error += item.Message;
                        }

                        return new PdaSubmitMessage
                        {

                            ErrCode = -500,
                            Message = error,
                        };
                    }
                    // Result.Id must parse as a long; the bill number comes from Result.Number, or
                    // is empty when absent.
                    if (!long.TryParse($"{baseResult.Get("Result.Id", "")}", out var interId))
                    {
                        return new PdaSubmitMessage
                        {
                            ErrCode = -500,
                            Message = L.Text["单据提交失败"] + baseResult.Get("Result.ResponseStatus.Errors[0].Message", ""),
                        };
                    }
                    return new PdaSubmitMessage
                    {
                        ErrCode = 0,
                        Message = L.Text["单据提交成功"],
                        InterId = $"{interId}",
                        BillNo = baseResult.Get("Result.Number", "")
                    };
                }
                #endregion
                // A save mode that is neither Api nor Webservice returns -500 without sending
                // anything.
                return new PdaSubmitMessage
                {
                    ErrCode = -500,
                    Message = L.Text["没有找到" + linkParam.BillSaveMode]
                };

            }
            var result = await OnSubmit();


            // The hook receives the result whether the save succeeded or failed.
            await OnHandleSubmit(tranId, submitObj, result);

            return result;
        }

        /// <summary>
        /// 处理审核
        /// </summary>
        protected virtual async Task<PdaSubmitMessage> HandleAudit(long tranId, ILocalBillLinkParam linkParam, PdaSubmitMessage saveResult)
        {
            // The result starts as a success that carries the saved id and bill number, so a
            // caller can report them even after a failed audit.
            var checkResult = new PdaSubmitMessage { Properties = null, ErrCode = 0, Message = "", InterId = saveResult.InterId, BillNo = saveResult.BillNo };
            try
            {
                // The bill service is cast to IBillService<TT>; a failed cast is caught below and
                // becomes ErrCode -1.
                var baseService = App.GetService(linkParam.SubmitBillType, ServiceProvider);
                var billService = (IBillService<TT>)baseService;
                var execResults = await billService.AuditAsync(new IdsInput { Ids = new List<long> { Convert.ToInt64(saveResult.InterId) } });
                // Any failed result item makes the audit -1. Messages are joined with CRLF for the
                // return value and with commas for the log row.
                checkResult.ErrCode = execResults.Any(r => !r.IsSuccess) ? -1 : 0;
                checkResult.Message = string.Join("\r\n", execResults.Select(r => $"{r.Message}"));

                var auditResultStr = string.Join(",", execResults.Select(r => $"{r.Message}").ToList());

                //记录操作结果
                var repBillLog = App.GetService<SqlSugarRepository<PdaAuditBillLog>>(ServiceProvider);
                // One audit log row is written per call, inside the try. A failing insert
                // therefore also turns the result into -1, even after a successful audit.
                var result = await repBillLog.InsertAsync(new PdaAuditBillLog
                {
                    CreateTime = DateTime.Now,
                    UpdateTime = null,
                    CreateUserId = UserManager.UserId,
                    CreateUserName = UserManager.Account,
                    UpdateUserId = null,
                    UpdateUserName = null,
                    IsDelete = false,
                    TranId = tranId,
                    TargetKey = Config.BillSchema.BillLink.DestKey,
                    AuditBillId = saveResult.InterId,
                    Result = auditResultStr,
                    Extra1 = null,
                    Extra2 = null,
                    Extra3 = null,
                });
            }
            catch (Exception ex)
            {
                // Every exception becomes ErrCode -1 with its message, which Submit turns into
                // Pda1034.
                checkResult.ErrCode = -1;
                checkResult.Message = ex.Message;
            }
            return checkResult;
        }
        /// <summary>
        /// 验证提交数据
        /// </summary>
        protected virtual void VerifySubmit(long tranId)
        {
            // Each required DestHead field is checked by its string form in ScanHead; the first
            // empty one throws Pda1036 with its caption.
            var data = GetPdaData(tranId);
            foreach (var column in Config.BillSchema.DestHead)
            {
                if (column.IsRequired)
                {
                    // 目标单据字段映射
                    if (String.IsNullOrEmpty($"{data.ScanHead[column.Fieldname]}"))
                    {
                        throw Oops.Bah(PdaErrorCode.Pda1036, column.Caption);
                    }
                }
            }
            // Each required barcode column is checked on every barcode in BarcodeList; the first
            // empty value throws Pda1037 with the caption.
            foreach (var column in Config.BillSchema.Barcode)
            {
                if (column.IsRequired)
                {
                    foreach (var item in data.BarcodeList)
                    {
                        // 目标单据字段映射
                        if (String.IsNullOrEmpty($"{item.CalcBarcode[column.Fieldname]}"))
                        {
                            throw Oops.Bah(PdaErrorCode.Pda1037, column.Caption);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// 基础资料查询
        /// </summary>
        protected override Task<dynamic> LookupBdQuery(PdaLocalBillPageInput input)
        {
            #region 设置默认仓库
            // A login warehouse from the request header is put into the input as WarehouseId
            // before the base lookup runs; with no header, the input stays unchanged.
            var warehouseId = GetWarehouseId(input.TranId);
            if (!string.IsNullOrEmpty(warehouseId))
            {
                input["WarehouseId"] = warehouseId;
            }
            #endregion
            return base.LookupBdQuery(input);
        }
        #endregion
    }
}
