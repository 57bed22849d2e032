using Admin.NET.Core;
using Mapster;
using Lanvirex.Core;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;
using Yitter.IdGenerator;

namespace Lanvirex.Application.Pda.Contract;

/// <summary>
/// Pda面板
/// </summary>
public class PdaLocalBillDataDest
{
    /// <summary>
    /// 面板Head数据
    /// </summary>
    public Dictionary<string, string> Head { get; set; } = new();

    /// <summary>
    /// 面板Details数据
    /// </summary>
    public List<PdaLocalBillDetailShowInfo> Details { get; set; } = new();
}

/// <summary>
/// Pda单据自动提取请求参数
/// </summary>
public class PdaLocalBillFindSourceInfo
{
    /// <summary>
    /// 源Head
    /// </summary>
    public List<PdaLocalBillSourceHead> Heads { get; set; } = new();

    /// <summary>
    /// 源Details
    /// </summary>
    public List<PdaLocalBillSourceDetail> Details { get; set; } = new();
}

/// <summary>
/// 扫描数据和扫描后返回的结果读取总量等
/// </summary>
public class PdaLocalBillSummaryInfo
{
    /// <summary>
    /// 扫描量
    /// </summary>
    public decimal ScanQty { get; set; } = 0;

    /// <summary>
    /// (返回数据)处理后的扫描数据
    /// </summary>
    public PdaLocalBillScanDetail Values { get; set; } = new();

    /// <summary>
    /// (传入)扫描的源数据
    /// </summary>
    public List<PdaLocalBillBarcode> PdaBarcodes { get; set; } = new();
}

/// <summary>
/// 条码
/// </summary>
public class PdaLocalBillBarcode
{
    /// <summary>
    /// 各种计算字段
    /// </summary>
    public PdaLocalBillCalcBarcode CalcBarcode { get; set; }

    /// <summary>
    /// Leaves CalcBarcode, Barcode and DetailId null and IsScanContainer false. Anything built this
    /// way needs CalcBarcode set before SetStockInfo or PdaLocalBillIncludeBarcode is used, since
    /// both write into it.
    /// </summary>
    public PdaLocalBillBarcode()
    {
    }

    /// <summary>
    /// Builds the scanned state from a database barcode. properties may be null or empty and
    /// container may be null; each only adds to the result when given.
    /// </summary>
    public PdaLocalBillBarcode(BdBarcode barBarcode, decimal scanQty,
        Dictionary<string, object>? properties = null,
        BdContainer container = null)
    {
        // Barcode keeps the passed entity while CalcBarcode is a new mapped object, so quantity
        // and location edits on CalcBarcode do not reach Barcode's own fields.
        Barcode = barBarcode;
        CalcBarcode = barBarcode.Adapt<PdaLocalBillCalcBarcode>();
        // Set after mapping so the passed scan quantity is what CalcBarcode holds, whatever the
        // mapping copied.
        CalcBarcode.ScanQty = scanQty;

        if (properties != null)
        {
            // Each entry becomes an extension field on CalcBarcode. This runs after the mapping
            // because Adapt creates CalcBarcode anew; dictionary keys are unique, so no entry is
            // written twice.
            foreach (var property in properties) CalcBarcode[property.Key] = property.Value;
        }

        // A fresh id on every construction, so two objects built from the same BdBarcode still get
        // different DetailIds. It is kept as text, so compare it as a string.
        DetailId = $"{YitIdHelper.NextId()}";

        // Without a container, IsScanContainer stays false and Container stays null. This
        // constructor never sets ContainerId, so it stays 0 either way.
        if (container != null)
        {
            IsScanContainer = true;
            Container = container;
        }
    }

