/*
 * Handling of failed inspection items: pending 0, repair 1, scrap 2.
 */
namespace Lanvirex.Core.Enum;

/// <summary>检验不合格品的处理方式</summary>
public enum QmInspectHandle
{
    InspectHandlePendingProcessing,
    Repair,
    Scrap,
}
