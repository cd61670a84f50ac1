/*
 * Blazor code-behind for a form where the user picks a company type and uploads two sets of files,
 * old and newest. Changes to the company type, the edit context and the incoming parameters are
 * pushed into the view model. The footer is shown or hidden through parent callbacks as the type
 * moves away from or back to NotDefined. Saving validates the edit context, asks the view model to
 * save, then shows a confirmation modal and closes either the mobile menu or the current modal.
 * The loading button manager is attached on initialization and detached on disposal.
 */
using Discovery.BusinessLogic.Enumerations;
using Discovery.BusinessLogic.Models;
using Discovery.BusinessLogic.Services;
using Discovery.Client.Components.Modals;
using Discovery.Client.Components.Spacers;
using Discovery.Client.Shared;
using Discovery.ViewModels.Forms;
using Discovery.ViewModels.ViewModel;
using Privivan.Authentification.Dtos;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.Extensions.Localization;
using ZalnoMex.Blazor.MVVM;
using DiscoveryInputFile = Discovery.Client.Components.Inputs.DiscoveryInputFile;

namespace Discovery.Client.Components.UserInformations.PersonalInformations;

[Client.Components.Buttons.LoadingButtonEvents(
    SaveLoadingButtonId, // ID
    nameof(SaveViewAsync), // ViewModel's method to start the loading
    nameof(SaveStart), nameof(SaveEnd) // Event to trigger when loading starts then ends
)]
public partial class CompanyName : ViewBase<ICompanyNameViewModel, CompanyNameModel>
{
    #region Constants and Statics

    /// <summary>
    /// Identifier shared by the LoadingButtonEvents attribute above and the LoadingButtonManager
    /// setup and dispose calls.
    /// </summary>
    public const string SaveLoadingButtonId = "7B1EA4EC-C08E-4A1F-B9B8-B9D4AD68AA18";

    #endregion

    [Inject] public IUserService UserService { get; set; } = null!;
    [Inject] private IStringLocalizer<CompanyName> LocCompanyName { get; set; } = null!;
    [Inject] private IStringLocalizer<PersonalInformation> PersonalInformationLoc { get; set; } = null!;
    [Inject] private IStringLocalizer<Discovery.Client.Pages.CustomerManagement> LocCustomerManagement { get; set; } = null!;
    [Inject] private IModalService ModalService { get; set; } = null!;
    [CascadingParameter] private NavMenuMobileHandle? NavMenuMobileHandle { get; set; }

    [Parameter] public RenderFragment<IModalOptions> SavedModalContent { get; set; } = null!;
    [Parameter] public EventCallback ShowFooter { get; set; }
    [Parameter] public EventCallback HideFooter { get; set; }
    [Parameter] public bool IsCustomerManagement { get; set; }

    [Parameter] public ContactUpdateModel ContactUpdateModel { get; set; } = null!;

    private EditContext _editContext = null!;
    private DiscoveryInputFile? _oldFileInput;
    private DiscoveryInputFile? _newFileInput;

    public EditContext EditContext
    {
        get => _editContext;
        // The equality check stops the validation handler from being attached twice when the same
        // context is assigned again. The view model must implement IWithFormViewModel, or the cast
        // throws.
        set
        {
            if (EqualityComparer<EditContext>.Default.Equals(value, _editContext)) return;

            _editContext = value;
            ((IWithFormViewModel)ViewModel).EditContext = value;
            _editContext.OnValidationStateChanged += EditContext_OnValidationStateChanged;
        }
    }


    private CompanyType _companyType;
    public IModalOptions SavedModalOptions { get; private set; } = null!;

    public string[] CompanyTypes = Enum.GetNames(typeof(CompanyType));

    /// <summary>
    /// Gives 1 for Enterprise and 0 for every other type, including NotDefined.
    /// </summary>
    private int OldFileMinNumber => _companyType == CompanyType.Enterprise ? 1 : 0;

    private static readonly List<string> _fieldNames = new() { nameof(ICompanyNameViewModel.OldFiles), nameof(ICompanyNameViewModel.NewestFiles) };

    /// <summary>
    /// Maps a field name to the keys of the matching file dictionary. A null dictionary gives an
    /// empty sequence, and an unrecognised name gives an empty array.
    /// </summary>
    private static readonly Func<ICompanyNameViewModel, string, IEnumerable<string>> _fileNamesSelector =
        (viewModel, fieldName) =>
        {
            if (fieldName == nameof(ICompanyNameViewModel.OldFiles)) return viewModel.OldFiles?.Keys ?? Enumerable.Empty<string>();
            if (fieldName == nameof(ICompanyNameViewModel.NewestFiles)) return viewModel.NewestFiles?.Keys ?? Enumerable.Empty<string>();
            return Array.Empty<string>();
        };

