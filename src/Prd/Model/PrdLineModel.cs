/*
 * Binds the PrdLine entity to the generic standard base-data service and declares an empty
 * edit-column list, so this model defines no editable fields.
 */
using Furion.DependencyInjection;
using Lanvirex.Application.Model;
using Lanvirex.Core.Entity;
using System;
using System.Collections.Generic;

namespace Lanvirex.Application.Prd.Model;

public class PrdLineModel : BaseBdModel, ITransient
{
    public override Type ServiceType { get; set; } = typeof(BaseBdModelStdService<PrdLine>);
    /// <summary>
    /// Empty list: any edit columns for PrdLine are not declared here.
    /// </summary>
    public override List<BdEditColumn> EditColumns { get; set; } = new List<BdEditColumn>()
    {

    };

    public PrdLineModel(IServiceProvider serviceProvider) : base(serviceProvider)
    {
    }
}
