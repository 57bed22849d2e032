using Lanvirex.Application;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Logging;

namespace Lanvirex.Application.Adapter.K3Cloud;

public class SourceQueryBase
{
    public virtual string SourceFormId { get; set; }
    public virtual string TargetFormId { get; set; }
    public virtual string RuleId { get; set; }
    protected virtual string MaterialIdFieldName { get; set; }
    protected virtual string BaseUnitIdFieldName { get; set; }
    protected virtual string UnitIdFieldName { get; set; }
    protected virtual List<string> GetExtraFieldKeys4CalcBaseUnitQty() => throw new NotImplementedException();
    protected virtual decimal CalcBaseUnitQty(K3CloudClient client, Dictionary<string, object> record, Dictionary<string, object> extra, ILogger logger, IMemoryCache memoryCache) => throw new NotImplementedException();
    protected virtual List<QueryFilter> GetAdditionalQueryFilters() => throw new NotImplementedException();
    protected virtual string GetAdditionalCustomerFilter() => throw new NotImplementedException();
}
