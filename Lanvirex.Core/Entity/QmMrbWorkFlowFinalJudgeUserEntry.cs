namespace Lanvirex.Core.Entity;

public class QmMrbWorkFlowFinalJudgeUserEntry
{
}
