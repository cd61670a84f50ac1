/*
 * Renders the SaaS console page as one render tree: a navigation header and a title first, then on
 * desktop exactly one feature view, and on mobile a notice instead. The view is chosen by
 * comparing currentRelativePathUrl with PageUrls patterns filled from PcfCodeClient, Id or Email.
 * Each view receives its modal bodies as RenderFragment<IModalOptions> templates that the view
 * itself invokes, and its events as EventCallbacks bound to this page, so every handled event
 * re-renders the page and runs the address check again. Captured component references are written
 * into page fields that the page's handlers use. The licence number, IsMyCollabs, the error
 * scroller handle and the authentication state are kept on the page and shared by several views.
 */
using Microsoft.AspNetCore.Components;
using Discovery.BusinessLogic.Enumerations;
using Discovery.BusinessLogic.Helper;
using Discovery.BusinessLogic.Models;
using Discovery.BusinessLogic.Services;
using Discovery.Client.Components.ConsoleSaas.ClientFoldersList;
using Discovery.Client.Components.ConsoleSaas.ClientsList;
using Discovery.Client.Components.Headers;
using Discovery.Client.Components.Inputs;
using Discovery.Client.Components.Inputs.Validations;
using Discovery.Client.Components.Users;
using Discovery.Client.Services;
using System.Linq;
using Microsoft.AspNetCore.Components.Rendering;
using Discovery.Client.Components.ConsoleSaas.ExpertClientAssociation;
using Discovery.Client.Components.ConsoleSaas.FolderCollabAssign;
using Discovery.Client.Components.ConsoleSaas.FolderDetails;

namespace Discovery.Client.Pages;

