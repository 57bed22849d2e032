/*
 * Wraps a remote form-service API: every operation runs the matching WebApiClient call inside an
 * AutoLogin callback and an ApiCall callback. Most operations come in pairs. A typed overload
 * serializes a Param object with ToJson, looks up the form's display name through GetFormName,
 * delegates to the string overload and wraps the raw reply in a CommitResult; the string overload
 * makes the actual call. Each raw call catches its own exception and runs the reply through
 * ThrowContextIsNullExceptionIfMatch, so a lost-session reply becomes a captured exception. It
 * then returns an ApiCalledInfo record of the action, request, reply, error and related
 * transaction id to ApiCall. Form names are cached in a static dictionary shared by all instances
 * and filled by bill queries against BOS_ObjectType.
 */
using Furion;
using Furion.Localization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections;
using System.Collections.Concurrent;
using System.Text.RegularExpressions;

namespace Lanvirex.Application.Adapter.K3Cloud.ApiClient
{
    /// <summary>
    /// 金蝶API客户端
    /// </summary>
    public class K3CloudWebApiClient : WebApiClientBase
    {
        /// <summary>
        /// The login details go straight to the base class; this type adds no state of its own
        /// beyond the static form-name cache.
        /// </summary>
        public K3CloudWebApiClient(LoginInfo loginInfo) : base(loginInfo)
        {

        }

        /// <summary>
        /// 分配操作
        /// </summary>
        /// <param name="formId"></param>
        /// <param name="param"></param>
        /// <param name="relateTranId">关联的事务Id</param>
        /// <returns></returns>
        public CommitResult Allocate(string formId, Param.AllocateParam param, long? relateTranId = null)
        {
            // The JSON is built once and reused both for the call and for the CommitResult, so the
            // result carries exactly the text that was sent.
            var data = param.ToJson();
            // The name lookup runs before the operation. When the static cache is empty it issues
            // its own bill query through this same client, so the first typed call can make two
            // remote requests.
            var formName = GetFormName(this, formId);
            var result = Allocate(formId, data, relateTranId);
            // The Chinese operation label, the form name, the raw reply and the request JSON are
            // all handed to CommitResult, which builds the result from the reply text.
            return CommitResult.FromReturnJson("分配", formName, result, data);
        }
        /// <summary>
        /// 分配操作
        /// </summary>
        /// <param name="formId"></param>
        /// <param name="data"></param>
        /// <param name="relateTranId">关联的事务Id</param>
        /// <returns></returns>
        public string Allocate(string formId, string data, long? relateTranId = null)
        {
            // The value starts as an empty string. If the remote call throws before assigning it,
            // the method returns "" instead of null, and the caller sees an empty reply.
            string returnValue = "";
            // The whole call is nested as AutoLogin around ApiCall around the try block, so
            // whatever those wrappers do applies to the request as a unit.
            AutoLogin(() =>
            {
                ApiCall(() =>
                {
                    // The exception is kept in a local instead of being rethrown, so the lambda
                    // always completes and returns a record. The failure travels only inside
                    // ApiCalledInfo.
                    Exception? exception = null;
                    try
                    {
                        returnValue = WebApiClient.Allocate(formId, data);
                        // This runs inside the try block, so a session-lost exception it raises is
                        // caught below and stored like any transport error rather than escaping
                        // here.
                        ThrowContextIsNullExceptionIfMatch(returnValue);
                    }
                    catch (Exception ex)
                    {
                        exception = ex;
                    }
                    // The record's Content combines formId and data, for example
                    // "formId:SAL_SaleOrder data:{...}". Result holds the raw reply, or "" when
                    // the call failed.
                    return new ApiCalledInfo
                    {
                        K3CloudAction = K3CloudAction.WebApiAllocate,
                        Content = $"formId:{formId} data:{data}",
                        Result = returnValue,
                        Exception = exception,
                        RelateTranId = relateTranId
                    };
                });
            });
            // The value is read after AutoLogin returns, so it is whatever the last assignment
            // inside the callback produced.
            return returnValue;
        }

        /// <summary>
        /// 审核单据
        /// </summary>
        /// <param name="formId">业务对象表单Id</param>
        /// <param name="param">请求参数Json</param>
        /// <param name="relateTranId">关联的事务Id</param>
        /// <returns></returns>
        public CommitResult Audit(string formId, Param.AuditParam param, long? relateTranId = null)
        {
            var data = param.ToJson();
            // Same ordering as the other typed wrappers: the form name is resolved first, then the
            // audit call runs.
            var formName = GetFormName(this, formId);
            var result = Audit(formId, data, relateTranId);
            return CommitResult.FromReturnJson("审核", formName, result, data);
        }

