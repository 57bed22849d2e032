/*
 * Describes defect-process base data: QmDefectProcess entities are served by the generic standard
 * service, and four edit columns define the form. Number, Name and DefectReason are required.
 * DefectReason is a select whose lookup key is nameof(QmDefectReasonModel), which links each
 * process to a defect reason.
 */
using Furion.DependencyInjection;
using Lanvirex.Application.Model;
using Lanvirex.Core.Entity;
using Lanvirex.Core.Enum;
using System;
using System.Collections.Generic;

namespace Lanvirex.Application.Qm.Model;

public class QmDefectProcessModel : BaseBdModel, ITransient
{
    public override Type ServiceType { get; set; } = typeof(BaseBdModelStdService<QmDefectProcess>);
    /// <summary>
    /// Labels are Chinese display text for code, name, defect reason and description; every column
    /// sets Col=4.
    /// </summary>
    public override List<BdEditColumn> EditColumns { get; set; } = new(){
        new(){Prop="Number",Label="编码",Col=4, Type = SchemaEditInputType.Input, IsRequired = true},
        new(){Prop="Name",Label="名称",Col=4, Type = SchemaEditInputType.Input, IsRequired = true},
        new(){Prop="DefectReason",Label="不良原因",Col=4, Type = SchemaEditInputType.Select,LookupKey =nameof(QmDefectReasonModel), IsRequired = true},
        new(){Prop="Description",Label="描述",Col=4, Type = SchemaEditInputType.Input},
    };

    public QmDefectProcessModel(IServiceProvider serviceProvider) : base(serviceProvider)
    {
    }
}
