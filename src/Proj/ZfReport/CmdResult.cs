/*
 * Holds a success flag and result text for a command.
 */
namespace Lanvirex.Application.Proj.ZfReport;

public class CmdResult
{
    public bool IsSuccess { get; set; }

    public string Result { get; set; }
}
