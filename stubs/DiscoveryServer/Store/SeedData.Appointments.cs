// Stand-in for the web API's data: the assistance subscriptions of the tiers and the call-back requests.
using Privivan.Authentification.Dtos;

namespace DiscoveryServer.Store;

public partial class SeedData
{
    public List<StoredAssistance> Assistances { get; set; } = new();
    public List<StoredCallBack> CallBacks { get; set; } = new();
}

/// <summary>A tier's assistance subscription: "Assistance" (remote help on the workstation) or "Premium", in force until End.</summary>
public class StoredAssistance
{
    public string PcfCode { get; set; } = "";
    public string Kind { get; set; } = "";
    public DateTime End { get; set; }
}

/// <summary>A call-back request as AppointmentService posts it (Classic or Premium), for the caller's tier.</summary>
public class StoredCallBack
{
    public long Id { get; set; }
    public string PcfCode { get; set; } = "";
    public string Kind { get; set; } = "";
    public WebCallbackDto CallBack { get; set; } = new();
}
