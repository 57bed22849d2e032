/*
 * Stores engineering documents as uploaded files and reads material, operation and version out of
 * each file name. A '+'-separated name is matched position by position against its document
 * group's comma-separated name rule. Uploading and renaming both run FileNameParsing, which checks
 * the group and looks up materials and operations before anything is saved. Documents then move
 * between audit states. Deleting a row also deletes its stored file. Read endpoints stream a
 * document's content or resolve its URL, and pick the highest-version audited document per group
 * for a dispatch or for a material/operation pair.
 */
using Admin.NET.Core;
using Admin.NET.Core.Service;
using Furion.DatabaseAccessor;
using Furion.FriendlyException;
using Furion.HttpRemote;
using Furion.Localization;
using Kingdee.CDP.WebApi.SDK;
using Mapster;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Lanvirex.Application.Dto;
using Lanvirex.Application.ErrorCodes;
using Lanvirex.Application.Model;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;
using SqlSugar;
using System.ComponentModel.DataAnnotations;
using System.Linq.Expressions;
using Yitter.IdGenerator;

namespace Lanvirex.Application
{
    /// <summary>
    /// 文档服务 🧩
    /// </summary>
    [ApiDescriptionSettings("默认业务分组", Name = "EngDocument", Order = 100)]
    public class EngDocumentService : LanvirexBaseService<EngDocument>, IDynamicApiController, ITransient
    {
        public EngDocumentService(IServiceProvider serviceProvider, SqlSugarRepository<EngDocument> rep) : base(serviceProvider, rep)
        {
        }

        /// <summary>
        /// Default filter panel for the custom query: five text inputs, each matched with Like.
        /// </summary>
        protected override List<LiteSearchColumn> GetCustomQueryDefaultSearchColumns(IDictionary<string, QueryColumnInfo> columnInfos)
        {
            return
            [
                new() { FieldName = nameof(EngDocument.FileName), Op = DataQueryOp.Like, InputCtrl = InputCtrlType.Input },
                new() { FieldName = nameof(EngDocument.MaterialNumber), Op = DataQueryOp.Like, InputCtrl = InputCtrlType.Input },
                new() { FieldName = nameof(EngDocument.MaterialName), Op = DataQueryOp.Like, InputCtrl = InputCtrlType.Input },
                new() { FieldName = nameof(EngDocument.OperNumber), Op = DataQueryOp.Like, InputCtrl = InputCtrlType.Input },
                new() { FieldName = nameof(EngDocument.OperName), Op = DataQueryOp.Like, InputCtrl = InputCtrlType.Input }
            ];
        }

        /// <summary>
        /// Columns shown by default in the custom query grid; the order here is the display order
        /// handed to the base class.
        /// </summary>
        protected override List<string> GetCustomQueryDefaultFieldNames(IDictionary<string, QueryColumnInfo> columnInfos)
        {
            return
            [
                nameof(EngDocument.FileName),
                nameof(EngDocument.FileSuffix),
                nameof(EngDocument.Status),
                nameof(EngDocument.MaterialNumber),
                nameof(EngDocument.MaterialName),
                nameof(EngDocument.OperNumber),
                nameof(EngDocument.OperName),
                nameof(EngDocument.Version),
                nameof(EngDocument.CreateTime),
                nameof(EngDocument.CreateUserName)
            ];
        }

        /// <summary>
        /// Hidden from the API by NonAction and always throws, so documents are created only
        /// through UploadFileList, which also parses and stores the file.
        /// </summary>
        [NonAction]
        public override Task<long> AddAsync(EngDocument input)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Disabled the same way; names change only through UpdateFileName so material, operation
        /// and version are re-parsed.
        /// </summary>
        [NonAction]
        public override Task<long> UpdateAsync(EngDocument input)
        {
            throw new NotSupportedException();
        }

        protected override string GetDeleteSuccessMsg(EngDocument entity)
        {
            // Localized text with the file name filled in for {0}.
            return L.Text["文件: {0} 删除成功", entity.FileName];
        }

