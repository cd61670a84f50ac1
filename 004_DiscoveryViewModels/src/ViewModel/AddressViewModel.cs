using Discovery.BusinessLogic.Models;
using Discovery.BusinessLogic.Services;
using Discovery.Dto.Address;
using Discovery.ViewModels.Forms;
using ZalnoMex.Blazor.MVVM;

namespace Discovery.ViewModels.ViewModel;

/// <summary>
/// One address of the account (head office, delivery, billing…), chosen by <see cref="AdrType"/>.
/// The view model is the form's model: its fields are checked by the address validator.
/// </summary>
public interface IAddressViewModel : IViewModel<AddressModel>, IWithFormViewModel
{
    /// <summary>The address type (see AddressService.AddressTypeToString); setting it loads that address.</summary>
    string? AdrType { get; set; }

    /// <summary>
    /// Unless the view sets it, the billing page decides (its Readonly), and elsewhere only an
    /// administrator of the account may change the addresses.
    /// </summary>
    bool ReadOnly { get; set; }

    string? AdrNom { get; set; }

    string? AdrBatiment { get; set; }

    string? AdrRue { get; set; }

    string? AdrComp { get; set; }

    string? AdrCp { get; set; }

    string? AdrVille { get; set; }

    /// <summary>Country code; setting it also sets <see cref="Country"/> when the code is known.</summary>
    string? PayCode { get; set; }

    /// <summary>Country name; setting it also sets <see cref="PayCode"/> when the name is known.</summary>
    string? Country { get; set; }

    /// <summary>The suggestion picked in the address search; it fills street, postal code and city.</summary>
    Feature? Feature { get; set; }

    /// <summary>The countries an address can be in.</summary>
    IReadOnlyList<PaysModel> Countries { get; }

    bool IsValidCountry(string? payCode);

    /// <summary>True when the address differs from the saved one.</summary>
    bool CanSave();

    /// <summary>Goes back to the saved address and clears the form's messages.</summary>
    Task Reset();
}

public class AddressViewModel : FormViewModelBase<AddressModel>, IAddressViewModel
{
    /// <summary>Resource of the view, which names the fields in the error messages.</summary>
    public const string ClientResourceQualifiedName = "Discovery.Client.Components.DiscoveryAddress.Address";

    private readonly IAddressService _addressService;
    private readonly ICountryService _countryService;
    private readonly IUserService _userService;

    private AddressModel _saved = new();
    private List<PaysModel> _countries = new();
    private string? _adrType;
    private bool? _readOnly;
    private bool _initialized;

    public AddressViewModel(IAddressService addressService, ICountryService countryService, IUserService userService)
    {
        _addressService = addressService;
        _countryService = countryService;
        _userService = userService;
        Model = new AddressModel();
    }

    public string? AdrType
    {
        get => _adrType;
        set
        {
            if (_adrType == value)
            {
                return;
            }

            _adrType = value;
            Model.AdrType = value;
            if (_initialized)
            {
                _ = ReloadAsync();
            }
        }
    }

    public bool ReadOnly
    {
        get => _readOnly ?? (Parent as IBillAddressViewModel)?.Readonly ?? _userService.AuthentifiedUser?.IsAdmin != true;
        set => _readOnly = value;
    }

    public string? AdrNom { get => Model.AdrNom; set => Set(value, (m, v) => m.AdrNom = v); }

    public string? AdrBatiment { get => Model.AdrBatiment; set => Set(value, (m, v) => m.AdrBatiment = v); }

    public string? AdrRue { get => Model.AdrRue; set => Set(value, (m, v) => m.AdrRue = v); }

    public string? AdrComp { get => Model.AdrComp; set => Set(value, (m, v) => m.AdrComp = v); }

    public string? AdrCp { get => Model.AdrCp; set => Set(value, (m, v) => m.AdrCp = v); }

    public string? AdrVille { get => Model.AdrVille; set => Set(value, (m, v) => m.AdrVille = v); }

    public string? PayCode
    {
        get => Model.PayCode;
        set
        {
            var country = FindCountryByCode(value);
            Set(value, (m, v) =>
            {
                m.PayCode = v;
                if (country is not null)
                {
                    m.Country = country.PayNom;
                }
            });
        }
    }

    public string? Country
    {
        get => Model.Country;
        set
        {
            var country = _countries.FirstOrDefault(c => string.Equals(c.PayNom?.Trim(), value?.Trim(), StringComparison.OrdinalIgnoreCase));
            Set(value, (m, v) =>
            {
                m.Country = v;
                m.PayCode = country?.PayCode;
            });
        }
    }