public partial class SaasConsole : ComponentBase, IWithHeaderPage, IWithBreadcrumbPage
{
    /// <summary>
    /// Builds the whole page for one render. A header and a page title always come first. Below
    /// them comes one view picked by comparing the current relative address with the page address
    /// patterns. On desktop that is one view, on mobile a notice. When neither media query matches,
    /// or no address pattern matches, only the header and title are shown.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        // The header gets the navigation links on every address, so the tabs stay visible
        // whichever view is active.
        __builder.OpenComponent<PageNavHeader>(0);
        // NavigationLinks is read on every render. RuntimeHelpers.TypeCheck returns its argument
        // unchanged and only fixes the static type, so a value of the wrong type fails the build
        // instead of reaching the header. The first number on each builder call is a sequence
        // number that Blazor's diff uses to match frames between renders. The same position must
        // keep the same number, or the diff treats the content as new.
        __builder.AddAttribute(1, "Links", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Collections.Generic.IEnumerable<HeaderNavigationLink>>(NavigationLinks));
        // Every Open must be matched by a Close at the same nesting level. A missing Close would
        // make every later frame, title and views included, a child of the header.
        __builder.CloseComponent();
        // Adds two line breaks as literal markup between the header and the title. They become
        // whitespace text and carry no content.
        __builder.AddMarkupContent(2, "\n\n");
        __builder.OpenComponent<Discovery.Client.Components.PageTitle.DiscoveryPageTitle>(3);
        // GetPageTitle runs on every render, so the title follows the current address without a
        // separate update step.
        __builder.AddAttribute(4, "PageTitle", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(GetPageTitle()));
        __builder.CloseComponent();
        // The address checks below only run on desktop. A mobile visitor opening any of these
        // routes gets the notice, not partial content.
        if (MediaQueries.IsDesktop)
        {
            // Each branch compares the address for exact equality with a pattern filled from the
            // route parameters. A trailing slash, different casing or extra segment matches no
            // branch and shows no view. Branches are checked in order and the first exact match
            // wins.
            if (currentRelativePathUrl == PageUrls.ExpertClientsList)
            {
                // The page passes itself down as a fixed cascading value. Children can call back
                // into it, and Blazor does not track it for changes. That is fine only because the
                // reference to this page never changes while it is shown.
                __builder.OpenComponent<Microsoft.AspNetCore.Components.CascadingValue<SaasConsole>>(5);
                // With IsFixed true, a descendant reads the value once when it subscribes. Later
                // renders of this page send no change notifications, and Blazor skips the
                // per-render subscriber bookkeeping for this cascade.
                __builder.AddAttribute(6, "IsFixed", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(true));
                __builder.AddAttribute(7, "Value", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<SaasConsole>(this));
                // ChildContent is a lambda that closes over the page, so fields such as
                // _errorScrollerHandle and IsMyCollabs are read when the fragment runs inside the
                // cascading value's render, not when the lambda is created.
                __builder.AddAttribute(8, "ChildContent", (RenderFragment)((__builder2) =>
                {
                    // This ClientsList sits at its own sequence number inside this branch.
                    // Entering the branch from another view creates a new instance. While the
                    // address stays on the list, later renders reuse the same instance and only
                    // pass it new parameter values.
                    __builder2.OpenComponent<ClientsList>(9);
                    // The clients list reports the selected licence through SetCurrentLicence. The
                    // client folders view reads it back through SendCurrentLicence, so both views
                    // share the value kept on this page.
                    __builder2.AddAttribute(10, "SetLicence", (System.Action<int>)(SetCurrentLicence));
                    // The template only describes the dialog body. ClientsList decides when to
                    // invoke it and supplies the IModalOptions instance as the context, so the
                    // page never builds these options itself.
                    __builder2.AddAttribute(11, "AddClientTemplate", (RenderFragment<IModalOptions>)((AddClientTemplateContext) => (__builder3) =>
                    {
                        // The modal options are cascaded as fixed. The association form inside
                        // reads them from the cascade, not from a parameter.
                        __builder3.OpenComponent<Microsoft.AspNetCore.Components.CascadingValue<IModalOptions>>(12);
                        __builder3.AddAttribute(13, "IsFixed", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(true));
                        // The context from the list is cascaded unchanged. The association form
                        // therefore works on the same options object the list opened the dialog
                        // with, and anything it sets there is visible to the list.
                        __builder3.AddAttribute(14, "Value", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<IModalOptions>(AddClientTemplateContext));
                        __builder3.AddAttribute(15, "ChildContent", (RenderFragment)((__builder4) =>
                        {
                            // The error scroller wraps the form and gets the page's shared handle,
                            // so validation errors in the dialog can be scrolled into view.
                            __builder4.OpenComponent<ErrorScroller>(16);
                            // Every ErrorScroller on this page, in every view, receives the same
                            // _errorScrollerHandle instance. If that field were replaced between
                            // renders, only scrollers rendered afterwards would get the new
                            // handle.
                            __builder4.AddAttribute(17, "Value", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<ErrorScrollerHandle>(_errorScrollerHandle));
                            __builder4.AddAttribute(18, "ChildContent", (RenderFragment)((__builder5) =>
                            {
                                // The association form receives no parameters besides its two
                                // callbacks. Everything else it needs from the dialog comes
                                // through the IModalOptions cascade above it.
                                __builder5.OpenComponent<ExpertClientAssociation>(19);
                                // Sending and cancelling the association both call back into this
                                // page, which owns closing the dialog and refreshing the list.
                                __builder5.AddAttribute(20, "ClientAssociationSent", EventCallback.Factory.Create<ClientModel>(this, OnClientAssociationSentAsync));
                                // EventCallback.Factory.Create with this page as receiver makes
                                // Blazor call StateHasChanged on the page when the handler
                                // completes, and once more earlier if an async handler yields at
                                // its first await. The page then re-renders and re-runs the
                                // address check, so the handlers need not request a render
                                // themselves.
                                __builder5.AddAttribute(21, "CancelSent", EventCallback.Factory.Create<bool>(this, OnCancelClientAssociationAsync));
                                __builder5.CloseComponent();
                            }));
                            __builder4.CloseComponent();
                        }));
                        __builder3.CloseComponent();
                    }));
                    // The unsaved-changes dialog body is a single localized text. When the
                    // resource has no entry for the key, the localizer returns the key name
                    // itself, so the dialog still shows some text.
                    __builder2.AddAttribute(22, "UnsavedModalContent", (RenderFragment<IModalOptions>)((UnsaveContext) => (__builder3) =>
                    {
                        __builder3.AddContent(23, Loc["PreferencesCenterUnsavedPopupText"]);
                    }));
                    // Keeps a reference to the clients list so page handlers can act on it after a
                    // dialog closes. The reference is only set while this branch is rendered.
                    __builder2.AddComponentReferenceCapture(24, (__value) =>
                    {
                        _clientsList = (ClientsList)__value;
                    });
                    // The reference capture has to come after all of the component's attributes
                    // and before its Close. The builder throws InvalidOperationException when an
                    // attribute is added after a non-attribute frame such as the capture.
                    __builder2.CloseComponent();
                }));
                __builder.CloseComponent();
            }
            else if (currentRelativePathUrl == string.Format(PageUrls.ExpertClientsListDetailClient, PcfCodeClient))
            {
                // The client code is cascaded unnamed as a fixed string. Descendants asking for a
                // cascading string without a name receive it.
                __builder.OpenComponent<Microsoft.AspNetCore.Components.CascadingValue<string>>(25);
                // The branch matched only if the address equals the pattern filled with
                // PcfCodeClient, so the code cascaded here is the one in the address. A null
                // PcfCodeClient formats as an empty placeholder, so it would match only an address
                // whose code segment is empty.
                __builder.AddAttribute(26, "IsFixed", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(true));
                // Because the cascade is fixed, a descendant keeps the code it read first, even if
                // a later render of this same instance carries a different PcfCodeClient.
                __builder.AddAttribute(27, "Value", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(PcfCodeClient));
                __builder.AddAttribute(28, "ChildContent", (RenderFragment)((__builder2) =>
                {
                    __builder2.OpenComponent<ClientFoldersList>(29);
                    // The same client code also goes in as a plain parameter. That copy is
                    // refreshed on every render of the page, unlike the fixed cascade above.
                    __builder2.AddAttribute(30, "PcfCodeClient", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(PcfCodeClient));
                    // The licence chosen on the clients list is read back on demand here. If that
                    // list was never shown in this page instance, the value is whatever the page
                    // currently holds.
                    __builder2.AddAttribute(31, "GetLicenceNumber", (System.Func<int>)SendCurrentLicence);
                    // The options context is neither cascaded nor passed to the form here, and the
                    // form is not wrapped in the error scroller. The own-folders create dialog
                    // does both.
                    __builder2.AddAttribute(32, "AddFolderTemplate", (RenderFragment<IModalOptions>)((context) => (__builder3) =>
                    {
                        // Folder creation here is flagged as a client folder and tied to the
                        // client code from the address, not to the current user's code.
                        __builder3.OpenComponent<Discovery.Client.Components.ConsoleSaas.CreateFolder.CreateFolder>(33);
                        __builder3.AddAttribute(34, "IsClientCreationFolder", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(true));
                        __builder3.AddAttribute(35, "PcfCode", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(PcfCodeClient));
                        // Cancel and create go to OnCancelClientCreateFolderAsync and
                        // OnCreateFolderSent, a pair separate from the own-folders dialog
                        // handlers. CreateFolderSent carries the CreateFolderModel to the page.
                        __builder3.AddAttribute(36, "CancelSent", EventCallback.Factory.Create<bool>(this, OnCancelClientCreateFolderAsync));
                        __builder3.AddAttribute(37, "CreateFolderSent", EventCallback.Factory.Create<CreateFolderModel>(this, OnCreateFolderSent));
                        __builder3.CloseComponent();
                    }));
                    __builder2.AddAttribute(38, "DeleteFolderTemplate", (RenderFragment<IModalOptions>)((DeleteFolderTemplateContext) => (__builder3) =>
                    {
                        // The span with the modal-min-width class wraps the delete list and gives
                        // the dialog body a style hook. The list component itself gets no class.
                        __builder3.OpenElement(39, "span");
                        __builder3.AddAttribute(40, "class", "modal-min-width");
                        __builder3.OpenComponent<Discovery.Client.Components.Modals.ModalContentlDeleteList>(41);
                        // The list id is derived from a fixed prefix. The "folders" prefix is
                        // reused by the other delete dialogs on this page, and only one of them is
                        // rendered at a time.
                        __builder3.AddAttribute(42, "Id", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(Discovery.Client.Components.Inputs.Helper.InputHelper.CreateId("folders")));
                        // Grouping and collapsing are on for every dialog list on this page except
                        // the own-folders delete list, which turns grouping off.
                        __builder3.AddAttribute(43, "GroupByGroupName", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(true));
                        __builder3.AddAttribute(44, "Collapsed", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(true));
                        // Loc returns a LocalizedString, and its implicit conversion to string
                        // yields the localized value that TypeCheck<string> receives.
                        __builder3.AddAttribute(45, "Header", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(Loc["CollapsibleListTitle"]));
                        // The modal options are cast with "as". If the caller passes options of
                        // another type the cast gives null and reading the items throws, so
                        // callers must pass the collapsible list options here.
                        __builder3.AddAttribute(46, "CollapsibleListItems", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Collections.Generic.List<CollapsibleListItem>>((DeleteFolderTemplateContext as ModalOptionsCollapsibleList).CollapsibleListItems));
                        // ToString on the enum member gives its name, so the component receives
                        // the text "l".
                        __builder3.AddAttribute(47, "BtnSizeclass", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(CollapsibleBtnSize.l.ToString()));
                        // The multiple-item message receives only the count. For example, 3
                        // selected folders fill the placeholder with 3.
                        __builder3.AddAttribute(48, "StringDeleteMultipleItems", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(string.Format(Loc["ModalContentDeleteClientFolderMessages"], (DeleteFolderTemplateContext as ModalOptionsCollapsibleList).CollapsibleListItems.Count)));
                        // The single-item message uses the first item's group name and inactive
                        // text. An empty selection makes First throw, so the dialog must be opened
                        // with at least one item.
                        __builder3.AddAttribute(49, "StringDeleteOneItem", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(string.Format(Loc["ModalContentDeleteClientFolderMessage"], (DeleteFolderTemplateContext as ModalOptionsCollapsibleList).CollapsibleListItems.Select(x => x.GroupName).First(), (DeleteFolderTemplateContext as ModalOptionsCollapsibleList).CollapsibleListItems.Select(x => x.InactiveText).First())));
                        // The single-item text gets two arguments, group name then inactive text,
                        // so the resource may use {0} and {1} but nothing higher. A {2} would make
                        // string.Format throw FormatException while the dialog renders.
                        __builder3.CloseComponent();
                        __builder3.CloseElement();
                    }));
                    // Dissociation mirrors the delete dialog but uses its own list id prefix and
                    // messages.
                    __builder2.AddAttribute(54, "DissociateFolderTemplate", (RenderFragment<IModalOptions>)((DissociateFolderTemplateContext) => (__builder3) =>
                    {
                        __builder3.OpenElement(55, "span");
                        __builder3.AddAttribute(56, "class", "modal-min-width");
                        __builder3.OpenComponent<Discovery.Client.Components.Modals.ModalContentlDeleteList>(57);
                        __builder3.AddAttribute(58, "Id", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(Discovery.Client.Components.Inputs.Helper.InputHelper.CreateId("foldersAssociate")));
                        __builder3.AddAttribute(59, "GroupByGroupName", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(true));
                        __builder3.AddAttribute(60, "Collapsed", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(true));
                        __builder3.AddAttribute(61, "Header", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(Loc["CollapsibleListTitle"]));
                        // Each argument repeats the as cast on the same options object, so every
                        // value in one dialog comes from one selection. If the options are of
                        // another type, the first of these reads throws NullReferenceException.
                        __builder3.AddAttribute(62, "CollapsibleListItems", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Collections.Generic.List<CollapsibleListItem>>((DissociateFolderTemplateContext as ModalOptionsCollapsibleList).CollapsibleListItems));
                        __builder3.AddAttribute(63, "BtnSizeclass", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(CollapsibleBtnSize.l.ToString()));
                        // The multiple-item text gets exactly one argument, the count. With 5
                        // selected folders it receives 5 as {0}. Any higher placeholder in the
                        // resource throws FormatException.
                        __builder3.AddAttribute(64, "StringDeleteMultipleItems", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(string.Format(Loc["ModalContentDissociateFoldersMessage"], (DissociateFolderTemplateContext as ModalOptionsCollapsibleList).CollapsibleListItems.Count)));
                        // The single-item message takes the first item's value and group name,
                        // plus the "ClientRs" entry read from the modal options' dictionary. An
                        // empty list throws on First.
                        __builder3.AddAttribute(65, "StringDeleteOneItem", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(string.Format(Loc["ModalContentDissociateFolderMessage"], (DissociateFolderTemplateContext as ModalOptionsCollapsibleList).CollapsibleListItems.First().Value, (DissociateFolderTemplateContext as ModalOptionsCollapsibleList).CollapsibleListItems.First().GroupName, (DissociateFolderTemplateContext as ModalOptionsCollapsibleList).GetDictionnaryValue("ClientRs", "string"))));
                        __builder3.CloseComponent();
                        __builder3.CloseElement();
                    }));
                    // Keeps the client folders list so handlers for folder creation and cancel can
                    // refresh or close through it.
                    __builder2.AddComponentReferenceCapture(66, (__value) =>
                    {
                        // Set after the first render of this view. Blazor does not clear it when
                        // another view replaces this one, so it keeps pointing at the last client
                        // folders list that was rendered.
                        _clientFolderList = (ClientFoldersList)__value;
                    });
                    __builder2.CloseComponent();
                }));
                __builder.CloseComponent();
            }
            else if (currentRelativePathUrl == string.Format(PageUrls.ExpertClientsListDetailDossier, PcfCodeClient, Id))
            {
                // The folder id is cascaded under the name "FolderId" without IsFixed. Subscribers
                // therefore re-render when the id changes while the page stays mounted.
                __builder.OpenComponent<Microsoft.AspNetCore.Components.CascadingValue<string>>(67);
                // Id is cascaded here and also passed below as the FolderId parameter. If Id
                // changes while this branch keeps matching, the same FolderDetails instance stays
                // and gets the new values, because the branch and its sequence numbers do not
                // change.
                __builder.AddAttribute(68, "Value", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(Id));
                __builder.AddAttribute(69, "Name", "FolderId");
                // A named cascade reaches only parameters marked with the name "FolderId". It is a
                // separate channel from the unnamed string cascade of the client code on the
                // client folders view.
                __builder.AddAttribute(70, "ChildContent", (RenderFragment)((__builder2) =>
                {
                    // This FolderDetails is opened at a sequence number different from the other
                    // two folder detail branches. Moving from a client folder address to an own or
                    // expert folder address therefore disposes one instance and creates another,
                    // and the new one overwrites _myFolderDetails.
                    __builder2.OpenComponent<FolderDetails>(71);
                    // IsMyCollabs is kept on this page and updated through SetCollab. Every view
                    // that gets it sees the same flag.
                    __builder2.AddAttribute(72, "IsMyCollabs", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(IsMyCollabs));
                    __builder2.AddAttribute(73, "PcfCodeClient", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(PcfCodeClient));
                    __builder2.AddAttribute(74, "FolderId", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(Id));
                    __builder2.AddAttribute(75, "IsClientFolder", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(true));
                    // SetParam is a plain Action, not an EventCallback, so calling it does not
                    // re-render the page by itself. The new IsMyCollabs value reaches the children
                    // only on the page's next render.
                    __builder2.AddAttribute(76, "SetParam", (System.Action<bool>)SetCollab);
                    // The collaborator dissociation message uses the first item's value, group
                    // name and inactive text. The selection must not be empty.
                    __builder2.AddAttribute(77, "DissociateFolderTemplate", (RenderFragment<IModalOptions>)((DissociateCollabTemplateContext) => (__builder3) =>
                    {
                        __builder3.OpenElement(78, "span");
                        __builder3.AddAttribute(79, "class", "modal-min-width");
                        __builder3.OpenComponent<Discovery.Client.Components.Modals.ModalContentlDeleteList>(80);
                        __builder3.AddAttribute(81, "Id", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(Discovery.Client.Components.Inputs.Helper.InputHelper.CreateId("collabDissociate")));
                        __builder3.AddAttribute(82, "GroupByGroupName", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(true));
                        __builder3.AddAttribute(83, "Collapsed", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(true));
                        __builder3.AddAttribute(84, "Header", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(Loc["CollapsibleListTitle"]));
                        __builder3.AddAttribute(85, "CollapsibleListItems", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Collections.Generic.List<CollapsibleListItem>>((DissociateCollabTemplateContext as ModalOptionsCollapsibleList).CollapsibleListItems));
                        __builder3.AddAttribute(86, "BtnSizeclass", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(CollapsibleBtnSize.l.ToString()));
                        __builder3.AddAttribute(87, "StringDeleteMultipleItems", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(string.Format(Loc["ModalContentDissociateCollabsMessage"], (DissociateCollabTemplateContext as ModalOptionsCollapsibleList).CollapsibleListItems.Count)));
                        // Three arguments are passed, value, group name and inactive text, in that
                        // order. The resource may use {0} to {2}. Reordering the Select calls
                        // changes which text lands in each placeholder.
                        __builder3.AddAttribute(88, "StringDeleteOneItem", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(string.Format(Loc["ModalContentDissociateCollabMessage"], (DissociateCollabTemplateContext as ModalOptionsCollapsibleList).CollapsibleListItems.Select(x => x.Value).First(), (DissociateCollabTemplateContext as ModalOptionsCollapsibleList).CollapsibleListItems.Select(x => x.GroupName).First(), (DissociateCollabTemplateContext as ModalOptionsCollapsibleList).CollapsibleListItems.Select(x => x.InactiveText).First())));
                        __builder3.CloseComponent();
                        __builder3.CloseElement();
                    }));
                    // The session-closing dialog has an empty header and only a single-item
                    // message. It is built for one entry, and the first item's group name fills
                    // the message.
                    __builder2.AddAttribute(85, "KillCitrixSessionTemplate", (RenderFragment<IModalOptions>)((KillCollabSession) => (__builder3) =>
                    {
                        __builder3.OpenElement(86, "span");
                        __builder3.AddAttribute(87, "class", "modal-min-width");
                        __builder3.OpenComponent<Discovery.Client.Components.Modals.ModalContentlDeleteList>(88);
                        __builder3.AddAttribute(89, "Id", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(Discovery.Client.Components.Inputs.Helper.InputHelper.CreateId("collabKillSession")));
                        __builder3.AddAttribute(90, "GroupByGroupName", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(true));
                        __builder3.AddAttribute(91, "Collapsed", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(true));
                        __builder3.AddAttribute(92, "Header", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(""));
                        // The whole selection is passed as the list items even though the message
                        // is built from the first item only.
                        __builder3.AddAttribute(93, "CollapsibleListItems", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Collections.Generic.List<CollapsibleListItem>>((KillCollabSession as ModalOptionsCollapsibleList).CollapsibleListItems));
                        __builder3.AddAttribute(94, "BtnSizeclass", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(CollapsibleBtnSize.l.ToString()));
                        // One argument is passed, so the resource may use only {0}. An empty
                        // selection throws on First, and so do options of another type through the
                        // as cast.
                        __builder3.AddAttribute(95, "StringDeleteOneItem", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(string.Format(Loc["KillSessionCitrixMessage"], (KillCollabSession as ModalOptionsCollapsibleList).CollapsibleListItems.Select(x => x.GroupName).First())));
                        __builder3.CloseComponent();
                        __builder3.CloseElement();
                    }));
                    // Managing a user from folder details calls the folder-details handler, not
                    // the collaborator-list handler used on the collaborators pages.
                    __builder2.AddAttribute(93, "ManagedUserTemplate", (RenderFragment<IModalOptions>)((ManageUserContext) => (__builder3) =>
                    {
                        // The manage-user body has no cascade and no error scroller around it.
                        // SaasCollaboratorAssign receives only the callback, and the options
                        // context is not used.
                        __builder3.OpenComponent<Discovery.Client.Components.ConsoleSaas.SaasCollaboratorAssign.SaasCollaboratorAssign>(94);
                        // The non-generic EventCallback passes no value to
                        // OnCallaboratorManagedFolderDetails. The page still re-renders after it
                        // because the page is the receiver.
                        __builder3.AddAttribute(95, "UserManaged", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<EventCallback>(EventCallback.Factory.Create(this, OnCallaboratorManagedFolderDetails)));
                        __builder3.CloseComponent();
                    }));
                    // The folder details reference is shared by three branches. Whichever folder
                    // detail view is rendered last owns _myFolderDetails.
                    __builder2.AddComponentReferenceCapture(96, (__value) =>
                    {
                        _myFolderDetails = (FolderDetails)__value;
                    });
                    __builder2.CloseComponent();
                }));
                __builder.CloseComponent();
            }
            else if (currentRelativePathUrl == string.Format(PageUrls.ExpertClientsAttributionCollabs, PcfCodeClient, Id))
            {
                __builder.OpenComponent<Microsoft.AspNetCore.Components.CascadingValue<string>>(97);
                // The same FolderId cascade as on the folder details views, left unfixed, so
                // subscribers re-render when Id changes while the assignment view stays mounted.
                __builder.AddAttribute(98, "Value", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(Id));
                __builder.AddAttribute(99, "Name", "FolderId");
                __builder.AddAttribute(100, "ChildContent", (RenderFragment)((__builder2) =>
                {
                    // The three assignment branches differ in their flags. IsClientFolder and
                    // IsExpertManagement are both true only here, and only this branch passes
                    // ClientPcfCode. The own-folder and expert-folder assignment branches set both
                    // flags to false, and the expert one adds OnFolderExpertDetailDossierPageUrl.
                    __builder2.OpenComponent<FolderCollabAssign>(101);
                    __builder2.AddAttribute(102, "FolderId", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(Id));
                    __builder2.AddAttribute(103, "IsClientFolder", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(true));
                    // IsMyCollabs is read on each render. A SetCollab call made from a details
                    // view is seen here on the next page render after the call.
                    __builder2.AddAttribute(104, "IsOwnCollabs", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(IsMyCollabs));
                    __builder2.AddAttribute(105, "IsExpertManagement", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(true));
                    __builder2.AddAttribute(106, "ClientPcfCode", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(PcfCodeClient));
                    __builder2.AddAttribute(107, "AddUserTemplate", (RenderFragment<IModalOptions>)((AddUserTemplateContext) => (__builder3) =>
                    {
                        __builder3.OpenComponent<Microsoft.AspNetCore.Components.CascadingValue<IModalOptions>>(108);
                        __builder3.AddAttribute(109, "IsFixed", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(true));
                        __builder3.AddAttribute(110, "Value", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<IModalOptions>(AddUserTemplateContext));
                        __builder3.AddAttribute(111, "ChildContent", (RenderFragment)((__builder4) =>
                        {
                            __builder4.OpenComponent<ErrorScroller>(112);
                            __builder4.AddAttribute(113, "Value", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<ErrorScrollerHandle>(_errorScrollerHandle));
                            __builder4.AddAttribute(114, "ChildContent", (RenderFragment)((__builder5) =>
                            {
                                // Which user creation form is shown depends on the delivery check
                                // for this batch set, the configuration and the authentication
                                // state. Both forms report to the same handlers, so the rest of
                                // the flow does not depend on the choice.
                                if (DeliveryHelper.CanDisplayCode(BatchSets.ProfileNextGen, Configuration, _authenticationState))
                                {
                                    // The check runs every time the dialog body renders, not once
                                    // per page. A change in configuration or in
                                    // _authenticationState can therefore switch the form between
                                    // two renders of the same dialog.
                                    __builder5.OpenComponent<CreateUserAlternative>(115);
                                    __builder5.AddAttribute(116, "UserCreated", EventCallback.Factory.Create<UserModel>(this, OnUserAssignCreated));
                                    // EmailAlreadyInUse carries a tuple of three strings: the
                                    // email first, then the current profile, then the profile.
                                    // OnEmailAlreadyInUseAssign receives them in that order.
                                    __builder5.AddAttribute(117, "EmailAlreadyInUse", EventCallback.Factory.Create<(string Email, string CurrentProfile, string Profile)>(this, OnEmailAlreadyInUseAssign));
                                    __builder5.CloseComponent();
                                }
                                else
                                {
                                    __builder5.OpenComponent<Discovery.Client.Components.Users.CreateUser>(118);
                                    __builder5.AddAttribute(119, "UserCreated", EventCallback.Factory.Create<UserModel>(this, OnUserAssignCreated));
                                    __builder5.AddAttribute(120, "EmailAlreadyInUse", EventCallback.Factory.Create<(string Email, string CurrentProfile, string Profile)>(this, OnEmailAlreadyInUseAssign));
                                    __builder5.CloseComponent();
                                }
                            }));
                            __builder4.CloseComponent();
                        }));
                        __builder3.CloseComponent();
                    }));
                    // The assignment reference is shared by the three assignment branches and
                    // points to the one currently shown.
                    __builder2.AddComponentReferenceCapture(121, (__value) =>
                    {
                        _folderCollabAssign = (FolderCollabAssign)__value;
                    });
                    __builder2.CloseComponent();
                }));
                __builder.CloseComponent();
            }
            else if (currentRelativePathUrl == PageUrls.Myfolders)
            {
                // Only three views receive the page itself as a fixed cascade: the clients list,
                // this own-folders list and the expert folders list. In the detail, assignment and
                // collaborator views, a descendant asking for a cascading SaasConsole receives
                // null.
                __builder.OpenComponent<Microsoft.AspNetCore.Components.CascadingValue<SaasConsole>>(122);
                __builder.AddAttribute(123, "IsFixed", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(true));
                __builder.AddAttribute(124, "Value", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<SaasConsole>(this));
                __builder.AddAttribute(125, "ChildContent", (RenderFragment)((__builder2) =>
                {
                    __builder2.OpenComponent<Discovery.Client.Components.ConsoleSaas.FolderList.FolderList>(126);
                    // This create dialog cascades its options and wraps the form in the shared
                    // error scroller. The client-folder create dialog passes the form without
                    // either.
                    __builder2.AddAttribute(127, "AddFolderTemplate", (RenderFragment<IModalOptions>)((CreateFolderTemplateContext) => (__builder3) =>
                    {
                        __builder3.OpenComponent<Microsoft.AspNetCore.Components.CascadingValue<IModalOptions>>(128);
                        __builder3.AddAttribute(129, "IsFixed", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(true));
                        __builder3.AddAttribute(130, "Value", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<IModalOptions>(CreateFolderTemplateContext));
                        __builder3.AddAttribute(131, "ChildContent", (RenderFragment)((__builder4) =>
                        {
                            __builder4.OpenComponent<ErrorScroller>(132);
                            __builder4.AddAttribute(133, "Value", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<ErrorScrollerHandle>(_errorScrollerHandle));
                            __builder4.AddAttribute(134, "ChildContent", (RenderFragment)((__builder5) =>
                            {
                                __builder5.OpenComponent<Discovery.Client.Components.ConsoleSaas.CreateFolder.CreateFolder>(135);
                                // Folders created here are not client folders. They use the
                                // current user's code instead of a code from the address.
                                __builder5.AddAttribute(136, "IsClientCreationFolder", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(false));
                                // CurrentUserPcfCode is read when the dialog body renders, so the
                                // new folder carries the code the page holds at that moment,
                                // whatever the address contains.
                                __builder5.AddAttribute(137, "PcfCode", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(CurrentUserPcfCode));
                                __builder5.AddAttribute(138, "CancelSent", EventCallback.Factory.Create<bool>(this, OnCancelFolderCreation));
                                // Own-folder creation and cancel go to OnFolderCreation and
                                // OnCancelFolderCreation, not to the client-folder pair.
                                __builder5.AddAttribute(139, "CreateFolderSent", EventCallback.Factory.Create<CreateFolderModel>(this, OnFolderCreation));
                                // The value is passed as the text "false", not as a bool.
                                __builder5.AddAttribute(140, "IsCreatedByExpert", "false");
                                __builder5.CloseComponent();
                            }));
                            __builder4.CloseComponent();
                        }));
                        __builder3.CloseComponent();
                    }));
                    __builder2.AddAttribute(141, "DeleteFolderTemplate", (RenderFragment<IModalOptions>)((DeleteFolderTemplateContext) => (__builder3) =>
                    {
                        __builder3.OpenElement(142, "span");
                        __builder3.AddAttribute(143, "class", "modal-min-width");
                        __builder3.OpenComponent<Discovery.Client.Components.Modals.ModalContentlDeleteList>(144);
                        __builder3.AddAttribute(145, "Id", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(Discovery.Client.Components.Inputs.Helper.InputHelper.CreateId("folders")));
                        // Unlike the client folder delete dialog, items here are not grouped by
                        // group name.
                        __builder3.AddAttribute(146, "GroupByGroupName", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(false));
                        __builder3.AddAttribute(147, "Collapsed", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(true));
                        __builder3.AddAttribute(148, "Header", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(Loc["CollapsibleListTitle"]));
                        __builder3.AddAttribute(149, "CollapsibleListItems", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Collections.Generic.List<CollapsibleListItem>>((DeleteFolderTemplateContext as ModalOptionsCollapsibleList).CollapsibleListItems));
                        __builder3.AddAttribute(150, "BtnSizeclass", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(CollapsibleBtnSize.l.ToString()));
                        // The own-folders dialog uses its own resource keys. Both its
                        // multiple-item and single-item texts take one argument, so each resource
                        // may use only {0}.
                        __builder3.AddAttribute(151, "StringDeleteMultipleItems", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(string.Format(Loc["ModalContentDeleteFolderMessages"], (DeleteFolderTemplateContext as ModalOptionsCollapsibleList).CollapsibleListItems.Count)));
                        // Only the first item's inactive text fills the single-item message. An
                        // empty selection throws.
                        __builder3.AddAttribute(152, "StringDeleteOneItem", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(string.Format(Loc["ModalContentDeleteFolderMessage"], (DeleteFolderTemplateContext as ModalOptionsCollapsibleList).CollapsibleListItems.Select(x => x.InactiveText).First())));
                        __builder3.CloseComponent();
                        __builder3.CloseElement();
                    }));
                    // Expert and reseller association both reuse the expert cancel handler, so
                    // cancelling either dialog goes through the same code.
                    __builder2.AddAttribute(157, "AssociateExpertTemplate", (RenderFragment<IModalOptions>)((AssociateExpertTemplateContext) => (__builder3) =>
                    {
                        __builder3.OpenComponent<Microsoft.AspNetCore.Components.CascadingValue<IModalOptions>>(158);
                        __builder3.AddAttribute(159, "IsFixed", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(true));
                        __builder3.AddAttribute(160, "Value", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<IModalOptions>(AssociateExpertTemplateContext));
                        __builder3.AddAttribute(161, "ChildContent", (RenderFragment)((__builder4) =>
                        {
                            // The expert association reports the chosen ExpertModel to
                            // OnExpertAssociationSentAsync. Like the other association dialogs, it
                            // reads its options from the cascade rather than from a parameter.
                            __builder4.OpenComponent<Discovery.Client.Components.ConsoleSaas.ClientExpertAssociation.ClientExpertAssociation>(162);
                            __builder4.AddAttribute(163, "ExpertAssociationSent", EventCallback.Factory.Create<ExpertModel>(this, OnExpertAssociationSentAsync));
                            __builder4.AddAttribute(164, "CancelSent", EventCallback.Factory.Create<bool>(this, OnCancelExpertAssociationAsync));
                            __builder4.CloseComponent();
                        }));
                        __builder3.CloseComponent();
                    }));
                    // Both association dialogs cascade their own options object, and neither is
                    // wrapped in the error scroller, so validation errors in them are not scrolled
                    // by the shared handle.
                    __builder2.AddAttribute(165, "AssociateRvdTemplate", (RenderFragment<IModalOptions>)((AssociateRvdTemplateContext) => (__builder3) =>
                    {
                        __builder3.OpenComponent<Microsoft.AspNetCore.Components.CascadingValue<IModalOptions>>(166);
                        __builder3.AddAttribute(167, "IsFixed", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(true));
                        __builder3.AddAttribute(168, "Value", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<IModalOptions>(AssociateRvdTemplateContext));
                        __builder3.AddAttribute(169, "ChildContent", (RenderFragment)((__builder4) =>
                        {
                            // The RvdAssociation form reports a RevendeurModel to
                            // OnRvdAssociationSentAsync. Only its cancel path is shared with the
                            // expert dialog.
                            __builder4.OpenComponent<Discovery.Client.Components.ConsoleSaas.ClientRvdAssociation.ClientRvdAssociation>(170);
                            __builder4.AddAttribute(171, "RvdAssociationSent", EventCallback.Factory.Create<RevendeurModel>(this, OnRvdAssociationSentAsync));
                            __builder4.AddAttribute(172, "CancelSent", EventCallback.Factory.Create<bool>(this, OnCancelExpertAssociationAsync));
                            __builder4.CloseComponent();
                        }));
                        __builder3.CloseComponent();
                    }));
                    __builder2.AddComponentReferenceCapture(173, (__value) =>
                    {
                        // Captured like the other list references. It remains set to the last
                        // own-folders list rendered, even after the address moves to another view.
                        _folderList = (Discovery.Client.Components.ConsoleSaas.FolderList.FolderList)__value;
                    });
                    __builder2.CloseComponent();
                }));
                __builder.CloseComponent();
            }
            else if (currentRelativePathUrl == string.Format(PageUrls.FolderDetails, Id))
            {
                // Own folder details fill the pattern with Id alone. No client code is part of the
                // address or passed down.
                __builder.OpenComponent<Microsoft.AspNetCore.Components.CascadingValue<string>>(174);
                __builder.AddAttribute(175, "Value", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(Id));
                __builder.AddAttribute(176, "Name", "FolderId");
                __builder.AddAttribute(177, "ChildContent", (RenderFragment)((__builder2) =>
                {
                    // Compared with the client folder details branch, this one passes no
                    // PcfCodeClient and sets neither the dissociation template nor the
                    // session-closing template.
                    __builder2.OpenComponent<FolderDetails>(178);
                    __builder2.AddAttribute(179, "IsMyCollabs", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(IsMyCollabs));
                    __builder2.AddAttribute(180, "FolderId", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(Id));
                    __builder2.AddAttribute(181, "IsClientFolder", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(false));
                    __builder2.AddAttribute(182, "SetParam", (System.Action<bool>)SetCollab);
                    __builder2.AddAttribute(183, "ManagedUserTemplate", (RenderFragment<IModalOptions>)((ManageUserContext) => (__builder3) =>
                    {
                        __builder3.OpenComponent<Discovery.Client.Components.ConsoleSaas.SaasCollaboratorAssign.SaasCollaboratorAssign>(184);
                        // The same handler as both other folder detail branches, so managing a
                        // user behaves alike on every folder details address.
                        __builder3.AddAttribute(185, "UserManaged", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<EventCallback>(EventCallback.Factory.Create(this, OnCallaboratorManagedFolderDetails)));
                        __builder3.CloseComponent();
                    }));
                    __builder2.AddComponentReferenceCapture(186, (__value) =>
                    {
                        _myFolderDetails = (FolderDetails)__value;
                    });
                    __builder2.CloseComponent();
                }));
                __builder.CloseComponent();
            }
            else if (currentRelativePathUrl == string.Format(PageUrls.FolderAttributionCollabs, Id))
            {
                __builder.OpenComponent<Microsoft.AspNetCore.Components.CascadingValue<string>>(187);
                __builder.AddAttribute(188, "Value", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(Id));
                __builder.AddAttribute(189, "Name", "FolderId");
                __builder.AddAttribute(190, "ChildContent", (RenderFragment)((__builder2) =>
                {
                    __builder2.OpenComponent<FolderCollabAssign>(191);
                    __builder2.AddAttribute(192, "FolderId", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(Id));
                    __builder2.AddAttribute(193, "IsClientFolder", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(false));
                    __builder2.AddAttribute(194, "IsOwnCollabs", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(IsMyCollabs));
                    __builder2.AddAttribute(195, "IsExpertManagement", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(false));
                    // The add-user dialog here is built the same way as in the client assignment
                    // branch: options cascaded, shared error scroller, and the form chosen by the
                    // delivery check.
                    __builder2.AddAttribute(196, "AddUserTemplate", (RenderFragment<IModalOptions>)((AddUserTemplateContext) => (__builder3) =>
                    {
                        __builder3.OpenComponent<Microsoft.AspNetCore.Components.CascadingValue<IModalOptions>>(197);
                        __builder3.AddAttribute(198, "IsFixed", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(true));
                        __builder3.AddAttribute(199, "Value", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<IModalOptions>(AddUserTemplateContext));
                        __builder3.AddAttribute(200, "ChildContent", (RenderFragment)((__builder4) =>
                        {
                            __builder4.OpenComponent<ErrorScroller>(201);
                            __builder4.AddAttribute(202, "Value", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<ErrorScrollerHandle>(_errorScrollerHandle));
                            __builder4.AddAttribute(203, "ChildContent", (RenderFragment)((__builder5) =>
                            {
                                // A second copy of the delivery check. Changing the form choice
                                // means changing all three assignment branches to keep them alike.
                                if (DeliveryHelper.CanDisplayCode(BatchSets.ProfileNextGen, Configuration, _authenticationState))
                                {
                                    __builder5.OpenComponent<CreateUserAlternative>(204);
                                    __builder5.AddAttribute(205, "UserCreated", EventCallback.Factory.Create<UserModel>(this, OnUserAssignCreated));
                                    __builder5.AddAttribute(206, "EmailAlreadyInUse", EventCallback.Factory.Create<(string Email, string CurrentProfile, string Profile)>(this, OnEmailAlreadyInUseAssign));
                                    __builder5.CloseComponent();
                                }
                                else
                                {
                                    __builder5.OpenComponent<Discovery.Client.Components.Users.CreateUser>(207);
                                    __builder5.AddAttribute(208, "UserCreated", EventCallback.Factory.Create<UserModel>(this, OnUserAssignCreated));
                                    __builder5.AddAttribute(209, "EmailAlreadyInUse", EventCallback.Factory.Create<(string Email, string CurrentProfile, string Profile)>(this, OnEmailAlreadyInUseAssign));
                                    __builder5.CloseComponent();
                                }
                            }));
                            __builder4.CloseComponent();
                        }));
                        __builder3.CloseComponent();
                    }));
                    // Every assignment branch writes the same _folderCollabAssign field. After
                    // moving between two assignment addresses, the field holds the newly created
                    // instance.
                    __builder2.AddComponentReferenceCapture(210, (__value) =>
                    {
                        _folderCollabAssign = (FolderCollabAssign)__value;
                    });
                    __builder2.CloseComponent();
                }));
                __builder.CloseComponent();
            }
            else if (currentRelativePathUrl == PageUrls.MyCollabs)
            {
                // The collaborator list has no page cascade around it. It is the only view whose
                // add-user dialog always shows CreateUserAlternative, with no delivery check.
                __builder.OpenComponent<Discovery.Client.Components.ConsoleSaas.SaasCollaborator.SaasCollaboratorList>(211);
                __builder.AddAttribute(212, "AddUserTemplate", (RenderFragment<IModalOptions>)((AddUserTemplateContext) => (__builder2) =>
                {
                    __builder2.OpenComponent<Microsoft.AspNetCore.Components.CascadingValue<IModalOptions>>(213);
                    __builder2.AddAttribute(214, "IsFixed", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(true));
                    __builder2.AddAttribute(215, "Value", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<IModalOptions>(AddUserTemplateContext));
                    __builder2.AddAttribute(216, "ChildContent", (RenderFragment)((__builder3) =>
                    {
                        __builder3.OpenComponent<ErrorScroller>(217);
                        __builder3.AddAttribute(218, "Value", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<ErrorScrollerHandle>(_errorScrollerHandle));
                        __builder3.AddAttribute(219, "ChildContent", (RenderFragment)((__builder4) =>
                        {
                            __builder4.OpenComponent<CreateUserAlternative>(220);
                            // This dialog reports to OnUserCreated and OnEmailAlreadyInUse, not to
                            // the Assign handlers used by the folder assignment views.
                            __builder4.AddAttribute(221, "UserCreated", EventCallback.Factory.Create<UserModel>(this, OnUserCreated));
                            __builder4.AddAttribute(222, "EmailAlreadyInUse", EventCallback.Factory.Create<(string Email, string CurrentProfile, string Profile)>(this, OnEmailAlreadyInUse));
                            __builder4.CloseComponent();
                        }));
                        __builder3.CloseComponent();
                    }));
                    __builder2.CloseComponent();
                }));
                __builder.AddAttribute(223, "UnsavedModalContent", (RenderFragment<IModalOptions>)((UnsaveContext) => (__builder2) =>
                {
                    __builder2.AddContent(224, Loc["PreferencesCenterUnsavedPopupText"]);
                }));
                __builder.AddAttribute(225, "ManagedUserTemplate", (RenderFragment<IModalOptions>)((ManageUserContext) => (__builder2) =>
                {
                    __builder2.OpenComponent<Discovery.Client.Components.ConsoleSaas.SaasCollaboratorAssign.SaasCollaboratorAssign>(226);
                    // Here the managed-user dialog calls OnCallaboratorManaged, the handler shared
                    // with the collaborator details view, not the folder details handler.
                    __builder2.AddAttribute(227, "UserManaged", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<EventCallback>(EventCallback.Factory.Create(this, OnCallaboratorManaged)));
                    __builder2.CloseComponent();
                }));
                // Keeps the collaborator list so OnUserCreated and OnCallaboratorManaged can
                // refresh it.
                __builder.AddComponentReferenceCapture(228, (__value) =>
                {
                    _saasCollaboratorList = (Discovery.Client.Components.ConsoleSaas.SaasCollaborator.SaasCollaboratorList)__value;
                });
                __builder.CloseComponent();
            }
            else if (currentRelativePathUrl == string.Format(PageUrls.MyCollabDetails, Email))
            {
                // The email is cascaded under the name "Email" for the detail and assignment
                // views.
                __builder.OpenComponent<Microsoft.AspNetCore.Components.CascadingValue<string>>(229);
                // The branch matched only if the address equals the pattern filled with Email, so
                // the cascaded value is the email in the address. A null Email formats as an empty
                // placeholder. The cascade is unfixed, so subscribers re-render when Email
                // changes.
                __builder.AddAttribute(230, "Value", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(Email));
                __builder.AddAttribute(231, "Name", "Email");
                __builder.AddAttribute(232, "ChildContent", (RenderFragment)((__builder2) =>
                {
                    // No reference to the details view is captured, so page handlers cannot reach
                    // it directly. It shares IsMyCollabs and SetCollab with the folder details
                    // views.
                    __builder2.OpenComponent<Discovery.Client.Components.ConsoleSaas.SaasCollaboratorDetails.SaasCollaboratorDetails>(233);
                    __builder2.AddAttribute(234, "IsMyCollabs", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(IsMyCollabs));
                    __builder2.AddAttribute(235, "SetParam", (System.Action<bool>)SetCollab);
                    __builder2.AddAttribute(236, "UnsavedModalContent", (RenderFragment<IModalOptions>)((UnsaveContext) => (__builder3) =>
                    {
                        __builder3.AddContent(237, Loc["PreferencesCenterUnsavedPopupText"]);
                    }));
                    __builder2.AddAttribute(238, "ManagedUserTemplate", (RenderFragment<IModalOptions>)((ManageUserContext) => (__builder3) =>
                    {
                        __builder3.OpenComponent<Discovery.Client.Components.ConsoleSaas.SaasCollaboratorAssign.SaasCollaboratorAssign>(239);
                        __builder3.AddAttribute(240, "UserManaged", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<EventCallback>(EventCallback.Factory.Create(this, OnCallaboratorManaged)));
                        __builder3.CloseComponent();
                    }));
                    __builder2.CloseComponent();
                }));
                __builder.CloseComponent();
            }
            else if (currentRelativePathUrl == string.Format(PageUrls.MyCollabsAttributionFolders, Email))
            {
                __builder.OpenComponent<Microsoft.AspNetCore.Components.CascadingValue<string>>(241);
                __builder.AddAttribute(242, "Value", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(Email));
                __builder.AddAttribute(243, "Name", "Email");
                __builder.AddAttribute(244, "ChildContent", (RenderFragment)((__builder2) =>
                {
                    // The collaborator's folder assignment gets only IsOwnCollabs. It has no
                    // dialog templates, no callbacks into this page and no captured reference.
                    __builder2.OpenComponent<Discovery.Client.Components.ConsoleSaas.CollabFolderAssign.CollabFolderAssign>(245);
                    __builder2.AddAttribute(246, "IsOwnCollabs", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(IsMyCollabs));
                    __builder2.CloseComponent();
                }));
                __builder.CloseComponent();
            }
            else if (currentRelativePathUrl == PageUrls.FolderExpertList)
            {
                // The expert-accessible folders list is the third view that receives the page as a
                // fixed cascade.
                __builder.OpenComponent<Microsoft.AspNetCore.Components.CascadingValue<SaasConsole>>(247);
                __builder.AddAttribute(248, "IsFixed", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(true));
                __builder.AddAttribute(249, "Value", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<SaasConsole>(this));
                __builder.AddAttribute(250, "ChildContent", (RenderFragment)((__builder2) =>
                {
                    __builder2.OpenComponent<Discovery.Client.Components.ConsoleSaas.ExpertAccessibleFolders.ExpertAccessibleFolders>(251);
                    // Only a delete dialog is wired for this list. No create or association
                    // template is passed, unlike on the own-folders list.
                    __builder2.AddAttribute(252, "DeleteFolderTemplate", (RenderFragment<IModalOptions>)((DeleteFolderTemplateContext) => (__builder3) =>
                    {
                        __builder3.OpenElement(253, "span");
                        __builder3.AddAttribute(254, "class", "modal-min-width");
                        __builder3.OpenComponent<Discovery.Client.Components.Modals.ModalContentlDeleteList>(255);
                        // The same list id prefix as both other folder delete dialogs. The dialog
                        // is built like the client-folder one, with grouping on, but uses the
                        // own-folders messages.
                        __builder3.AddAttribute(256, "Id", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(Discovery.Client.Components.Inputs.Helper.InputHelper.CreateId("folders")));
                        __builder3.AddAttribute(257, "GroupByGroupName", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(true));
                        __builder3.AddAttribute(258, "Collapsed", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(true));
                        __builder3.AddAttribute(259, "Header", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(Loc["CollapsibleListTitle"]));
                        __builder3.AddAttribute(260, "CollapsibleListItems", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Collections.Generic.List<CollapsibleListItem>>((DeleteFolderTemplateContext as ModalOptionsCollapsibleList).CollapsibleListItems));
                        __builder3.AddAttribute(261, "BtnSizeclass", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(CollapsibleBtnSize.l.ToString()));
                        __builder3.AddAttribute(262, "StringDeleteMultipleItems", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(string.Format(Loc["ModalContentDeleteFolderMessages"], (DeleteFolderTemplateContext as ModalOptionsCollapsibleList).CollapsibleListItems.Count)));
                        // Uses the same messages as the own-folders delete dialog. The single-item
                        // form needs at least one item.
                        __builder3.AddAttribute(263, "StringDeleteOneItem", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(string.Format(Loc["ModalContentDeleteFolderMessage"], (DeleteFolderTemplateContext as ModalOptionsCollapsibleList).CollapsibleListItems.Select(x => x.InactiveText).First())));
                        __builder3.CloseComponent();
                        __builder3.CloseElement();
                    }));
                    // The reference field for the expert-accessible folders keeps its name as it
                    // stands.
                    __builder2.AddComponentReferenceCapture(268, (__value) =>
                    {
                        _ClientMixteFolder = (Discovery.Client.Components.ConsoleSaas.ExpertAccessibleFolders.ExpertAccessibleFolders)__value;
                    });
                    __builder2.CloseComponent();
                }));
                __builder.CloseComponent();
            }
            else if (currentRelativePathUrl == string.Format(PageUrls.FolderExpertDetailDossier, Id))
            {
                // This pattern, like own folder details, is filled with Id alone. If both patterns
                // ever formatted to the same text, the earlier folder details branch would always
                // win, because the first exact match is taken.
                __builder.OpenComponent<Microsoft.AspNetCore.Components.CascadingValue<string>>(269);
                __builder.AddAttribute(270, "Value", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(Id));
                __builder.AddAttribute(271, "Name", "FolderId");
                __builder.AddAttribute(272, "ChildContent", (RenderFragment)((__builder2) =>
                {
                    __builder2.OpenComponent<FolderDetails>(273);
                    __builder2.AddAttribute(274, "IsMyCollabs", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(IsMyCollabs));
                    // OnFolderExpertDetailDossierPageUrl is the only parameter that sets this view
                    // apart from own folder details. The client code and the dissociation and
                    // session templates are absent here as well.
                    __builder2.AddAttribute(275, "OnFolderExpertDetailDossierPageUrl", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(true));
                    __builder2.AddAttribute(276, "FolderId", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(Id));
                    __builder2.AddAttribute(277, "IsClientFolder", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(false));
                    __builder2.AddAttribute(278, "SetParam", (System.Action<bool>)SetCollab);
                    __builder2.AddAttribute(279, "ManagedUserTemplate", (RenderFragment<IModalOptions>)((ManageUserContext) => (__builder3) =>
                    {
                        __builder3.OpenComponent<Discovery.Client.Components.ConsoleSaas.SaasCollaboratorAssign.SaasCollaboratorAssign>(280);
                        __builder3.AddAttribute(281, "UserManaged", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<EventCallback>(EventCallback.Factory.Create(this, OnCallaboratorManagedFolderDetails)));
                        __builder3.CloseComponent();
                    }));
                    __builder2.AddComponentReferenceCapture(282, (__value) =>
                    {
                        _myFolderDetails = (FolderDetails)__value;
                    });
                    __builder2.CloseComponent();
                }));
                __builder.CloseComponent();
            }
            else if (currentRelativePathUrl == string.Format(PageUrls.FolderExpertAttributionCollabs, Id))
            {
                __builder.OpenComponent<Microsoft.AspNetCore.Components.CascadingValue<string>>(283);
                __builder.AddAttribute(284, "Value", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(Id));
                __builder.AddAttribute(285, "Name", "FolderId");
                __builder.AddAttribute(286, "ChildContent", (RenderFragment)((__builder2) =>
                {
                    __builder2.OpenComponent<FolderCollabAssign>(287);
                    // The same flag marks the expert-folder assignment view. Apart from it, this
                    // view gets the same values as the own-folder assignment view.
                    __builder2.AddAttribute(288, "OnFolderExpertDetailDossierPageUrl", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(true));
                    __builder2.AddAttribute(289, "FolderId", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(Id));
                    __builder2.AddAttribute(290, "IsClientFolder", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(false));
                    __builder2.AddAttribute(291, "IsOwnCollabs", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(IsMyCollabs));
                    __builder2.AddAttribute(292, "IsExpertManagement", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(false));
                    __builder2.AddAttribute(293, "AddUserTemplate", (RenderFragment<IModalOptions>)((AddUserTemplateContext) => (__builder3) =>
                    {
                        __builder3.OpenComponent<Microsoft.AspNetCore.Components.CascadingValue<IModalOptions>>(294);
                        __builder3.AddAttribute(295, "IsFixed", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(true));
                        __builder3.AddAttribute(296, "Value", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<IModalOptions>(AddUserTemplateContext));
                        __builder3.AddAttribute(297, "ChildContent", (RenderFragment)((__builder4) =>
                        {
                            __builder4.OpenComponent<ErrorScroller>(298);
                            __builder4.AddAttribute(299, "Value", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<ErrorScrollerHandle>(_errorScrollerHandle));
                            __builder4.AddAttribute(300, "ChildContent", (RenderFragment)((__builder5) =>
                            {
                                // The third copy of the delivery check, with identical callbacks
                                // and only different sequence numbers.
                                if (DeliveryHelper.CanDisplayCode(BatchSets.ProfileNextGen, Configuration, _authenticationState))
                                {
                                    __builder5.OpenComponent<CreateUserAlternative>(301);
                                    __builder5.AddAttribute(302, "UserCreated", EventCallback.Factory.Create<UserModel>(this, OnUserAssignCreated));
                                    __builder5.AddAttribute(303, "EmailAlreadyInUse", EventCallback.Factory.Create<(string Email, string CurrentProfile, string Profile)>(this, OnEmailAlreadyInUseAssign));
                                    __builder5.CloseComponent();
                                }
                                else
                                {
                                    __builder5.OpenComponent<Discovery.Client.Components.Users.CreateUser>(304);
                                    __builder5.AddAttribute(305, "UserCreated", EventCallback.Factory.Create<UserModel>(this, OnUserAssignCreated));
                                    __builder5.AddAttribute(306, "EmailAlreadyInUse", EventCallback.Factory.Create<(string Email, string CurrentProfile, string Profile)>(this, OnEmailAlreadyInUseAssign));
                                    __builder5.CloseComponent();
                                }
                            }));
                            __builder4.CloseComponent();
                        }));
                        __builder3.CloseComponent();
                    }));
                    __builder2.AddComponentReferenceCapture(307, (__value) =>
                    {
                        _folderCollabAssign = (FolderCollabAssign)__value;
                    });
                    __builder2.CloseComponent();
                }));
                __builder.CloseComponent();
            }
        }
        else if (MediaQueries.IsMobile)
        {
            // The notice is told through For.Saas which page it stands in for. No view, cascade or
            // reference is created here, so the captured reference fields keep whatever values
            // they held.
            __builder.OpenComponent<Discovery.Client.Components.MobileDisableInformation.MobileDisableInformation>(308);
            __builder.AddAttribute(309, "ForPage", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Discovery.Client.Components.MobileDisableInformation.MobileDisableInformation.For>(Discovery.Client.Components.MobileDisableInformation.MobileDisableInformation.For.Saas));
            __builder.CloseComponent();
        }
    }
}
