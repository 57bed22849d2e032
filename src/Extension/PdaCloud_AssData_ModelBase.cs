/*
 * Base model with an overridable LookupKey and a protected Fid; its constructor takes two services
 * and keeps neither.
 */
using Lanvirex.Application.Adapter.K3Cloud;

namespace Lanvirex.Application.Extension;

public class PdaCloud_AssData_ModelBase
{
    public virtual string LookupKey { get; set; }
    protected virtual string Fid { get; set; }
    public PdaCloud_AssData_ModelBase(IServiceProvider serviceProvider, K3CloudInterface k3CloudInterface) { }
}
