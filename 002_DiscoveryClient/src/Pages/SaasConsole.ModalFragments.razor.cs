/*
 * Supplies the modal templates, cancel handlers and policy redirect used by the SaaS software
 * administration page. Cancel handlers do no work themselves: each one awaits a method on a child
 * list or detail component held in a field, so that component must have been rendered and
 * referenced before the handler fires. Every modal template wraps its content in a fixed
 * CascadingValue carrying the IModalOptions the modal host passes in, so nested components can
 * read their options. The user and folder creation templates also wrap their content in an
 * ErrorScroller that shares one _errorScrollerHandle.
 */
using Discovery.BusinessLogic.Enumerations;
using Discovery.BusinessLogic.Helper;
using Discovery.BusinessLogic.Models;
using Discovery.BusinessLogic.Services;
using Discovery.Client.Components.ConsoleSaas.ClientExpertAssociation;
using Discovery.Client.Components.ConsoleSaas.ClientRvdAssociation;
using Discovery.Client.Components.ConsoleSaas.CreateFolder;
using Discovery.Client.Components.Inputs.Helper;
using Discovery.Client.Components.Inputs.Validations;
using Discovery.Client.Components.Modals;
using Discovery.Client.Components.Users;
using Discovery.Client.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;

namespace Discovery.Client.Pages;

/// Administration logiciels espace Saas, page d'index, permet la navigation par onglet
[Route("/administration-logiciels/")]
[Route("/administration-logiciels/dossiers-clients")]
[Route("/administration-logiciels/dossiers-clients/detail-client/{PcfCodeClient}")]
[Route("/administration-logiciels/dossiers-clients/detail-client/{PcfCodeClient}/dossier/{Id}")]
[Route("/administration-logiciels/dossiers-clients/detail-client/{PcfCodeClient}/dossier/{Id}/attribution")]
[Route("/administration-logiciels/mes-dossiers")]
[Route("/administration-logiciels/mes-dossiers/detail-dossier/{Id}")]
[Route("/administration-logiciels/mes-dossiers/detail-dossier/{Id}/attribution")]
[Route("/administration-logiciels/mes-collaborateurs")]
[Route("/administration-logiciels/mes-collaborateurs/detail-collaborateur/{Email}")]
[Route("/administration-logiciels/mes-collaborateurs/detail-collaborateur/{Email}/attribution")]
[Route("/administration-logiciels/dossiers-expert")]
[Route("/administration-logiciels/dossiers-expert/detail-dossier/{Id}")]
[Route("/administration-logiciels/dossiers-expert/detail-dossier/{Id}/attribution")]
public partial class SaasConsole : ComponentBase, IWithHeaderPage, IWithBreadcrumbPage
{
    #region Protected

    #region Event Methods

    /// <summary>
    /// Checks the current user against the named policy, which defaults to the collaborator policy.
    /// It returns no result, so a failure shows up only as the navigation to the Unauthorized page.
    /// </summary>
    protected async Task AuthorizeRedirectAsync(string policyName = BusinessLogic.Authorization.Policies.IsCollaborator)
    {
        // Awaits the cascaded authentication state task to get the principal that the
        // authorization service evaluates.
        var authenticationState = await authenticationStateTask;
        var user = authenticationState.User;
        var authorization = await AuthorizationService.AuthorizeAsync(user, policyName);
        if (!authorization.Succeeded)
        {
            // forceLoad false keeps the redirect inside the client-side router, and replace false
            // adds an entry to browser history instead of overwriting the current one.
            NavigationManager.NavigateTo(PageUrls.Unauthorized, false, false);
        }
    }

    #endregion


    #region Action Methods

    // Mes collaborateurs
    protected async Task OnCancelCollaboratorManageAsync()
    {
        // Closes the collaborator management panel of the collaborator list.
        await _saasCollaboratorList.CloseManageCollaborators();
    }

    // Mes dossiers
    protected async Task OnCancelManageCollaboratorsAsync(bool value)
    {
        // Closes the collaborator management panel on the folder detail component, whatever value
        // is passed in.
        await _myFolderDetails.CloseManageCollaborators();
    }

    /// <summary>
    /// Ends a pending RVD association on the client list.
    /// </summary>
    protected async Task OnCancelRvdAssociationAsync()
    {
        await _clientsList.CancelAssociateClientRequest();
    }

    // Dossiers client
    protected async Task OnCancelClientFolderCreationAsync()
    {
        // Cancels folder creation on the client folder list.
        await _clientFolderList.CancelCreateFolderRequest();
    }

    // Dossiers experts
    protected async Task OnCancelAssociateExpertAsync()
    {
        // The expert folder list handles both expert association and folder creation, so two
        // cancel handlers call the same component.
        await _folderList.CancelAssociateExpertRequest();
    }

