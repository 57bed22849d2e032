/*
 * Describes defect-reason-type base data, the end of the process-to-reason-to-type chain.
 * QmDefectReasonType entities are served by the generic standard service with three plain input
 * columns and no lookups.
 */
using Furion.DependencyInjection;
using Lanvirex.Application.Model;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;
using System;
using System.Collections.Generic;

namespace Lanvirex.Application.Qm.Model;

public class QmDefectReasonTypeModel : BaseBdModel, ITransient
{
    public override Type ServiceType { get; set; } = typeof(BaseBdModelStdService<QmDefectReasonType>);
    /// <summary>
    /// Unlike the other defect models, Number is not required here; Name is the only required
    /// field.
    /// </summary>
    public override List<BdEditColumn> EditColumns { get; set; } = new(){
        new(){Prop="Number",Label="编码",Col=4, Type = SchemaEditInputType.Input},
        new(){Prop="Name",Label="名称",Col=4, Type = SchemaEditInputType.Input, IsRequired = true},
        new(){Prop="Description",Label="描述",Col=4, Type = SchemaEditInputType.Input},
    };

    public QmDefectReasonTypeModel(IServiceProvider serviceProvider) : base(serviceProvider)
    {
    }
}
