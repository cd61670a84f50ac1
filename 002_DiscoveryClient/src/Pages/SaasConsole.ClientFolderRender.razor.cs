/*
 * Builds the render trees for the client-folder views of the software administration console: a
 * folder details panel and a collaborator assignment panel. Both are bound to the page's route
 * values (Id, PcfCodeClient) and its collaborator flag. Modal content is passed to each panel as
 * RenderFragment<IModalOptions> delegates, which run only when the child renders them. Each
 * panel's instance is captured into a page field. The add-user modal wraps a user creation form in
 * a cascading modal options value and an error scroller, choosing between two forms through a
 * delivery check on configuration and authentication state.
 */
using System;
using System.Threading.Tasks;
using Blazored.LocalStorage;
using Blazored.SessionStorage;
using Discovery.Client.Components.ConsoleSaas.FolderCollabAssign;
using Discovery.Client.Components.ConsoleSaas.FolderDetails;
using Discovery.Client.Components.ConsoleSaas.SaasCollaboratorAssign;
using Discovery.Client.Components.Inputs.Validations;
using Discovery.Client.Components.Users;
using Discovery.Client.Services;
using Discovery.BusinessLogic.Models;
using Discovery.BusinessLogic.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Logging;
using Microsoft.JSInterop;
using Discovery.BusinessLogic.Helper;

namespace Discovery.Client.Pages
{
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
    public partial class SaasConsole: ComponentBase, IWithHeaderPage, IWithBreadcrumbPage
    {
        /// <summary>
        /// Renders FolderDetails in client-folder mode. The integer arguments are Blazor sequence
        /// numbers used to diff the tree between renders, so each must stay constant and unique
        /// within this output.
        /// </summary>
        private void RenderClientFolderDetails(RenderTreeBuilder __builder)
        {
            __builder.OpenComponent<FolderDetails>(71);
            __builder.AddAttribute(72, "IsMyCollabs", IsMyCollabs);
            __builder.AddAttribute(73, "PcfCodeClient", PcfCodeClient);
            __builder.AddAttribute(74, "FolderId", Id);
            __builder.AddAttribute(75, "IsClientFolder", true);
            // SetCollab is wrapped as an Action<bool> so the child can hand a boolean back to the
            // page.
            __builder.AddAttribute(76, "SetParam", new Action<bool>(SetCollab));
            // The child supplies the modal options and a builder when it shows the dialog, and the
            // page's dissociate template method renders into that builder.
            __builder.AddAttribute(77, "DissociateFolderTemplate", (RenderFragment<IModalOptions>)(dissociateCollabTemplateContext =>
                dissociateBuilder => RenderDissociateCollabTemplate(dissociateBuilder, dissociateCollabTemplateContext)));
            __builder.AddAttribute(85, "KillCitrixSessionTemplate", (RenderFragment<IModalOptions>)(killCollabSession =>
                killBuilder => RenderKillCollabSessionTemplate(killBuilder, killCollabSession)));
            __builder.AddAttribute(93, "ManagedUserTemplate", (RenderFragment<IModalOptions>)(manageUserContext => manageBuilder =>
            {
                // The manageUserContext options are not forwarded to the assign component.
                manageBuilder.OpenComponent<SaasCollaboratorAssign>(94);
                // Because the EventCallback is created with this page as receiver, Blazor
                // re-renders the page once OnCallaboratorManagedFolderDetails completes.
                manageBuilder.AddAttribute(95, "UserManaged", EventCallback.Factory.Create(this, new Func<Task>(OnCallaboratorManagedFolderDetails)));
                manageBuilder.CloseComponent();
            }));
            // The field is assigned only after the component instance exists, so it stays null
            // until this branch has rendered once.
            __builder.AddComponentReferenceCapture(96, value => _myFolderDetails = (FolderDetails)value);
            __builder.CloseComponent();
        }

        /// <summary>
        /// Renders FolderCollabAssign with IsClientFolder and IsExpertManagement always set to
        /// true, while ownership follows IsMyCollabs.
        /// </summary>
        private void RenderClientFolderCollabAssign(RenderTreeBuilder __builder)
        {
            __builder.OpenComponent<FolderCollabAssign>(101);
            __builder.AddAttribute(102, "FolderId", Id);
            __builder.AddAttribute(103, "IsClientFolder", true);
            __builder.AddAttribute(104, "IsOwnCollabs", IsMyCollabs);
            __builder.AddAttribute(105, "IsExpertManagement", true);
            __builder.AddAttribute(106, "ClientPcfCode", PcfCodeClient);
            __builder.AddAttribute(107, "AddUserTemplate", (RenderFragment<IModalOptions>)(addUserTemplateContext => modalBuilder =>
            {
                // IsFixed true means descendants do not subscribe to changes of the cascaded
                // options. The value is therefore taken once per template invocation and not
                // tracked afterwards.
                modalBuilder.OpenComponent<CascadingValue<IModalOptions>>(108);
                modalBuilder.AddAttribute(109, "IsFixed", true);
                modalBuilder.AddAttribute(110, "Value", (object)addUserTemplateContext);
                modalBuilder.AddAttribute(111, "ChildContent", (RenderFragment)(scrollerBuilder =>
                {
                    scrollerBuilder.OpenComponent<ErrorScroller>(112);
                    // The same _errorScrollerHandle instance is handed to every error scroller
                    // this template renders.
                    scrollerBuilder.AddAttribute(113, "Value", (object)_errorScrollerHandle);
                    scrollerBuilder.AddAttribute(114, "ChildContent", (RenderFragment)RenderCreateUser);
                    scrollerBuilder.CloseComponent();
                }));
                modalBuilder.CloseComponent();
            }));
            __builder.AddComponentReferenceCapture(121, value => _folderCollabAssign = (FolderCollabAssign)value);
            __builder.CloseComponent();
        }

        private void RenderCreateUser(RenderTreeBuilder __builder)
        {
            // When the batch set check passes, the alternative form is rendered and the return
            // keeps the standard form from being added too. Both branches wire the same two
            // handlers, so the page reacts to either form in the same way.
            if (DeliveryHelper.CanDisplayCode(BatchSets.CreateUserAlternative, Configuration, _authenticationState))
            {
                __builder.OpenComponent<CreateUserAlternative>(115);
                __builder.AddAttribute(116, "UserCreated", EventCallback.Factory.Create<UserModel>(this, new Func<UserModel, Task>(OnUserAssignCreated)));
                // EmailAlreadyInUse carries a tuple of three strings to OnEmailAlreadyInUseAssign.
                __builder.AddAttribute(117, "EmailAlreadyInUse", EventCallback.Factory.Create<(string, string, string)>(this, new Func<(string, string, string), Task>(OnEmailAlreadyInUseAssign)));
                __builder.CloseComponent();
                return;
            }

            // The standard form is the fallback whenever the delivery check fails.
            __builder.OpenComponent<CreateUser>(118);
            __builder.AddAttribute(119, "UserCreated", EventCallback.Factory.Create<UserModel>(this, new Func<UserModel, Task>(OnUserAssignCreated)));
            __builder.AddAttribute(120, "EmailAlreadyInUse", EventCallback.Factory.Create<(string, string, string)>(this, new Func<(string, string, string), Task>(OnEmailAlreadyInUseAssign)));
            __builder.CloseComponent();
        }
    }
}
