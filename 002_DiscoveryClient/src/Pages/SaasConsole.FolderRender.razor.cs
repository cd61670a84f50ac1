/*
 * Builds two folder views of the console page directly into the render tree, with no markup.
 * RenderFolderList emits the folder list and hands it four modal templates: create folder, delete
 * folder, associate an expert and associate an Rvd. Each template cascades the IModalOptions it
 * receives to its child form and routes that form's results back to page handlers.
 * RenderFolderDetails emits the detail view for the current Id. Both keep the rendered component
 * instance in a field through reference capture.
 */
using Privivan.Blazor.Components.DataGrid;
using HTTPService;
using Discovery.BusinessLogic.Helper;
using Discovery.BusinessLogic.Models;
using Discovery.BusinessLogic.Services;
using Discovery.Client.Components.ConsoleSaas.ClientExpertAssociation;
using Discovery.Client.Components.ConsoleSaas.ClientRvdAssociation;
using Discovery.Client.Components.ConsoleSaas.CreateFolder;
using Discovery.Client.Components.ConsoleSaas.FolderDetails;
using Discovery.Client.Components.ConsoleSaas.FolderList;
using Discovery.Client.Components.ConsoleSaas.SaasCollaboratorAssign;
using Discovery.Client.Components.Globals;
using Discovery.Client.Components.Inputs.Choices;
using Discovery.Client.Components.Inputs.Validations;
using Discovery.Client.Components.Inputs.Validations.Scrollers;
using Discovery.Client.Components.ServiceTVA;
using Discovery.Client.Services;
using Discovery.ViewModels.Features;
using Discovery.ViewModels.Modals;
using Discovery.ViewModels.Pages;
using Fluxor;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using ZalnoMex.Blazor.MVVM.Services;