        protected override void OnBeforeDelete(EngDocument entity)
        {
            // Base checks run first, then audited documents are refused.
            base.OnBeforeDelete(entity);
            if (entity.Status == EngDocumentStatus.Auditted)
            {
                throw Oops.Bah(EngErrorCode.EngDocument1013, entity.FileName);
            }
        }

        protected override void OnAfterDelete(EngDocument entity)
        {
            base.OnAfterDelete(entity);
            // Runs after the row is removed and deletes the stored file by FileId, blocking on the
            // async call.
            ServiceProvider.GetService<SysFileService>().DeleteFile(new BaseIdInput { Id = entity.FileId }).GetAwaiter().GetResult();
        }

        /// <summary>
        /// 审核
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [HttpPost("audit")]
        public virtual Task<List<ExecResult>> Audit(IdsInput input)
        {
            // ExecActions is given the ids and this lambda; for each id the lambda either throws
            // or returns a localized success message.
            return Task.FromResult(ExecActions(input.Ids, id =>
            {
                var entity = InnerGetAsync(u => u.Id == id).GetAwaiter().GetResult();

                if (entity == null)
                {
                    throw Oops.Bah(BaseErrorCode.Base1000, id);
                }

                // Only an already audited document is refused, so both Added and UnAuditted
                // documents can be audited.
                if (entity.Status == EngDocumentStatus.Auditted)
                {
                    throw Oops.Bah(EngErrorCode.EngDocument1010, entity.FileName);
                }

                // The flag is true only when no transaction is already open on the connection, so
                // a transaction is started only when needed. The using ensures the context is
                // disposed even when Commit is not reached.
                using var unitOfWork = Rep.RootContext.CreateContext(Rep.Context.Ado.IsNoTran());

                entity.Status = EngDocumentStatus.Auditted;
                // Records who approved the document and when, using local server time.
                entity.ApproveUserId = CurUserId;
                entity.ApproveUserName = CurUserName;
                entity.ApproveTime = DateTime.Now;

                Rep.Update(entity);

                unitOfWork.Commit();

                return L.Text["文件: {0} 审核成功", entity.FileName];
            }));
        }

        /// <summary>
        /// 反审核
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        [HttpPost("unAudit")]
        public virtual Task<List<ExecResult>> UnAudit(IdsInput input)
        {
            return Task.FromResult(ExecActions(input.Ids, id =>
            {
                var entity = InnerGetAsync(u => u.Id == id).GetAwaiter().GetResult();

                if (entity == null)
                {
                    throw Oops.Bah(BaseErrorCode.Base1000, id);
                }

                // Only never-audited documents are refused, so a document already UnAuditted
                // passes and is written as UnAuditted again.
                if (entity.Status == EngDocumentStatus.Added)
                {
                    throw Oops.Bah(EngErrorCode.EngDocument1011, entity.FileName);
                }

                using var unitOfWork = Rep.RootContext.CreateContext(Rep.Context.Ado.IsNoTran());

                // Approval fields are cleared, so an unaudited document shows no approver.
                entity.Status = EngDocumentStatus.UnAuditted;
                entity.ApproveUserId = null;
                entity.ApproveUserName = null;
                entity.ApproveTime = null;

                Rep.Update(entity);

                unitOfWork.Commit();

                return L.Text["文件: {0} 反审核成功", entity.FileName];
            }));
        }

