// Stand-in for Kingdee.CDP.WebApi.SDK (K3Cloud ERP server, not rebuilt): the WebAPI client; after a login its calls go to the in-memory ERP (K3CloudStore.Shared).
using Kingdee.CDP.WebApi.SDK.Common;
using Kingdee.CDP.WebApi.SDK.Core;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Kingdee.CDP.WebApi.SDK
{
    public class K3CloudApi
    {
        bool loggedIn;

        /// <summary>The server address is kept only as given: every client works on the one in-memory ERP.</summary>
        public K3CloudApi(string serverUrl = null) => ServerUrl = serverUrl;

        public string ServerUrl { get; }

        /// <summary>Sign-in is not rebuilt: any account and user are let in (LoginResultType 1).</summary>
        public string ValidateLogin(string acctId, string userName, string password, int lcid) => Login(acctId, userName);

        /// <summary>
        /// The app secret and lcid are ignored and only a non-empty appId is checked, whereas the
        /// real WebAPI checks the app secret on the server before it lets the caller in.
        /// </summary>
        public string LoginByAppSecret(string acctId, string userName, string appId, string appSecret, int lcid) =>
            string.IsNullOrEmpty(appId) ? LoginReply(0, "AppId 不能为空") : Login(acctId, userName);

        string Login(string acctId, string userName)
        {
            if (string.IsNullOrEmpty(acctId) || string.IsNullOrEmpty(userName)) return LoginReply(0, "账套和用户不能为空");
            loggedIn = true;
            return LoginReply(1, "");
        }

        static string LoginReply(int type, string message)
        {
            var session = type == 1 ? Guid.NewGuid().ToString("N") : null;
            return new JObject
            {
                ["Message"] = message, ["MessageCode"] = type == 1 ? "" : "LoginFailed", ["LoginResultType"] = type,
                ["SessionId"] = session, ["KDSVCSessionId"] = session, ["UserToken"] = session,
            }.ToString(Formatting.None);
        }

        /// <summary>
        /// No HTTP request is sent to ServerUrl: the operation runs in this process on
        /// K3CloudStore.Shared, while the real SDK posts each call to the server.
        /// </summary>
        string Call(string data, Func<K3CloudStore, JObject, JObject> action) =>
            (loggedIn ? action(K3CloudStore.Shared, JObject.Parse(string.IsNullOrWhiteSpace(data) ? "{}" : data)) : K3CloudResponse.Failure(K3CloudResponse.SessionLost, 1))
            .ToString(Formatting.None);

        public string Save(string formId, string data) => Call(data, (s, p) => s.Save(formId, p));
        public string Draft(string formId, string data) => Call(data, (s, p) => s.Save(formId, p, draft: true));
        public string Submit(string formId, string data) => Call(data, (s, p) => s.Operate(formId, "Submit", p));
        public string Audit(string formId, string data) => Call(data, (s, p) => s.Operate(formId, "Audit", p));
        public string UnAudit(string formId, string data) => Call(data, (s, p) => s.Operate(formId, "UnAudit", p));
        public string CancelAssign(string formId, string data) => Call(data, (s, p) => s.Operate(formId, "CancelAssign", p));
        public string Delete(string formId, string data) => Call(data, (s, p) => s.Operate(formId, "Delete", p));
        public string ExcuteOperation(string formId, string opNumber, string data) => Call(data, (s, p) => s.Operate(formId, opNumber, p));
        public string View(string formId, string data) => Call(data, (s, p) => s.View(formId, p));
        public string Push(string formId, string data) => Call(data, (s, p) => s.Push(formId, p));
        public string Allocate(string formId, string data) => Call(data, (s, p) => s.Allocate(formId, p));
        public string FlexSave(string formId, string data) => Call(data, (s, p) => s.FlexSave(formId, p));
        public string QueryBusinessInfo(string data) => Call(data, (s, p) => s.QueryBusinessInfo(p));
        public string AttachmentDownLoad(string data) => Call(data, (s, p) => s.AttachmentDownLoad(p));

        /// <summary>Rows of values; a failure comes as one row holding the reply object.</summary>
        public List<List<object>> ExecuteBillQuery(string data) =>
            loggedIn ? K3CloudStore.Shared.Query(JObject.Parse(data)) : [[K3CloudResponse.Failure(K3CloudResponse.SessionLost, 1)]];

        /// <summary>
        /// A WebAPI service by name ("...DynamicFormService.Save" etc.): form operations take [formId, data]
        /// (ExcuteOperation [formId, opNumber, data]), SwitchOrg, QueryBusinessInfo, AttachmentDownLoad and ExecuteBillQuery take [data].
        /// </summary>
        public T Execute<T>(string serviceName, object[] parameters)
        {
            var p = (parameters ?? []).Select(u => u as string ?? JsonConvert.SerializeObject(u)).ToArray();
            string Arg(int i) => i < p.Length ? p[i] : null;
            object result = serviceName[(serviceName.LastIndexOf('.') + 1)..] switch
            {
                "SwitchOrg" => Call(Arg(0), (s, d) => s.SwitchOrg(d)),
                "QueryBusinessInfo" => QueryBusinessInfo(Arg(0)),
                "AttachmentDownLoad" => AttachmentDownLoad(Arg(0)),
                "ExecuteBillQuery" => ExecuteBillQuery(Arg(0)),
                "ExcuteOperation" => ExcuteOperation(Arg(0), Arg(1), Arg(2)),
                "Save" => Save(Arg(0), Arg(1)),
                "Draft" => Draft(Arg(0), Arg(1)),
                "Submit" => Submit(Arg(0), Arg(1)),
                "Audit" => Audit(Arg(0), Arg(1)),
                "UnAudit" => UnAudit(Arg(0), Arg(1)),
                "CancelAssign" => CancelAssign(Arg(0), Arg(1)),
                "Delete" => Delete(Arg(0), Arg(1)),
                "View" => View(Arg(0), Arg(1)),
                "Push" => Push(Arg(0), Arg(1)),
                "Allocate" => Allocate(Arg(0), Arg(1)),
                "FlexSave" => FlexSave(Arg(0), Arg(1)),
                _ => K3CloudResponse.Failure($"服务 {serviceName} 不存在").ToString(Formatting.None),
            };
            if (result is T same) return same;
            var json = result as string ?? JsonConvert.SerializeObject(result);
            return typeof(T) == typeof(string) ? (T)(object)json : JsonConvert.DeserializeObject<T>(json);
        }
    }
}
