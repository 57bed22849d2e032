/*
 * Describes defect-reason base data: QmDefectReason entities are served by the generic standard
 * service, and four edit columns define the form. Number, Name and DefectType are required.
 * DefectType is a select keyed by nameof(QmDefectReasonTypeModel), continuing the chain from
 * process to reason to reason type.
 */
using Furion.DependencyInjection;
using Lanvirex.Application.Model;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;
using System;
using System.Collections.Generic;

namespace Lanvirex.Application.Qm.Model;

public class QmDefectReasonModel : BaseBdModel, ITransient
{
    public override Type ServiceType { get; set; } = typeof(BaseBdModelStdService<QmDefectReason>);
    /// <summary>
    /// The lookup key is the model's class name, so renaming QmDefectReasonTypeModel changes the
    /// key automatically.
    /// </summary>
    public override List<BdEditColumn> EditColumns { get; set; } = new(){
        new(){Prop="Number",Label="编码",Col=4, Type = SchemaEditInputType.Input, IsRequired = true},
        new(){Prop="Name",Label="名称",Col=4, Type = SchemaEditInputType.Input, IsRequired = true},
        new(){Prop="DefectType",Label="不良类型",Col=4, Type = SchemaEditInputType.Select,LookupKey =nameof(QmDefectReasonTypeModel), IsRequired = true},
        new(){Prop="Description",Label="描述",Col=4, Type = SchemaEditInputType.Input},
    };

    public QmDefectReasonModel(IServiceProvider serviceProvider) : base(serviceProvider)
    {
    }
}
