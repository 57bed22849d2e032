using Lanvirex.Application.ExternalSystem.Dto;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Entity.Stk;

namespace Lanvirex.Application.ExternalSystem;

/// <summary>
/// Flat push record for an assembly document: one instance per sub entry, with the document's first
/// entry and its related records repeated on every record of that document.
/// </summary>
public class StkAssembledAppNsPushData : EsBasePush
{

	/// <summary>
	///     拼装单实体
	/// </summary>
	public StkAssembledApp Bill { get; set; }

	/// <summary>
	///     转入仓库
	/// </summary>
	public BdWarehouse Bill_Warehouse { get; set; }

	/// <summary>
	///     拼装分仓库
	/// </summary>
	public BdNSWarehouse Bill_NsWarehouse { get; set; }

	/// <summary>
	///     拼装单明细
	/// </summary>
	public StkAssembledAppEntry Entry { get; set; }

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
	///     库位
	/// </summary>
	public BdWhLoc Entry_WhLoc { get; set; }

	/// <summary>
	///     仓位
	/// </summary>
	public BdContainer Entry_Container { get; set; }

	/// <summary>
	///     单位
	/// </summary>
	public BdUnit Entry_Unit { get; set; }

	/// <summary>
	///     货主
	/// </summary>
	public BdOwner Entry_Owner { get; set; }

	/// <summary>
	///     辅助属性
	/// </summary>
	public BdAuxPropValue Entry_AuxPropValue { get; set; }


	/// <summary>
	///     拼装单子明细
	/// </summary>
	public StkAssembledAppSubEntry SubEntry { get; set; }

	/// <summary>
	///     物料编码
	/// </summary>
	public BdMaterial SubEntry_Material { get; set; }

	/// <summary>
	///     批号
	/// </summary>
	public BdBatchFile SubEntry_BatchFile { get; set; }

	/// <summary>
	///     库区
	/// </summary>
	public BdWhArea SubEntry_WhArea { get; set; }

	/// <summary>
	///     库位
	/// </summary>
	public BdWhLoc SubEntry_WhLoc { get; set; }

	/// <summary>
	///     仓位
	/// </summary>
	public BdContainer SubEntry_Container { get; set; }

	/// <summary>
	///     单位
	/// </summary>
	public BdUnit SubEntry_Unit { get; set; }

	/// <summary>
	///     货主
	/// </summary>
	public BdOwner SubEntry_Owner { get; set; }

	/// <summary>
	///     辅助属性
	/// </summary>
	public BdAuxPropValue SubEntry_AuxPropValue { get; set; }
}
