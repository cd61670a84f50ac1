/*
 * Runs a four-step licence activation wizard in a Blazor component. The user picks a licence
 * through an autocomplete fed by the licence service, identifies the customer by email, supplies
 * computer keys, and then sees the activation result. _currentStep decides which panel is active,
 * and _doneStep decides which step markers show as done; the CSS-class properties read both on
 * each render. Each validation handler validates its form, calls the services and moves
 * _currentStep when the results allow it, while OnPrevious steps back and clears what the step it
 * leaves had gathered. The step models hang off Model and are replaced on reset, and the
 * EditContext properties rebuild themselves when that happens.
 */
using Discovery.BusinessLogic.Enumerations;
using Discovery.BusinessLogic.Extensions;
using Discovery.BusinessLogic.Extensions.MapperExtensions;
using Discovery.BusinessLogic.Helper;
using Discovery.BusinessLogic.Models;
using Discovery.BusinessLogic.Models.Activation;
using Discovery.BusinessLogic.Models.Tier;
using Discovery.BusinessLogic.Models.TechnicalSupport;
using Discovery.BusinessLogic.Services;
using Discovery.Client.Components.Inputs;
using Discovery.Client.Extensions;
using Discovery.Dto.Licences;
using Privivan.Blazor.Components.DataGrid;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Localization;
using Discovery.ViewModels.Forms;
using ZalnoMex.Blazor.MVVM;

namespace Discovery.Client.Components.Activation;

public partial class ActivationWizardModal : IWithBreadcrumbPage
{
    [Inject] private IStringLocalizer<ActivationWizardModal> Loc { get; set; } = default!;
    [Inject] private IModalService ModalService { get; set; } = default!;
    [Inject] private ILicenceService LicenceService { get; set; } = default!;
    [Inject] private IActivationService ActivationService { get; set; } = default!;
    [Inject] private IContactService ContactService { get; set; } = default!;
    [Inject] private ITierService TierService { get; set; } = default!;
    [Inject] private IAddressService AddressService { get; set; } = default!;
    [Inject] private ICountryService CountryService { get; set; } = default!;
    [Inject] private IUserService UserService { get; set; } = default!;
    [Inject] public INavigationService NavigationService { get; set; } = default!;

    /// <summary>
    /// Holds the per-step models. ResetModal, OnValidateEmail and OnPrevious replace its parts with
    /// new instances instead of clearing them field by field.
    /// </summary>
    private ActivationWizardModel Model { get; set; } = new ActivationWizardModel();
    private ActivationStep _currentStep = ActivationStep.ProductReferences;
    /// <summary>
    /// Steps listed here get the "done" class. It starts with the first step, and the handlers
    /// reassign it as a whole list when jumping ahead.
    /// </summary>
    private List<ActivationStep> _doneStep = new() { ActivationStep.ProductReferences };
    private bool IsLoading { get; set; }
    /// <summary>
    /// True once the customer's contact exists, either found by email or created by
    /// OnValidateEmail. It decides whether the next validation click may leave the customer step.
    /// </summary>
    private bool _emailFound;
    /// <summary>
    /// Marks the end of the email lookup phase. False means the next OnValidateEmail click searches
    /// by email; true means it validates or creates the contact.
    /// </summary>
    private bool _emailValidated;
    private bool _emailValid = true;
    /// <summary>
    /// While false, ValidateComputerKeys activates the environment before activating the software.
    /// ResetModal sets it back to false.
    /// </summary>
    private bool _isValidSelect;
    private IEnumerable<PaysModel> _countries = Enumerable.Empty<PaysModel>();
    private Dictionary<string, string> _countriesDataSource = new();
    private string _searchCache = string.Empty;
    private int _skip;
    private int _take = 10;
    /// <summary>
    /// Filled with every licence number returned by the last search, and consulted when a typed
    /// value is confirmed.
    /// </summary>
    private List<int> _noActivationWizardlicences = new();
    private DiscoveryInputAutocomplete<int>? _licenceAutocomplete;
    private DiscoveryInputAutocomplete<string>? _countryAutocomplete;
    private DiscoveryInputPhone? _professionalDiscoveryInputPhone;
    private DiscoveryInputPhone? _mobileDiscoveryInputPhone;
    /// <summary>
    /// Starts with one slot. LicenceChangeAsync resizes it to one input per computer key of the
    /// chosen licence.
    /// </summary>
    private DiscoveryInputText[] _computerKeyInputs = new DiscoveryInputText[1];
    private EditForm? _contactEditForm;
    private EditForm? _computerActivationEditForm;
    private ILicenceService _licenceService => LicenceService;