        /// <summary>
        /// 审核单据
        /// </summary>
        /// <param name="formId">业务对象表单Id</param>
        /// <param name="data">请求参数Json</param>
        /// <param name="relateTranId">关联的事务Id</param>
        /// <returns></returns>
        public string Audit(string formId, string data, long? relateTranId = null)
        {
            string returnValue = "";
            AutoLogin(() =>
            {
                ApiCall(() =>
                {
                    Exception? exception = null;
                    try
                    {
                        // Only the action tag WebApiAudit and the WebApiClient method differ from
                        // the Allocate pattern; error capture and the record shape are identical.
                        returnValue = WebApiClient.Audit(formId, data);
                        ThrowContextIsNullExceptionIfMatch(returnValue);
                    }
                    catch (Exception ex)
                    {
                        exception = ex;
                    }
                    return new ApiCalledInfo
                    {
                        K3CloudAction = K3CloudAction.WebApiAudit,
                        Content = $"formId:{formId} data:{data}",
                        Result = returnValue,
                        Exception = exception,
                        RelateTranId = relateTranId
                    };
                });
            });
            return returnValue;
        }

        /// <summary>
        /// 反审核单据
        /// </summary>
        /// <param name="formId">业务对象表单Id</param>
        /// <param name="param">请求参数Json</param>
        /// <param name="relateTranId">关联的事务Id</param>
        /// <returns></returns>
        public CommitResult UnAudit(string formId, Param.UnAuditParam param, long? relateTranId = null)
        {
            var data = param.ToJson();
            // The form name is looked up even if the unaudit later fails, because the failure
            // message built by CommitResult needs it.
            var formName = GetFormName(this, formId);
            var result = UnAudit(formId, data, relateTranId);
            return CommitResult.FromReturnJson("反审核", formName, result, data);
        }

        /// <summary>
        /// 反审核单据
        /// </summary>
        /// <param name="formId">业务对象表单Id</param>
        /// <param name="data">请求参数Json</param>
        /// <param name="relateTranId">关联的事务Id</param>
        /// <returns></returns>
        public string UnAudit(string formId, string data, long? relateTranId = null)
        {
            string returnValue = "";
            AutoLogin(() =>
            {
                ApiCall(() =>
                {
                    Exception? exception = null;
                    try
                    {
                        // A reply reporting a lost context is turned into an exception on the next
                        // line and recorded with the WebApiUnAudit tag.
                        returnValue = WebApiClient.UnAudit(formId, data);
                        ThrowContextIsNullExceptionIfMatch(returnValue);
                    }
                    catch (Exception ex)
                    {
                        exception = ex;
                    }
                    return new ApiCalledInfo
                    {
                        K3CloudAction = K3CloudAction.WebApiUnAudit,
                        Content = $"formId:{formId} data:{data}",
                        Result = returnValue,
                        Exception = exception,
                        RelateTranId = relateTranId
                    };
                });
            });
            return returnValue;
        }

        /// <summary>
        /// 删除单据
        /// </summary>
        /// <param name="formId">业务对象表单Id</param>
        /// <param name="param">请求参数Json</param>
        /// <param name="relateTranId">关联的事务Id</param>
        /// <returns></returns>
        public CommitResult Delete(string formId, Param.DeleteParam param, long? relateTranId = null)
        {
            var data = param.ToJson();
            // For a delete, the request JSON identifies the documents to remove; it goes unchanged
            // to the raw overload.
            var formName = GetFormName(this, formId);
            var result = Delete(formId, data, relateTranId);
            return CommitResult.FromReturnJson("删除", formName, result, data);
        }

        /// <summary>
        /// 删除单据
        /// </summary>
        /// <param name="formId">业务对象表单Id</param>
        /// <param name="data">请求参数Json</param>
        /// <param name="relateTranId">关联的事务Id</param>
        /// <returns></returns>
        public string Delete(string formId, string data, long? relateTranId = null)
        {
            string returnValue = "";
            AutoLogin(() =>
            {
                ApiCall(() =>
                {
                    Exception? exception = null;
                    try
                    {
                        // The raw reply is returned to the caller even when
                        // ThrowContextIsNullExceptionIfMatch throws, because the assignment has
                        // already happened.
                        returnValue = WebApiClient.Delete(formId, data);
                        ThrowContextIsNullExceptionIfMatch(returnValue);
                    }
                    catch (Exception ex)
                    {
                        exception = ex;
                    }
                    return new ApiCalledInfo
                    {
                        K3CloudAction = K3CloudAction.WebApiDelete,
                        Content = $"formId:{formId} data:{data}",
                        Result = returnValue,
                        Exception = exception,
                        RelateTranId = relateTranId
                    };
                });
            });
            return returnValue;
        }

        /// <summary>
        /// 暂存单据
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="formId">业务对象表单Id</param>
        /// <param name="param">请求参数Json</param>
        /// <param name="relateTranId">关联的事务Id</param>
        /// <returns></returns>
        public CommitResult Draft<T>(string formId, Param.DraftParam<T> param, long? relateTranId = null)
        {
            var data = param.ToJson();
            // The draft parameter is generic in T, but only its JSON form travels further; T does
            // not affect the call.
            var formName = GetFormName(this, formId);
            var result = Draft(formId, data, relateTranId);
            return CommitResult.FromReturnJson("暂存", formName, result, data);
        }

