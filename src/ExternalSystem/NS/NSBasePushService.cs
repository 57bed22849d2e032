/*
 * Base class that pushes local rows to NS through a script and deploy pair. SaveEsObject builds
 * the post parameters from the setting's EsBizKey and Deploy, lets subclasses change the rows in
 * BeforeNSSaveBill, then posts them and times the call. It logs the call as an ErpNSApiCallLog and
 * turns the JSON reply into an EsSyncPushResult. Success and fail entries in the reply fill the
 * target ids and the message text.
 */
using Admin.NET.Core;
using Microsoft.Extensions.DependencyInjection;
using Lanvirex.Application.Adapter.NS;
using Lanvirex.Application.ExternalSystem.Dto;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Entity.NS;
using System.Text.Json;
using Yitter.IdGenerator;

namespace Lanvirex.Application.ExternalSystem.NS
{
    /// <summary>
    /// 提交到 NS的服务
    /// </summary>
    public abstract class NSBasePushService<TLocalObject> : BaseEsSyncPushService<TLocalObject>
        where TLocalObject : EsBasePush
    {
        protected NSInterface NSInterface { get; }
        /// <summary>
        /// Sent as the "deploy" parameter and stored in the call log, and subclasses may override
        /// it.
        /// </summary>
        protected virtual string Deploy => "1";

        protected NSBasePushService(IServiceScopeFactory scopeFactory, IServiceProvider serviceProvider)
            : base(scopeFactory, serviceProvider)
        {
            NSInterface = serviceProvider.GetService<NSInterface>()!;
        }

        protected override async Task<EsSyncPushResult> SaveEsObject(EsSyncPushSetting pushSetting, List<Dictionary<string, object>> pushObjects, SysUser createUser)
        {
            var apiPostData = new Dictionary<string, string>()
            {
                { "script", pushSetting.EsBizKey },
                { "deploy", Deploy },
            };

            // The hook runs before the post, so any change it makes to pushObjects is sent and
            // also recorded in Param.
            BeforeNSSaveBill(pushSetting, pushObjects, createUser);

            // BeginTime and EndTime are wall-clock stamps, while UseTime comes from the stopwatch
            // wrapped tightly around the post.
            var beginDateTime = DateTime.Now;
            System.Diagnostics.Stopwatch stopWatch = new System.Diagnostics.Stopwatch();    // 创建一个计时器
            stopWatch.Start();  // 开始计时
            var result = await NSInterface.PostData(apiPostData, pushObjects);
            stopWatch.Stop();   // 结束计时
            var millsec = stopWatch.ElapsedMilliseconds;

            var apiLog = new ErpNSApiCallLog
            {
                Id = YitIdHelper.NextId(),
                RelateTranId = 0,
                BeginTime = beginDateTime,
                EndTime = DateTime.Now,
                UseTime = millsec,
                ActionName = pushSetting.Name,
                Content = "",
                Result = result,
                ScriptId = pushSetting.EsBizKey,
                DeployId = Deploy,
            };
            // The log is written before the reply is parsed, so the call is recorded even if
            // deserialization throws on a malformed reply.
            await WriteSapReceiveLog(apiLog);

            var jsonOption = new JsonSerializerOptions
            {
                PropertyNameCaseInsensitive = true // 忽略大小写
            };
            var responseDto = JsonSerializer.Deserialize<NSResponseDto>(result, jsonOption);
            // True only when Fail exists and is empty. A missing Data or Fail makes the comparison
            // null == 0, which is false. Two successes with an empty Fail list give true.
            var isSuccess = responseDto?.Data?.Fail?.Count == 0;
            var esMessages = new List<string>();
            var targetIds = new List<string>();
            if (responseDto?.Data?.Success != null)
            {
                foreach (var success in responseDto.Data.Success)
                {
                    // Ids are joined with commas into TargetId, so ids 101 and 102 become
                    // "101,102".
                    targetIds.Add(success.Id.ToString());
                    esMessages.Add($"Success: {success.ExternalId} -> {success.Id}");
                }
            }

            if (responseDto?.Data?.Fail != null)
            {
                foreach (var fail in responseDto.Data.Fail)
                {
                    // All messages are joined with ";" into Message, with success lines first and
                    // then fail lines.
                    esMessages.Add($"Fail: {fail.ExternalId} - {fail.Error}");
                }
            }

            // TargetBillNo is always empty here, so write-backs that copy it store an empty
            // string.
            return new EsSyncPushResult
            {
                IsSuccess = isSuccess,
                BizKey = pushSetting.EsBizKey, // script id
                Param = JsonSerializer.Serialize(pushObjects),
                Result = result,
                Message = string.Join(";", esMessages),
                TargetId = string.Join(",", targetIds),
                TargetBillNo = "",
            };
        }

        /// <summary>
        /// No-op by default, and subclasses override it to change rows just before the post.
        /// </summary>
        protected virtual void BeforeNSSaveBill(EsSyncPushSetting pushSetting, List<Dictionary<string, object>> pushObjects, SysUser createUser)
        {
        }

        public Task WriteSapReceiveLog(ErpNSApiCallLog log)
        {
            // The insert runs on a copied repository client, and the method returns a completed
            // task without waiting for the insert.
            ServiceProvider.GetService<SqlSugarRepository<ErpNSApiCallLog>>()!.CopyNew().InsertAsync(log);
            return Task.CompletedTask;
        }

        /// <summary>
        /// The reply is read case-insensitively into these types, and SaveEsObject does not look at
        /// Code or Msg.
        /// </summary>
        public class NSResponseDto
        {
            public int Code { get; set; }
            public string? Msg { get; set; }
            public NSResponseData? Data { get; set; }
        }
        public class NSResponseData
        {
            public List<NSSuccessItem>? Success { get; set; }
            public List<NSFailItem>? Fail { get; set; }
        }
        public class NSSuccessItem
        {
            public string ExternalId { get; set; }
            public long Id { get; set; }
        }
        public class NSFailItem
        {
            public string ExternalId { get; set; }
            public string Error { get; set; }
        }




    }
}
