using Admin.NET.Core;
using Lanvirex.Core.Enum;
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>不良类型</summary>
[SugarTable(null, "不良类型")]
public class QmDefectReasonType : BdEntityBase
{
}