    /// <summary>
    /// 设置库存信息
    /// </summary>
    /// <param name="stockInfo"></param>
    public void SetStockInfo(PdaLocalBillStockInfo stockInfo, bool isTransfer)
    {
        // isTransfer picks which location set is written. True fills only the Dest* fields and
        // leaves the current area, location and their objects as they were. False fills the
        // current location.
        if (isTransfer)
        {
            CalcBarcode.DestWhAreaId = stockInfo.WhAreaId;
            CalcBarcode.DestWhAreaNumber = stockInfo.WhAreaNumber;
            CalcBarcode.DestWhAreaName = stockInfo.WhAreaName;
            CalcBarcode.DestWhLocId = stockInfo.WhLocId;
            CalcBarcode.DestWhLocNumber = stockInfo.WhLocNumber;
            CalcBarcode.DestWhLocName = stockInfo.WhLocName;
        }
        else
        {
            CalcBarcode.WhAreaId = stockInfo.WhAreaId;
            CalcBarcode.WhAreaNumber = stockInfo.WhAreaNumber;
            CalcBarcode.WhAreaName = stockInfo.WhAreaName;
            CalcBarcode.WhLocId = stockInfo.WhLocId;
            CalcBarcode.WhLocNumber = stockInfo.WhLocNumber;
            CalcBarcode.WhLocName = stockInfo.WhLocName;
            // An empty or "0" id means no area, so WhArea is only built for a real id; for example
            // "1024" gives WhArea.Id 1024. Otherwise any WhArea already there is left in place.
            // long.Parse throws for text that is not a whole number or is beyond the long range.
            if (!string.IsNullOrEmpty(stockInfo.WhAreaId) && stockInfo.WhAreaId != "0")
                CalcBarcode.WhArea = new BdWhArea
                {
                    Id = long.Parse(stockInfo.WhAreaId), Number = stockInfo.WhAreaNumber, Name = stockInfo.WhAreaName
                };

            // Checked apart from the area, so a location object can be built while the area has
            // none, and the other way round.
            if (!string.IsNullOrEmpty(stockInfo.WhLocId) && stockInfo.WhLocId != "0")
                CalcBarcode.WhLoc = new BdWhLoc
                {
                    Id = long.Parse(stockInfo.WhLocId), Number = stockInfo.WhLocNumber, Name = stockInfo.WhLocName
                };
        }
    }

    /// <summary>
    /// 条码除源单拆分有可能为多个
    /// </summary>
    public BdBarcode Barcode { get; set; }

    /// <summary>
    /// 是否被拆分了
    /// </summary>
    public bool IsSplit => BarcodeIncludeDetails.Count > 1;

    /// <summary>
    /// 旧的数量 用于计算是否超收
    /// </summary>
    public decimal OldQty { get; set; }

    /// <summary>
    /// 关联到的单据明细 key用在服务端返回的扫描数据判断是不是当前这个条码继承自源单或者拆分得来的
    /// </summary>
    public List<PdaLocalBillScanDetail> BarcodeIncludeDetails { get; } = new();

    /// <summary>
    /// DetailId
    /// </summary>
    public string DetailId { get; set; }

    /// <summary>
    /// 当前条码包含容器id
    /// </summary>
    public long ContainerId { get; set; }

    /// <summary>
    /// 当前条码是否本身为容器
    /// </summary>
    public bool IsScanContainer { get; set; }

    /// <summary>
    /// 当前条码本身
    /// </summary>
    public BdContainer Container { get; set; }
}

/// <summary>
/// 库存信息
/// </summary>
public class PdaLocalBillStockInfo : ExtensionObject
{
    /// <summary>
    /// 仓区ID
    /// </summary>
    public string WhAreaId { get; set; }

    /// <summary>
    /// 仓区编码
    /// </summary>
    public string WhAreaNumber { get; set; }

    /// <summary>
    /// 仓区名称
    /// </summary>
    public string WhAreaName { get; set; }

    /// <summary>
    /// 仓位ID
    /// </summary>
    public string WhLocId { get; set; }

    /// <summary>
    /// 仓位编码
    /// </summary>
    public string WhLocNumber { get; set; }

    /// <summary>
    /// 仓位名称
    /// </summary>
    public string WhLocName { get; set; }

    /// <summary>
    /// 仓区类型
    /// </summary>
    public BdWhAreaType WhAreaType { get; set; }
}

/// <summary>
/// Pairs a copy of a scanned barcode with a quantity of its own, so several of these can hold
/// different quantities taken from one barcode.
/// </summary>
public class PdaLocalBillIncludeBarcode
{
    public PdaLocalBillIncludeBarcode(PdaLocalBillBarcode pdaBarcode, decimal scanQty)
    {
        PdaBarcode = pdaBarcode.Adapt<PdaLocalBillBarcode>();
        // pdaBarcode must carry a CalcBarcode, since the copy's CalcBarcode is written here.
        PdaBarcode.CalcBarcode.ScanQty = scanQty;

        // ScanQty is held both here and on PdaBarcode.CalcBarcode. The two start equal and
        // SetScanQty changes them together.
        ScanQty = scanQty;
    }

    public PdaLocalBillBarcode PdaBarcode { get; }
    /// <summary>
    /// Only SetScanQty changes this after construction, which keeps it equal to
    /// PdaBarcode.CalcBarcode.ScanQty.
    /// </summary>
    public decimal ScanQty { get; private set; }

