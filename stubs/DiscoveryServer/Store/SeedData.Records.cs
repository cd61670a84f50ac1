// Stand-in for the web API's data: what the services only record (mails sent, support tickets, uploaded files).
using System.Text.Json;

namespace DiscoveryServer.Store;

public partial class SeedData
{
    public List<StoredMail> Mails { get; set; } = new();
    public List<StoredTicket> Tickets { get; set; } = new();
    public List<StoredFile> Files { get; set; } = new();
}

/// <summary>A mail the web API would have sent.</summary>
public class StoredMail
{
    public string To { get; set; } = "";
    public string Subject { get; set; } = "";
    public string Body { get; set; } = "";
    public DateTime SentAt { get; set; }
}

/// <summary>A support ticket as ZendeskService posts it (api/v1/zendesk/tickets), with its number.</summary>
public class StoredTicket
{
    public long Id { get; set; }
    public DateTime CreatedAt { get; set; }
    public JsonElement Ticket { get; set; }

    /// <summary>One field of the posted ticket (From, Subject, PcfCode, GroupKey…), null when absent.</summary>
    public string? Field(string name)
        => Ticket.ValueKind != JsonValueKind.Object ? null : Ticket.EnumerateObject()
            .Where(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase) && p.Value.ValueKind == JsonValueKind.String)
            .Select(p => p.Value.GetString()).FirstOrDefault();
}

/// <summary>A file uploaded by UploadeFileService (api/v1/files/{groupKey}); only its description is kept.</summary>
public class StoredFile
{
    public string GroupKey { get; set; } = "";
    public string Key { get; set; } = "";
    public string FileName { get; set; } = "";
    public string ContentType { get; set; } = "";
    public long Size { get; set; }
    public string? UploadedBy { get; set; }
}
