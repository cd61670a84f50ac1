// Stand-in for the web API's data: the tiers' addresses, the address search's places, the countries and the contacts' subscriptions.
using Discovery.BusinessLogic.Models;
using Discovery.Dto;
using Discovery.Dto.Address;
using Discovery.Dto.Pays;
using SubscriptionsDtos;

namespace DiscoveryServer.Store;

public partial class SeedData
{
    /// <summary>Addresses of the tiers, one per PcfCode and AdrType ("4" company, "2" delivery, "1" bill).</summary>
    public List<AddressModel> Addresses { get; set; } = new();

    /// <summary>The street addresses that the address search knows.</summary>
    public List<FeatureProperties> Places { get; set; } = new();

    public List<DiscoveryPaysDto> Countries { get; set; } = new();

    /// <summary>Every subscription a contact can choose (IsSubscribed is the default choice).</summary>
    public List<SubscriptionDto> SubscriptionCatalog { get; set; } = new();

    /// <summary>The choices saved by the contacts.</summary>
    public List<SubscriptionSaveDto> Subscriptions { get; set; } = new();

    /// <summary>Company name change requests (api/v2/tier/updateCompanyName).</summary>
    public List<StoredCompanyNameRequest> CompanyNameRequests { get; set; } = new();
}

public class StoredCompanyNameRequest
{
    public string? PcfCode { get; set; }
    public UpdateCompanyNameDto Request { get; set; } = new();
    public DateTime RequestedAt { get; set; }
}
