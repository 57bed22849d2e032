/*
 * Holds the state of one container-move session: the container and whether it is new, its scanned
 * barcodes, a display object, a status, a submitted flag and a string map of bill cells. The
 * barcode list, display object and cell map are created with the instance, so they are not null on
 * a fresh object.
 */
using Lanvirex.Application.Service.Pda.Bill.Interface.Bill;
using Lanvirex.Application.Pda.Base;
using Lanvirex.Application.Service.Pda.BdContainerEx.Dto;
using Lanvirex.Core.Entity;
using System.Collections.Generic;

namespace Lanvirex.Application.Service.Pda.BdContainerEx;

/// <summary>
/// 容器移动数据
/// </summary>
public class PdaBdContainerExData : IPdaData
{
    public string ModelKey { get; set; }

    public long TranId { get; set; }

    public long UserId { get; set; }

    /// <summary>
    /// Returns true whatever the object holds; it does not inspect Container or Barcodes.
    /// </summary>
    public bool IsEmptyData() => true;

    /// <summary>
    /// 是否新增
    /// </summary>
    public bool IsNew { get; set; }

    /// <summary>
    /// 容器信息
    /// </summary>
    public BdContainer Container { get; set; }

    public List<BdBarcode> Barcodes { get; set; } = [];

    public PdaShow DataShow { get; set; } = new PdaBdContainerExShow();

    /// <summary>
    /// A new session starts with status In until code sets it otherwise.
    /// </summary>
    public BdContainerExStatus Status { get; set; } = BdContainerExStatus.In;

    /// <summary>
    /// 是否已经提交数据
    /// </summary>
    public bool IsSubmit { get; set; } = false;

    /// <summary>
    /// Getter-only, so the map can be filled or cleared but never replaced.
    /// </summary>
    public Dictionary<string, string> BillCells { get; } = new();
}