        /// <summary>
        /// Accepts a request body of up to 1048576000 bytes (1000 MiB). UnitOfWork wraps the whole
        /// loop, so file records and document rows are meant to commit or fail together.
        /// </summary>
        [HttpPost("uploadFileList")]
        [UnitOfWork]
        [RequestSizeLimit(1048576000)]
        public async Task UploadFileList([Required] List<IFormFile> files, [FromQuery] long documentGroupId)
        {
            var fileService = ServiceProvider.GetService<SysFileService>();

            // Names are compared without their extension, since that is the form kept in
            // EngDocument.FileName.
            var fileNameList = files.Select(u => Path.GetFileNameWithoutExtension(u.FileName)).ToList();

            var filedExistFileNames = await Rep.AsQueryable().Where(u => fileNameList.Contains(u.FileName)).Select(u => u.FileName).ToListAsync();
            // Names already stored are joined by names repeated within this batch. For example,
            // "A+B.pdf" and "A+B.docx" both reduce to "A+B", so "A+B" is reported even if it is
            // new to the table.
            filedExistFileNames.AddRange(fileNameList.GroupBy(u => u).Where(g => g.Count() > 1).Select(g => g.Key).ToList());

            if (filedExistFileNames.Any())
            {
                throw Oops.Oh(EngErrorCode.EngDocument1008, string.Join(',', filedExistFileNames));
            }

            // Parsing runs before any upload, so a bad group, a short name or an unknown material
            // or operation fails before a file is stored.
            var fileNameParsingResult = FileNameParsing(documentGroupId, fileNameList);

            foreach (var file in files)
            {
                // The id is made first so the uploaded file can carry it as DataId before the row
                // exists.
                var documentId = YitIdHelper.NextId();

                var sysFile = await fileService.UploadFile(new UploadFileInput { DataId = documentId, FileType = "工程文件", File = file }, "upload/engDoc/{yyyy}/{MM}/{dd}");

                // The lookup uses the name returned by the file service, which has to equal one of
                // the extension-free keys parsed above, or the indexer throws.
                var fileNameParsing = fileNameParsingResult[sysFile.FileName];

                var entity = new EngDocument
                {
                    Id = documentId,
                    FileName = sysFile.FileName,
                    FileId = sysFile.Id,
                    DocumentGroupId = documentGroupId,
                    MaterialId = fileNameParsing.Material?.Id,
                    OperId = fileNameParsing.Oper?.Id,
                    Version = fileNameParsing.Version
                };

                await Rep.InsertAsync(entity);
            }
        }

        [HttpPost("updateFileName")]
        [UnitOfWork]
        public async Task UpdateFileName(EngDocumentUpdateFileNameInput input)
        {
            // Loads the document by id; a missing id is reported with Base1000.
            var entity = await Rep.AsQueryable().FirstAsync(u => u.Id == input.Id);

            if (entity == null)
            {
                throw Oops.Oh(BaseErrorCode.Base1000, input.Id);
            }

            if (entity.Status == EngDocumentStatus.Auditted)
            {
                throw Oops.Oh(EngErrorCode.EngDocument1012, entity.FileName);
            }

            // The new name must be unique among the other documents; the document's own row is
            // excluded so keeping the same name is allowed.
            if (await Rep.AsQueryable().AnyAsync(u => input.FileName == u.FileName && u.Id != input.Id))
            {
                throw Oops.Oh(EngErrorCode.EngDocument1008, input.FileName);
            }

            // The new name is parsed against the document's current group, so a rename that no
            // longer fits the rule fails before any field changes.
            var fileNameParsing = FileNameParsing(entity.DocumentGroupId, [input.FileName]);

            entity.FileName = input.FileName;
            entity.MaterialId = fileNameParsing[input.FileName].Material?.Id;
            entity.OperId = fileNameParsing[input.FileName].Oper?.Id;
            entity.Version = fileNameParsing[input.FileName].Version;

            //修改文档表中的文件名
            await Rep.UpdateAsync(entity);
            // Keeps the file record's name in step with the document, since downloads use
            // SysFile.FileName.
            await Rep.Change<SysFile>().UpdateAsync(u => new SysFile { FileName = input.FileName }, u => u.Id == entity.FileId);
        }

        private static List<EngDocumentGroupRuleType> NameRuleToRuleTypeList(string nameRule)
        {
            // Turns a comma list of rule type names into enum values in their listed order. For
            // example, "物料编码,文档版本号" gives [物料编码, 文档版本号]. A null rule gives an empty list, and an
            // unknown name makes Enum.Parse throw.
            return nameRule?.Split(',', StringSplitOptions.RemoveEmptyEntries).Select(Enum.Parse<EngDocumentGroupRuleType>).ToList() ?? [];
        }

