/*
 * Transient model for EngRoute records, served by the generic BaseBdModelStdService for that
 * entity and starting with an empty list of edit columns.
 */
using Lanvirex.Application.Model;
using Lanvirex.Core.Entity;
using System;
using System.Collections.Generic;

namespace Lanvirex.Application.Eng.Model
{
    public class EngRouteModel : BaseBdModel, Furion.DependencyInjection.ITransient
    {
        public override Type ServiceType { get; set; } = typeof(BaseBdModelStdService<EngRoute>);

        public override List<BdEditColumn> EditColumns { get; set; } = new List<BdEditColumn>();

        public EngRouteModel(IServiceProvider serviceProvider):base(serviceProvider) {

        }   

    }
}
