/*
 * Data-transfer classes with no behaviour of their own. Query inputs extend BasePageInput and add
 * filter fields, and the output classes are flat property bags for entities, entity properties,
 * log files and model bar entries. Callers set and read the properties directly; nothing here
 * validates them or links the types.
 */
using System;

using Admin.NET.Core;

using Lanvirex.Core.Enum;

namespace Lanvirex.Application
{
    public class SysEntityPropertyInput : BasePageInput
    {
        public string EntityName { get; set; }
        /// <summary>
        /// ElementType is an enum, so when it is left unset it holds the enum's zero value rather
        /// than null.
        /// </summary>
        public ElementType ElementType { get; set; }
    }
    public class SysEntityBaseDataPropertyInput : BasePageInput
    {
        public string EntityName { get; set; }
        public string PropertyName { get; set; }
    }
    public class SysEntityOutput
    {
        public string EntityName { get; set; }
        /// <summary>
        /// Description is marked nullable and EntityName is not, but nothing here enforces that a
        /// name is given.
        /// </summary>
        public string? Description { get; set; }
    }
    public class SysEntityPropertyOutput
    {
        public string PropertyName { get; set; }
        public string? Description { get; set; }
    }
    public class FileLogOutput
    {
        public string FileName { get; set; }
        public DateTime CreateTime { get; set; }
        /// <summary>
        /// Size is a long, so values beyond the int range still fit.
        /// </summary>
        public long Size { get; set; }
    }
    #region 数据模型库内置数据
    public class SysModelBarInput : BasePageInput
    {
        /// <summary>
        /// Both filters are nullable, so either may be left unset.
        /// </summary>
        public string? ModelKey { get; set; }
        public string? ModelName { get; set; }
    }
    public class SysModelBarAddByPresetsInput
    {
        /// <summary>
        /// Unlike SysModelBarInput, this input is not paged and carries only one key.
        /// </summary>
        public string ModelKey { get; set; }
    }
    public class SysModelBarOutput
    {
        public long Id { get; set; }
        public string ModelKey { get; set; }
        public string ModelName { get; set; }
        /// <summary>
        /// 创建时间
        /// </summary>
        public DateTime? CreateTime { get; set; }

        /// <summary>
        /// 修改时间
        /// </summary>
        public DateTime? UpdateTime { get; set; }

        /// <summary>
        /// 创建者Id
        /// </summary>
        public long? CreateUserId { get; set; }

        /// <summary>
        /// 创建人名称
        /// </summary>
        public string CreateUserName { get; set; }

        /// <summary>
        /// 修改者Id
        /// </summary>
        public long? UpdateUserId { get; set; }

        /// <summary>
        /// 修改人名称
        /// </summary>
        public string UpdateUserName { get; set; }
    }
    /// <summary>
    /// This holds only the key and name, without the Id or audit fields of SysModelBarOutput.
    /// </summary>
    public class SysModelBarPresetsOutput
    {
        public string ModelKey { get; set; }
        public string ModelName { get; set; }
    }
    #endregion
}