    // The forms' contexts follow the step models, which the wizard replaces as it goes.
    private EditContext? _contactContext;
    private EditContext? _computerActivationContext;
    /// <summary>
    /// The comparison is by reference, so assigning a new Contact, as ResetModal does, makes the
    /// next read build a fresh EditContext. Old validation messages are not carried over to the new
    /// model.
    /// </summary>
    private EditContext _contactEditContext => _contactContext?.Model == Model.Contact ? _contactContext : _contactContext = new EditContext(Model.Contact);
    private EditContext _computerActivationEditContext => _computerActivationContext?.Model == Model.ComputersActivation
        ? _computerActivationContext : _computerActivationContext = new EditContext(Model.ComputersActivation);

    /// <summary>
    /// The code-request panel reuses the customer step's active class, so both light up together.
    /// </summary>
    private string IsDemandeCodesOrDebridageActiveClass => IsCustomerInformationsActiveClass;

    private string ConfirmedLicence => $"{Loc["SelectedLicence"]} : ";

    private string EditableContactClass => _emailFound ? "true" : "false";

    /// <summary>
    /// The email-check button stays active until the lookup has run; after that, the detail panel
    /// below takes over.
    /// </summary>
    private string IsCustomerInformationButtonActiveClass => _emailValidated ? string.Empty : "active";

    private string IsCustomerInformationDetailActiveClass => _emailValidated ? "active" : string.Empty;

    private string IsEmailValidationMessageHidden => _emailValid ? string.Empty : "hide";

    private string IsProductReferencesActiveClass => _currentStep == ActivationStep.ProductReferences ? "active" : string.Empty;

    private string IsProductReferencesDoneClass => _doneStep.Contains(ActivationStep.ProductReferences) ? "done" : string.Empty;

    private string IsCustomerInformationsActiveClass => _currentStep == ActivationStep.CustomerInformations ? "active" : string.Empty;

    private string IsCustomerInformationsActiveWithEmailClass => _currentStep == ActivationStep.CustomerInformations && _emailFound ? "active" : string.Empty;

    private string IsCustomerInformationsDoneClass => _doneStep.Contains(ActivationStep.CustomerInformations) ? "done" : string.Empty;

    private string IsComputersActivationActiveClass => _currentStep == ActivationStep.ComputersActivation ? "active" : string.Empty;

    private string IsComputersActivationDoneClass => _doneStep.Contains(ActivationStep.ComputersActivation) ? "done" : string.Empty;

    private string IsSoftwareActivationActiveClass => _currentStep == ActivationStep.SoftwareActivation ? "active" : string.Empty;

    private string IsSoftwareActivationDoneClass => _doneStep.Contains(ActivationStep.SoftwareActivation) ? "done" : string.Empty;

    /// <summary>
    /// Url, Title and AllowedAncestorUrls feed the breadcrumb set up in OnInitializedAsync. Home is
    /// the only ancestor allowed.
    /// </summary>
    public Task<string> Url => Task.FromResult(PageUrls.ComponentsActivationWizard);

    public Task<string> Title => Task.FromResult(Loc["TitlePage"].Value);

    public IEnumerable<string> AllowedAncestorUrls
    {
        get
        {
            yield return PageUrls.Home;
        }
    }

    protected override async Task OnInitializedAsync()
    {
        await ((IWithBreadcrumbPage)this).SetupBreadcrumb();
        // Countries load once per component instance. Both the country autocomplete and the
        // code-to-name lookup in OnValidateEmail read the resulting dictionary.
        _countries = await CountryService.Get();
        // Keyed by PayCode, so each code must be unique: ToDictionary throws on a duplicate key.
        _countriesDataSource = _countries.ToDictionary(k => k.PayCode, v => v.PayNom);
    }

    protected override void OnInitialized()
    {
        base.OnInitialized();
    }

    protected override void OnAfterRender(bool firstRender)
    {
        base.OnAfterRender(firstRender);
    }

    public async Task<IReadOnlyDictionary<string, string>> CountriesAsDataSourceAsync(string _search, int resultCount, CancellationToken token)
    {
        // Returns the full country dictionary whatever the search text or requested count, and
        // leaves the filtering to the autocomplete.
        return await Task.FromResult(_countriesDataSource);
    }