    private string CompanyTypeAsString
    {
        get => _companyType.ToString();
        // Unchanged text is a no-op, and parsing ignores case: "association" sets Association.
        // Text that fails to parse leaves the state as it is.
        set
        {
            if(_companyType.ToString() == value)
                return;

            if (!Enum.TryParse(typeof(CompanyType), value, true, out object? companyType))
                return;

            _companyType = (CompanyType)companyType;

            ViewModel.CompanyType = (CompanyType)companyType;

            if (_companyType != CompanyType.NotDefined)
            {
                // The callback is started without being awaited, because a property setter cannot
                // await.
                if(ShowFooter.HasDelegate)
                    _ = ShowFooter.InvokeAsync();
            }
            else
            {
                if (_companyType == CompanyType.NotDefined)
                    if (HideFooter.HasDelegate)
                        _ = HideFooter.InvokeAsync();
            }

            // Old error messages are cleared because the file labels and requirements depend on
            // the type that was just chosen.
            _oldFileInput?.ClearErrorMessages();
            _newFileInput?.ClearErrorMessages();

            StateHasChanged();
        }
    }
    
    /// <summary>
    /// Returns true before the input reference is captured. An invalid field hides the info text so
    /// the error can show instead. Otherwise the text shows only while no old file is present.
    /// </summary>
    private bool ShowOldFileInfo()
    {
        if(_oldFileInput is null) 
            return true;

        if (!EditContext.FieldCssClass(_oldFileInput.FieldIdentifier).Contains("invalid"))
            return ViewModel.OldFiles?.Any() != true;

        return false;
    }
    
    private bool ShowNewFileInfo()
    {
        if(_newFileInput is null) 
            return true;

        if (!EditContext.FieldCssClass(_newFileInput.FieldIdentifier).Contains("invalid"))
            return ViewModel.NewestFiles?.Any() != true;

        return false;
    }

    /// <summary>
    /// Types other than Enterprise and Association use the Kbis keys. IsCustomerManagement picks
    /// the customer-management resources instead of this component's resources.
    /// </summary>
    private string GetOldFileText() =>
        _companyType switch
        {
            CompanyType.Enterprise => IsCustomerManagement ? LocCustomerManagement["OldKbis"] : LocCompanyName["OldKbis"],
            CompanyType.Association => IsCustomerManagement ? LocCustomerManagement["OldPublication"] : LocCompanyName["OldPublication"],
            _ => IsCustomerManagement ? LocCustomerManagement["OldKbis"] : LocCompanyName["OldKbis"]
        };

    private string GetNewestFileText() =>
        _companyType switch
        {
            CompanyType.Enterprise => IsCustomerManagement ? LocCustomerManagement["NewestKbis"] : LocCompanyName["NewestKbis"],
            CompanyType.Association => IsCustomerManagement ? LocCustomerManagement["NewestPublication"] : LocCompanyName["NewestPublication"],
            _ => IsCustomerManagement ? LocCustomerManagement["NewestKbis"] : LocCompanyName["NewestKbis"]
        };

    private string GetMandatoryText() =>
        _companyType switch
        {
            CompanyType.Enterprise => LocCompanyName["RequiredFields"],
            CompanyType.Association => LocCompanyName["RequiredField"],
            _ => LocCompanyName["RequiredFields"]
        };

    /// <summary>
    /// On mobile, IsCustomerManagement is ignored, and Association uses one publication label
    /// whatever the value of old.
    /// </summary>
    private string GetDragDropLabel(bool old)
    {
        if (MediaQueries.IsMobile)
        {
            return _companyType switch
            {
                CompanyType.Enterprise => old ? LocCompanyName["DragDropOldKbisLabelMobile"] : LocCompanyName["DragDropNewKbisLabelMobile"],
                CompanyType.Association => LocCompanyName["DragDropPublicationLabelMobile"],
                _ => LocCompanyName["DragDropNewKbisLabelMobile"]
            };
        }

        return _companyType switch
        {
            CompanyType.Enterprise => old ? IsCustomerManagement ? LocCustomerManagement["DragDropOldKbisLabel"] : LocCompanyName["DragDropOldKbisLabel"] : IsCustomerManagement ? LocCustomerManagement["DragDropNewKbisLabel"] : LocCompanyName["DragDropNewKbisLabel"],
            CompanyType.Association => IsCustomerManagement ? LocCustomerManagement["DragDropPublicationLabel"] : LocCompanyName["DragDropPublicationLabel"],
            _ => IsCustomerManagement ? LocCustomerManagement["DragDropNewKbisLabel"] : LocCompanyName["DragDropNewKbisLabel"]
        };
    }

    public bool NeedToChooseCompanyType => UserService.TierType.IsClient();

