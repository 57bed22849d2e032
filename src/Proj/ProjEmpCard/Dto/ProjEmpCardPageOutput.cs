namespace Lanvirex.Application.Proj.ProjEmpCard.Dto;

/// <summary>
/// 员工上岗证表输出参数
/// </summary>
public class ProjEmpCardPageOutput: Core.Entity.ProjEmpCard
{

}
