// Stand-in for Kingdee.CDP.WebApi.SDK (K3Cloud ERP server, not rebuilt): the JSON replies of the in-memory ERP, in the shape the WebAPI gives.
using Newtonsoft.Json.Linq;

namespace Kingdee.CDP.WebApi.SDK.Common
{
    public static class K3CloudResponse
    {
        public const string SessionLost = "会话信息已丢失，请重新登录";

        /// <summary>{"Result":{"ResponseStatus":{...},"Id","Number","NeedReturnData"}}; IsSuccess only when there are no errors.</summary>
        public static JObject Status(List<(object Id, string Number)> entities, List<string> errors, JArray needReturnData = null, int msgCode = 0)
        {
            var result = new JObject
            {
                ["ResponseStatus"] = new JObject
                {
                    ["IsSuccess"] = errors.Count == 0,
                    ["Errors"] = new JArray(errors.Select(m => new JObject { ["FieldName"] = null, ["Message"] = m, ["DIndex"] = 0 })),
                    ["SuccessEntitys"] = new JArray(entities.Select((e, i) => new JObject { ["Id"] = JToken.FromObject(e.Id ?? 0), ["Number"] = e.Number, ["DIndex"] = i })),
                    ["SuccessMessages"] = new JArray(),
                    ["MsgCode"] = errors.Count == 0 ? 0 : msgCode == 0 ? 11 : msgCode,
                },
            };
            if (entities.Count > 0)
            {
                result["Id"] = JToken.FromObject(entities[0].Id ?? 0);
                result["Number"] = entities[0].Number;
            }
            if (needReturnData != null) result["NeedReturnData"] = needReturnData;
            return new JObject { ["Result"] = result };
        }

        public static JObject Failure(string message, int msgCode = 11) => Status([], [message], null, msgCode);

        /// <summary>{"Result":{"Result":value}}: the reply of View and of calls that give data.</summary>
        public static JObject Data(JToken value) => new() { ["Result"] = new JObject { ["Result"] = value } };
    }
}