    /// <summary>
    /// Loading button registration and the view model save subscriptions happen before base
    /// initialization.
    /// </summary>
    protected override void OnInitialized()
    {
        Client.Components.Buttons.LoadingButtonManager.SetupComponent(this);

        SavedModalOptions = new ModalOptions(
            ModalType.Confirmation,
            LocCompanyName["SaveOkTitle"],
            new ModalCloseButton(false)
        );

        ViewModel.SaveStart += ViewModel_SaveStart;
        ViewModel.SaveEnd += ViewModel_SaveEnd;

        base.OnInitialized();

        if (!NeedToChooseCompanyType)
        {
            // Because _companyType is already Enterprise here, the setter on the next line returns
            // at its first check. That is why the footer is shown explicitly below.
            _companyType = CompanyType.Enterprise;
            CompanyTypeAsString = CompanyType.Enterprise.ToString();
            if (ShowFooter.HasDelegate)
                _ = ShowFooter.InvokeAsync();
        }

        // On mobile, closing the menu resets the form.
        if (MediaQueries.IsMobile && NavMenuMobileHandle != null)
        {
            NavMenuMobileHandle.OnCloseHandler = Reset;
        }
    }


    /// <summary>
    /// Runs on every parameter update, so the view model always holds the latest
    /// IsCustomerManagement and ContactUpdateModel.
    /// </summary>
    protected override void OnParametersSet()
    {
        base.OnParametersSet();

        ViewModel.IsCustomerManagement = IsCustomerManagement;
        ViewModel.ContactUpdateModel = ContactUpdateModel;
    }

    /// <summary>
    /// When validation fails, the component re-renders to show the messages and nothing is saved.
    /// When the view model save returns false, no modal is shown.
    /// </summary>
    public async Task SaveViewAsync()
    {
        if (!EditContext.Validate())
        {
            StateHasChanged();
            return;
        }

        if (await ViewModel.SaveAsync())
        {
            await ModalService.ShowModal(SavedModalContent, SavedModalOptions);
            if (MediaQueries.IsMobile)
            {
                // On mobile this relies on the cascading NavMenuMobileHandle being present.
                await NavMenuMobileHandle!.CloseMenu();
            }
            else
            {
                // Closes the current modal with true as its typed result.
                await ModalService.CloseModal(new ModalResult<bool>
                {
                    TypedState = true
                });
            }
        }
    }

    /// <summary>
    /// Skips edit-context validation and the confirmation modal, and only returns the view model's
    /// result.
    /// </summary>
    public async Task<bool> SaveViewFromCustomerManagementAsync()
    {
        return await ViewModel.SaveAsync();
    }

    public Task Reset()
    {
        // Users who must choose go back to NotDefined, which hides the footer. The others go back
        // to Enterprise.
        CompanyTypeAsString = NeedToChooseCompanyType ? CompanyType.NotDefined.ToString() : CompanyType.Enterprise.ToString();

        // Both file dictionaries must be non-null here, because Clear is called on them directly.
        ViewModel.OldFiles.Clear();
        ViewModel.NewestFiles.Clear();
        ResetField(EditContext, "OldFiles");
        ResetField(EditContext, "NewestFiles");

        EditContext.ResetValidation();
        StateHasChanged();

        return Task.CompletedTask;
    }
    
    /// <summary>
    /// Only fields that exist in the context and were modified are reset. NotifyFieldChanged then
    /// lets listeners refresh after the flag is cleared.
    /// </summary>
    private static void ResetField(EditContext editContext, string fieldName)
    {
        var fieldIdentifier = editContext.Field(fieldName);
        if (!fieldIdentifier.Equals(default(FieldIdentifier)) && editContext.IsModified(fieldIdentifier))
        {
            editContext.MarkAsUnmodified(fieldIdentifier);
            editContext.NotifyFieldChanged(fieldIdentifier);
        }
    }
    
    /// <summary>
    /// These events re-raise the view model's save start and end, which the attribute names as the
    /// loading start and end events.
    /// </summary>
    public event Action? SaveStart;
    public event Action? SaveEnd;

    private void ViewModel_SaveStart()
    {
        SaveStart?.Invoke();
    }

    private void ViewModel_SaveEnd()
    {
        SaveEnd?.Invoke();
    }

    /// <summary>
    /// Re-rendering here lets ShowOldFileInfo and ShowNewFileInfo re-read the field CSS classes
    /// after validation changes.
    /// </summary>
    private void EditContext_OnValidationStateChanged(object? sender, ValidationStateChangedEventArgs e)
    {
        StateHasChanged();
    }

    /// <summary>
    /// Unregisters from the loading button manager, matching SetupComponent in OnInitialized.
    /// </summary>
    protected override void DisposeManagedResources()
    {
        Client.Components.Buttons.LoadingButtonManager.DisposeComponent(this);
    }
}
