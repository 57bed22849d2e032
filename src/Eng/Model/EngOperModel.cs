/*
 * Connects EngOper to the generic base-data model layer through the standard service, with no edit
 * columns and no lookup override of its own.
 */
using Furion.DependencyInjection;
using System;
using System.Collections.Generic;
using Lanvirex.Application.Model;
using Lanvirex.Core.Entity;

namespace Lanvirex.Application.Eng.Model
{
    public class EngOperModel(IServiceProvider serviceProvider) : BaseBdModel(serviceProvider), ITransient
    {
        public override Type ServiceType { get; set; } = typeof(BaseBdModelStdService<EngOper>);
        public override List<BdEditColumn> EditColumns { get; set; } = [];
    }
}