    protected async Task OnCancelFolderListCreationAsync()
    {
        await _folderList.CancelCreateFolderRequest();
    }

    #endregion

    #region ModalComponents

    /// <summary>
    /// Builds the create-user modal body from the options instance. Sequence numbers are fixed
    /// literals so the renderer can diff the tree across renders.
    /// </summary>
    protected RenderFragment<IModalOptions> UserAssign => AddUserTemplateContext => builder =>
    {
        builder.OpenComponent<CascadingValue<IModalOptions>>(0);
        // IsFixed tells Blazor the cascaded options will not change, so descendants read them once
        // and do not subscribe to updates.
        builder.AddAttribute(1, "IsFixed", true);
        builder.AddAttribute(2, "Value", AddUserTemplateContext);
        builder.AddAttribute(3, "ChildContent", (RenderFragment)(scrollerBuilder =>
        {
            scrollerBuilder.OpenComponent<ErrorScroller>(4);
            scrollerBuilder.AddAttribute(5, "Value", _errorScrollerHandle);
            scrollerBuilder.AddAttribute(6, "ChildContent", (RenderFragment)(contentBuilder =>
            {
                // Uses the delivery helper's Batch32 gate, driven by configuration and the
                // authentication state, to pick one of two user creation components. Both receive
                // the same two callbacks.
                if (DeliveryHelper.CanDisplayCode(BatchSets.Batch32, Configuration, _authenticationState))
                {
                    // This branch uses sequence numbers 7 to 9 and the other uses 10 to 12. If the
                    // gate result changes, the diff sees a different component and does not reuse
                    // the old one.
                    contentBuilder.OpenComponent<CreateUserAlternative>(7);
                    contentBuilder.AddAttribute(8, "UserCreated", EventCallback.Factory.Create<UserModel>(this, OnUserAssignCreated));
                    // EmailAlreadyInUse delivers a tuple of three strings to
                    // OnEmailAlreadyInUseAssign.
                    contentBuilder.AddAttribute(9, "EmailAlreadyInUse", EventCallback.Factory.Create<(string, string, string)>(this, OnEmailAlreadyInUseAssign));
                    contentBuilder.CloseComponent();
                }
                else
                {
                    contentBuilder.OpenComponent<CreateUser>(10);
                    contentBuilder.AddAttribute(11, "UserCreated", EventCallback.Factory.Create<UserModel>(this, OnUserAssignCreated));
                    contentBuilder.AddAttribute(12, "EmailAlreadyInUse", EventCallback.Factory.Create<(string, string, string)>(this, OnEmailAlreadyInUseAssign));
                    contentBuilder.CloseComponent();
                }
            }));
            scrollerBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    };

    /// <summary>
    /// Builds the folder creation modal for the current user's PCF code, not for a client's.
    /// </summary>
    protected RenderFragment<IModalOptions> CreateFolder => CreateFolderTemplateContext => builder =>
    {
        builder.OpenComponent<CascadingValue<IModalOptions>>(0);
        builder.AddAttribute(1, "IsFixed", true);
        builder.AddAttribute(2, "Value", CreateFolderTemplateContext);
        builder.AddAttribute(3, "ChildContent", (RenderFragment)(scrollerBuilder =>
        {
            scrollerBuilder.OpenComponent<ErrorScroller>(4);
            scrollerBuilder.AddAttribute(5, "Value", _errorScrollerHandle);
            scrollerBuilder.AddAttribute(6, "ChildContent", (RenderFragment)(contentBuilder =>
            {
                // The type name is fully qualified because, inside this class, CreateFolder
                // resolves to this property.
                contentBuilder.OpenComponent<Discovery.Client.Components.ConsoleSaas.CreateFolder.CreateFolder>(7);
                contentBuilder.AddAttribute(8, "IsClientCreationFolder", false);
                contentBuilder.AddAttribute(9, "PcfCode", CurrentUserPcfCode);
                contentBuilder.AddAttribute(10, "CancelSent", EventCallback.Factory.Create<bool>(this, OnCancelFolderCreation));
                contentBuilder.AddAttribute(11, "CreateFolderSent", EventCallback.Factory.Create<CreateFolderModel>(this, OnFolderCreation));
                // IsCreatedByExpert is passed as the string "false", unlike the boolean passed for
                // IsClientCreationFolder.
                contentBuilder.AddAttribute(12, "IsCreatedByExpert", "false");
                contentBuilder.CloseComponent();
            }));
            scrollerBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    };

    /// <summary>
    /// Builds the delete confirmation body. The options passed must be a
    /// ModalOptionsCollapsibleList with at least one item. Another IModalOptions type makes the
    /// as-cast yield null, and an empty list makes First() throw.
    /// </summary>
    protected RenderFragment<IModalOptions> DeleteFolder => DeleteFolderTemplateContext => builder =>
    {
        builder.OpenComponent<CascadingValue<IModalOptions>>(0);
        builder.AddAttribute(1, "IsFixed", true);
        builder.AddAttribute(2, "Value", DeleteFolderTemplateContext);
        builder.AddAttribute(3, "ChildContent", (RenderFragment)(contentBuilder =>
        {
            // A span with the modal-min-width class wraps the delete list and sets its minimum
            // width.
            contentBuilder.OpenElement(4, "span");
            contentBuilder.AddAttribute(5, "class", "modal-min-width");
            contentBuilder.OpenComponent<ModalContentlDeleteList>(6);
            contentBuilder.AddAttribute(7, "Id", InputHelper.CreateId("foldersDelete"));
            // Items are grouped by group name and start collapsed under the localized header.
            contentBuilder.AddAttribute(8, "GroupByGroupName", true);
            contentBuilder.AddAttribute(9, "Collapsed", true);
            contentBuilder.AddAttribute(10, "Header", (string)Loc["CollapsibleListTitle"]);
            contentBuilder.AddAttribute(11, "CollapsibleListItems", (DeleteFolderTemplateContext as ModalOptionsCollapsibleList).CollapsibleListItems);
            contentBuilder.AddAttribute(12, "BtnSizeclass", CollapsibleBtnSize.sm.ToString());
            // Both messages are formatted up front. With three items, the multiple-items text gets
            // 3, and the single-item text gets the Value of the first item.
            contentBuilder.AddAttribute(13, "StringDeleteMultipleItems", string.Format((string)Loc["ModalContentDeleteFoldersMessage"], (DeleteFolderTemplateContext as ModalOptionsCollapsibleList).CollapsibleListItems.Count));
            contentBuilder.AddAttribute(14, "StringDeleteOneItem", string.Format((string)Loc["ModalContentDeleteFolderMessage"], (DeleteFolderTemplateContext as ModalOptionsCollapsibleList).CollapsibleListItems.First().Value));
            contentBuilder.CloseComponent();
            contentBuilder.CloseElement();
        }));
        builder.CloseComponent();
    };

    /// <summary>
    /// Builds the client-to-expert association modal. The chosen ExpertModel goes to
    /// OnExpertAssociationSentAsync, and cancelling goes to OnCancelExpertAssociationAsync.
    /// </summary>
    protected RenderFragment<IModalOptions> ClientAssociateToExpert => AssociateExpertTemplateContext => builder =>
    {
        builder.OpenComponent<CascadingValue<IModalOptions>>(0);
        builder.AddAttribute(1, "IsFixed", true);
        builder.AddAttribute(2, "Value", AssociateExpertTemplateContext);
        builder.AddAttribute(3, "ChildContent", (RenderFragment)(contentBuilder =>
        {
            contentBuilder.OpenComponent<ClientExpertAssociation>(4);
            contentBuilder.AddAttribute(5, "ExpertAssociationSent", EventCallback.Factory.Create<ExpertModel>(this, OnExpertAssociationSentAsync));
            contentBuilder.AddAttribute(6, "CancelSent", EventCallback.Factory.Create<bool>(this, OnCancelExpertAssociationAsync));
            contentBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    };

    /// <summary>
    /// Builds the client-to-RVD association modal. The chosen RevendeurModel goes to
    /// OnRvdAssociationSentAsync.
    /// </summary>
    protected RenderFragment<IModalOptions> ClientAssociateToRvd => AssociateRvdTemplateContext => builder =>
    {
        builder.OpenComponent<CascadingValue<IModalOptions>>(0);
        builder.AddAttribute(1, "IsFixed", true);
        builder.AddAttribute(2, "Value", AssociateRvdTemplateContext);
        builder.AddAttribute(3, "ChildContent", (RenderFragment)(contentBuilder =>
        {
            contentBuilder.OpenComponent<ClientRvdAssociation>(4);
            contentBuilder.AddAttribute(5, "RvdAssociationSent", EventCallback.Factory.Create<RevendeurModel>(this, OnRvdAssociationSentAsync));
            // Cancelling this modal calls the same OnCancelExpertAssociationAsync handler as the
            // expert association modal, not OnCancelRvdAssociationAsync.
            contentBuilder.AddAttribute(6, "CancelSent", EventCallback.Factory.Create<bool>(this, OnCancelExpertAssociationAsync));
            contentBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    };

    #endregion

    #endregion
}
