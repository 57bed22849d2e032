/*
 * Maps the header of a task bill: task type, status, warehouse, the source bill it was made from,
 * and work group, ingredient user, work order, customer, address and workshop columns. Entries
 * loads the task lines whose Id equals this task's key. Workshop navigates to BdDepartment through
 * the nullable WorkshopId, so it is null when no workshop is set or the navigation is not loaded.
 */
using Admin.NET.Core;
using Lanvirex.Core.Enum;
using SqlSugar;

namespace Lanvirex.Core.Entity;

/// <summary>任务单</summary>
[SugarTable(null, "任务单")]
public class StkTask : BillEntityBase
{
    public StkTaskType TaskType { get; set; }
    public StkTaskStatus Status { get; set; }
    public long WarehouseId { get; set; }
    [Navigate(NavigateType.OneToOne, nameof(WarehouseId))]
    public BdWarehouse Warehouse { get; set; }
    public string WarehouseNumber => Warehouse?.Number;
    public string WarehouseName => Warehouse?.Name;
    /// <summary>
    /// SrcBillKey, SrcBillNo and SrcBillType are nullable strings, while SrcBillId is a
    /// non-nullable long that stores 0 when unset.
    /// </summary>
    [SugarColumn(Length = 100, IsNullable = true)]
    public string SrcBillKey { get; set; }
    public long SrcBillId { get; set; }
    [SugarColumn(Length = 100, IsNullable = true)]
    public string SrcBillNo { get; set; }
    [SugarColumn(Length = 100, IsNullable = true)]
    public string SrcBillType { get; set; }
    /// <summary>
    /// Non-nullable bool, false unless set.
    /// </summary>
    public bool IsHandover { get; set; }
    /// <summary>
    /// Bare nullable id with no navigation, so no material object is ever loaded from it here.
    /// </summary>
    [SugarColumn(IsNullable = true)]
    public long? ProductMaterialId { get; set; }
    [SugarColumn(Length = 100, IsNullable = true)]
    public string WorkGroup { get; set; }
    /// <summary>配料人（第一个打开任务的用户）</summary>
    [SugarColumn(Length = 64, IsNullable = true)]
    public string IngredientUserName { get; set; }
    /// <summary>工单号</summary>
    [SugarColumn(Length = 100, IsNullable = true)]
    public string WorkBillNo { get; set; }
    /// <summary>客户名称（接收发货通知的任务列表显示）</summary>
    [SugarColumn(Length = 200, IsNullable = true)]
    public string CustomerName { get; set; }
    /// <summary>收货地址</summary>
    [SugarColumn(Length = 500, IsNullable = true)]
    public string ReceiveAddress { get; set; }
    /// <summary>车间（本地建单的车间筛选）</summary>
    [SugarColumn(IsNullable = true)]
    public long? WorkshopId { get; set; }
    [Navigate(NavigateType.OneToOne, nameof(WorkshopId))]
    public BdDepartment Workshop { get; set; }
    /// <summary>
    /// The child's Id must equal this task's key; each line's own key is EntryId.
    /// </summary>
    [Navigate(NavigateType.OneToMany, nameof(StkTaskEntry.Id))]
    public List<StkTaskEntry> Entries { get; set; }
}
