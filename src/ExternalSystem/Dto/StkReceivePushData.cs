namespace Lanvirex.Application.ExternalSystem.Dto;

public class StkReceivePushData
{
    public string Entry_Material { get; set; }
    public string Entry { get; set; }
    public string Bill { get; set; }
    public string InNoticeEntry { get; set; }
    public string Entry_WhArea { get; set; }
    public string Entry_WhLoc { get; set; }
    public string InNotice { get; set; }
}
