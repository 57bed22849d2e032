namespace Lanvirex.Application.Adapter.K3Cloud.ApiClient;

public class K3CloudAction
{
    public static K3CloudAction WebApiAllocate { get; set; }
    public static K3CloudAction WebApiAudit { get; set; }
    public static K3CloudAction WebApiUnAudit { get; set; }
    public static K3CloudAction WebApiDelete { get; set; }
    public static K3CloudAction WebApiDraft { get; set; }
    public static K3CloudAction WebApiPush { get; set; }
    public static K3CloudAction WebApiSave { get; set; }
    public static K3CloudAction WebApiSubmit { get; set; }
    public static K3CloudAction WebApiCancelAssign { get; set; }
    public static K3CloudAction WebApiView { get; set; }
    public static K3CloudAction WebApiQueryBusinessInfo { get; set; }
    public static K3CloudAction WebApiSwitchOrg { get; set; }
    public static K3CloudAction WebApiAttachmentDownLoad { get; set; }
    public static K3CloudAction WebApiFlexSave { get; set; }
    public static K3CloudAction WebApiExcuteOperation { get; set; }
    public static K3CloudAction WebApiExecuteBillQuery { get; set; }
    public static K3CloudAction WebApiExecute { get; set; }
}