        /// <summary>
        /// 暂存单据
        /// </summary>
        /// <param name="formId">业务对象表单Id</param>
        /// <param name="data">请求参数Json</param>
        /// <param name="relateTranId">关联的事务Id</param>
        /// <returns></returns>
        public string Draft(string formId, string data, long? relateTranId = null)
        {
            string returnValue = "";
            AutoLogin(() =>
            {
                ApiCall(() =>
                {
                    Exception? exception = null;
                    try
                    {
                        // The draft reply goes through the same session check as every other write
                        // before it is recorded.
                        returnValue = WebApiClient.Draft(formId, data);
                        ThrowContextIsNullExceptionIfMatch(returnValue);
                    }
                    catch (Exception ex)
                    {
                        exception = ex;
                    }
                    return new ApiCalledInfo
                    {
                        K3CloudAction = K3CloudAction.WebApiDraft,
                        Content = $"formId:{formId} data:{data}",
                        Result = returnValue,
                        Exception = exception,
                        RelateTranId = relateTranId
                    };
                });
            });
            return returnValue;
        }

        /// <summary>
        /// 下推
        /// </summary>
        /// <param name="formId">业务对象表单Id</param>
        /// <param name="param">请求参数Json</param>
        /// <param name="relateTranId">关联的事务Id</param>
        /// <returns></returns>
        public CommitResult Push(string formId, Param.PushParam param, long? relateTranId = null)
        {
            var data = param.ToJson();
            // The name looked up here is for the source form passed as formId, not for whatever
            // target form the push parameters name.
            var formName = GetFormName(this, formId);
            var result = Push(formId, data, relateTranId);
            return CommitResult.FromReturnJson("下推", formName, result, data);
        }

        /// <summary>
        /// 下推
        /// </summary>
        /// <param name="formId">业务对象表单Id</param>
        /// <param name="data">请求参数Json</param>
        /// <param name="relateTranId">关联的事务Id</param>
        /// <returns></returns>
        public string Push(string formId, string data, long? relateTranId = null)
        {
            string returnValue = "";
            AutoLogin(() =>
            {
                ApiCall(() =>
                {
                    Exception? exception = null;
                    try
                    {
                        // The push reply text is recorded in full in ApiCalledInfo.Result, so
                        // large push results are carried into the record as is.
                        returnValue = WebApiClient.Push(formId, data);
                        ThrowContextIsNullExceptionIfMatch(returnValue);
                    }
                    catch (Exception ex)
                    {
                        exception = ex;
                    }
                    return new ApiCalledInfo
                    {
                        K3CloudAction = K3CloudAction.WebApiPush,
                        Content = $"formId:{formId} data:{data}",
                        Result = returnValue,
                        Exception = exception,
                        RelateTranId = relateTranId
                    };
                });
            });
            return returnValue;
        }

        /// <summary>
        /// 保存单据
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="formId">业务对象表单Id</param>
        /// <param name="param">请求参数Json</param>
        /// <param name="relateTranId">关联的事务Id</param>
        /// <returns></returns>
        public CommitResult Save<T>(string formId, Param.SaveParam<T> param, long? relateTranId = null)
        {
            var data = param.ToJson();
            // Shared with every other typed wrapper, the static name cache means repeated saves on
            // one form cost a single name query.
            var formName = GetFormName(this, formId);
            var result = Save(formId, data, relateTranId);
            return CommitResult.FromReturnJson("保存", formName, result, data);
        }

        /// <summary>
        /// 保存单据
        /// </summary>
        /// <param name="formId">业务对象表单Id</param>
        /// <param name="data">请求参数Json</param>
        /// <param name="relateTranId">关联的事务Id</param>
        /// <returns></returns>
        public string Save(string formId, string data, long? relateTranId = null)
        {
            string returnValue = "";
            AutoLogin(() =>
            {
                ApiCall(() =>
                {
                    Exception? exception = null;
                    try
                    {
                        // The save request is recorded with the WebApiSave tag and a Content that
                        // contains the full request JSON.
                        returnValue = WebApiClient.Save(formId, data);
                        ThrowContextIsNullExceptionIfMatch(returnValue);
                    }
                    catch (Exception ex)
                    {
                        exception = ex;
                    }
                    return new ApiCalledInfo
                    {
                        K3CloudAction = K3CloudAction.WebApiSave,
                        Content = $"formId:{formId} data:{data}",
                        Result = returnValue,
                        Exception = exception,
                        RelateTranId = relateTranId
                    };
                });
            });
            return returnValue;
        }

        /// <summary>
        /// 提交单据
        /// </summary>
        /// <param name="formId">业务对象表单Id</param>
        /// <param name="param">请求参数Json</param>
        /// <param name="relateTranId">关联的事务Id</param>
        /// <returns></returns>
        public CommitResult Submit(string formId, Param.SubmitParam param, long? relateTranId = null)
        {
            var data = param.ToJson();
            // The form name is resolved before submission so that CommitResult can label success
            // and failure messages.
            var formName = GetFormName(this, formId);
            var result = Submit(formId, data, relateTranId);
            return CommitResult.FromReturnJson("提交", formName, result, data);
        }

