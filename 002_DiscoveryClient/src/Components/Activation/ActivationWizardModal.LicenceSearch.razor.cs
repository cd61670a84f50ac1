/*
 * Drives the activation wizard's steps: a licence search that feeds an autocomplete, an e-mail
 * lookup, creation of a company, contact and address for unknown e-mails, and validation of
 * computer keys. The handlers share the Model, the _emailFound and _emailValidated flags,
 * _currentStep and the _doneStep list of completed steps, and each handler re-renders after
 * changing them. The mail step takes two Next clicks: the first looks the e-mail up and sets
 * _emailValidated, and the second creates or reuses the contact and chooses the next step. Going
 * back from the contact page clears that state so the lookup runs again.
 */
using Blazored.LocalStorage;
using Discovery.BusinessLogic.Enumerations;
using Discovery.BusinessLogic.Extensions;
using Discovery.BusinessLogic.Extensions.MapperExtensions;
using Discovery.BusinessLogic.Models;
using Discovery.BusinessLogic.Models.Activation;
using Discovery.BusinessLogic.Models.TechnicalSupport;
using Discovery.BusinessLogic.Models.Tier;
using Discovery.BusinessLogic.Services;
using Discovery.BusinessLogic.Services.App;
using Discovery.BusinessLogic.Services.SubscriptionManagmentServices;
using Discovery.BusinessLogic.Services.TechnicalSuppports;
using Discovery.BusinessLogic.UI.Services;
using Discovery.Client.Components.Common.Form;
using Discovery.Client.Extensions;
using Discovery.Client.Services.IBAN;
using Discovery.Client.Services.Stripe;
using Privivan.Blazor.Components;
using Privivan.Blazor.Components.Form;
using Privivan.Blazor.Components.Resources;
using Privivan.Blazor.Components.Skeleton;
using Privivan.Common.Paginate;
using Privivan.WebApi.Si.Dto.Contacts;
using Fluxor;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using ZalnoMex.Blazor.MVVM;

namespace Discovery.Client.Components.Activation;

public partial class ActivationWizardModal : ComponentBase, IWithBreadcrumbPage
{
    /// <summary>
    /// Returns the autocomplete entries keyed by licence number, searching the server only when the
    /// text differs from the licence already selected.
    /// </summary>
    private async Task<IReadOnlyDictionary<int, string>> SearchLicenceAsync(string? search)
    {
        // Empty text or the localized "more licences" entry clears the cached query and the
        // autocomplete and returns the current entries without a search.
        if (search == string.Empty || search == Loc["MoreLicences"])
        {
            _searchCache = string.Empty;
            _licenceAutocomplete?.Reset();
            StateHasChanged();
            return Model.ProductReference.LicencesDataSource;
        }

        if (search != Model.ProductReference.SelectedLicenceValue)
        {
            _licenceAutocomplete.IsLoading = true;
            // " / " is the separator used in the labels built below, so a label typed back becomes
            // space-separated terms, e.g. "12 / App / Co" becomes "12 App Co".
            search = search.Replace(" / ", " ");
            _searchCache = search;
            PaginatedResponse<CompletionLicenceModel> datas =
                await LicenceService.GetLicencesAsync(search, _skip, _take);
            Model.ProductReference.CompletionLicences = datas.Datas.ToList();
            _noActivationWizardlicences = datas.Datas.Select(x => x.LicenceNumber).ToList();
            // GroupBy keeps the first row per licence number so ToDictionary gets unique keys.
            // Each label is the localized Licence text followed by the non-empty parts among
            // number, application and company, joined by " / ": number 12, application "A" and an
            // empty company give "… 12 / A".
            Model.ProductReference.LicencesDataSource = datas.Datas.GroupBy(l => l.LicenceNumber).Select(g => g.First())
                .ToDictionary(x => x.LicenceNumber,
                    x => $"{Loc["Licence"]} {new[] {x.LicenceNumber.ToString(), x.ApplicationName, x.CompanyName}.Where(c => !string.IsNullOrEmpty(c)).Aggregate((f, n) => f + " / " + n)}");
            // When the server holds more matches than one page of _take, key 0 is added as an
            // entry whose message is formatted with the query.
            if (datas.TotalItems > _take)
                Model.ProductReference.LicencesDataSource.Add(0, string.Format(Loc["TooMuchLicences"], search));
            // New results drop any earlier validity until a licence is picked from them.
            Model.ProductReference.IsValidLicence = false;
            _licenceAutocomplete.IsLoading = false;
            StateHasChanged();
        }

        return Model.ProductReference.LicencesDataSource;
    }