    public Feature? Feature
    {
        get => Model.Feature;
        set => Set(value, (m, feature) =>
        {
            m.Feature = feature;
            if (feature?.Properties is { } place)
            {
                m.AdrRue = !string.IsNullOrWhiteSpace(place.Name)
                    ? place.Name
                    : $"{place.Housenumber} {place.Street}".Trim();
                m.AdrCp = place.Postcode;
                m.AdrVille = place.City;
            }
        });
    }

    public IReadOnlyList<PaysModel> Countries => _countries;

    /// <summary>With no country list (not loaded) any code is taken; the server checks it.</summary>
    public bool IsValidCountry(string? payCode)
        => !string.IsNullOrWhiteSpace(payCode) && (_countries.Count == 0 || FindCountryByCode(payCode) is not null);

    public bool CanSave() => !SameAddress(Model, _saved);

    public Task Reset()
    {
        Model = Copy(_saved);
        EditContext?.ResetValidation();
        this.RefreshWithParents();
        return Task.CompletedTask;
    }

    protected override async Task InitializeCoreAsync()
    {
        await _userService.WaitTiersLoadedTask;
        _countries = (await _countryService.Get() ?? Enumerable.Empty<PaysModel>()).ToList();
        await LoadAsync();
        _initialized = true;
    }

    protected override async Task<bool> SaveCoreAsync()
    {
        if (!CanSave())
        {
            return true;
        }

        var pcfCode = _userService.PcfCode;
        if (ReadOnly || string.IsNullOrWhiteSpace(pcfCode))
        {
            return false;
        }

        var address = Copy(Model);
        address.PcfCode = pcfCode;
        address.AdrType = AdrType;
        address.AdrModificator = _userService.AuthentifiedUser?.Email;

        if (!await _addressService.UpdateAddress(pcfCode, address))
        {
            return false;
        }

        _saved = Copy(address);
        Model = Copy(address);
        EditContext?.MarkAsUnmodified();
        this.RefreshWithParents();
        return true;
    }

    private async Task ReloadAsync()
    {
        IsLoading = true;
        try
        {
            await LoadAsync();
        }
        finally
        {
            IsLoading = false;
        }
    }

    private async Task LoadAsync()
    {
        var pcfCode = _userService.PcfCode;
        AddressModel? address = null;
        if (!string.IsNullOrWhiteSpace(pcfCode) && !string.IsNullOrWhiteSpace(AdrType))
        {
            address = await _addressService.GetAddressByType(pcfCode, AdrType);
        }

        address ??= new AddressModel { PcfCode = pcfCode, AdrType = AdrType };
        if (string.IsNullOrWhiteSpace(address.Country) && FindCountryByCode(address.PayCode) is { } country)
        {
            address.Country = country.PayNom;
        }

        _saved = Copy(address);
        Model = Copy(address);
        EditContext?.MarkAsUnmodified();
    }

    private void Set<T>(T value, Action<AddressModel, T> apply)
    {
        apply(Model, value);
        this.RefreshWithParents();
    }

    private PaysModel? FindCountryByCode(string? payCode)
        => string.IsNullOrWhiteSpace(payCode)
            ? null
            : _countries.FirstOrDefault(c => string.Equals(c.PayCode?.Trim(), payCode.Trim(), StringComparison.OrdinalIgnoreCase));

    private static AddressModel Copy(AddressModel address) => new()
    {
        PcfCode = address.PcfCode,
        AdrType = address.AdrType,
        AdrNom = address.AdrNom,
        AdrBatiment = address.AdrBatiment,
        AdrRue = address.AdrRue,
        AdrComp = address.AdrComp,
        AdrCp = address.AdrCp,
        AdrVille = address.AdrVille,
        PayCode = address.PayCode,
        Country = address.Country,
        AdrModificator = address.AdrModificator,
        DtMaj = address.DtMaj,
        Feature = address.Feature,
    };

    /// <summary>The fields the user edits; null and empty count as the same.</summary>
    private static bool SameAddress(AddressModel a, AddressModel b)
        => Same(a.AdrNom, b.AdrNom) && Same(a.AdrBatiment, b.AdrBatiment) && Same(a.AdrRue, b.AdrRue)
           && Same(a.AdrComp, b.AdrComp) && Same(a.AdrCp, b.AdrCp) && Same(a.AdrVille, b.AdrVille)
           && Same(a.PayCode, b.PayCode);

    private static bool Same(string? a, string? b) => (a ?? string.Empty).Trim() == (b ?? string.Empty).Trim();
}