        /// <summary>
        /// 提交单据
        /// </summary>
        /// <param name="formId">业务对象表单Id</param>
        /// <param name="data">请求参数Json</param>
        /// <param name="relateTranId">关联的事务Id</param>
        /// <returns></returns>
        public string Submit(string formId, string data, long? relateTranId = null)
        {
            string returnValue = "";
            AutoLogin(() =>
            {
                ApiCall(() =>
                {
                    Exception? exception = null;
                    try
                    {
                        // The submit reply is checked for a lost session exactly as the other
                        // operations are.
                        returnValue = WebApiClient.Submit(formId, data);
                        ThrowContextIsNullExceptionIfMatch(returnValue);
                    }
                    catch (Exception ex)
                    {
                        exception = ex;
                    }
                    return new ApiCalledInfo
                    {
                        K3CloudAction = K3CloudAction.WebApiSubmit,
                        Content = $"formId:{formId} data:{data}",
                        Result = returnValue,
                        Exception = exception,
                        RelateTranId = relateTranId
                    };
                });
            });
            return returnValue;
        }

        /// <summary>
        /// 撤销分配
        /// </summary>
        /// <param name="formId">业务对象表单Id</param>
        /// <param name="param">请求参数Json</param>
        /// <param name="relateTranId">关联的事务Id</param>
        /// <returns></returns>
        public CommitResult CancelAssign(string formId, Param.CancelAssignParam param, long? relateTranId = null)
        {
            var data = param.ToJson();
            // The CommitResult label here is the Chinese word for undo rather than the full
            // cancel-allocation name used in the summary.
            var formName = GetFormName(this, formId);
            var result = CancelAssign(formId, data, relateTranId);
            return CommitResult.FromReturnJson("撤销", formName, result, data);
        }

        /// <summary>
        /// 撤销分配
        /// </summary>
        /// <param name="formId">业务对象表单Id</param>
        /// <param name="data">请求参数Json</param>
        /// <param name="relateTranId">关联的事务Id</param>
        /// <returns></returns>
        public string CancelAssign(string formId, string data, long? relateTranId = null)
        {
            string returnValue = "";
            AutoLogin(() =>
            {
                ApiCall(() =>
                {
                    Exception? exception = null;
                    try
                    {
                        // Same capture pattern; the record is tagged WebApiCancelAssign so it can
                        // be told apart from the allocation it reverses.
                        returnValue = WebApiClient.CancelAssign(formId, data);
                        ThrowContextIsNullExceptionIfMatch(returnValue);
                    }
                    catch (Exception ex)
                    {
                        exception = ex;
                    }
                    return new ApiCalledInfo
                    {
                        K3CloudAction = K3CloudAction.WebApiCancelAssign,
                        Content = $"formId:{formId} data:{data}",
                        Result = returnValue,
                        Exception = exception,
                        RelateTranId = relateTranId
                    };
                });
            });
            return returnValue;
        }

        /// <summary>
        /// 查看单据
        /// </summary>
        /// <param name="formId">业务对象表单Id</param>
        /// <param name="param">请求参数Json</param>
        /// <param name="relateTranId">关联的事务Id</param>
        /// <returns></returns>
        public string View(string formId, Param.ViewParam param, long? relateTranId = null)
        {
            // Unlike the write wrappers, View skips the form-name lookup and CommitResult and
            // returns the raw reply, leaving the caller to parse it.
            return View(formId, param.ToJson(), relateTranId);
        }

        /// <summary>
        /// 查看单据
        /// </summary>
        /// <param name="formId">业务对象表单Id</param>
        /// <param name="data">请求参数Json</param>
        /// <param name="relateTranId">关联的事务Id</param>
        /// <returns></returns>
        public string View(string formId, string data, long? relateTranId = null)
        {
            string returnValue = "";
            AutoLogin(() =>
            {
                ApiCall(() =>
                {
                    Exception? exception = null;
                    try
                    {
                        // A view reply can be large; it is stored whole in the record's Result
                        // just like the write replies.
                        returnValue = WebApiClient.View(formId, data);
                        ThrowContextIsNullExceptionIfMatch(returnValue);
                    }
                    catch (Exception ex)
                    {
                        exception = ex;
                    }
                    return new ApiCalledInfo
                    {
                        K3CloudAction = K3CloudAction.WebApiView,
                        Content = $"formId:{formId} data:{data}",
                        Result = returnValue,
                        Exception = exception,
                        RelateTranId = relateTranId
                    };
                });
            });
            return returnValue;
        }

        /// <summary>
        /// 查询单据元数据
        /// </summary>
        /// <param name="param">请求参数Json</param>
        /// <param name="relateTranId">关联的事务Id</param>
        /// <returns></returns>
        public FormBusinessInfo QueryBusinessInfo(Param.QueryBusinessInfoParam param, long? relateTranId = null)
        {
            // No form name is involved; the form to describe is named inside the serialized
            // parameter.
            var data = param.ToJson();
            // The reply is deserialized into a wrapper whose Result object holds both
            // ResponseStatus and NeedReturnData, and the code assumes that wrapper is not null.
            var result = JsonConvert.DeserializeObject<QueryBusinessInfoResult>(QueryBusinessInfo(data, relateTranId));
            // The API can report failure inside a well-formed reply, so the success flag is
            // checked before the metadata is used.
            if (!result!.Result.ResponseStatus.IsSuccess)
            {
                // All error messages are joined with commas into one plain Exception, for example
                // "a,b" for two errors.
                throw new Exception(string.Join(',', result.Result.ResponseStatus.Errors.Select(u => u.Message)));
            }
            // Only the metadata object is returned; the response status is dropped once it is
            // known to be successful.
            return result.Result.NeedReturnData;
        }