    public string GetClientReminderText()
    {
        // Builds the reminder as two HTML lines: the company name, then Nom and Prenom separated
        // by a space.
        return $"{Model.Contact.RaisonSociale}<br/>{Model.Contact.Nom} {Model.Contact.Prenom}";
    }

    public async Task<IReadOnlyDictionary<int, string>> LicencesAsDataSourceAsync(string _search, int resultCount, CancellationToken token)
    {
        // An empty search, or picking the "more licences" entry that LicenceChangeAsync appends,
        // clears the cached search and resets the autocomplete. The current data source is
        // returned unchanged.
        if (_search == string.Empty || _search == Loc["MoreLicences"])
        {
            _searchCache = string.Empty;
            _licenceAutocomplete?.Reset();
            StateHasChanged();
        }
        else if (_search != Model.ProductReference.SelectedLicenceValue)
        {
            _licenceAutocomplete!.IsLoading = true;

            // Labels join their parts with " / ", so a label typed back as a search is turned into
            // space-separated terms, e.g. "123 / App" becomes "123 App".
            _search = _search.Replace(" / ", " ");
            _searchCache = _search;
            // Fetches the page given by _skip and _take, with _take set to 10 at declaration.
            var licences = await LicenceService.GetLicencesAsync(_search, _skip, _take);
            Model.ProductReference.CompletionLicences = licences.Datas.ToList();
            _noActivationWizardlicences = licences.Datas.Select(x => x.LicenceNumber).ToList();

            // Several rows can share a licence number, one per computer key, so only the first row
            // of each number makes an entry. The label joins the non-empty parts among number,
            // application and company with " / ", e.g. 123, "App" and an empty company give the
            // localized Licence word followed by "123 / App".
            Model.ProductReference.LicencesDataSource = licences.Datas
                .GroupBy(l => l.LicenceNumber)
                .Select(g => g.First())
                .ToDictionary(x => x.LicenceNumber, x => $"{Loc["Licence"]} {new[] { x.LicenceNumber.ToString(), x.ApplicationName, x.CompanyName }.Where(c => !string.IsNullOrEmpty(c)).Aggregate((f, n) => f + " / " + n)}");

            // Key 0 is never a real choice. When the server reports more than the 10 rows fetched,
            // it carries a hint to refine the search, and LicenceChangeAsync excludes key 0 when
            // matching a selection.
            if (licences.TotalItems > _take)
            {
                Model.ProductReference.LicencesDataSource.Add(0, string.Format((string)Loc["TooMuchLicences"], _search));
            }
            
            // Any new search cancels the previous selection until LicenceChangeAsync confirms one.
            Model.ProductReference.IsValidLicence = false;
            _licenceAutocomplete.IsLoading = false;
            StateHasChanged();
        }
        return Model.ProductReference.LicencesDataSource;
    }

