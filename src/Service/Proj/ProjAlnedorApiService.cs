/*
 * Wraps an external supplier-label HTTP API as dynamic API endpoints. Each endpoint builds a
 * JObject from its input and the configured vendor code, sends it through PostApi, and hands the
 * raw response text to ProjAlnedorMessage<T>. That constructor throws when the body's RESULT field
 * is "N" and otherwise deserializes the whole body into T. PostApi reads the base URL and
 * Basic-auth credentials from the AlnedorApi configuration section on every call. RequestUrl<T>
 * instead posts to a path under /api/AlnedorApi/ on the host configured as AlnedorApi:ApiUrl,
 * unwraps an AdminResult envelope, and returns the Result of a ProjAlnedorDto<T>.
 */
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Admin.NET.Core;
using Furion;
using Furion.DependencyInjection;
using Furion.DynamicApiController;
using Furion.FriendlyException;
using Furion.RemoteRequest.Extensions;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Lanvirex.Application.Proj.Dto;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Dynamic;

namespace Lanvirex.Application.Service.Proj
{
    /// <summary>
    /// 华勤接口对接
    /// </summary>
    [ApiDescriptionSettings("华勤接口", Order = 100, Name = "AlnedorApi")]
    public class ProjAlnedorApiService : IDynamicApiController, ITransient
    {
        /// <summary>
        /// 服务对象
        /// </summary>
        public IServiceProvider ServiceProvider { get; set; }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="serviceProvider"></param>
        public ProjAlnedorApiService(IServiceProvider serviceProvider)
        {
            ServiceProvider = serviceProvider;
        }

        /// <summary>
        /// 调用API
        /// </summary>
        /// <returns></returns>
        private async Task<object> PostApi(string address, JObject json)
        {
            // The base URL is read from configuration on each call. A leading slash on address is
            // removed so that the join adds exactly one separator: "/api/x" becomes "api/x" and
            // the path becomes "{base}/api/x". A trailing slash on the configured URL is left as
            // it is.
            string baseAddress = App.GetConfig<string>("AlnedorApi:Url");
            if (address.StartsWith("/"))
            {
                address = address.Remove(0, 1);
            }
            string path = $"{baseAddress}/{address}";

            string username = App.GetConfig<string>("AlnedorApi:Username");
            string password = App.GetConfig<string>("AlnedorApi:Password");
            string vendorCode = App.GetConfig<string>("AlnedorApi:VendorCode");

            // Basic authentication: "username:password" is encoded as UTF-8 bytes and then Base64,
            // and the result is sent after the "Basic " prefix.
            string credentials = Convert.ToBase64String(Encoding.UTF8.GetBytes(username + ":" + password));

            HttpClient httpClient = new HttpClient();
            var request = new HttpRequestMessage(HttpMethod.Post, path);
            request.Headers.Add("Authorization", "Basic " + credentials);

            // The body is the JObject's ToString() output, which Newtonsoft writes indented.
            // Passing a null encoding makes StringContent fall back to UTF-8.
            var content = new StringContent(json.ToString(), null, "application/json");
            request.Content = content;

            HttpResponseMessage response = await httpClient.SendAsync(request);
            // A non-2xx status throws HttpRequestException here, so callers only ever see bodies
            // from successful responses. Errors the remote side reports inside a 2xx body are
            // caught later by the RESULT check in ProjAlnedorMessage.
            response.EnsureSuccessStatusCode();

            // The declared type is object, but the value is always the response string, which each
            // caller casts back with (string).
            return await response.Content.ReadAsStringAsync();
        }