        /// <summary>
        /// 查询单据元数据
        /// </summary>
        /// <param name="data">请求参数Json</param>
        /// <param name="relateTranId">关联的事务Id</param>
        /// <returns></returns>
        public string QueryBusinessInfo(string data, long? relateTranId = null)
        {
            string returnValue = "";
            AutoLogin(() =>
            {
                ApiCall(() =>
                {
                    Exception? exception = null;
                    try
                    {
                        // The query takes no formId argument, so Content below records only the
                        // data JSON.
                        returnValue = WebApiClient.QueryBusinessInfo(data);
                        ThrowContextIsNullExceptionIfMatch(returnValue);
                    }
                    catch (Exception ex)
                    {
                        exception = ex;
                    }
                    return new ApiCalledInfo
                    {
                        K3CloudAction = K3CloudAction.WebApiQueryBusinessInfo,
                        Content = $"data:{data}",
                        Result = returnValue,
                        Exception = exception,
                        RelateTranId = relateTranId
                    };
                });
            });
            return returnValue;
        }

        /// <summary>
        /// 切换组织
        /// </summary>
        /// <param name="param">请求参数</param>
        /// <param name="relateTranId">关联的事务Id</param>
        /// <returns></returns>
        public CommitResult SwitchOrg(Param.SwitchOrgParam param, long? relateTranId = null)
        {
            var data = param.ToJson();
            // Switching organisation is not tied to a form, so CommitResult receives an empty form
            // name.
            var result = SwitchOrg(data, relateTranId);
            return CommitResult.FromReturnJson("切换组织", "", result, data);
        }

        /// <summary>
        /// 切换组织
        /// </summary>
        /// <param name="data">请求参数Json</param>
        /// <param name="relateTranId">关联的事务Id</param>
        /// <returns></returns>
        public string SwitchOrg(string data, long? relateTranId = null)
        {
            string returnValue = "";
            AutoLogin(() =>
            {
                ApiCall(() =>
                {
                    Exception? exception = null;
                    try
                    {
                        // No dedicated client method is used: the service is called by its full
                        // stub name through the generic Execute, with the JSON as the only
                        // argument.
                        returnValue = WebApiClient.Execute<string>("Kingdee.BOS.WebApi.ServicesStub.DynamicFormService.SwitchOrg", [data])!;
                        ThrowContextIsNullExceptionIfMatch(returnValue);
                    }
                    catch (Exception ex)
                    {
                        exception = ex;
                    }
                    return new ApiCalledInfo
                    {
                        K3CloudAction = K3CloudAction.WebApiSwitchOrg,
                        Content = $"data:{data}",
                        Result = returnValue,
                        Exception = exception,
                        RelateTranId = relateTranId
                    };
                });
            });
            return returnValue;
        }

        /// <summary>
        /// 附件下载
        /// </summary>
        /// <param name="param">请求参数</param>
        /// <param name="relateTranId">关联的事务Id</param>
        /// <returns></returns>
        public Param.AttachmentDownLoadResult AttachmentDownLoad(Param.AttachmentDownLoadParam param, long? relateTranId = null)
        {
            var data = param.ToJson();
            // The raw reply is parsed as a JSON object, and only its "Result" member is
            // deserialized into the download result.
            var jo = JObject.Parse(AttachmentDownLoad(data, relateTranId));
            jo = jo.Value<JObject>("Result");
            // jo is assumed non-null here; a reply without a "Result" object makes Value return
            // null before this line.
            var result = JsonConvert.DeserializeObject<Param.AttachmentDownLoadResult>(jo!.ToString());
            return result!;
        }

        /// <summary>
        /// 附件下载
        /// </summary> 
        /// <param name="data">请求参数Json</param>
        /// <param name="relateTranId">关联的事务Id</param>
        /// <returns></returns>
        public string AttachmentDownLoad(string data, long? relateTranId = null)
        {
            // As with the other raw calls, a failed download returns "" from this overload, and
            // JObject.Parse in the typed overload then receives that empty text.
            string returnValue = "";
            AutoLogin(() =>
            {
                ApiCall(() =>
                {
                    Exception? exception = null;
                    try
                    {
                        returnValue = WebApiClient.AttachmentDownLoad(data);
                        ThrowContextIsNullExceptionIfMatch(returnValue);
                    }
                    catch (Exception ex)
                    {
                        exception = ex;
                    }
                    return new ApiCalledInfo
                    {
                        K3CloudAction = K3CloudAction.WebApiAttachmentDownLoad,
                        Content = $"data:{data}",
                        Result = returnValue,
                        Exception = exception,
                        RelateTranId = relateTranId
                    };
                });
            });
            return returnValue;
        }

        #region 扩展方法