    /// <summary>
    /// 设置扫描量
    /// </summary>
    /// <param name="scanQty"></param>
    public void SetScanQty(decimal scanQty)
    {
        // Both copies of the quantity are written in one call so they stay equal. There is no
        // range check, so zero or negative values are taken as given.
        PdaBarcode.CalcBarcode.ScanQty = scanQty;
        ScanQty = scanQty;
    }
}

/// <summary>
/// pda条码计算字段
/// </summary>
public class PdaLocalBillCalcBarcode : ExtensionObject
{
    /// <summary>
    /// 辅助属性Id
    /// </summary>
    public long? AuxPropValueId { get; set; }

    /// <summary>
    /// 条码Id(链接参数的条码映射按 Id 写入 BarcodeId)
    /// </summary>
    public long Id { get; set; }

    /// <summary>
    /// 条码号
    /// </summary>
    public string Barcode { get; set; }

    /// <summary>
    /// 功能动作
    /// </summary>
    public string FuncKey { get; set; }

    /// <summary>
    /// 源单单据动作类型
    /// </summary>
    public string SrcBillKey { get; set; }

    /// <summary>
    /// 源单单据编号
    /// </summary>
    public string SrcBillNo { get; set; }

    /// <summary>
    /// 明细行号
    /// </summary>
    public int? SrcBillEntrySeq { get; set; }

    /// <summary>
    /// 源单内码
    /// </summary>
    public long? SrcBillId { get; set; }

    /// <summary>
    /// 源单分录内码
    /// </summary>
    public long? SrcBillEntryId { get; set; }

    /// <summary>
    /// 条码状态
    /// </summary>
    public BdBarcodeStatus Status { get; set; }

    /// <summary>
    /// 物料
    /// </summary>
    public long MaterialId { get; set; }

    /// <summary>
    /// 物料对象
    /// </summary>
    public BdMaterial Material { get; set; }

    /// <summary>
    /// 批号
    /// </summary>
    public string BatchNo { get; set; }

    /// <summary>
    /// 批号档案
    /// </summary>
    public BdBatchFile BatchFile { get; set; }

    /// <summary>
    /// 生产日期
    /// </summary>
    public DateTime? ProduceDate { get; set; }

    /// <summary>
    /// 有效期至
    /// </summary>
    public DateTime? ExpiryDate { get; set; }

    /// <summary>
    /// 数量
    /// </summary>
    public decimal Qty { get; set; } = 0;

    /// <summary>
    /// 计量单位
    /// </summary>
    public long UnitId { get; set; }

    public BdUnit Unit { get; set; }

    /// <summary>
    /// 当前条码包含容器id
    /// </summary>
    public long? ContainerId { get; set; }

    public BdContainer Container { get; set; }

    /// <summary>
    /// 货主
    /// </summary>
    public long OwnerId { get; set; }

    public BdOwner Owner { get; set; }

    /// <summary>
    /// 仓库
    /// </summary>
    public long? WarehouseId { get; set; }

    public BdWarehouse Warehouse { get; set; }

    /// <summary>
    /// 仓区
    /// </summary>
    public string WhAreaId { get; set; }

    /// <summary>
    /// SetStockInfo builds this only when WhAreaId is non-empty and not "0". It can be null even
    /// when WhAreaId has text.
    /// </summary>
    public BdWhArea WhArea { get; set; }

    /// <summary>
    /// 仓位
    /// </summary>
    public string WhLocId { get; set; }

    /// <summary>
    /// Same rule as WhArea, keyed on WhLocId.
    /// </summary>
    public BdWhLoc WhLoc { get; set; }

    /// <summary>
    /// 标签打印时间
    /// </summary>
    public DateTime? LastPrintTime { get; set; }

    /// <summary>
    /// 标签打印次数
    /// </summary>
    public int PrintedQty { get; set; } = 0;

    /// <summary>
    /// 标签打印操作人
    /// </summary>
    public long? LastPrintUserId { get; set; }

    /// <summary>
    /// 打印人
    /// </summary>
    public string LastPrintUserName { get; set; }

    /// <summary>
    /// 创建的单据事务Id
    /// </summary>
    public long BuildTranId { get; set; }

    /// <summary>
    /// SetStockInfo writes this together with WhAreaId when the call is not a transfer.
    /// </summary>
    public string WhAreaNumber { get; set; }
    public string WhAreaName { get; set; }

    public string WhLocNumber { get; set; }
    public string WhLocName { get; set; }

    /// <summary>
    /// SetStockInfo writes these only when isTransfer is true. The id is text like WhAreaId, and
    /// "0" gets no special treatment on this side.
    /// </summary>
    public string DestWhAreaId { get; set; }
    public string DestWhAreaNumber { get; set; }
    public string DestWhAreaName { get; set; }
    public string DestWhLocId { get; set; }
    public string DestWhLocNumber { get; set; }
    public string DestWhLocName { get; set; }