        /// <summary>
        /// 根据送货单号获取送货单明细
        /// </summary>
        /// <param name="input">入参</param>
        /// <returns></returns>
        [HttpPost("getAsnDetail")]
        [AllowAnonymous]
        public async Task<ProjAlnedorMessage<ProjAlnedorShipmentListDto>> GetAsnDetail(ProjBridaNoretAsnDetailInput input)
        {
            // The vendor code is always sent. The shipment number and the date bounds are added
            // only when supplied, with dates written as yyyy-MM-dd.
            string vendorCode = App.GetConfig<string>("AlnedorApi:VendorCode");
            JObject data = new JObject
            {
                ["VENDOR_CODE"] = vendorCode
            };
            // IsNullOrEmpty skips both null and "", so an empty shipment number leaves the key out
            // instead of sending an empty value.
            if (!string.IsNullOrEmpty(input.ShipmentNum))
            {
                data["SHIPMENT_NUM"] = input.ShipmentNum;
            }
            if (input.DateBegin.HasValue)
            {
                data["DATE_B"] = input.DateBegin.Value.ToString("yyyy-MM-dd");
            }
            if (input.DateEnd.HasValue)
            {
                data["DATE_E"] = input.DateEnd.Value.ToString("yyyy-MM-dd");
            }
            var res = await PostApi("api/srm-finance/newLabel/getAsnDetail", data);
            // Throws if the body reports RESULT "N"; otherwise the whole body is deserialized into
            // ProjAlnedorShipmentListDto.
            return new ProjAlnedorMessage<ProjAlnedorShipmentListDto>((string)res);
        }


        /// <summary>
        /// 条码推送
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [HttpPost("barcodePush")]
        [AllowAnonymous]
        public async Task<object> BarcodePush(ProjAlnedorBarcodePushInput input)
        {
            string vendorCode = App.GetConfig<string>("AlnedorApi:VendorCode");


            JArray cartonList = new JArray();
            // CartonList and SnList must be non-null, because foreach over null throws
            // NullReferenceException.
            foreach (var item in input.CartonList)
            {
                // DATE_CODE, ORIGINAL_DATE_CODE and LOTNO all carry the same DateCode formatted as
                // yyyyMMdd. MANUFACTURER, MADE_IN and CATEGORY are fixed constants and are not
                // read from the input.
                JObject carton = new JObject
                {
                    ["CARTON_NO"] = item.CartonNo,//                  箱号
                    ["QTY"] = item.Qty,//                        包装数量
                    ["ITEM_NUMBER"] = item.ItemNumber,//             料号
                    ["SPEC"] = item.Spec,//                      规格型号
                    ["DATE_CODE"] = item.DateCode.ToString("yyyyMMdd"),//            生产周(日)期,  格式为YYYYMMDD
                    ["ORIGINAL_DATE_CODE"] = item.DateCode.ToString("yyyyMMdd"),//   本体周(日)期     格式为YYYYMMDD, 新增判取NVL(ORIGINAL_DATE_CODE,DATE_CODE)不能为空
                    ["LOTNO"] = item.DateCode.ToString("yyyyMMdd"),//               批次号  DATE_CODE
                    ["MANUFACTURER"] = "Tellaria",//                以条码上厂家属性为准，与PLM一致
                    ["MADE_IN"] = "China",//                     以条码上属性为准 与PLM一致
                    ["CATEGORY"] = "2.69"//                       CATEGORY 二阶类别,与PLM中二阶料号属性对应
                };
                cartonList.Add(carton);
            }

            var snList = new JArray();
            foreach (var item in input.SnList)
            {

                // Same fields as a carton row, plus SN_NO. CARTON_NO links each serial to its
                // carton.
                JObject sn = new JObject
                {
                    ["CARTON_NO"] = item.CartonNo,//箱号,
                    ["SN_NO"] = item.SnNo,//UID
                    ["QTY"] = item.Qty,//               包装数量
                    ["ITEM_NUMBER"] = item.ItemNumber,//料号
                    ["SPEC"] = item.Spec,//        规格型号
                    ["DATE_CODE"] = item.DateCode.ToString("yyyyMMdd"),//              生产周(日)期,   格式为YYYYMMDD
                    ["ORIGINAL_DATE_CODE"] = item.DateCode.ToString("yyyyMMdd"),//      格式为YYYYMMDD
                    ["LOTNO"] = item.DateCode.ToString("yyyyMMdd"),//                  批次号    DATE_CODE
                    ["MANUFACTURER"] = "Tellaria",//               以条码上厂家属性为准，与PLM一致
                    ["MADE_IN"] = "China",//                  以条码上属性为准 与PLM一致
                    ["CATEGORY"] = "2.69"//                  CATEGORY 二阶类别,与PLM中二阶料号属性对应
                };

                snList.Add(sn);
            }

            // The millisecond timestamp is appended to ShipmentNum to form BATCH_NO. For example,
            // shipment "S1" at timestamp 123 gives "S1123", so repeated pushes for one shipment
            // get distinct batch numbers unless they land in the same millisecond.
            long unixTimeMilliseconds = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(); // 获取当前毫秒时间戳


            // TOTALNUM counts serial rows only, not cartons. Paging is fixed at page 1 with size
            // 10000, so the whole push goes in one request.
            JObject data = new JObject
            {
                ["BATCH_NO"] = input.ShipmentNum + unixTimeMilliseconds,
                ["VENDOR_CODE"] = vendorCode,
                ["SHIPMENT_NUM"] = input.ShipmentNum,
                ["CARTONLIST"] = cartonList,
                ["SNLIST"] = snList,
                ["TOTALNUM"] = input.SnList.Count,
                ["PAGENO"] = 1,
                ["PAGESIZE"] = 10000
            };
            var res = await PostApi("api/srm-finance/newLabel/barcodePush", data);
            return new ProjAlnedorMessage<object>((string)res);
        }