    private async Task LicenceChangeAsync(string value)
    {
        if (Model.ProductReference.LicencesDataSource.Select(l => l.Value == value && l.Key != 0).Any())
        {
            var selectedLicence = Model.ProductReference.LicencesDataSource
                .Where(l => l.Value == value)
                .Select(l => l.Key)
                .FirstOrDefault();
            // Narrows the choices to the picked licence, so the autocomplete shows only that entry
            // afterwards.
            Model.ProductReference.LicencesDataSource = Model.ProductReference.LicencesDataSource.Where(kvp => kvp.Key == selectedLicence).ToDictionary(kvp => kvp.Key, kvp => kvp.Value);

            Model.ProductReference.SelectedLicenceNumber = selectedLicence;
            Model.ProductReference.SelectedLicenceValue = Model.ProductReference.LicencesDataSource
                .Where(l => l.Key == selectedLicence)
                .Select(l => l.Value)
                .FirstOrDefault();

            Model.ProductReference.IsValidLicence = true;
            StateHasChanged();
        }
        else if (value != null && !Model.ProductReference.LicencesDataSource.Select(l => l.Key == 0).Any())
        {
            // The licence number is the text before the first '/', trimmed, e.g. "4521 / App"
            // gives 4521. int.Parse throws if that segment is not a number.
            var selectedLicence = value.Split('/');
            if (selectedLicence.Length > 0)
            {
                // Keeps every row of the chosen number, since each row stands for one computer of
                // that licence.
                Model.ProductReference.CompletionLicences = Model.ProductReference.CompletionLicences.Where(cl => cl.LicenceNumber == int.Parse(selectedLicence[0].Trim())).ToList();
            }
            _searchCache = string.Empty;

            if (_noActivationWizardlicences.Contains(int.Parse(selectedLicence[0].Trim())))
            {
                Model.ProductReference.IsValidLicence = false;
                Model.ProductReference.InvalidLicenceMessage = $"{Loc["LicenceUnavailable"]} : {_licenceService.ProductsName}";
            }
            else if (Model.ProductReference.CompletionLicences[0].LicExpires < DateTime.Today)
            {
                Model.ProductReference.IsValidLicence = false;
                // The expiry date is shown as day/month/year, e.g. 05/03/2024.
                Model.ProductReference.InvalidLicenceMessage = $"{Loc["ExpiredLicence"]} : {Model.ProductReference.CompletionLicences[0].LicExpires.Value.Date.ToString("dd/MM/yyyy")}";
            }
            else
            {
                // Each row of the licence becomes one computer key entry carrying its lock code,
                // active licences and SaaS flag. The input array is resized to match, so every key
                // gets a component reference slot.
                Model.ComputersActivation.ComputerKeys = Model.ProductReference.CompletionLicences.Select(al => new ActivationWizardComputerKeyModel { ComputerKey = al.ComputerKey, LockCode = al.LicenceLock, ActiveLicences = al.ActiveLicences, IsSaas = al.IsSaas }).ToArray();
                _computerKeyInputs = new DiscoveryInputText[Model.ComputersActivation.ComputerKeys.Length];
                Model.ProductReference.SelectedLicenceNumber = Model.ProductReference.CompletionLicences[0].LicenceNumber;
                Model.ProductReference.SelectedLicenceValue = Model.ProductReference.LicencesDataSource[Model.ProductReference.SelectedLicenceNumber];
                Model.ProductReference.SelectedLicence = Model.ProductReference.CompletionLicences[0];

                Model.ProductReference.IsValidLicence = true;
                Model.ProductReference.InvalidLicenceMessage = string.Empty;
            }

            // Appends the key-0 "more licences" entry. Choosing it sends its text back into
            // LicencesAsDataSourceAsync, which resets the search.
            Model.ProductReference.LicencesDataSource.Add(0, $"{Loc["MoreLicences"]}");
            StateHasChanged();
        }
    }

    public void ResetModal()
    {
        _isValidSelect = false;
        // Replacing the step models also drops the EditContexts bound to them, through the lazy
        // context properties.
        Model.ProductReference = new ActivationWizardProductReferenceModel();
        Model.SoftwareActivation = new ActivationWizardSoftwareActivationModel();
        Model.ComputersActivation = new ActivationWizardComputersActivationModel();
        Model.Contact = new ActivationWizardContactModel();
        Model.Email = string.Empty;
        _searchCache = string.Empty;
        _licenceAutocomplete?.Reset();
        // Returns to the first step with only that step marked done, as at construction.
        _currentStep = ActivationStep.ProductReferences;
        _doneStep = new List<ActivationStep>() { ActivationStep.ProductReferences };
        IsLoading = false;
        StateHasChanged();
    }

    private async Task OnEmailInputAsync(ChangeEventArgs args)
    {
        // The typed email is mirrored into the contact so the contact form validates against the
        // same value.
        Model.Email = args.Value as string;
        
        if (Model.Contact != null)
        {
            Model.Contact.Email = Model.Email;
        }

        if (string.IsNullOrEmpty(Model.Email))
        {
            // Clearing the email sends the next validation click back to the lookup phase.
            _emailValidated = false;
        }
        StateHasChanged();
    }