    public string SrcWhAreaId { get; set; }
    public string SrcWhAreaNumber { get; set; }
    public string SrcWhAreaName { get; set; }
    public string SrcWhLocId { get; set; }
    public string SrcWhLocNumber { get; set; }
    public string SrcWhLocName { get; set; }

    /// <summary>
    /// Starts at 0. The PdaLocalBillBarcode constructor and PdaLocalBillIncludeBarcode overwrite it
    /// with the passed scan quantity.
    /// </summary>
    public decimal ScanQty { get; set; } = 0;
}

/// <summary>
/// pda column 提供给客户端pda公共组件使用 需要tableView注入
/// </summary>
public class PdaLocalBillColumn : PdaColumn
{
    /// <summary>
    /// 字段是否关联其他字段 类似lookup(品牌=》客户名称123)
    /// </summary>
    public PdaLocalBillLookup Lookup { get; set; }

    /// <summary>
    /// 栅格占比 默认24
    /// </summary>
    public int Span { get; set; } = 24;
}

/// <summary>
/// pda 列 提供给客户端pda公共组件使用
/// </summary>
public class PdaLocalBillGridColumn : PdaLocalBillColumn
{
    /// <summary>
    /// 栅格宽度
    /// </summary>
    public int Width { get; set; }
}

/// <summary>
/// 当前字段是否需要关联另一个字段
/// 如 客户=》客户名称
/// </summary>
public class PdaLocalBillLookup
{
    /// <summary>
    /// 关联键
    /// </summary>
    public string LookupKey { get; set; }

    /// <summary>
    /// 关联查询键 如果有相同关联键 可以通过定义不同查询键 传入不同查询方法
    /// </summary>
    public string LookupDataKey { get; set; }

    /// <summary>
    /// 是否筛选当前字段 
    /// 例如 来源单据类型 如果使用，则后续查询来源单据类型时会带入当前字段值进行筛选
    /// </summary>
    public string Field { get; set; }

    /// <summary>
    /// 当前字段排序方式
    /// 例如 生产车间 排序方式 可供参考
    /// </summary>
    public string Order { get; set; } = "descending";

    /// <summary>
    /// 查询关联的键
    /// 例如 焦点在基础数据上 查询当前字段的键
    /// </summary>
    public string FocusFieldName { get; set; } = "number";

    /// <summary>
    /// 查询当前字段的值
    /// 例如 失焦在基础数据上 查询当前字段的值
    /// </summary>
    public string BlurFieldName { get; set; } = "name";

    /// <summary>
    /// 字段映射 
    /// </summary>
    public List<PdaLookupMapping> LookupMappings { get; set; }

    /// <summary>
    /// 当前查询绑定额外属性
    /// </summary>
    public Dictionary<string, object> Properties { get; set; } = new();

    /// <summary>
    /// 字段自定义表头列
    /// </summary>
    public List<PdaLocalBillGridColumn> Columns { get; set; }

    /// <summary>
    /// 是否开启多选
    /// </summary>
    public bool IsMultiple { get; set; } = false;
}

/// <summary>
/// pda单据条码上的详情 备注分门别类的方式 用在pda端表格展示
/// </summary>
public class PdaLocalBillDetailShowInfo : ExtensionObject
{
    /// <summary>
    /// 当前明细ID
    /// </summary>
    public string DetailId { get; set; }

    /// <summary>
    /// 每行标题 根据服务端约定的方式去展示 一般不用 pda每行展示物料信息 count
    /// </summary>
    public string Title { get; set; }

    /// <summary>
    /// 该行包含的条码
    /// </summary>
    public List<string> IncludeBarcodes { get; set; } = new();

    /// <summary>
    /// poppupdesciption 备注信息 一般为字符串 客户端解析方式不一样 本公司提供一些解析方式  
    /// </summary>
    public List<PdaLocalBillDetailContent> Contents { get; set; }

    /// <summary>
    /// 当前行扫描数量
    /// </summary>
    public decimal ScanQty { get; set; } = 0;

    /// <summary>
    /// 当前行数量
    /// </summary>
    public decimal Qty { get; set; } = 0;

    /// <summary>
    /// 当前行是否为扫描后新生成的明细 用在扫描物料或者明细行映射到新的情况
    /// </summary>
    public bool IsNew { get; set; } = false;

    /// <summary>
    /// 当前行超收量 用于扫描时记录超收量信息
    /// </summary>
    public decimal OverQty { get; set; } = 0;
}

