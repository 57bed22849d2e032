/*
 * Entry-id input that also carries an optional inventory lock log type.
 */
using Admin.NET.Core;
using Lanvirex.Core.Enum;

namespace Lanvirex.Application;

public class ProjEntryIdsInput : EntryIdsInput
{
    /// <summary>
    /// 库存锁定日志类型
    /// </summary>
    public StkInvLockLogType? stkInvLockLogType { get; set; }
}