        /// <summary>
        /// 弹性域保存
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="formId">业务对象表单Id</param>
        /// <param name="param">请求参数</param>
        /// <param name="relateTranId">关联的事务Id</param>
        /// <returns>提交结果</returns>
        public CommitResult FlexSave<T>(string formId, Param.FlexSaveParam<T> param, long? relateTranId = null) where T : IEnumerable
        {
            // The IEnumerable constraint on T is the only difference from Save; serialization and
            // the name lookup work the same way.
            var data = param.ToJson();
            var formName = GetFormName(this, formId);
            var result = FlexSave(formId, data, relateTranId);
            return CommitResult.FromReturnJson("弹性域保存", formName, result, data);
        }

        /// <summary>
        /// 弹性域保存
        /// </summary>
        /// <param name="formId">业务对象表单Id</param>
        /// <param name="data">请求参数Json</param>
        /// <param name="relateTranId">关联的事务Id</param>
        /// <returns>提交结果</returns>
        public string FlexSave(string formId, string data, long? relateTranId = null)
        {
            string returnValue = "";
            AutoLogin(() =>
            {
                ApiCall(() =>
                {
                    Exception? exception = null;
                    try
                    {
                        // The flex-field save goes through its own WebApiClient method and is
                        // tagged WebApiFlexSave.
                        returnValue = WebApiClient.FlexSave(formId, data);
                        ThrowContextIsNullExceptionIfMatch(returnValue);
                    }
                    catch (Exception ex)
                    {
                        exception = ex;
                    }
                    return new ApiCalledInfo
                    {
                        K3CloudAction = K3CloudAction.WebApiFlexSave,
                        Content = $"formId:{formId} data:{data}",
                        Result = returnValue,
                        Exception = exception,
                        RelateTranId = relateTranId
                    };
                });
            });
            return returnValue;
        }

        #endregion

        /// <summary>
        /// 执行操作
        /// </summary>
        /// <param name="formId"></param>
        /// <param name="opNumber"></param>
        /// <param name="data"></param>
        /// <param name="relateTranId">关联的事务Id</param>
        /// <returns></returns>
        public string ExcuteOperation(string formId, string opNumber, string data, long? relateTranId = null)
        {
            // No typed overload exists for this call; callers pass the operation number and raw
            // JSON themselves and get the raw reply.
            string returnValue = "";
            AutoLogin(() =>
            {
                ApiCall(() =>
                {
                    Exception? exception = null;
                    try
                    {
                        returnValue = WebApiClient.ExcuteOperation(formId, opNumber, data);
                        ThrowContextIsNullExceptionIfMatch(returnValue);
                    }
                    catch (Exception ex)
                    {
                        exception = ex;
                    }
                    return new ApiCalledInfo
                    {
                        K3CloudAction = K3CloudAction.WebApiExcuteOperation,
                        Content = $"formId:{formId} opNumber:{opNumber} data:{data}",
                        Result = returnValue,
                        Exception = exception,
                        RelateTranId = relateTranId
                    };
                });
            });
            return returnValue;
        }

        /// <summary>
        /// 查询单据属性列表
        /// </summary>
        /// <param name="param">请求参数</param>
        /// <param name="relateTranId">关联的事务Id</param>
        /// <returns></returns>
        public List<Dictionary<string, object?>> ExecuteBillQuery(Param.QueryParam param, long? relateTranId = null)
        {
            // Environment.NewLine is replaced with a space so a filter written across several
            // lines reaches the server as one line. Only that exact platform sequence is replaced.
            param.FilterString = param.FilterString?.Replace(Environment.NewLine, " ");
            var data = param.ToJson();
            var jsonResult = ExecuteBillQuery(data, relateTranId);
            var result = new List<Dictionary<string, object?>> { };
            // Aliases are computed in FieldKeys order because the server returns each row as a
            // positional list. Column i of every row is stored under alias i.
            var fieldAliasNameList = param.FieldKeys.Select(GetFieldAliasName).ToList();
            foreach (var list in jsonResult)
            {
                // The row dictionary compares keys case-insensitively with the current culture, so
                // row["fid"] and row["FID"] find the same value.
                var row = new Dictionary<string, object?>(StringComparer.CurrentCultureIgnoreCase);
                result.Add(row);
                // The loop runs to the row's own length, so it relies on each row having no more
                // cells than there are field keys.
                for (int i = 0; i < list.Count; i++)
                {
                    row[fieldAliasNameList[i]] = list[i];
                }
            }
            return result;
        }