        /// <summary>
        /// 取消条码
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [HttpPost("unBarcodePush")]
        [AllowAnonymous]
        public async Task<object> UnBarcodePush(ProjAlnedorUnBarcodePushInput input)
        {
            string vendorCode = App.GetConfig<string>("AlnedorApi:VendorCode");

            // Only the vendor code and shipment number are sent. No carton or serial list narrows
            // which barcodes are unbound.
            JObject data = new JObject
            {
                ["VENDOR_CODE"] = vendorCode,
                ["SHIPMENT_NUM"] = input.ShipmentNum,
            };
            var res = await PostApi("api/srm-finance/newLabel/barcodeUnbind", data);
            return new ProjAlnedorMessage<object>((string)res);
        }


        /// <summary>
        /// 获取华勤uid序列号
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [HttpPost("queryHqUid")]
        [AllowAnonymous]
        public async Task<ProjAlnedorMessage<ProjAlnedorQueryHqUidDto>> QueryHqUid(ProjAlnedorQueryHqUidInput input)
        {
            string vendorCode = App.GetConfig<string>("AlnedorApi:VendorCode");

            List<string> barcodeTypeLimit = new List<string> { "外箱", "内箱" };

            // A null BarcodeType is turned into "" and fails the check. List.Contains uses
            // ordinal, case-sensitive string equality, so the value must match one of the two
            // labels exactly.
            if (!barcodeTypeLimit.Contains(input.BarcodeType ?? ""))
            {
                throw Oops.Bah("BarcodeType参数,只能传[外箱][内箱]");
            }
            // Counts of zero or below are rejected before any HTTP call is made.
            if (input.BarcodeNumber <= 0)
            {
                throw Oops.Bah("数量不能少于或等于0");
            }

            JObject data = new JObject
            {
                ["VENDOR_CODE"] = vendorCode,
                ["BARCODE_TYPE"] = input.BarcodeType,
                ["BAECODE_NUMBER"] = input.BarcodeNumber,
            };
            var res = await PostApi("api/srm-finance/newLabel/queryHqUid", data);
            return new ProjAlnedorMessage<ProjAlnedorQueryHqUidDto>((string)res);
        }