    private async Task OnValidateProductReference()
    {
        IsLoading = true;
        // Reset to true before validation so a web-key failure from an earlier attempt does not
        // block this one.
        Model.ProductReference.IsValidWebKey = true;
        // Resolves a licence number that was typed but never picked from the list, before the form
        // is validated.
        await CheckUnselectedLicenceNumber();
        var valid = await _productReferenceEditForm.EditContext.ValidateAsync();

        // Blocks the wizard when the licence has a positive seat count and at least that many
        // active licences, e.g. LicNbPoste 3 with 3 active entries shows the maximum-reached
        // error.
        if (Model.ProductReference.SelectedLicence != null && Model.ProductReference.SelectedLicence.ActiveLicences != null && Model.ProductReference.SelectedLicence.ActiveLicences.Any() && Model.ProductReference.SelectedLicence.LicNbPoste is not null and > 0
            && Model.ProductReference.SelectedLicence.ActiveLicences.Count(la => la.IsActive) >= Model.ProductReference.SelectedLicence.LicNbPoste)
        {
            IsLoading = false;
            await ModalService.ShowErrorModal(Loc["ComputerActivationErrorTitle"], Loc["ComputerActivationMaximumReachError"]);
            return;
        }

        if (valid && Model.ProductReference.SelectedLicence != null)
        {
            // Checks the selected licence together with the entered web key. A 200 with a payload
            // moves to the customer step; a 204 flags the web key invalid and revalidates, so the
            // form shows the message. Any other status leaves the step as it is.
            var licenceTuple = await LicenceService.GetLicence(Model.ProductReference.SelectedLicenceNumber, Model.ProductReference.WebKey);
            if (licenceTuple.Item1 == StatusCodes.Status200OK && licenceTuple.Item2 != null)
            {
                _currentStep = ActivationStep.CustomerInformations;
                StateHasChanged();
            }
            else if (licenceTuple.Item1 == StatusCodes.Status204NoContent)
            {
                Model.ProductReference.IsValidWebKey = false;
                await _productReferenceEditForm.EditContext.ValidateAsync();
            }
        }
        IsLoading = false;
    }

    private async Task CheckUnselectedLicenceNumber()
    {
        // Only runs when no licence number is set but text is present, e.g. the user typed "4521"
        // and submitted without choosing.
        if (Model.ProductReference.SelectedLicenceNumber == 0 && !string.IsNullOrEmpty(Model.ProductReference.SelectedLicenceValue))
        {
            int licenceNumber;
            if (int.TryParse(Model.ProductReference.SelectedLicenceValue, out licenceNumber))
            {
                var licences = await LicenceService.GetLicencesAsync(Model.ProductReference.SelectedLicenceValue, _skip, _take);
                Model.ProductReference.CompletionLicences = licences.Datas.ToList();
                Model.ProductReference.SelectedLicenceNumber = licenceNumber;
                if (Model.ProductReference.CompletionLicences.Any(cl => cl.LicenceNumber == licenceNumber))
                {
                    // Fires the autocomplete's change callback so the same selection handling as a
                    // manual pick runs for the typed number.
                    await _licenceAutocomplete!.OnChange.InvokeAsync();
                    Model.ProductReference.IsValidLicence = true;
                }
            }
        }
    }

