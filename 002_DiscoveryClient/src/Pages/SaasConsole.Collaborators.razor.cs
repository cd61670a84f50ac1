/*
 * Holds part of the state of a routable Blazor page that answers several console URLs for client
 * folders, own folders, collaborators and expert folders, with an optional client code, folder id
 * or email taken from the path. Two folder-detail properties share one backing instance, so the
 * client-folder and own-folder views read and write the same FolderDetails object. The
 * collaborator-change callbacks tell the matching child component to reload its collaborators and
 * return an already completed task.
 */
using Discovery.BusinessLogic.Categories;
using Discovery.BusinessLogic.Clients;
using Discovery.BusinessLogic.Consoles;
using Discovery.BusinessLogic.Consoles.Actions;
using Discovery.BusinessLogic.Consumers;
using Discovery.BusinessLogic.Helpers;
using Discovery.BusinessLogic.Models;
using Discovery.BusinessLogic.Products;
using Discovery.BusinessLogic.Services;
using Discovery.Client.Components;
using Discovery.Client.Components.ConsoleSaas.CollabFolderAssign;
using Discovery.Client.Components.ConsoleSaas.DeleteFolder;
using Discovery.Client.Components.ConsoleSaas.ExpertAccessibleFolders;
using Discovery.Client.Components.ConsoleSaas.ExpertClientAssociation;
using Discovery.Client.Components.ConsoleSaas.FolderCollabAssign;
using Discovery.Client.Components.ConsoleSaas.FolderDetails;
using Discovery.Client.Components.ConsoleSaas.FolderExpertAssociationsOwn;
using Discovery.Client.Components.ConsoleSaas.MyFoldersOwn;
using Discovery.Client.Components.ConsoleSaas.SaasExpertMyClientOwn;
using Discovery.Client.Components.ConsoleSaas.SaasCollaboratorAssign;
using Discovery.Client.Components.ConsoleSaas.SaasExpertMyClientsOwn;
using Discovery.Client.Components.ConsoleSaas.UserCollaboratorsOwn;
using Discovery.Client.Components.Layout;
using Discovery.Client.Components.Users;
using Discovery.Client.Components.Tooltip;
using Discovery.Client.Packages;
using Discovery.Client.Services;
 using Ebp.Blazor.Components.Exceptions;
 using Ebp.Blazor.Components.Inputs;
using Ebp.Blazor.Components.Modals;
using Ebp.Blazor.Components.Tooltip;
using Discovery.Client.Store;
using Discovery.Client.Store.User;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Localization;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Ebp.Blazor.Components.Inputs.Validations;
using Ebp.Blazor.Components.Pagination.StateProviders;
using IConsoleConfiguration = Discovery.Client.Services.IConsoleConfiguration;
using UserPackageModel = Discovery.BusinessLogic.Models.UserPackageModel;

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
    public partial class SaasConsole : ComponentBase, IWithHeaderPage, IWithBreadcrumbPage
    {
        /// <summary>
        /// Backing store for the client-folder details and, through _myFolderDetails, the
        /// own-folder details, so replacing either one replaces both.
        /// </summary>
        private FolderDetails _dossiersClientsDetails { get; set; } = new();

        /// <summary>
        /// Alias with no storage of its own: getting or setting it goes straight to
        /// _dossiersClientsDetails.
        /// </summary>
        private FolderDetails _myFolderDetails
        {
            get
            {
                return _dossiersClientsDetails;
            }
            set
            {
                _dossiersClientsDetails = value;
            }
        }

        /// <summary>
        /// Unlike the two aliased properties above, the expert folder details keep their own
        /// instance.
        /// </summary>
        private FolderDetails _expertFolderDetails { get; set; } = new();
        private ExpertAccessibleFolders _ClientMixteFolder { get; set; }

        /// <summary>
        /// Has no initializer, so it stays null until something assigns it, and
        /// OnCallaboratorManaged needs it assigned before it runs.
        /// </summary>
        private FolderCollabAssign _folderCollabAssign { get; set; }

        public List<BreadcrumbItem> Breadcrumb { get; set; }


        /// <summary>
        /// Only asks Blazor to re-render the component and resets no field.
        /// </summary>
        public void Initiliaze()
        {
            StateHasChanged();
        }

        private bool DisplayChangeState { get; set; }

        /// <summary>
        /// Stores the flag in IsMyCollabs and does not request a re-render itself.
        /// </summary>
        private void SetCollab(bool isCollb)
        {
            IsMyCollabs = isCollb;
        }

        /// <summary>
        /// Reloads the collaborators of the folder-assignment component after a collaborator
        /// change, and returns a completed task so it fits where a Task-returning callback is
        /// expected.
        /// </summary>
        private Task OnCallaboratorManaged()
        {
            _folderCollabAssign.GetCollababorators();
            return Task.CompletedTask;
        }
        /// <summary>
        /// Does the same for the folder-details view, and because _myFolderDetails aliases
        /// _dossiersClientsDetails, the client-folder details are the object being reloaded.
        /// </summary>
        private Task OnCallaboratorManagedFolderDetails()
        {
            _myFolderDetails.GetCollababorators();
            return Task.CompletedTask;
        }
    }
}
