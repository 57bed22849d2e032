namespace Lanvirex.Core.Entity;

public class QmMrbWorkFlowJudgeUserEntry
{
}
