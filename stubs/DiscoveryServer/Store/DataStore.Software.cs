// Stand-in for the web API's database: the licences part of the store and the JeDeclare accounts.
using Discovery.Dto;
using Discovery.Dto.SoftwareAndServices;

namespace DiscoveryServer.Store;

public partial class DataStore
{
    public IEnumerable<StoredSoftware> SoftwaresOf(string? pcfCode)
        => Data.MySoftwares.Where(s => string.Equals(s.PcfCode, pcfCode, StringComparison.OrdinalIgnoreCase));

    public StoredSoftware? FindSoftware(int licence) => Data.MySoftwares.FirstOrDefault(s => s.Software.License == licence);

    public JeDeclareAccountDto? JeDeclareAccountOf(string? pcfCode)
        => Data.JeDeclareAccounts.FirstOrDefault(a => string.Equals(a.PcfCode, pcfCode, StringComparison.OrdinalIgnoreCase));

    /// <summary>A tier has the JeDeclare service when a service or option of one of its licences is it.</summary>
    public bool HasJeDeclareService(string? pcfCode)
        => SoftwaresOf(pcfCode).Any(s => s.Software.Services.Concat(s.Software.ComplementaryServices).Any(a => a.IsJeDeclareService));

    /// <summary>Records a request about a licence and the mail that tells the partners of it (call under Sync).</summary>
    public void RecordSoftwareRequest(string kind, string? by, ManageSoftwareDto request)
    {
        Data.SoftwareRequests.Add(new StoredSoftwareRequest { Kind = kind, By = by, At = DateTime.UtcNow, Request = request });
        foreach (var to in new[] { request.ClientEmail, request.RvdEmail, request.EcEmail }.Where(e => !string.IsNullOrEmpty(e)))
        {
            RecordMail(to!, request.SubjectMail ?? kind,
                $"{request.MotifMail}\nLicence {request.License} / {request.ArticleLabel}\n{request.Prenom} {request.Nom} ({request.RaisonSocial}), {request.PhoneNumber}\n{request.TerminateContractReason}\n{request.TerminateContractComment}");
        }
    }

    /// <summary>Opens the tier's JeDeclare account and marks its JeDeclare services as having one (call under Sync).</summary>
    public JeDeclareAccountDto AddJeDeclareAccount(string pcfCode, string login)
    {
        var account = new JeDeclareAccountDto
        {
            Id = Data.JeDeclareAccounts.Select(a => a.Id).DefaultIfEmpty().Max() + 1,
            PcfCode = pcfCode,
            JdcLogin = login,
            Status = "Created",
        };
        Data.JeDeclareAccounts.Add(account);
        foreach (var addon in SoftwaresOf(pcfCode).SelectMany(s => s.Software.Services.Concat(s.Software.ComplementaryServices)).Where(a => a.IsJeDeclareService))
        {
            addon.HasJeDeclareAccount = true;
        }
        return account;
    }
}
