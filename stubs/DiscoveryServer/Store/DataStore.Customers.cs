// Stand-in for the web API's database: the partners' customer list (page, quick-access cards, CSV
// export) and the download locks set on their licences.
using System.Text;
using Discovery.Dto.CustomerManagement;
using Privivan.Common.Paginate;

namespace DiscoveryServer.Store;

public partial class DataStore
{
    /// <summary>The contract type whose services renew tacitly (the "renew" quick-access card).</summary>
    public const string TaciteContractType = "ASSTAC";

    /// <summary>Filter names of the customer list that are columns of the row under another name.</summary>
    private static readonly Dictionary<string, string> CustomerFilterNames = new(StringComparer.OrdinalIgnoreCase)
    {
        ["CompanyZipCode"] = nameof(CustomerManagementDto.CityZipCode),
        ["ContractDate"] = nameof(CustomerManagementDto.ContractStarAt),
    };

    /// <summary>Filter names of the customer list that hold when any licence of the customer matches.</summary>
    private static readonly Dictionary<string, string> LicenceFilterNames = new(StringComparer.OrdinalIgnoreCase)
    {
        ["Software"] = nameof(StoredCustomerLicence.Software),
        ["LicenceNumber"] = nameof(StoredCustomerLicence.LicenceNumber),
        ["ServiceId"] = nameof(StoredCustomerLicence.ContractType),
        ["FunctionalLevel"] = nameof(StoredCustomerLicence.FunctionalLevel),
    };

    public List<StoredCustomer> Customers => Data.Customers;

    public IEnumerable<StoredCustomer> PartnerCustomers(string? partnerPcfCode)
        => Customers.Where(c => string.Equals(c.PartnerPcfCode, partnerPcfCode, StringComparison.OrdinalIgnoreCase));

    /// <summary>
    /// The row as the list sends it: its licences (one empty one for a customer without licence),
    /// their count, the first licence number, and a service when any licence has one, due at the
    /// latest due date among them.
    /// </summary>
    public static CustomerManagementDto ToDto(StoredCustomer customer)
    {
        var dto = Copy(customer.Customer);
        var services = customer.Licences.Where(l => l.HasService).ToList();
        dto.Detail = customer.Licences.Count == 0 ? [new()] : customer.Licences.Select(Copy<CustomerManagementDetailDto>).ToList();
        dto.LicenseCount = customer.Licences.Count;
        dto.LicenceNumber = customer.Licences.FirstOrDefault()?.LicenceNumber ?? 0;
        dto.HasService = services.Count > 0;
        dto.NextScheduleUtc = services.Max(l => l.NextScheduleUtc);
        return dto;
    }

    /// <summary>One page of the partner's customers: the licence filters hold on any licence, the others on the row.</summary>
    public PaginatedResponse<CustomerManagementDto> CustomerPage(string partnerPcfCode, PaginateQuery query)
    {
        var licenceFields = query.Fields.Where(f => LicenceFilterNames.ContainsKey(f.PropertyName)).ToList();
        query.Fields.RemoveAll(licenceFields.Contains);
        query.Fields.ForEach(f => f.PropertyName = CustomerFilterNames.GetValueOrDefault(f.PropertyName, f.PropertyName));

        var customers = PartnerCustomers(partnerPcfCode).Where(c => licenceFields.All(f =>
            new PaginateQuery { Fields = [new Field(LicenceFilterNames[f.PropertyName], f.Condition, f.Value)] }.Apply(c.Licences).TotalItems > 0));
        return query.Apply(customers.Select(ToDto));
    }

    /// <summary>
    /// Customers to update: a desktop licence older than the newest version of its software among all
    /// customers. Without services: no licence with a service. End of service: a service past due.
    /// Tacit renewal: a running service of the tacit contract type. Alerts: licences locked from new versions.
    /// </summary>
    public CustomerManagementQuickAccessCardDto QuickAccessCards(string partnerPcfCode)
    {
        var now = DateTime.UtcNow;
        var latest = Customers.SelectMany(c => c.Licences).Where(l => l.MajorVersion > 0)
            .GroupBy(l => l.Software ?? "").ToDictionary(g => g.Key, g => g.Max(l => l.MajorVersion * 1000 + l.MinorVersion));
        var customers = PartnerCustomers(partnerPcfCode).ToList();
        List<string> Codes(Func<StoredCustomerLicence, bool> test)
            => customers.Where(c => c.Licences.Any(test)).Select(c => c.Customer.PcfCode!).ToList();

        var withoutServices = customers.Where(c => !c.Licences.Any(l => l.HasService)).Select(c => c.Customer.PcfCode!).ToList();
        var toUpdate = Codes(l => l.MajorVersion > 0 && l.MajorVersion * 1000 + l.MinorVersion < latest[l.Software ?? ""]);
        return new CustomerManagementQuickAccessCardDto
        {
            CustomerToUpdate = toUpdate.Count,
            CustomerToUpdatePcfCodes = toUpdate,
            CustomerWithoutServices = withoutServices.Count,
            CustomerWithoutServicesPcfCodes = withoutServices,
            EndOfServicePcfCodes = Codes(l => l.HasService && l.NextScheduleUtc < now),
            EndOfTaciteServicePcfCodes = Codes(l => l.HasService && l.NextScheduleUtc >= now && l.ContractType == TaciteContractType),
            CustomerAlert = Codes(l => l.HasNewVersionDownloadLock).Count,
        };
    }

    /// <summary>The partner's customers (those of pcfCodes only, when given) as CSV, one line per licence.</summary>
    public byte[] ExportCustomers(string partnerPcfCode, ICollection<string>? pcfCodes)
    {
        var csv = new StringBuilder("Code;Société;Code postal;Ville;Licence;Logiciel;Type de contrat;Niveau fonctionnel;Échéance\r\n");
        foreach (var customer in PartnerCustomers(partnerPcfCode).Where(c => pcfCodes is null || pcfCodes.Contains(c.Customer.PcfCode!)).OrderBy(c => c.Customer.CompanyName))
        {
            var c = customer.Customer;
            foreach (var l in customer.Licences.DefaultIfEmpty(new StoredCustomerLicence()))
            {
                csv.Append($"{c.PcfCode};{c.CompanyName};{c.CityZipCode};{c.CityName};{(l.LicenceNumber == 0 ? "" : l.LicenceNumber)};{l.Software};{l.ContractType};{l.FunctionalLevel};{l.NextScheduleUtc:yyyy-MM-dd}\r\n");
            }
        }

        return Encoding.UTF8.GetPreamble().Concat(Encoding.UTF8.GetBytes(csv.ToString())).ToArray();
    }

    /// <summary>
    /// Locks (or unlocks) new-version downloads of those licences that belong to the partner's
    /// customers (the list also sends the 0 of a customer without licence); false when there is none.
    /// </summary>
    public bool SetDownloadLock(string partnerPcfCode, ICollection<int> licenceNumbers, bool locked)
    {
        var licences = PartnerCustomers(partnerPcfCode).SelectMany(c => c.Licences).Where(l => licenceNumbers.Contains(l.LicenceNumber)).ToList();
        if (licences.Count == 0)
        {
            return false;
        }

        licences.ForEach(l => l.HasNewVersionDownloadLock = locked);
        return true;
    }
}