        /// <summary>
        /// 文件名解析
        /// </summary>
        /// <param name="documentGroupId"></param>
        /// <param name="fileNameList"></param>
        /// <returns></returns>
        private Dictionary<string, FileNameParsingResult> FileNameParsing(long documentGroupId, List<string> fileNameList)
        {
            // The segment at position i of a name is read under rule i. With rule [物料编码, 工序编码,
            // 文档版本号], "M001+OP10+V2" gives material number M001, operation number OP10 and version
            // V2.
            string[] SplitFileName(string fileName) => fileName.Split('+');

            // Only an existing leaf group can carry documents; a missing group and a non-leaf
            // group raise different errors.
            var group = ServiceProvider.GetService<SqlSugarRepository<EngDocumentGroup>>().AsQueryable().First(u => u.Id == documentGroupId);

            if (group == null)
            {
                throw Oops.Oh(EngErrorCode.EngDocument1001, documentGroupId);
            }

            if (!group.IsLeaf)
            {
                throw Oops.Bah(EngErrorCode.EngDocument1002, group.Number);
            }

            var ruleTypeList = NameRuleToRuleTypeList(group.NameRule);

            // The result is keyed by the exact file name passed in, with one entry per distinct
            // name.
            var result = new Dictionary<string, FileNameParsingResult>();

            // The first pass only collects candidate values, so materials and operations can each
            // be fetched with one query instead of one per file.
            var materialNumberList = new List<string>();
            var materialNameList = new List<string>();
            var operNumberList = new List<string>();
            var operNameList = new List<string>();

            foreach (var fileName in fileNameList.Distinct())
            {
                var values = SplitFileName(fileName);

                for (var i = 0; i < ruleTypeList.Count; i++)
                {
                    // A name with fewer segments than rules is rejected. Extra segments beyond the
                    // rule count are ignored.
                    if (values.Length < i + 1)
                    {
                        throw Oops.Oh(EngErrorCode.EngDocument1003, fileName);
                    }

                    var value = values[i];

                    switch (ruleTypeList[i])
                    {
                        case EngDocumentGroupRuleType.物料编码:
                            materialNumberList.Add(value);
                            break;
                        case EngDocumentGroupRuleType.物料名称:
                            materialNameList.Add(value);
                            break;
                        case EngDocumentGroupRuleType.工序编码:
                            operNumberList.Add(value);
                            break;
                        case EngDocumentGroupRuleType.工序名称:
                            operNameList.Add(value);
                            break;
                        // Version needs no database lookup, so it is only read in the second pass.
                        case EngDocumentGroupRuleType.文档版本号:
                            break;
                        default:
                            // Any rule type not handled above throws here.
                            throw new NotImplementedException();
                    }
                }
            }

            // One query per entity type, matching either number or name. A row may therefore be
            // found by number here and still be searched by name in the second pass, or the other
            // way round.
            var materialList = Rep.Change<BdMaterial>().AsQueryable().Where(u => materialNumberList.Contains(u.Number) || materialNameList.Contains(u.Name)).ToList();
            var operList = Rep.Change<EngOper>().AsQueryable().Where(u => operNumberList.Contains(u.Number) || operNameList.Contains(u.Name)).ToList();

            // The second pass resolves every rule for each name; no length check is needed again
            // because the first pass already rejected short names.
            foreach (var fileName in fileNameList.Distinct())
            {
                BdMaterial material = null;
                EngOper oper = null;
                decimal? version = null;

                var values = SplitFileName(fileName);

                for (int i = 0; i < ruleTypeList.Count; i++)
                {
                    var value = values[i];

                    switch (ruleTypeList[i])
                    {
                        case EngDocumentGroupRuleType.物料编码:
                            // Once a material is set by an earlier segment, a later material
                            // segment skips its own lookup and is not compared. With rule [物料编码,
                            // 物料名称], the name segment is never checked against the material found
                            // by number.
                            if (material == null)
                            {
                                // When several fetched rows share the number, the first in list
                                // order is used.
                                material = materialList.FirstOrDefault(u => u.Number == value);
                            }

                            if (material == null)
                            {
                                throw Oops.Oh(EngErrorCode.EngDocument1004, fileName, value);
                            }
                            break;
                        case EngDocumentGroupRuleType.物料名称:
                            if (material == null)
                            {
                                material = materialList.FirstOrDefault(u => u.Name == value);
                            }

                            if (material == null)
                            {
                                throw Oops.Oh(EngErrorCode.EngDocument1005, fileName, value);
                            }
                            break;
                        case EngDocumentGroupRuleType.工序编码:
                            // Operations follow the same rule: the first operation segment that
                            // resolves decides, and later ones skip lookup.
                            if (oper == null)
                            {
                                oper = operList.FirstOrDefault(u => u.Number == value);
                            }

                            if (oper == null)
                            {
                                throw Oops.Oh(EngErrorCode.EngDocument1006, fileName, value);
                            }
                            break;
                        case EngDocumentGroupRuleType.工序名称:
                            if (oper == null)
                            {
                                oper = operList.FirstOrDefault(u => u.Name == value);
                            }

                            if (oper == null)
                            {
                                throw Oops.Oh(EngErrorCode.EngDocument1007, fileName, value);
                            }
                            break;
                        case EngDocumentGroupRuleType.文档版本号:
                            // A leading V or v is dropped before parsing with the current culture,
                            // so "V1.5" and "1.5" both give 1.5, while "Vx" fails. If the rule
                            // lists version twice, the later segment wins.
                            if (!decimal.TryParse(value.StartsWith("V", StringComparison.OrdinalIgnoreCase) ? value[1..] : value, out var versionValue))
                            {
                                throw Oops.Oh(EngErrorCode.EngDocument1009, fileName, value);
                            }

                            version = versionValue;
                            break;
                        default:
                            throw new NotImplementedException();
                    }
                }

                // Material, Oper and Version stay null when the group's rule has no segment for
                // them.
                result[fileName] = new FileNameParsingResult
                {
                    Material = material,
                    Oper = oper,
                    Version = version
                };
            }

            return result;
        }