        /// <summary>
        /// 调用接口
        /// </summary>
        /// <param name="requestUrl"></param>
        /// <param name="input"></param>
        /// <returns></returns>
        public async Task<T> RequestUrl<T>(string requestUrl, object input) where T : new()
        {
            string apiUrl = App.GetConfig<string>("AlnedorApi:ApiUrl");
            // Posts input as the request body and reads the reply as a raw JsonElement, then
            // re-parses its text with Newtonsoft into AdminResult<object>.
            var result = await (apiUrl + "/api/AlnedorApi/" + requestUrl).SetBody(input).PostAsAsync<System.Text.Json.JsonElement>();

            var respJson = JsonConvert.DeserializeObject<AdminResult<object>>(result.GetRawText());
            // Any Type other than "success" becomes a friendly exception that carries the
            // envelope's Message.
            if (respJson.Type != "success")
            {
                throw Oops.Bah(respJson.Message);
            }

            // When Newtonsoft deserializes into object, a JSON string arrives as string and an
            // object arrives as JObject. On the string path the text is parsed twice: first as
            // ProjAlnedorJsonDto to check for "N", then as ProjAlnedorDto<T> to extract Result.
            if (respJson.Result is string)
            {
                var converRes = JsonConvert.DeserializeObject<ProjAlnedorJsonDto>(respJson.Result?.ToString() ?? "");
                if ((converRes.Result ?? "") == "N")
                {
                    throw Oops.Bah((converRes.MESSAGE));
                }

                return JsonConvert.DeserializeObject<ProjAlnedorDto<T>>(respJson.Result?.ToString() ?? "").Result;
            }
            else
            {
                // The object path serializes the token back to text and reads it as
                // ProjAlnedorDto<T>. This path has no "N" check.
                return JsonConvert.DeserializeObject<ProjAlnedorDto<T>>(JsonConvert.SerializeObject(respJson.Result)).Result;
            }
        }
    }


    /// <summary>
    /// 华勤消息对象
    /// <typeparamref name="T"/>
    /// </summary>
    public class ProjAlnedorMessage<T> where T : new()
    {
        /// <summary>
        /// 消息数据
        /// </summary>
        public T Result { get; set; }
     
        /// <summary>
        /// Parses the body into a case-insensitive dictionary, so "RESULT", "Result" and "result"
        /// all match. If that value is "N", it throws with the MESSAGE entry. A body without RESULT
        /// skips the check entirely.
        /// </summary>
        public ProjAlnedorMessage(string resultJson)
        {
            var settings = new JsonSerializerSettings();
            settings.Converters.Add(new CustomDictionaryConverter());

            var converRes = JsonConvert.DeserializeObject<Dictionary<string, object>>(resultJson, settings);
            if (converRes.ContainsKey("RESULT"))
            {
                if ((converRes["RESULT"]?.ToString() ?? "") == "N")
                {
                    throw Oops.Bah($"接口抛错: {converRes["MESSAGE"]}");
                }
            }
            // The body is deserialized a second time into T, without the custom converter, so T's
            // properties map from the top-level fields of the response.
            Result = JsonConvert.DeserializeObject<T>(resultJson);

        }
    }


    /// <summary>
    /// 华勤消息对象
    /// <typeparamref name="T"/>
    /// </summary>
    public class ProjAlnedorDto<T> where T : new()
    {
        /// <summary>
        /// 消息数据
        /// </summary>
        public T Result { get; set; }
        
        /// <summary>
        /// 消息
        /// </summary>
        public string MESSAGE { get; set; }
    }

    /// <summary>
    /// 华勤消息对象
    /// </summary>
    public class ProjAlnedorJsonDto
    {
        /// <summary>
        /// 状态结果
        /// S-成功 N-失败
        /// </summary>
        public string Result { get; set; }

        /// <summary>
        /// 消息
        /// </summary>
        public string MESSAGE { get; set; }
    }

    /// <summary>
    /// Swaps the default Dictionary&lt;string, object&gt; creation for one built with
    /// OrdinalIgnoreCase. This makes key lookups such as ContainsKey("RESULT") ignore the letter
    /// case the remote side uses.
    /// </summary>
    public class CustomDictionaryConverter : JsonConverter
    {
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // Writing is left unchanged and delegates straight to the serializer.
            serializer.Serialize(writer, value);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var dictionary = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            // Populate fills the case-insensitive dictionary from the reader in place of the
            // default dictionary Newtonsoft would build.
            serializer.Populate(reader, dictionary);
            return dictionary;
        }

        public override bool CanConvert(Type objectType)
        {
            // Matches only the exact type Dictionary<string, object>, not subclasses or other
            // dictionary types.
            return objectType == typeof(Dictionary<string, object>);
        }
    }
}
