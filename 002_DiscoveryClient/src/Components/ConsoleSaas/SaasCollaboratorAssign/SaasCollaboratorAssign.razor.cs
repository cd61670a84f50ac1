using Discovery.BusinessLogic.Models.DragAndDrop;
using Discovery.Client.Components.Buttons;
using Discovery.Client.Components.DragAndDrop;
using Discovery.Client.Components.Inputs.Helper;
using Discovery.Dto.Saas;
using Discovery.ViewModels.ViewModel;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using ZalnoMex.Blazor.MVVM;

namespace Discovery.Client.Components.ConsoleSaas.SaasCollaboratorAssign;

/// <summary>
/// <see cref="SaasCollaboratorAssign"/> partial
/// </summary>
[LoadingButtonEvents(ManagedUsersButtonId, nameof(OnValidate), nameof(SaveStart), nameof(SaveEnd))]
public partial class SaasCollaboratorAssign : ViewBase<ISaasCollaboratorAssignViewModel,
    DiscoverySaasCollabAccessDto>
{
    #region Fields

    /// <summary>
    /// Id of loading button
    /// </summary>
    public const string ManagedUsersButtonId = "77b528c3-67b2-47d2-927d-4efff338c707";
    #endregion

    #region Parameters

    /// <summary>
    /// Localizer
    /// </summary>
    [Inject]
    private IStringLocalizer<SaasCollaboratorAssign> Loc { get; set; }

    /// <summary>
    /// Navigation manager
    /// </summary>
    [Inject]
    private NavigationManager nav { get; set; }

    /// <inheritdoc cref="ISaasCollaboratorAssignViewModel.UserManaged"/>
    [Parameter]
    public EventCallback UserManaged { get; set; }

    #endregion

    #region variables
    /// <summary>
    /// Not saas collab list id
    /// </summary>
    private readonly string _firstListId = InputHelper.CreateId(nameof(IsNotSaasCollab));

    /// <summary>
    /// Saas collab id
    /// </summary>
    private readonly string _secondListId = InputHelper.CreateId(nameof(IsSaasCollab));

    /// <summary>
    /// Dissociation
    /// </summary>
    private readonly string _dissociation = "Dissociation";

    /// <summary>
    /// Association
    /// </summary>
    private readonly string _association = "Association";
    #endregion

    #region Properties

    /// <summary>
    /// Property to hide and show the page
    /// </summary>
    private string LoadedClass => !ViewModel.IsLoading ? "loaded" : string.Empty;

    /// <summary>
    /// List of actions for the contacts that left/were hovered to
    /// </summary>
    public List<DnDAction<DiscoverySaasCollabAccessDto>> Actions = new();

    /// <summary>
    /// Keep a list of actions made without modifying number of place
    /// </summary>
    public List<DiscoverySaasCollabAccessDto> ActionsHistory = new();

    /// <summary>
    /// Number of licecence place
    /// </summary>
    public int NumberLicensePlaces { get; set; }

    /// <summary>
    /// Orchestrateur
    /// </summary>
    public DnDOrchestrateur<DiscoverySaasCollabAccessDto> drop { get; set; }
    /// <summary>
    /// Loading button is loading
    /// </summary>
    public bool _buttonIsLoading { get; set; }
    #endregion
    #region Events
    /// <summary>
    /// Saas collaboratoe assign start loading
    /// </summary>
    public event Action? SaveStart;

    /// <summary>
    /// Saas collaboratoe assign end loading
    /// </summary>
    public event Action? SaveEnd;
    #endregion
    #region Method

    /// <inheritdoc />
    protected override void OnInitialized()
    {
        // The view model's save events are passed on as this component's SaveStart and SaveEnd,
        // which the LoadingButtonEvents attribute links to the validate button.
        ViewModel.SaveStart += ViewModel_SaveStart;
        ViewModel.SaveEnd += ViewModel_SaveEnd;
        LoadingButtonManager.SetupComponent(this);
        base.OnInitialized();
        ViewModel.UserManaged += OnUserManaged;
    }
    /// <inheritdoc />
    protected override void OnParametersSet()
    {
        // Free seats are the maximum minus the users currently flagged as licensed, e.g. a maximum
        // of 10 with 7 licensed gives 3. This runs on every parameter set and replaces any count
        // adjusted by drags.
        NumberLicensePlaces = ViewModel.maxSaasCollab - ViewModel.Where(j => j.IsSaasCollaborator).Count();
        base.OnParametersSet();
    }
    /// <summary>
    /// Dragitem is valid
    /// </summary>
    public bool IsNotSaasCollab(DiscoverySaasCollabAccessDto collab, bool modifyNumberLicence = false, bool IsNewData = false)
    {
        if (collab.IsSaasCollaborator == false || (collab.IsSaasCollaborator == true))
        {
            if (modifyNumberLicence)
            {
                // Moving a user out of the licensed list gives back one seat.
                NumberLicensePlaces++;
                ResfreshText(_firstListId, NumberLicensePlaces);
            }
            return true;
        }
        return false;
    }

    public bool IsSaasCollab(DiscoverySaasCollabAccessDto collab, bool modifyNumberLicence = false,
        bool IsNewData = false)
    {
        // Blocks any drop into the licensed list once no seats remain, including when the count is
        // zero or below.
        if (NumberLicensePlaces > 0)
        {
            if (collab.IsSaasCollaborator == false || (collab.IsSaasCollaborator == true))
            {
                if (modifyNumberLicence)
                {
                    // The seat count changes only when the orchestrator passes
                    // modifyNumberLicence, so plain filter checks leave it alone.
                    NumberLicensePlaces--;
                    ResfreshText(_firstListId, NumberLicensePlaces);
                }
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Account of the user is unvalidated
    /// </summary>
    public bool IsCollabAccountValidated(DiscoverySaasCollabAccessDto collab)
    { 
        return collab.HasValidAccount; 
    }

    /// <summary>
    /// Function that refreshes the amount of free license paces text on a list
    /// </summary>
    public void ResfreshText(string id, int LicNumber)
    {
        // First throws if no child list has this id. The text is rewritten only on a list that
        // shows a count text.
        if (drop.Childrens.Where(c => c.Id == id).First().CountItemsText.Any())
        {
            drop.UpdateCountItemsText(id, string.Format(Loc["CountFreeLicenseText"],
                LicNumber));
        }
        // The list shows its error state when no seats remain.
        if (LicNumber > 0)
        {
            drop.HasErrorMessage(id, false);
        }
        else
        {
            drop.HasErrorMessage(id, true);
        }
    }

    /// <summary>
    /// Identifie is two items are the same
    /// </summary>
    public bool IsSameDiscoverySaasCollabAccessDto(DiscoverySaasCollabAccessDto collab1, DiscoverySaasCollabAccessDto collab2)
    {
        // The orchestrator uses this to match items between the two lists.
        return collab1 == collab2;
    }

    /// <summary>
    /// Ajoute un contact a la liste d'action
    /// Supprime si l'action est faites en double
    /// </summary>
    public void AddToActionList(DiscoverySaasCollabAccessDto collab)
    {
        // A second move of the same user cancels its pending action, so dragging a user out and
        // back again leaves nothing to send.
        if (Actions.Any(a => a.Item == collab))
        {
            DnDAction<DiscoverySaasCollabAccessDto> Action = Actions.FirstOrDefault(a => a.Item == collab);
                Actions.Remove(Action);
            return;
        }
        // The user's flag at drag time picks the action: licensed users become a Dissociation, all
        // others an Association.
        if (collab.IsSaasCollaborator)
        {
            Actions.Add(new DnDAction<DiscoverySaasCollabAccessDto>
            {
                Item = collab,
                Action = _dissociation
            });
        }
        if (!collab.IsSaasCollaborator)
        {
            Actions.Add(new DnDAction<DiscoverySaasCollabAccessDto>
            {
                Item = collab,
                Action = _association
            });
        }
    }

    /// <summary>
    /// Check if item is on actions list
    /// </summary>
    public bool IsCollabOnActionsList(DiscoverySaasCollabAccessDto collab)
    {
        return Actions.Any(any => any.Item.Equals(collab));
    }

    /// <summary>
    /// Check if item is on history list
    /// </summary>
    public bool IsCollabOnActionsHistoryList(DiscoverySaasCollabAccessDto collab)
    {
        return ActionsHistory.Any(any => any.Equals(collab));
    }

    /// <summary>
    /// Transfore les actions en model pour la vm
    /// </summary>
    public async Task OnValidate()
    {
        // With no pending actions the modal closes and nothing is sent to the server.
        if (!Actions.Any())
        {
            await ViewModel.CloseModal();
            return;
        }
        List<DiscoverySaasCreateContactDto> Associations = new();
        if (Actions.Any(w => w.Action.Equals(_association)))
        {
            // The contact code is taken from the first view model entry with the same email.
            foreach (string email in Actions.Where(w => w.Action.Equals(_association)).Select(s => s.Item.ContactEmail).ToList())
            {
                Associations.Add(
                    new DiscoverySaasCreateContactDto()
                    {
                        CctEmail = email,
                        PcfCode = ViewModel.FirstOrDefault(c => c.ContactEmail == email).PcfCode
                    });
            }
        }

        List<DiscoverySaasCreateContactDto> Dissociations = new();
        if (Actions.Any(w => w.Action.Equals(_dissociation)))
        {
            foreach (string email in Actions.Where(w => w.Action.Equals(_dissociation)).Select(s => s.Item.ContactEmail).ToList())
            {
                Dissociations.Add(
                    new DiscoverySaasCreateContactDto()
                    {
                        CctEmail = email,
                        PcfCode = ViewModel.FirstOrDefault(c => c.ContactEmail == email).PcfCode
                    });
            }
        }
        // Additions and removals go in one request, and either list may be empty.
        DiscoveryAddRemoveSaasCollabContactsDto model = new()
        {
            ContactsToRemove = Dissociations,
            ContactsToAdd = Associations
        };
        await ViewModel.AddRemovePreContactFromSaasCollab(model);
    }

    /// <summary>
    /// On gère Managé les utilisateurs
    /// </summary>
    private async Task OnUserManaged()
    {
        // Both the cancel button and the view model's UserManaged event end here. Nothing happens
        // unless the parent has bound a handler.
        if (UserManaged.HasDelegate)
            await UserManaged.InvokeAsync();
    }
    #endregion
    #region Events
    /// <summary>
    /// Saas collaboratoe assign start loading
    /// </summary>
    private void ViewModel_SaveStart()
    {
        SaveStart?.Invoke();
    }

    /// <summary>
    /// Saas collaboratoe assign end loading
    /// </summary>
    private void ViewModel_SaveEnd()
    {
        SaveEnd?.Invoke();
    }
    #endregion
    #region Dispose
    /// <inheritdoc />
    protected override void DisposeManagedResources()
    {
        base.DisposeManagedResources();
        LoadingButtonManager.DisposeComponent(this);
        // The component disposes its view model together with itself.
        ViewModel.Dispose();
    }
    #endregion
}
