/*
 * Request and response shapes for the handheld bill API and for saved local-bill configurations.
 * They hold data only and contain no logic.
 */
using System.Text.Json.Serialization;
using Admin.NET.Core;
using Lanvirex.Application.Pda.LocalBill;
using Lanvirex.Application.Pda.LocalBill.Link;

namespace Lanvirex.Application.Pda.Proxy.Dto;

public class PdaApiLookupQueryInput
{
    public string Key { get; set; }
    public long TranId { get; set; }
    public string LookupKey { get; set; }
    public string LookupValue { get; set; }
}

public class PdaApiPagination
{
    public int Page { get; set; }
    /// <summary>
    /// PageSize is 10 unless the caller sets it, while Page starts at 0.
    /// </summary>
    public int PageSize { get; set; } = 10;
    public int Total { get; set; }
    public string SearchValue { get; set; }
}

/// <summary>
/// TranId, SubmitKey, SubmitData and IsRepeat match the parameters of the bill models' Submit
/// method, with Key carried alongside them.
/// </summary>
public class PdaApiSubmitInput
{
    public string Key { get; set; }
    public long TranId { get; set; }
    public string SubmitKey { get; set; }
    public bool IsRepeat { get; set; }
    public object SubmitData { get; set; }
}

public class PdaApiSelectFieldDataInput
{
    public string Key { get; set; }
    public long TranId { get; set; }
    public string FieldKey { get; set; }
    public string FieldValue { get; set; }
}

public class PdaApiSelectLookupDataInput
{
    public string Key { get; set; }
    public long TranId { get; set; }
    public string LookupKey { get; set; }
    public string ValueKey { get; set; }
}

/// <summary>
/// Van列表命名规范json实体
/// </summary>
public class PdaApiVanCell
{
    public string Id { get; set; }
    public string Title { get; set; }
    public string Label { get; set; }
    public string Value { get; set; }
    public string SubLabel { get; set; }
    public string SubValue { get; set; }
    public bool IsCheck { get; set; }
}

public class PdaLocalBillConfigGetOutput
{
    public string Key { get; set; }
    public string Name { get; set; }
    public PdaLocalBillModelParams BillParams { get; set; }
    public IPdaLocalBillSchema BillSchema { get; set; }
    public ILocalBillLinkParam LinkParam { get; set; }
}

/// <summary>
/// Key and Name are added on top of the paging fields inherited from BasePageInput.
/// </summary>
public class PdaLocalBillConfigPageInput : BasePageInput
{
    public string Key { get; set; }
    public string Name { get; set; }
}

public class PdaLocalBillConfigPageOutput
{
    public string Key { get; set; }
    public string Name { get; set; }
}

/// <summary>
/// The get output exposes schema and link parameters as interfaces, while this input uses the
/// concrete PdaLocalBillSchemaBase and LocalBillLinkParamBase. A deserializer can instantiate those
/// concrete types.
/// </summary>
public class PdaLocalBillConfigSaveInput
{
    public string Key { get; set; }
    public PdaLocalBillModelParams BillParams { get; set; }
    public PdaLocalBillSchemaBase BillSchema { get; set; }
    public LocalBillLinkParamBase LinkParam { get; set; }
}
