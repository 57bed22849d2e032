/*
 * Paging input for pallet barcodes. It inherits the base barcode filter and adds a customer short
 * name, the selected pallet Ids, and text filters for material, barcodes, batch and bill. Ids
 * starts as an empty list, so it is not null unless a caller sets it to null.
 */
using Admin.NET.Core;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;

namespace Lanvirex.Application.Proj.Dto;

public class ProjThreeInOneBarPackageInput: BarPackageInput
{
    /// <summary>
    /// 客户简称
    /// </summary>
    public string CustShortName { get; set; }

    /// <summary>
    /// 选中的托Id
    /// </summary>
    public List<long> Ids { get; set; } = new();

    public string MaterialNumber { get; set; }
    public string MaterialName { get; set; }
    public string InnerPackageBarcode { get; set; }
    public string MaterialBarcode { get; set; }
    public string BatchNo { get; set; }
    public string FBillNo { get; set; }
    public string FCustShortName { get; set; }
}