        [HttpGet("getFileContent")]
        public async Task<FileStreamResult> GetFileContent([FromQuery] long documentId)
        {
            // Looks up the document, then its file record; each missing step raises its own error.
            var entity = await Rep.GetByIdAsync(documentId);

            if (entity == null)
            {
                throw Oops.Oh(BaseErrorCode.Base1000, documentId);
            }

            var file = await Rep.Change<SysFile>().GetByIdAsync(entity.FileId);
            if (file == null)
                throw Oops.Oh(ErrorCodeEnum.D8000);

            var http = ServiceProvider.GetService<IHttpRemoteService>();
            var webHostEnvironment = ServiceProvider.GetService<IWebHostEnvironment>();

            Stream stream;
            // Local files are opened from the web root at FilePath/Id+Suffix. Any other bucket is
            // fetched from file.Url over HTTP.
            if (file.BucketName == "Local")
            {
                stream = new FileStream(Path.Combine(webHostEnvironment.WebRootPath, $"{file.FilePath}/{file.Id}{file.Suffix}"), FileMode.Open, FileAccess.Read);
            }
            else 
                stream = await http.GetAsStreamAsync(file.Url);
            // Sent as a generic binary download named with the stored file name plus its suffix.
            return new FileStreamResult(stream, "application/octet-stream") { FileDownloadName = file.FileName + file.Suffix };
        }

        [HttpGet("fetchFileUrl")]
        public string FetchFileUrl(long id)
        {
            // Loads the document with its file in one query. A missing document gives an empty
            // string rather than an error.
            var entity = Rep.AsQueryable().Includes(u => u.File).First(u => u.Id == id);

            if (entity == null)
            {
                return "";
            }

            return FetchFileUrl(entity.File);
        }

        /// <summary>
        /// Local files map to a site-relative path built the same way as in GetFileContent. Other
        /// buckets return the stored Url, and a null file returns an empty string.
        /// </summary>
        public static string FetchFileUrl(SysFile file)
        {
            if (file == null)
            {
                return "";
            }
            if (file.BucketName == "Local")
            {
                return $"/{file.FilePath}/{file.Id}{file.Suffix}";
            }

            return file.Url;
        }