/// <summary>
/// PopuContent内容某一列
/// </summary>
public class PdaLocalBillDetailContent
{
    public string Title { get; set; }

    public string Value { get; set; }

    /// <summary>
    /// 1~24
    /// </summary>
    public int Col { get; set; }
}

/// <summary>
/// Pda单据详情
/// </summary>
public class PdaLocalBillSourceDetail : PdaLocalBillDetailBase
{
}

/// <summary>
/// 扫描单据的Head
/// </summary>
public class PdaLocalBillScanHead : PdaLocalBillHeadBase
{
    /// <summary>
    /// 目标单据动作
    /// </summary>
    public string DestBillType { get; set; }

    /// <summary>
    /// 当前登录仓库
    /// </summary>
    public long WareHouseId { get; set; }

    /// <summary>
    /// 当前登录仓库编码
    /// </summary>
    public string WareHouseNumber { get; set; }

    /// <summary>
    /// 当前登录仓库名称
    /// </summary>
    public string WareHouseName { get; set; }
}

/// <summary>
/// 扫描单据的Head
/// </summary>
public class PdaLocalBillSourceHead : PdaLocalBillHeadBase
{
}

/// <summary>
/// Fields shared by scan and source heads. SrcBillId is text here but long? on
/// PdaLocalBillCalcBarcode, so moving it between the two needs a conversion.
/// </summary>
public class PdaLocalBillHeadBase : ExtensionObject
{
    /// <summary>
    /// 单据日期
    /// </summary>
    public DateTime? Date { get; set; }

    /// <summary>
    /// 单据动作类型
    /// </summary>
    public string? SrcBillKey { get; set; }

    /// <summary>
    /// 源单单据Id
    /// </summary>
    public string? SrcBillId { get; set; }

    /// <summary>
    /// 源单单据编号
    /// </summary>
    public string? SrcBillNo { get; set; }

    /// <summary>
    /// 来源单据日期
    /// </summary>
    public DateTime? SourceBillDate { get; set; }

    /// <summary>
    /// 部门ID
    /// </summary>
    public string? DepartmentId { get; set; }

    /// <summary>
    /// 部门编码
    /// </summary>
    public string? DepartmentNumber { get; set; }

    /// <summary>
    /// 部门名称
    /// </summary>
    public string? DepartmentName { get; set; }

    #region 业务伙伴

    /// <summary>
    /// 客户ID
    /// </summary>
    public string? CustomerId { get; set; }

    /// <summary>
    /// 客户编码
    /// </summary>
    public string? CustomerNumber { get; set; }

    /// <summary>
    /// 客户名称
    /// </summary>
    public string? CustomerName { get; set; }

    /// <summary>
    /// 供应商ID
    /// </summary>
    public string? SupplierId { get; set; }

    /// <summary>
    /// 供应商编码
    /// </summary>
    public string? SupplierNumber { get; set; }

    /// <summary>
    /// 供应商名称
    /// </summary>
    public string? SupplierName { get; set; }

    #endregion

    #region 生产车间

    /// <summary>
    /// 生产车间ID
    /// </summary>
    public string? WorkShopId { get; set; }

    /// <summary>
    /// 生产车间编码
    /// </summary>
    public string? WorkShopNumber { get; set; }

    /// <summary>
    /// 生产车间名称
    /// </summary>
    public string? WorkShopName { get; set; }

    #endregion
}

/// <summary>
/// 当前层条码核心扫描参数描述类 参考ExpressionAnalyzerHelper
/// </summary>
public class PdaLocalBillScanBarcodeArgs
{
    /// <summary>
    /// 来自事务Id
    /// </summary>
    public long TranId { get; set; }

    /// <summary>
    /// 功能标识
    /// </summary>
    public string Key { get; set; }

    /// <summary>
    /// 条码
    /// </summary>
    public string BarcodeString { get; set; }

    /// <summary>
    /// 条码对象(来自于数据库实体)
    /// </summary>
    public List<BdBarcode>? Barcodes { get; set; }

    /// <summary>
    /// 计算结果 是不是逻辑扫描最后的结果层 如果是结果层则需要分割条码至明细 结果层允许参与规则引擎处理
    /// </summary>
    public bool IsResult { get; set; }

    /// <summary>
    /// 是否重复扫描
    /// </summary>
    public bool IsRepeat { get; set; }

    /// <summary>
    /// 扩展参数
    /// </summary>
    public Dictionary<string, object> Properties = new Dictionary<string, object>();

    /// <summary>
    /// 扩展
    /// </summary>
    public ExtensionObject Ext = new();
}
