/*
 * Code-behind for a modal that changes the user's email through a view model bound to an edit
 * form. On initialization it registers with LoadingButtonManager and relays the view model's
 * SaveStart and SaveEnd events through its own events, which the class attribute pairs with
 * SaveViewAsync; disposal undoes both. After the first render it hands the form's EditContext to
 * the view model and records the input components by field name.
 */
using Discovery.Client.Components.Inputs;
using Discovery.Client.Components.Inputs.Validations;
using Discovery.Client.Components.Spacers;
using Discovery.Client.Shared;
using Discovery.ViewModels.ViewModel.UpdateViewModel;
using Discovery.ViewModels.Forms;
using Privivan.Blazor.Components.CallToAction;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.Extensions.Localization;
using ZalnoMex.Blazor.MVVM;
using System.Collections.Generic;
using System.Threading.Tasks;
using Discovery.Client.Components.Buttons;

namespace Discovery.Client.Components.UserInformations.PersonalInformations;

[LoadingButtonEvents(SaveLoadingButtonId, nameof(SaveViewAsync), nameof(SaveStart), nameof(SaveEnd))]
public partial class UpdateEmailModal : ViewBase<IEmailViewModel, Discovery.BusinessLogic.Models.EmailModel>, IUpdateSecurityAndConnexionModal
{
    #region Methods

    [Inject] private IStringLocalizer<UpdateEmailModalLoc> Loc { get; set; }
    [Inject] private IStringLocalizer<PersonalInformation> PersonalInformationLoc { get; set; }
    [CascadingParameter] private NavMenuMobileHandle NavMenuMobileHandle { get; set; }
    [CascadingParameter] private ErrorScrollerHandle ErrorScrollerHandle { get; set; }

    protected override void OnInitialized()
    {
        base.OnInitialized();
        LoadingButtonManager.SetupComponent(this);
        // These handlers are detached in DisposeManagedResources; otherwise the view model would
        // keep referencing this component and invoke its events after disposal.
        ViewModel.SaveStart += ViewModel_SaveStart;
        ViewModel.SaveEnd += ViewModel_SaveEnd;
    }

    protected override void DisposeManagedResources()
    {
        LoadingButtonManager.DisposeComponent(this);
        ViewModel.SaveStart -= ViewModel_SaveStart;
        ViewModel.SaveEnd -= ViewModel_SaveEnd;
    }

    private void ViewModel_SaveStart()
    {
        SaveStart?.Invoke();
    }

    private void ViewModel_SaveEnd()
    {
        SaveEnd?.Invoke();
    }

    /// <summary>
    /// The mobile menu is awaited closed before the view model is reset.
    /// </summary>
    public async Task DiscardChangeAndCloseAsync()
    {
        await NavMenuMobileHandle.CloseMenu();

        await DiscardChangeAsync();
    }

    /// <summary>
    /// Reset is synchronous, so an already-completed task is returned.
    /// </summary>
    public Task DiscardChangeAsync()
    {
        ViewModel.Reset();
        return Task.CompletedTask;
    }


    protected override void OnAfterRender(bool firstRender)
    {
        base.OnAfterRender(firstRender);

        // Component references from the markup are only set once rendering has happened, and this
        // block must run just once because Dictionary.Add throws on a duplicate key.
        if (firstRender)
        {
            ((ViewModel as IWithFormViewModel)).EditContext = _editForm.EditContext;

            _actualPasswordPairedFieldsName.Add("ActualPassword", _actualPasswordInput);
            _pairedFieldsName.Add("NewEmail", _newEmailInput);
            _pairedFieldsName.Add("ConfirmEmail", _confirmNewEmailInput);
        }
    }

    #endregion

    #region Variables

    /// <summary>
    /// Id the LoadingButtonEvents attribute uses to link the save button to SaveViewAsync,
    /// SaveStart and SaveEnd.
    /// </summary>
    public const string SaveLoadingButtonId = "ED40GDE6-17C76-4FDD-94ED-E904E44452E1";
    private EditForm _editForm;
    private DiscoveryInputPassword _actualPasswordInput;
    private DiscoveryInputText _newEmailInput;
    private DiscoveryInputText _confirmNewEmailInput;
    private readonly Dictionary<string, DiscoveryInputText> _pairedFieldsName = new();
    private readonly Dictionary<string, DiscoveryInputPassword> _actualPasswordPairedFieldsName = new();

    #endregion
    
    /// <summary>
    /// True when the view model's validation passes; otherwise the cascading error scroller focuses
    /// the input in error and false is returned.
    /// </summary>
    public async Task<bool> ValidateForm()
    {
        if (await (ViewModel as IWithFormViewModel).ValidateForm())
        {
            return true;
        }
            
        await ErrorScrollerHandle.FocusInErrorInput();
        return false;
    }

    public async Task<bool> SaveViewAsync()
    {
        return await ViewModel.SaveAsync();
    }
    
    public event System.Action SaveStart;
    public event System.Action SaveEnd;
}