        [HttpGet("getPrdDocumentList")]
        public async Task<List<EngDocument>> GetPrdDocumentList([FromQuery] long dispatchId)
        {
            var list = new List<EngDocument>();

            // Loads the dispatch together with its Mi material and its MiEntry operation, which
            // supply the ids to match on. An unknown dispatch returns an empty list.
            var dispatch = await Rep.Change<PrdDispatch>().AsQueryable().Includes(u => u.Mi).Includes(u => u.Mi, u => u.Material).Includes(u => u.MiEntry).Includes(u => u.MiEntry, u => u.Oper).FirstAsync(u => u.Id == dispatchId);

            if (dispatch == null)
            {
                return list;
            }

            // A group's Module field is a comma list of module numbers, so the enum value is
            // compared as text. For example, a Module of "1,3" matches when the enum value is 1 or
            // 3. A null Module never matches.
            var module = ((int)EngDocumentGroupModule.分解层级工艺).ToString();
            var documentGroupList = await Rep.Change<EngDocumentGroup>().GetListAsync();

            foreach (var group in documentGroupList.Where(u => u.Module?.Split(',').Contains(module) == true))
            {
                var ruleTypeList = NameRuleToRuleTypeList(group.NameRule);
                // Material and operation filters apply only when the group's rule names them, so a
                // version-only group returns its highest audited version regardless of the
                // dispatch.
                var containMaterial = ruleTypeList.Contains(EngDocumentGroupRuleType.物料编码) || ruleTypeList.Contains(EngDocumentGroupRuleType.物料名称);
                var containOper = ruleTypeList.Contains(EngDocumentGroupRuleType.工序编码) || ruleTypeList.Contains(EngDocumentGroupRuleType.工序名称);

                // Only audited documents count, and ordering by version descending with FirstAsync
                // picks the highest version per group, giving at most one document per group.
                var res = await Rep.Change<EngDocument>().AsQueryable().Where(u => u.DocumentGroupId == group.Id && u.Status == EngDocumentStatus.Auditted)
                    .WhereIF(containMaterial, u => u.MaterialId == (long?)dispatch.Mi.MaterialId)
                    .WhereIF(containOper, u => u.OperId == (long?)dispatch.MiEntry.OperId)
                    .OrderByDescending(u => u.Version)
                    .FirstAsync();

                if (res != null)
                {
                    list.Add(res);
                }
            }

            return list;
        }

        [HttpGet("getQmDocumentList")]
        public async Task<List<EngDocument>> GetQmDocumentList([FromQuery] long? materialId, [FromQuery] long? operId)
        {
            var list = new List<EngDocument>();

            // Same selection as for dispatches, for groups tagged with the quality-standard
            // module, with material and operation ids passed in directly by the caller.
            var module = ((int)EngDocumentGroupModule.质检标准).ToString();
            var documentGroupList = await Rep.Change<EngDocumentGroup>().GetListAsync();

            foreach (var group in documentGroupList.Where(u => u.Module?.Split(',').Contains(module) == true))
            {
                var ruleTypeList = NameRuleToRuleTypeList(group.NameRule);
                var containMaterial = ruleTypeList.Contains(EngDocumentGroupRuleType.物料编码) || ruleTypeList.Contains(EngDocumentGroupRuleType.物料名称);
                var containOper = ruleTypeList.Contains(EngDocumentGroupRuleType.工序编码) || ruleTypeList.Contains(EngDocumentGroupRuleType.工序名称);

                // The material and operation filters compare directly with the given nullable ids,
                // and only for groups whose rule includes those segments.
                var res = await Rep.Change<EngDocument>().AsQueryable().Where(u => u.DocumentGroupId == group.Id && u.Status == EngDocumentStatus.Auditted)
                    .WhereIF(containMaterial, u => u.MaterialId == materialId)
                    .WhereIF(containOper, u => u.OperId == operId)
                    .OrderByDescending(u => u.Version)
                    .FirstAsync();

                if (res != null)
                {
                    list.Add(res);
                }
            }

            return list;
        }
    }
}