    private async Task HandleEmailText(ValueChangedEventArgs args)
    {
        // Editing the e-mail keeps the contact's copy in step. Clearing or changing it drops the
        // validated flag, so the next click runs the lookup again.
        var previousEmail = Model.Email;
        // A value that is not a string becomes null here and is handled as a cleared e-mail below.
        Model.Email = args.Value as string;

        if (Model.Contact != null)
        {
            Model.Contact.Email = Model.Email;
        }

        if (string.IsNullOrEmpty(Model.Email) || Model.Email != previousEmail)
        {
            _emailValidated = false;
        }

        StateHasChanged();
    }

    /// <summary>
    /// The country dictionary maps PayCode to PayNom and is used in the mail step to fill a found
    /// contact's country name from its code.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        await ((IWithBreadcrumbPage)this).SetupBreadcrumb();
        _countries = await CountryService.Get();
        _countriesDataSource = _countries.ToDictionary(k => k.PayCode, v => v.PayNom);
    }

    /// <summary>
    /// From the contact page the contact and e-mail are wiped and only Mail stays done. The key and
    /// done pages each step back one and drop their own done marker. On the Mail step nothing
    /// changes except a re-render.
    /// </summary>
    private async Task OnBackClick()
    {
        if (_currentStep == ActivationStep.ContactPage)
        {
            Model.Contact = new();
            _emailFound = false;
            _emailValidated = false;
            Model.Email = string.Empty;
            _currentStep = ActivationStep.Mail;
            _doneStep = new() {ActivationStep.Mail};
        }
        else if (_currentStep == ActivationStep.KeyPage)
        {
            _currentStep = ActivationStep.ContactPage;
            _doneStep.Remove(ActivationStep.KeyPage);
        }
        else if (_currentStep == ActivationStep.DonePage)
        {
            _currentStep = ActivationStep.KeyPage;
            _doneStep.Remove(ActivationStep.DonePage);
        }

        StateHasChanged();
    }

    /// <summary>
    /// The single &amp; makes ValidateAsync run even when the key check fails, so the form shows
    /// its messages for every invalid field.
    /// </summary>
    private async Task OnNextClickComputerActivation()
    {
        // We need to wait the precedent validation passe to have the correct DataAnnotation state
        bool valid = (Model.ComputersActivation.ComputerKeys.Length >= 1 &&
                      Model.ComputersActivation.ComputerKeys.All(k => k.IsValid)) &
                     await _computerActivationEditForm.EditContext.ValidateAsync();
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

    private async Task OnNextClickMail()
    {
        IsLoading = true;

        bool mailValid = await _mailEditForm.EditContext.ValidateAsync();
        // This branch runs only once the e-mail has been looked up; otherwise the else branch
        // below performs the lookup.
        if (mailValid && _emailValidated)
        {
            // ValidateAsync is the left operand, so it always runs, but a found contact proceeds
            // even when the contact form fails.
            if (await _contactEditForm.EditContext.ValidateAsync() || _emailFound)
            {
                // Only an e-mail with no matching contact, while a user is signed in, leads to
                // creating a company, contact and address.
                if (!_emailFound && UserService.AuthentifiedUser != null && Model.Contact != null)
                {
                    CreateTiersModel newTier = new CreateTiersModel
                    {
                        PcfType = "C",
                        PcfCreator = $"{UserService.AuthentifiedUser.FirstName}.{UserService.AuthentifiedUser.LastName}"
                            .ToLowerInvariant(),
                        PcfOrigine = "ACT",
                        PcfRs = Model.Contact.RaisonSociale,
                        PcfPartOuSoc = "SOC",
                    };

                    // A company created on an earlier attempt is reused rather than created again.
                    if (string.IsNullOrEmpty(Model.Contact.PcfCode))
                    {
                        var tierCreationResult = await TierService.CreateTiersAsync(newTier);
                        if (tierCreationResult.Item1.IsSuccess() && tierCreationResult.Item2 != null)
                            Model.Contact.PcfCode = tierCreationResult.Item2.PcfCode;
                    }

                    // The contact is created only when a company code exists, reused or just
                    // returned. If company creation failed, nothing else is created, _emailFound
                    // stays false and the wizard stays on Mail.
                    if (!string.IsNullOrEmpty(Model.Contact.PcfCode))
                    {
                        Model.Contact.CctType = "PRI";
                        var contactCreationResult =
                            await ContactService.CreateContactWithExpertAsync(
                                Model.Contact.ConvertToContactActivationDto(), "Internet");
                        // _emailFound is set only for a 200 status with a payload that converts to
                        // a model, which is what lets the wizard advance below.
                        if (contactCreationResult.Item1 == 200 && contactCreationResult.Item2 != null)
                        {
                            if (contactCreationResult.Item2.ConvertToActivationWizardContactModel() != null)
                                _emailFound = true;

                            AddressModel address = new AddressModel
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

                            // An address failure only shows an error modal; _emailFound is already
                            // set, so the wizard still advances.
                            if (!await AddressService.UpdateAddress(Model.Contact.PcfCode, address))
                            {
                                await ModalService.ShowErrorModal(Loc["TitleErrorAdresse"], Loc["TextErrorAdresse"]);
                            }
                        }
                    }
                }

                // A SaaS licence with a known contact, or an empty key array, skips the key page:
                // the keys are validated at once and the wizard jumps to Done. A null key array
                // gives null, which is not equal to 0.
                if ((_emailFound && Model.ProductReference.SelectedLicence.IsSaas) ||
                    Model.ComputersActivation?.ComputerKeys?.Length == 0)
                {
                    if (await ValidateComputerKeys())
                    {
                        _currentStep = ActivationStep.DonePage;
                        _doneStep = new() {ActivationStep.Mail, ActivationStep.ContactPage, ActivationStep.KeyPage};
                    }
                }
                else if (_emailFound)
                {
                    _currentStep = ActivationStep.KeyPage;
                    _doneStep = new() {ActivationStep.Mail, ActivationStep.ContactPage};
                }

                StateHasChanged();
            }
        }
        else
        {
            if (mailValid && !string.IsNullOrEmpty(Model.Email))
            {
                // A 200 status fills the contact and turns its country code into the country name
                // through _countriesDataSource.
                var response = await ContactService.GetContactByEmail(Model.Email);
                if (response.Item1 == 200)
                {
                    Model.Contact = response.Item2.ConvertToActivationWizardContactModel();
                    _emailFound = true;

                    if (Model.Contact.CodePays != null &&
                        _countriesDataSource.TryGetValue(Model.Contact.CodePays, out var pays))
                    {
                        Model.Contact.Pays = pays;
                    }
                }
                else
                {
                    // An unknown e-mail after an earlier match replaces the found contact with a
                    // blank one holding only the e-mail, so the previous person's data is not
                    // kept.
                    if (_emailFound)
                    {
                        Model.Contact = new() {Email = Model.Email};
                        _emailFound = false;
                    }
                }

                // Marks the e-mail as looked up, so the next click takes the first branch.
                _emailValidated = true;
            }
            else
            {
                // An invalid mail form or empty e-mail before any lookup resets the contact to the
                // typed e-mail alone.
                if (!_emailValidated)
                {
                    Model.Contact = new() {Email = Model.Email};
                    _emailFound = false;
                    _emailValidated = false;
                }
            }

            StateHasChanged();
        }

        // Reached on every path, so the loading indicator is cleared whatever the outcome.
        IsLoading = false;
    }
}
