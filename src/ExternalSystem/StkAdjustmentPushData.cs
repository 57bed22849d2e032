using Lanvirex.Application.ExternalSystem.Dto;
using Lanvirex.Core.Entity;

namespace Lanvirex.Application.ExternalSystem;

/// <summary>
/// Flat push record for a stock adjustment document: one instance pairs the document and its
/// related records with a single entry line and that line's related records. Each instance stands
/// for one entry line, so a document with several lines yields several records sharing the same
/// Bill.
/// </summary>
public class StkAdjustmentPushData : EsBasePush
{

	/// <summary>
	///     库存盘点单
	/// </summary>
	public  StkStockCount  StockCount { get; set; }

	/// <summary>
	///     库存盘点单明细
	/// </summary>
	public StkStockCountEntry StockCountEntry { get; set; }

	/// <summary>
	///     循环盘点记录（调整单的源单为循环盘点时）
	/// </summary>
	public ProjStockCycle StockCycle { get; set; }

	/// <summary>
	///     调整单实体
	/// </summary>
	public StkAdjustment Bill { get; set; }

	/// <summary>
	///     仓库
	/// </summary>
	public BdWarehouse Bill_Warehouse { get; set; }

	/// <summary>
	///     部门
	/// </summary>
	public BdDepartment Bill_Department { get; set; }

	/// <summary>
	///     供应商
	/// </summary>
	public BdSupplier Bill_Supplier { get; set; }

	/// <summary>
	///     调整单明细
	/// </summary>
	public StkAdjustmentEntry Entry { get; set; }

	/// <summary>
	///     物料编码
	/// </summary>
	public BdMaterial Entry_Material { get; set; }

	/// <summary>
	///     批号
	/// </summary>
	public BdBatchFile Entry_BatchFile { get; set; }

	/// <summary>
	///     库区
	/// </summary>
	public BdWhArea Entry_WhArea { get; set; }

	/// <summary>
	///     保管员
	/// </summary>
	public BdEmployee Entry_WhAreaEmployee { get; set; }

	/// <summary>
	///     库位
	/// </summary>
	public BdWhLoc Entry_WhLoc { get; set; }

	/// <summary>
	///     单位
	/// </summary>
	public BdUnit Entry_Unit { get; set; }

	/// <summary>
	///     仓位
	/// </summary>
	public BdContainer Entry_Container { get; set; }

	/// <summary>
	///     货主
	/// </summary>
	public BdOwner Entry_Owner { get; set; }

	/// <summary>
	///     辅助属性
	/// </summary>
	public BdAuxPropValue Entry_AuxPropValue { get; set; }
}
