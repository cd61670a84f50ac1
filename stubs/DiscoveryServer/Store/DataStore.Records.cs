// Stand-in for the web API's database: the records of mails, tickets and uploaded files.
namespace DiscoveryServer.Store;

public partial class DataStore
{
    /// <summary>Records a mail (call under Sync).</summary>
    public StoredMail RecordMail(string to, string subject, string body)
    {
        var mail = new StoredMail { To = to, Subject = subject, Body = body, SentAt = DateTime.UtcNow };
        Data.Mails.Add(mail);
        return mail;
    }
}
