/*
 * Backs a modal form for creating a trial version, either SaaS or desktop, for an existing
 * customer or a prospect. Bound properties wrap a shared Model object. Their setters keep the
 * chosen type, article code, label and technical-sheet id consistent, and they clear or run
 * validation through the form's EditContext. Article lists are loaded during initialization by
 * RefreshArticles, which must finish before the setters, the search and
 * GetSelectedArticleShortName can find anything. Callers drive the form through Validate, Reset
 * and GetSelectedArticleShortName.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Discovery.BusinessLogic.Attributes;
using Discovery.BusinessLogic.Extensions.MapperExtensions;
using Discovery.BusinessLogic.Helper;
using Discovery.BusinessLogic.Models;
using Discovery.BusinessLogic.Services;
using Discovery.Client.Components.Inputs;
using Discovery.Client.Components.Spacers;
using Discovery.Dto.TrialVersions;
using Discovery.ViewModels.Forms;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.Extensions.Localization;

namespace Discovery.Client.Components.CustomerManagement.DetailTrialVersionsTab;

public partial class CustomerManagementCreateTrialVersionModalContent : ComponentBase
{
    /// <summary>
    /// Resource path the validation attributes below use to look up their localized messages.
    /// </summary>
    private const string ClientResourceQualifiedName = "Components.CustomerManagement.DetailTrialVersionsTab.CustomerManagementDetailTrialVersions";

    /// <summary>
    /// Country passed to every SaaS article query.
    /// </summary>
    private const string CountryCode = "FR";

    /// <summary>
    /// Null means neither SaaS nor desktop is chosen, so the required check on IsSaas fails until
    /// the user picks one; Reset restores it.
    /// </summary>
    private static readonly bool? IsSaasDefaultState = null;

    [Inject]
    private ITrialVersionsService TrialVersionsService { get; set; }

    [Inject]
    private IStringLocalizer<CustomerManagementDetailTrialVersions> Loc { get; set; }

    [Parameter]
    public string CustomerEmail { get; set; }

    [Parameter]
    public string CustomerPcfCode { get; set; }

    [Parameter]
    public string CustomerCompanyName { get; set; }

    [Parameter]
    public bool IsProspect { get; set; }

    public CustomerManagementDetailCreateTrialVersionModel Model { get; } = new()
        {
            IsSaas = IsSaasDefaultState,
        };

    /// <summary>
    /// The full DTO lists serve the FicheTechniqueId and short-name lookups; the dictionaries map
    /// ArtCode to Label for search and label checks.
    /// </summary>
    private List<SaasDemoArticleAvailableDto> _saasArticlesInfos;

    private IReadOnlyDictionary<string, string> _saasArticles;

    private List<DesktopDemoAvailableArticleDto> _desktopArticlesInfos;

    private IReadOnlyDictionary<string, string> _desktopArticles;

    private EditForm _editForm;

    /// <summary>
    /// Empty for prospects, otherwise the marker string.
    /// </summary>
    private string ProspectHidden => IsProspect ? string.Empty : "prospect-hidden";

    private string CreateModalText => IsProspect ? Loc["ProspectCreateModalText"] : Loc["CreateModalText"];

    [LocalizedRequired("FieldEmailMandatory", ClientResourceQualifiedName)]
    [LocalizedEmail("FieldEmailInvalid", ClientResourceQualifiedName)]
    public string CurrentCustomerEmail
    {
        get => Model.CustomerEmail;
        set => Model.CustomerEmail = value;
    }

    [LocalizedRequired("FieldCompanyNameMandatory", ClientResourceQualifiedName)]
    public string CurrentProspectCompanyName
    {
        get => Model.ProspectCompanyName;
        set => Model.ProspectCompanyName = value;
    }

    [LocalizedRequired("FieldIsSaasMandatory", ClientResourceQualifiedName)]
    public string IsSaas
    {
        // Null maps to an empty string, so LocalizedRequired reports a missing choice.
        get => Model.IsSaas?.ToString() ?? string.Empty;
        set
        {
            var actual = Model.IsSaas?.ToString() ?? string.Empty;
            // Comparing string forms makes re-selecting the current type a no-op, so the chosen
            // article is kept.
            if (actual == value)
            {
                return;
            }

            // Article codes belong to one list, so switching type discards the selection.
            Model.ArtCode = null;
            Model.ArtLabel = null;
            Model.IsSaas = bool.Parse(value);

            // Null or SaaS gives 0; on the desktop path the id is set when an article is chosen.
            if (Model.IsSaas ?? true)
            {
                Model.FicheTechniqueId = 0;
            }

            if (string.IsNullOrEmpty(value))
            {
                Validate();
            }
            else
            {
                _editForm.EditContext.ResetValidation();
            }
        }
    }

    [LocalizedRequired("FieldSoftwareMandatory", ClientResourceQualifiedName)]
    public string ArtCode
    {
        get => Model.ArtCode;
        set
        {
            if (value == Model.ArtCode)
            {
                return;
            }

            Model.ArtCode = value;

            // Desktop only: an ArtCode missing from _desktopArticlesInfos yields 0.
            if (!(Model.IsSaas ?? true))
            {
                Model.FicheTechniqueId = _desktopArticlesInfos.FirstOrDefault(f => f.ArtCode == Model.ArtCode)?.FicheTechniqueId ?? 0;
            }

            // A non-empty choice clears stale messages; clearing the code leaves them as they are.
            if (!string.IsNullOrEmpty(value))
            {
                _editForm.EditContext.ResetValidation();
            }
        }
    }

    private string ArtLabel
    {
        get => Model.ArtLabel;
        set
        {
            if (Model.ArtLabel == value)
            {
                return;
            }

            Model.ArtLabel = value;

            // A typed label that matches no known label empties ArtCode, so the required check on
            // the software flags it. Here a null IsSaas checks the desktop labels.
            if (Model.IsSaas ?? false)
            {
                if (!_saasArticles.Values.Contains(value))
                {
                    Model.ArtCode = string.Empty;
                }
            }
            else if (!_desktopArticles.Values.Contains(value))
            {
                Model.ArtCode = string.Empty;
            }
        }
    }

    protected override void OnInitialized()
    {
        // Parameters are copied into the model once; a prospect starts with an empty company name
        // for the user to type.
        CurrentCustomerEmail = CustomerEmail;

        if (!IsProspect)
        {
            CurrentProspectCompanyName = CustomerCompanyName;
        }
    }

    protected override async Task OnInitializedAsync()
    {
        await RefreshArticles(refreshSaas: true, refreshDesktop: true);
    }

    /// <summary>
    /// Without a PCF code the general demo catalogs are loaded; with one, only the articles
    /// available to that customer. The flags let one list be refreshed alone. ToDictionary throws
    /// if two articles share an ArtCode.
    /// </summary>
    public async Task RefreshArticles(bool refreshSaas = true, bool refreshDesktop = true)
    {
        if (string.IsNullOrEmpty(CustomerPcfCode))
        {
            if (refreshSaas)
            {
                _saasArticlesInfos = (await TrialVersionsService.GetSaasDemoArticleAsync(CountryCode)).ToAvailable().ToList();
            }

            if (refreshDesktop)
            {
                _desktopArticlesInfos = (await TrialVersionsService.GetDesktopDemoArticleAsync()).ToList();
            }
        }
        else
        {
            if (refreshSaas)
            {
                _saasArticlesInfos = (await TrialVersionsService.GetAvailableSaasDemoArticleAsync(CustomerPcfCode, true, CountryCode)).ToList();
            }

            if (refreshDesktop)
            {
                _desktopArticlesInfos = (await TrialVersionsService.GetAvailableDesktopDemoArticleAsync(CustomerPcfCode)).ToList();
            }
        }

        if (refreshSaas)
        {
            _saasArticles = _saasArticlesInfos.ToDictionary(k => k.ArtCode, v => v.Label);
        }

        if (refreshDesktop)
        {
            _desktopArticles = _desktopArticlesInfos.ToDictionary(k => k.ArtCode, v => v.Label);
        }
    }

    public bool Validate()
    {
        // Returns the result and re-renders so the messages appear.
        var isValid = _editForm.EditContext.Validate();
        StateHasChanged();
        return isValid;
    }

    public void Reset()
    {
        Model.ArtLabel = null;
        Model.ArtCode = null;
        CurrentCustomerEmail = CustomerEmail;
        // Unlike OnInitialized, this sets the company name for prospects too.
        CurrentProspectCompanyName = CustomerCompanyName;
        Model.IsSaas = IsSaasDefaultState;
        _editForm.EditContext.ResetValidation();
        StateHasChanged();
    }

    public string GetSelectedArticleShortName()
    {
        // Compares against "True", so a null choice reads the desktop list; an unknown code gives
        // an empty string.
        if (IsSaas == true.ToString())
        {
            return _saasArticlesInfos.FirstOrDefault(f => f.ArtCode == Model.ArtCode)?.ShortName ?? string.Empty;
        }

        return _desktopArticlesInfos.FirstOrDefault(f => f.ArtCode == Model.ArtCode)?.Shortname ?? string.Empty;
    }

    /// <summary>
    /// The int argument and the token are ignored. A null IsSaas searches the SaaS dictionary,
    /// matching the IsSaas setter's default.
    /// </summary>
    private Task<IReadOnlyDictionary<string, string>> DataSource(string label, int _, System.Threading.CancellationToken cancellationToken)
    {
        return Task.FromResult<IReadOnlyDictionary<string, string>>((Model.IsSaas ?? true ? _saasArticles : _desktopArticles).Where(w => SearchMatch(w, label)).ToDictionary(k => k.Key, v => v.Value));
    }

    private static bool SearchMatch(KeyValuePair<string, string> pair, string label)
    {
        // Case- and accent-insensitive substring match, so "ecole" finds "École Pro" and an empty
        // label matches every article.
        return StringHelper.RemoveDiacritics(pair.Value.ToLower()).Contains(StringHelper.RemoveDiacritics(label.ToLower()));
    }
}