    private async Task OnValidateEmail()
    {
        IsLoading = true;
        var valid = await _mailEditForm.EditContext.ValidateAsync();
        // Two-phase handler: while _emailValidated is false it looks the email up; once it is true
        // it confirms or creates the contact and chooses the next step.
        if (valid && _emailValidated)
        {
            // A contact found by email skips the contact form check, since its data came from the
            // server.
            if (await _contactEditForm.EditContext.ValidateAsync() || _emailFound)
            {
                if (_emailValidated && !_emailFound && UserService.AuthentifiedUser != null && Model.Contact != null)
                {
                    // A new customer starts as a company record. The creator is the signed-in
                    // user's names joined by a dot in lower case, e.g. "First" and "Last" give
                    // "first.last".
                    var tier = new CreateTiersModel
                    {
                        PcfType = "C",
                        PcfCreator = $"{UserService.AuthentifiedUser.FirstName}.{UserService.AuthentifiedUser.LastName}".ToLowerInvariant(),
                        PcfOrigine = "ACT",
                        PcfRs = Model.Contact.RaisonSociale,
                        PcfPartOuSoc = "SOC"
                    };
                    // A company created on an earlier attempt is reused rather than created again.
                    if (string.IsNullOrEmpty(Model.Contact.PcfCode))
                    {
                        var tierResult = await TierService.CreateTiersAsync(tier);
                        if (tierResult.Item1.IsSuccess() && tierResult.Item2 != null)
                            Model.Contact.PcfCode = tierResult.Item2.PcfCode;
                    }

                    // The contact and address are only created once a company code exists, either
                    // from this call or from an earlier attempt.
                    if (!string.IsNullOrEmpty(Model.Contact.PcfCode))
                    {
                        Model.Contact.CctType = "PRI";
                        var newContactResult = await ContactService.CreateContactWithExpertAsync(Model.Contact.ConvertToContactActivationDto(), "Internet");

                        if (newContactResult.Item1 == StatusCodes.Status200OK && newContactResult.Item2 != null)
                        {
                            if (newContactResult.Item2.ConvertToActivationWizardContactModel() != null)
                            {
                                _emailFound = true;
                            }
                            // Writes the entered postal details as the company's address of type
                            // "004". A failure shows an error modal but does not stop the wizard.
                            var address = new AddressModel
                            {
                                PcfCode = Model.Contact.PcfCode,
                                AdrType = "004",
                                AdrNom = "Société",
                                AdrBatiment = Model.Contact.Batiment,
                                AdrRue = Model.Contact.Rue,
                                AdrCp = Model.Contact.CodePostal,
                                AdrVille = Model.Contact.Ville,
                                PayCode = Model.Contact.CodePays,
                                AdrModificator = "Discovery",
                                DtMaj = DateTime.Now,
                                Country = Model.Contact.Pays,
                                AdrComp = Model.Contact.Complement
                            };

                            if (!await AddressService.UpdateAddress(Model.Contact.PcfCode, address))
                            {
                                await ModalService.ShowErrorModal(Loc["TitleErrorAdresse"], Loc["TextErrorAdresse"]);
                            }
                        }
                    }
                }

                // The && binds before the ||, so this is (found and SaaS) or no computer keys. A
                // null key array makes the second part false. Either case activates directly and
                // jumps to the last step, marking the first three steps done.
                if (_emailFound && Model.ProductReference.SelectedLicence!.IsSaas
                    || Model.ComputersActivation?.ComputerKeys?.Length == 0)
                {
                    if (await ValidateComputerKeys())
                    {
                        _currentStep = ActivationStep.SoftwareActivation;
                        _doneStep = new List<ActivationStep>() { ActivationStep.ProductReferences, ActivationStep.CustomerInformations, ActivationStep.ComputersActivation };
                    }
                }
                else if (_emailFound)
                {
                    _currentStep = ActivationStep.ComputersActivation;
                    _doneStep = new List<ActivationStep>() { ActivationStep.ProductReferences, ActivationStep.CustomerInformations };
                }

                StateHasChanged();
            }
        }
        else
        {
            if (valid && !_emailValidated && !string.IsNullOrEmpty(Model.Email))
            {
                // A 200 loads the existing contact and fills the country name from its code.
                // Otherwise a previously found contact is swapped for a blank one keeping the
                // email. Either way the lookup phase ends here.
                var contacts = await ContactService.GetContactByEmail(Model.Email);
                if (contacts.Item1 == StatusCodes.Status200OK)
                {
                    Model.Contact = contacts.Item2.ConvertToActivationWizardContactModel();
                    _emailFound = true;
                    if (Model.Contact.CodePays != null && _countriesDataSource.TryGetValue(Model.Contact.CodePays, out string? pays))
                    {
                        Model.Contact.Pays = pays;
                    }
                }
                else if (_emailFound)
                {
                    Model.Contact = new ActivationWizardContactModel { Email = Model.Email };
                    _emailFound = false;
                }
                _emailValidated = true;
            }
            else if (!_emailValidated)
            {
                // An invalid email form before the lookup keeps the wizard in the lookup phase
                // with a blank contact.
                Model.Contact = new ActivationWizardContactModel { Email = Model.Email };
                _emailFound = false;
                _emailValidated = false;
            }
            StateHasChanged();
        }
        IsLoading = false;
    }

    private async Task OnValidateComputerKeys()
    {
        // The non-short-circuit & makes the form validate and show its messages even when the key
        // check already failed. At least one key is required, and every key must be valid.
        var valid = (Model.ComputersActivation.ComputerKeys.Length >= 1 && Model.ComputersActivation.ComputerKeys.All(k => k.IsValid)) & await _computerActivationEditForm.EditContext.ValidateAsync();
        if (valid)
        {
            IsLoading = true;
            if (await ValidateComputerKeys())
            {
                IsLoading = false;
                StateHasChanged();
            }
        }
    }

