/*
 * Lists the Kingdee API operations a call can be tagged with. WebApiClientBase.ApiCall passes the
 * value from ApiCalledInfo into each ApiCalled event.
 */
namespace Lanvirex.Application.Adapter.K3Cloud.ApiClient;

/// <summary>
/// 金蝶接口操作类型（调用日志的操作名称）
/// </summary>
public enum K3CloudAction
{
    WebApiAllocate,
    WebApiAudit,
    WebApiUnAudit,
    WebApiDelete,
    WebApiDraft,
    WebApiPush,
    WebApiSave,
    WebApiSubmit,
    WebApiCancelAssign,
    WebApiView,
    WebApiQueryBusinessInfo,
    WebApiSwitchOrg,
    WebApiAttachmentDownLoad,
    WebApiFlexSave,
    WebApiExcuteOperation,
    WebApiExecuteBillQuery,
    WebApiExecute,
}