namespace Discovery.Client.Pages;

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
    /// Set by the reference capture in RenderFolderList once the list has rendered, so it stays
    /// null until then.
    /// </summary>
    private FolderList? _folderList;

    /// <summary>
    /// Sequence numbers here are fixed per call site, including those inside the nested template
    /// lambdas, so the renderer's diff can match frames between renders. Keep them constant and
    /// unique within the method.
    /// </summary>
    private void RenderFolderList(RenderTreeBuilder builder)
    {
        builder.OpenComponent<FolderList>(0);
        // The cast is required because AddAttribute takes an object, and a lambda has no type of
        // its own to convert to object. Each template is a function from the modal's options to a
        // fragment.
        builder.AddAttribute(1, "AddFolderTemplate", (RenderFragment<IModalOptions>)(createContext => modalBuilder =>
        {
            modalBuilder.OpenComponent<CascadingValue<IModalOptions>>(2);
            // With IsFixed set, the cascaded options are read once and descendants don't subscribe
            // to change notifications.
            modalBuilder.AddAttribute(3, "IsFixed", true);
            modalBuilder.AddAttribute(4, "Value", createContext);
            modalBuilder.AddAttribute(5, "ChildContent", (RenderFragment)(scrollerBuilder =>
            {
                scrollerBuilder.OpenComponent<ErrorScroller>(6);
                // _errorScrollerHandle is shared from the page, so the scroller wrapping the
                // create form and the page refer to the same handle.
                scrollerBuilder.AddAttribute(7, "Value", _errorScrollerHandle);
                scrollerBuilder.AddAttribute(8, "ChildContent", (RenderFragment)(folderBuilder =>
                {
                    folderBuilder.OpenComponent<CreateFolder>(9);
                    folderBuilder.AddAttribute(10, "IsClientCreationFolder", false);
                    folderBuilder.AddAttribute(11, "PcfCode", CurrentUserPcfCode);
                    // Passing this as receiver makes the page re-render after OnFolderCreation or
                    // OnCancelFolderCreation completes.
                    folderBuilder.AddAttribute(12, "CancelSent", EventCallback.Factory.Create<bool>(this, OnCancelFolderCreation));
                    folderBuilder.AddAttribute(13, "CreateFolderSent", EventCallback.Factory.Create<CreateFolderModel>(this, OnFolderCreation));
                    folderBuilder.AddAttribute(14, "IsCreatedByExpert", "false");
                    folderBuilder.CloseComponent();
                }));
                scrollerBuilder.CloseComponent();
            }));
            modalBuilder.CloseComponent();
        }));
        // This is a method group rather than an inline lambda, so it also needs the explicit
        // delegate cast before it can be passed as an attribute value.
        builder.AddAttribute(15, "DeleteFolderTemplate", (RenderFragment<IModalOptions>)RenderDeleteFolderTemplate);
        builder.AddAttribute(16, "AssociateExpertTemplate", (RenderFragment<IModalOptions>)(expertContext => modalBuilder =>
        {
            modalBuilder.OpenComponent<CascadingValue<IModalOptions>>(17);
            modalBuilder.AddAttribute(18, "IsFixed", true);
            modalBuilder.AddAttribute(19, "Value", expertContext);
            modalBuilder.AddAttribute(20, "ChildContent", (RenderFragment)(associationBuilder =>
            {
                associationBuilder.OpenComponent<ClientExpertAssociation>(21);
                // A chosen ExpertModel flows back to OnExpertAssociationSentAsync on the page, the
                // same way the create form reports a CreateFolderModel.
                associationBuilder.AddAttribute(22, "ExpertAssociationSent", EventCallback.Factory.Create<ExpertModel>(this, OnExpertAssociationSentAsync));
                associationBuilder.AddAttribute(23, "CancelSent", EventCallback.Factory.Create<bool>(this, OnCancelExpertAssociationAsync));
                associationBuilder.CloseComponent();
            }));
            modalBuilder.CloseComponent();
        }));
        builder.AddAttribute(24, "AssociateRvdTemplate", (RenderFragment<IModalOptions>)(rvdContext => modalBuilder =>
        {
            modalBuilder.OpenComponent<CascadingValue<IModalOptions>>(25);
            modalBuilder.AddAttribute(26, "IsFixed", true);
            modalBuilder.AddAttribute(27, "Value", rvdContext);
            modalBuilder.AddAttribute(28, "ChildContent", (RenderFragment)(associationBuilder =>
            {
                associationBuilder.OpenComponent<ClientRvdAssociation>(29);
                associationBuilder.AddAttribute(30, "RvdAssociationSent", EventCallback.Factory.Create<RevendeurModel>(this, OnRvdAssociationSentAsync));
                // Cancelling the Rvd association runs the same page handler as cancelling the
                // expert association.
                associationBuilder.AddAttribute(31, "CancelSent", EventCallback.Factory.Create<bool>(this, OnCancelExpertAssociationAsync));
                associationBuilder.CloseComponent();
            }));
            modalBuilder.CloseComponent();
        }));
        // The capture runs after the component is instantiated. Code that reads _folderList before
        // the first render sees null.
        builder.AddComponentReferenceCapture(32, value => _folderList = (FolderList)value);
        builder.CloseComponent();
    }

    private void RenderFolderDetails(RenderTreeBuilder builder)
    {
        builder.OpenComponent<FolderDetails>(0);
        // IsMyCollabs and Id come from the page, and Id is filled from the {Id} segment on the
        // detail-dossier routes.
        builder.AddAttribute(1, "IsMyCollabs", IsMyCollabs);
        builder.AddAttribute(2, "FolderId", Id);
        builder.AddAttribute(3, "IsClientFolder", false);
        // A plain Action, unlike an EventCallback, does not trigger a re-render of the page when
        // FolderDetails invokes SetCollab.
        builder.AddAttribute(4, "SetParam", (Action<bool>)SetCollab);
        // This template ignores its IModalOptions argument and cascades nothing, unlike the list
        // templates. SaasCollaboratorAssign only reports back through UserManaged.
        builder.AddAttribute(5, "ManagedUserTemplate", (RenderFragment<IModalOptions>)(manageUserContext => assignBuilder =>
        {
            assignBuilder.OpenComponent<SaasCollaboratorAssign>(6);
            // The non-generic factory overload gives a callback without arguments, still with the
            // page as receiver for re-rendering.
            assignBuilder.AddAttribute(7, "UserManaged", EventCallback.Factory.Create(this, OnCallaboratorManagedFolderDetails));
            assignBuilder.CloseComponent();
        }));
        // _myFolderDetails is replaced by the instance from each render in which this fragment is
        // emitted.
        builder.AddComponentReferenceCapture(8, value => _myFolderDetails = (FolderDetails)value);
        builder.CloseComponent();
    }
}