    private async Task<bool> ValidateComputerKeys()
    {
        if (!_isValidSelect)
        {
            // Activates the environment for the selected licence first; a false result stops the
            // activation with the maximum-reached error.
            var envCaldaran = await LicenceService.ActivatePhoenixLightEnvironnement(Model.ProductReference.SelectedLicenceNumber);
            if (!envCaldaran)
            {
                IsLoading = false;
                await ModalService.ShowErrorModal(Loc["ComputerActivationErrorTitle"], Loc["PhoenixLightMaximumReachError"]);
                return false;
            }
        }
        // Matches the signed-in user's companies against the selected company code and passes the
        // first match's name, address, phone and email to the activation.
        var companies = UserService.AuthentifiedUser?.Companies.Where(c => c.CompanyCode == SessionStorageKey.SelectedCompany).ToList();
        var software = await LicenceService.ActivateSoftwareAsync(Model.ComputersActivation.ComputerKeys, Model.ProductReference.CompanyNumber, Model.ProductReference.WebKey, companies[0].CmpNom, companies[0].CmpAdr, companies[0].CmpTel, companies[0].CmpEmail);
        if (software.Item1 == StatusCodes.Status200OK)
        {
            // On success the result panel gets the install link, serial, web login and password
            // from the response, the Phoenix key of the first licence row, and copies of the keys
            // holding only key and lock code.
            Model.SoftwareActivation = new ActivationWizardSoftwareActivationModel
            {
                DownloadLink = software.Item2.LicWebUrlInstall,
                Serial = software.Item2.SerialNumber,
                Email = software.Item2.LicWebLogin,
                Password = software.Item2.LicWebPwd,
                PhoenixKey = Model.ProductReference.CompletionLicences[0].PhoenixKey,
                IsSaas = Model.ProductReference.SelectedLicence!.IsSaas,
                ComputerKeys = Model.ComputersActivation.ComputerKeys
                .Select(key => new ActivationWizardComputerKeyModel { ComputerKey = key.ComputerKey, LockCode = key.LockCode })
                .ToArray()
            };

            return true;
        }

        // Each known failure status maps to its own localized message: 204 maximum reached, 404
        // web key, 401 lock code, 403 computer key, 400 the Decr error. Any other status returns
        // false with no modal.
        if (software.Item1 == StatusCodes.Status204NoContent)
        {
            IsLoading = false;
            await ModalService.ShowErrorModal(Loc["ComputerActivationErrorTitle"], Loc["ComputerActivationMaximumReachError"]);
            return false;
        }

        if (software.Item1 == StatusCodes.Status404NotFound)
        {
            IsLoading = false;
            await ModalService.ShowErrorModal(Loc["ComputerActivationErrorTitle"], Loc["ComputerActivationWebKeyError"]);
            return false;
        }

        if (software.Item1 == StatusCodes.Status401Unauthorized)
        {
            IsLoading = false;
            await ModalService.ShowErrorModal(Loc["ComputerActivationErrorTitle"], Loc["ComputerActivationLockError"]);
            return false;
        }

        if (software.Item1 == StatusCodes.Status403Forbidden)
        {
            IsLoading = false;
            await ModalService.ShowErrorModal(Loc["ComputerActivationErrorTitle"], Loc["ComputerActivationKeyError"]);
            return false;
        }

        if (software.Item1 == StatusCodes.Status400BadRequest)
        {
            IsLoading = false;
            await ModalService.ShowErrorModal(Loc["ComputerActivationErrorTitle"], Loc["ComputerActivationDecrError"]);
            return false;
        }
        return false;
    }

    private async Task OnPrevious()
    {
        // Leaving the customer step discards the contact and email state, so returning forward
        // starts a fresh email lookup.
        if (_currentStep == ActivationStep.CustomerInformations)
        {
            Model.Contact = new ActivationWizardContactModel();
            _emailFound = false;
            _emailValidated = false;
            Model.Email = string.Empty;
            _currentStep = ActivationStep.ProductReferences;
            _doneStep = new List<ActivationStep>() { ActivationStep.ProductReferences };
        }
        else if (_currentStep == ActivationStep.ComputersActivation)
        {
            _currentStep = ActivationStep.CustomerInformations;
            _doneStep.Remove(ActivationStep.ComputersActivation);
        }
        else if (_currentStep == ActivationStep.SoftwareActivation)
        {
            _currentStep = ActivationStep.ComputersActivation;
            _doneStep.Remove(ActivationStep.SoftwareActivation);
        }
        StateHasChanged();
    }
}
