/*
 * Turns the JSON reply of a remote form operation into a CommitResult that holds a success flag, a
 * readable message, the raw reply and request JSON, and the ids and bill numbers of the affected
 * documents. FromReturnJson is the entry point: an empty reply, a reply without
 * Result.ResponseStatus, a false IsSuccess or an empty SuccessEntitys list each give a failure
 * with TargetInfos left null. A success gives one message line and one TargetInfo per success
 * entity. TargetFId and TargetBillNo read only the first TargetInfo, and FromReturnJson leaves
 * CommitResultEntries empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Furion.Localization;
using Newtonsoft.Json.Linq;

namespace Lanvirex.Application.Adapter.K3Cloud.ApiClient
{
    /// <summary>
    /// KIS接口提交返回的基本通用数据
    /// </summary>
    public class CommitResult
    {

        public bool IsSuccess { get; internal set; }

        public string Message { get; internal set; }

        /// <summary>
        /// Only the first target is exposed here. When TargetInfos is null (every failure,
        /// including a reply without ResponseStatus) this gives 0.
        /// </summary>
        public long TargetFId => TargetInfos?.FirstOrDefault()?.TargetFid ?? 0;

        /// <summary>
        /// Gives an empty string when there are no targets or when the first target has a null
        /// number.
        /// </summary>
        public string TargetBillNo => TargetInfos?.FirstOrDefault()?.TargetBillNo ?? string.Empty;

        /// <summary>
        /// Set only through the constructor, so it stays null unless a list is passed in.
        /// </summary>
        public List<TargetInfo> TargetInfos { get; }

        /// <summary>
        /// 接口执行的参数json，主要用日志_记录大json文本
        /// </summary>
        public string ApiJson { get; internal set; }

        /// <summary>
        /// 该条返回原始数据，主要用日志_记录大json文本
        /// </summary>
        public string RawResult { get; internal set; }

        public string FromActionName { get; internal set; }

        /// <summary>
        /// 明细数据作用关联数据保存的子表数据。 如SCM 开票行明细作用保存关联订单行和异常单行数据, 再次的单据转换时再根据这两个明细校验当前数量。
        /// </summary>
        public List<CommitResultEntry> CommitResultEntries { get; } = new();

        public CommitResult(bool isSuccess, string message, List<TargetInfo> targetInfos = null,
        string rawResult = "",string fromActionName = "",string apiJson = "")
        {
            IsSuccess = isSuccess;
            Message = message;
            TargetInfos = targetInfos;
            RawResult = rawResult;
            FromActionName = fromActionName;
            ApiJson = apiJson;
        }

        public override string ToString()
        {
            // Fields are tab-separated, and RawResult goes on its own line after a CRLF.
            return $"{nameof(IsSuccess)}:{IsSuccess}\t{nameof(Message)}:{Message}\t{nameof(TargetFId)}:{TargetFId}\t{nameof(TargetBillNo)}:{TargetBillNo}\r\n{nameof(RawResult)}:{RawResult}";
        }

        /// <summary>
        /// formName and actionName are used only to build messages, and apiJsonStr is stored
        /// unchanged, so the caller must pass the request that produced returnJsonStr.
        /// </summary>
        public static CommitResult FromReturnJson(string actionName, string formName, string returnJsonStr,string apiJsonStr)
        {
            // A null or empty reply is reported as failure without any parsing, and the localized
            // message points to a possible timeout.
            if (string.IsNullOrEmpty(returnJsonStr))
            {
                return new CommitResult(false, L.Text["{0}{1}失败：returnJsonStr 空，可能接口执行超时", formName, actionName],
                    null, returnJsonStr, actionName, apiJsonStr);
            }

            // Invalid JSON, or JSON that is not an object, throws here and is not caught.
            var jo = JObject.Parse(returnJsonStr);

            //09 操作结果：操作失败–返回结果大致分为两个大类：一、当出现某个JSON产生系统未捕获的异常时，ResponseStatus是为null，表明该异常非常严重，例如数据库结构损坏，补丁的K3代码产生异常，API服务端异常等严重问题，此类情况如果有错误JSON中的Result中会提示具体的错误信息；例如没有传入JSON或者传入了非法的JSON格式，服务端程序非常不友好地抛出异常信息
            var responseStatus = jo.Value<JObject>("Result")?.Value<JObject>("ResponseStatus");

            // With no ResponseStatus the call is reported as failure, and the inner Result text
            // becomes the message. Result.Result must exist, or this throws.
            if (responseStatus == null)
            {
                var result = jo.Value<JObject>("Result").Value<JObject>("Result");

                return new CommitResult(false, result.ToString(), null, returnJsonStr,
                    actionName, apiJsonStr);
            }

            var isSuccess = responseStatus.Value<bool>("IsSuccess"); //提交结果
            var errors = responseStatus.Value<JArray>("Errors"); //错误详情 
            var successEntitys = responseStatus.Value<JArray>("SuccessEntitys");
            var msgSb = new StringBuilder();
            // Errors must be present in ResponseStatus, or this loop throws, even when IsSuccess
            // is true.
            foreach (var error in errors)
            {
                var detailMsg = error.Value<string>("Message"); //错误详情
                var fieldName = error.Value<string>("FieldName"); //错误字段clsIVouchersList[0].AmountForForeignChange
                var lineErrMsgSb = new StringBuilder();
                // A blank message, or one that starts with either stack-trace prefix, is skipped,
                // and in that case a non-blank FieldName is used as the error text instead.
                if (!string.IsNullOrWhiteSpace(detailMsg) && !detailMsg.StartsWith("   在 Kingdee.BOS.WebApi.FormService.MapPropertyService.MapComplexProperty", StringComparison.Ordinal) && !detailMsg.StartsWith("   在 Kingdee.BOS.VerificationHelper.VerifyFormHelper`2.VerifyForm", StringComparison.Ordinal))
                {
                    // Here Message is itself JSON whose Detail string is a second JSON document.
                    // Only the MinusCheckResult type adds text, one line per Entry. Any other type
                    // adds nothing, and any parse failure falls back to the raw message.
                    if (fieldName == "AbstractInteractionResult")
                    {
                        //检查账套负库存，没有发货成功

                        try
                        {
                            var detailErrInfo = JObject.Parse(JObject.Parse(detailMsg).Value<string>("Detail"));
                            var detailType = detailErrInfo.Value<JObject>("_Type_")?.Value<string>("Name");
                            if (detailType == "MinusCheckResult")
                            {
                                var entry = detailErrInfo.Value<JArray>("Entry");
                                foreach (var item in entry)
                                {
                                    lineErrMsgSb.AppendLine(
                                        $"{item["ErrMessage"]}(物料：{item["MaterialName"]}，仓库：{item["StockName"]}，预计库存量：{item["Qty"]} {item["UnitName"]})");
                                }
                            }
                        }
                        catch
                        {
                            lineErrMsgSb.AppendLine(detailMsg);
                        }
                    }
                    else
                    {
                        // Keeps the text before the stack-trace marker. For example, "Qty
                        // required\r\n   在 ...MapComplexProperty..." keeps "Qty required\r\n". The
                        // check above means the marker can't be at index 0.
                        var indexOf = detailMsg.IndexOf("   在 Kingdee.BOS.WebApi.FormService.MapPropertyService.MapComplexProperty", StringComparison.Ordinal);
                        if (indexOf == -1)
                        {
                            lineErrMsgSb.AppendLine(detailMsg);
                        }
                        else
                        {
                            lineErrMsgSb.Append(detailMsg.Substring(0, indexOf));
                        }
                    }
                }
                else if (!string.IsNullOrWhiteSpace(fieldName))
                {
                    lineErrMsgSb.AppendLine(fieldName);
                }

                var lineErrMsg = lineErrMsgSb.ToString();
                // Errors that give only blank text are dropped. Text that already ends in a
                // newline gets a second one, so errors are separated by blank lines.
                if (!string.IsNullOrWhiteSpace(lineErrMsg))
                {
                    msgSb.AppendLine(lineErrMsg);
                }
            }



            // An empty SuccessEntitys list means failure even when IsSuccess is true.
            // SuccessEntitys is read only if IsSuccess is true, so it may be missing on failure.
            // With no error text, the message is just the "failed" prefix.
            if (!isSuccess || successEntitys.Count == 0)
            {
                return new CommitResult(false, $"{formName}{actionName}失败：{msgSb}", null, returnJsonStr,
                    actionName, apiJsonStr);
            }


            var sb = new StringBuilder();
            // The Number is used when it is non-blank, and the Id otherwise. For example, formName
            // "Order", actionName "Save" and Number "SO001" give "Order[SO001]Save成功!".
            foreach (var item in successEntitys)
            {
                var id = Convert.ToInt64(item["Id"]);
                var number = item.Value<string>("Number");
                sb.AppendLine(string.IsNullOrWhiteSpace(number)
                    ? $"{formName}[Id：{id}]{actionName}成功!"
                    : $"{formName}[{number}]{actionName}成功!");
            }
            // TargetInfos keeps the order of SuccessEntitys, so TargetFId and TargetBillNo come
            // from the first success entity.
            var targetInfos =
                successEntitys.Select(item => new TargetInfo
                { TargetFid = item.Value<long>("Id"), TargetBillNo = item.Value<string>("Number") }).ToList();
            return new CommitResult(true, sb.ToString(), targetInfos, returnJsonStr,
                actionName, apiJsonStr);

        }
    }

    /// <summary>
    /// 明细数据作用关联数据保存的子表数据
    /// </summary>
    public class CommitResultEntry
    {
        public long EntryId { get; set; }

        public int Seq { get; set; }

        public string RelateData { get; set; }
    }

    public class TargetInfo
    {
        /// <summary>
        /// 操作的单据ID
        /// </summary>
        public long TargetFid { get; set; }

        /// <summary>
        /// 操作的单据编码
        /// </summary>
        public string TargetBillNo { get; set; }
    }
}