        /// <summary>
        /// 查询单据属性列表
        /// </summary>
        /// <param name="data">请求参数Json</param>
        /// <param name="relateTranId">关联的事务Id</param>
        /// <returns></returns>
        public List<List<object?>> ExecuteBillQuery(string data, long? relateTranId = null)
        {

            // The list starts empty, so a failed call returns an empty list rather than null
            // unless WebApiClient itself returned null.
            List<List<object?>> returnValue = [];
            AutoLogin(() =>
            {
                ApiCall(() =>
                {
                    Exception? exception = null;
                    try
                    {
                        returnValue = WebApiClient.ExecuteBillQuery(data);
                        // A bill query returns rows, not a JSON object. The text of the first cell
                        // is what gets checked for a lost session, because an error reply arrives
                        // as one row holding the error object.
                        var returnString = "";
                        if (returnValue?.Count > 0)
                        {
                            // Both levels are guarded, so an empty result or an empty first row
                            // leaves returnString as "" and the session check returns at once.
                            if (returnValue[0]?.Count > 0)
                            {
                                returnString = returnValue[0][0]?.ToString() ?? "";
                            }
                        }
                        ThrowContextIsNullExceptionIfMatch(returnString);

                        // Exactly one row whose first cell is a non-empty JObject is treated as an
                        // error envelope, not as data. Multi-row results never take this path.
                        if (returnValue?.Count == 1 && returnValue[0].Count > 0)
                        {
                            if (returnValue[0][0] is JObject p && p != null && p.Count > 0)
                            {
                                // The status is read from Result.ResponseStatus inside that first
                                // cell.
                                var jContext = p
                                .Value<JObject>("Result")!
                                .Value<JObject>("ResponseStatus");
                                // A missing ResponseStatus, or one with IsSuccess true, lets the
                                // single row through as ordinary data.
                                if (jContext != null && !jContext.Value<bool>("IsSuccess"))
                                {
                                    var jErrors = jContext.Value<JArray>("Errors");
                                    // Messages are joined with newlines. The thrown exception is
                                    // caught a few lines below, so it reaches only the record.
                                    throw new K3CloudWebApiClientException(string.Join(Environment.NewLine, jErrors!.Select(u => u.Value<string>("Message")!)));
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        exception = ex;
                    }
                    return new ApiCalledInfo
                    {
                        K3CloudAction = K3CloudAction.WebApiExecuteBillQuery,
                        Content = data,
                        Result = $"结果: {returnValue?.Count ?? 0} 行",
                        Exception = exception,
                        RelateTranId = relateTranId
                    };
                });
            });
            return returnValue!;
        }

        /// <summary>
        /// 通用调用接口
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="serviceName"></param>
        /// <param name="parameters"></param>
        /// <param name="relateTranId">关联的事务Id</param>
        /// <returns></returns>
        public T? Execute<T>(string serviceName, object[]? parameters = null, long? relateTranId = null)
        {
            // returnVal starts as default(T), which is what the caller gets if the call fails.
            T? returnVal = default;
            AutoLogin(() =>
            {
                ApiCall(() =>
                {
                    Exception? exception = null;
                    try
                    {
                        returnVal = WebApiClient.Execute<T>(serviceName, parameters);
                        // For a non-string T, ToString usually does not yield a JSON object. The
                        // parse then fails inside the check and it returns quietly, so only
                        // string-like results are really checked.
                        ThrowContextIsNullExceptionIfMatch(returnVal?.ToString() ?? "");
                    }
                    catch (Exception ex)
                    {
                        exception = ex;
                    }
                    return new ApiCalledInfo
                    {
                        K3CloudAction = K3CloudAction.WebApiExecute,
                        Content = $"serviceName:{serviceName} parameters:{string.Join(',', parameters?.Select(o => o?.ToString() ?? "") ?? [])}",
                        Result = "",
                        Exception = exception,
                        RelateTranId = relateTranId
                    };
                });
            });
            return returnVal;
        }

        /// <summary>
        /// 如果上下文为空,抛出异常
        /// </summary>
        /// <param name="returnValue"></param>
        /// <exception cref="K3CloudWebApiClientException"></exception>
        protected void ThrowContextIsNullExceptionIfMatch(string returnValue)
        {
            // Empty or whitespace replies are treated as carrying no session error.
            if (string.IsNullOrWhiteSpace(returnValue))
            {
                return;
            }
            JObject jobject;
            try
            {
                // Any text that does not parse as a JSON object is ignored, including a JSON array
                // such as a bill query's rows.
                jobject = JObject.Parse(returnValue);
            }
            catch
            {
                return;
            }
            if (jobject.Count == 0)
            {
                return;
            }
            // When the reply has no "Result" object, the top-level object itself is taken as the
            // status holder. Otherwise the nested Result.ResponseStatus is used, and a reply with
            // Result but no ResponseStatus returns on the next check.
            var res = jobject.Value<JObject>("Result") == null ? jobject : jobject.Value<JObject>("Result")!.Value<JObject>("ResponseStatus");
            if (res == null)
            {
                return;
            }
            // IsSuccess is preferred. Only when it is absent is the lowercase "success" flag read,
            // and a missing flag reads as false.
            var suc = res.Value<bool?>("IsSuccess");
            if ((suc == null ? res.Value<bool>("success") : res.Value<bool>("IsSuccess")) == true)
            {
                return;
            }
            // A failed status without an Errors array returns without throwing; only listed errors
            // can trigger the session exception.
            var errors = res.Value<JArray>("Errors");
            if (errors == null)
            {
                return;
            }
            foreach (var error in errors)
            {
                // Each message is assumed present. The loop stops at the first error matching one
                // of the three session-lost forms.
                string message = error.Value<string>("Message")!;
                //上下文为空,可能会话已过期,需要重新登录
                //{"data":null,"Result":{"Id":null,"NeedReturnData":null,"Result":null,"IsSuccess":null,"Message":null,"NeedChangeServerUrl":false,"ResponseStatus":{"IsSuccess":false,"Errors":[{"FieldName":null,"Message":"会话信息已丢失，请重新登录","DIndex":0}],"SuccessMessages":null,"MsgCode":0,"Data":null},"ServerUrl":null}}
                if (message.Equals("Context Is Null", StringComparison.CurrentCultureIgnoreCase)
                    || message.Equals("会话信息已丢失，请重新登录", StringComparison.CurrentCultureIgnoreCase)
                    || message.IndexOf("{ctx == null}", StringComparison.Ordinal) > -1
                    )
                {
                    // IsPublicCloud switches to a localized message about login configuration
                    // instead of the fixed text.
                    if (IsPublicCloud)
                    {
                        throw new K3CloudWebApiClientException(L.Text["公有云登录失败，请检查应用Id、应用密钥配置是否正确，金蝶是否指定登录用户、是否启用白名单设置"]);
                    }
                    // All three matching forms end in the same fixed message, whichever one was
                    // found.
                    throw new K3CloudWebApiClientException("Context Is Null");
                }
            }
        }

        /// <summary>
        /// Static and therefore shared by every client instance, keyed by form id. It is created
        /// with the default case-sensitive comparer, unlike the case-insensitive dictionaries built
        /// by QueryBosObjectType.
        /// </summary>
        static readonly ConcurrentDictionary<string, string> BosObjectTypeDic = [];
        /// <summary>
        /// 获取表单名称
        /// </summary>
        /// <param name="client"></param>
        /// <param name="formId"></param>
        /// <returns></returns>
        public static string GetFormName(K3CloudWebApiClient client, string formId)
        {
            // The first lookup on an empty cache loads every object type with an empty filter. If
            // that query yields nothing, the cache stays empty and the full load is tried again on
            // the next call.
            if (BosObjectTypeDic.Count == 0)
            {
                foreach (var (fId, fName) in QueryBosObjectType(client, ""))
                {
                    BosObjectTypeDic[fId] = fName;
                }
            }
            // A hit returns without any query, but the comparison here is case-sensitive, so
            // "sal_saleorder" misses when "SAL_SaleOrder" is cached.
            if (BosObjectTypeDic.ContainsKey(formId))
            {
                return BosObjectTypeDic[formId];
            }
            // On a miss, one query filtered to this id is made; its result dictionary ignores
            // case, so a differently cased id can still match.
            var dic = QueryBosObjectType(client, formId);
            if (!dic.ContainsKey(formId))
            {
                // Unknown ids are not cached, so every call with such an id issues a new query and
                // returns "".
                return "";
            }
            // The name is stored under the caller's spelling of formId, so one form can appear
            // under several cased keys.
            BosObjectTypeDic[formId] = dic[formId];
            return BosObjectTypeDic[formId];
        }

        private static Dictionary<string, string> QueryBosObjectType(K3CloudWebApiClient client, string formId)
        {
            // The typed ExecuteBillQuery is used, so rows come back keyed by the aliases "FID" and
            // "FName".
            var list = client.ExecuteBillQuery(new Param.QueryParam
            {
                FormId = "BOS_ObjectType",
                FieldKeys = ["FID", "FName"],
                FilterString = string.IsNullOrEmpty(formId) ? "" : $"FID = '{formId.Replace("'", "''")}'",
            });
            var dict = new Dictionary<string, string>(StringComparer.CurrentCultureIgnoreCase);

            foreach (var item in list)
            {
                // A null id becomes the key "", and a later row with the same id, compared
                // ignoring case, overwrites an earlier one.
                dict[item["FID"]?.ToString() ?? ""] = item["FName"]?.ToString() ?? "";
            }
            return dict;
        }

        /// <summary>
        /// 获取属性别名(空格隔开后取最后一个,即为别名)，剔除 . 前后空格
        /// </summary>
        /// <param name="fieldKey"></param>
        /// <returns></returns>
        public static string GetFieldAliasName(string fieldKey)
        {
            // The regex removes each dot together with any spaces around it, so "FMaterialId .
            // FNumber as Num" becomes "FMaterialIdFNumber as Num".
            fieldKey = Regex.Replace(fieldKey, @"\s*\.\s*", "");
            // Splitting on spaces and taking the last token gives the alias: that example yields
            // "Num", and a key without a space is returned as is.
            var items = fieldKey.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            // This expects at least one non-space token; the key must not be empty or blank.
            fieldKey = items[items.Length - 1];
            return fieldKey;
        }

        /// <summary>
        /// 取得去掉  FNumber as xxx  可以 取得原始  FNumber
        /// </summary>
        /// <param name="fieldKey"></param>
        /// <returns></returns>
        public static string? GetOriginFieldName(string fieldKey)
        {
            // " as " is replaced with a space ignoring case, then the first space-separated token
            // is taken. For example "FNumber AS Code" becomes "FNumber", and dotted paths keep
            // their dots. A null key yields null.
            var items = fieldKey?.Trim().Replace(" as ", " ", StringComparison.CurrentCultureIgnoreCase).Split([' '], StringSplitOptions.RemoveEmptyEntries);
            if (items == null)
            {
                return null;
            }
            return items[0];
        }
    }
}
