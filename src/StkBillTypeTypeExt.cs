/*
 * Option classes, one per stock bill kind. Several carry the number of the push setting to use.
 * In-stock and out-stock also say whether returns are allowed. Out-stock turns auto ship on by
 * default. The empty classes define no options.
 */
using Lanvirex.Core.Enum;

namespace Lanvirex.Application;

public class StkBillTypeExtStkAdjustment
{
    public StkAdjustmentDirection Direction { get; set; }

    public string PushSettingNumberToUse { get; set; }
}

public class StkBillTypeExtStkInNotice
{
}

public class StkBillTypeExtStkInStock
{
    public bool AllowReturn { get; set; }

    public string PushSettingNumberToUse { get; set; }
}

public class StkBillTypeExtStkOutNotice
{
}

public class StkBillTypeExtStkOutStock
{
    public bool AllowReturn { get; set; }

    //默认自动发运
    public bool AutoShip { get; set; } = true;

    public string PushSettingNumberToUse { get; set; }
}

public class StkBillTypeExtStkReceive
{
    public string PushSettingNumberToUse { get; set; }
}

public class StkBillTypeExtStkTransfer
{
    public string PushSettingNumberToUse { get; set; }
}

public class StkBillTypeExtStkTransferNotice
{
}
