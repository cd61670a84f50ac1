/*
 * Builds the bodies of the page's modals as render fragments, each taking the modal's options
 * object and writing its content straight into a RenderTreeBuilder. Most templates wrap their
 * content in a fixed CascadingValue of those options so nested components can read them. Delete
 * and dissociate templates cast the options to ModalOptionsCollapsibleList and pass its items,
 * with localized single and multiple messages, to a delete-list component. User templates host a
 * CreateUser or CreateUserAlternative form inside an ErrorScroller bound to the shared
 * _errorScrollerHandle and route the form's callbacks to page handlers. Message templates
 * HTML-encode option values through HtmlText before placing them in a localized string that is
 * rendered as raw markup.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Microsoft.AspNetCore.Components.Web;
using Privivan.Blazor.Components.DataGrid.Models;
using System.Linq;
using Discovery.BusinessLogic.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using Discovery.Client.Components.Apps;
using Discovery.Client.Components.Inputs.Helper;
using Discovery.Client.Components.Invoices;
using Discovery.Client.Components.Modals;
using Discovery.Client.Components.Users;
using Discovery.BusinessLogic.Models;
using SubscriptionsDtos;
using Discovery.Client.Components.Inputs.Validations;
using Discovery.BusinessLogic.Enumerations;
using Discovery.Client.Helpers;
using Privivan.Blazor.Components.DataGrid;
using Discovery.Client.Services;
using Discovery.BusinessLogic.Helper;
using Discovery.BusinessLogic.Users.Actions;
using HTTPService.Api.Saas;
using Fluxor;
using Discovery.Client.Store.SubscriptionState;
using Microsoft.Extensions.Configuration;
using Discovery.Dto.Folder;
using System.Security.Claims;
using System.Net;
using Privivan.Authentification.Dtos;

namespace Discovery.Client.Pages
{
    /// <summary>
    /// the saas console page
    /// </summary>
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
        #region Modal templates

        /// <summary>
        /// Renders the folder-deletion confirmation. The options must be a
        /// ModalOptionsCollapsibleList holding at least one item. Any other type makes the `as`
        /// cast yield null, so reading CollapsibleListItems throws NullReferenceException, and an
        /// empty list makes First() throw InvalidOperationException. Both messages are built up
        /// front. With three items, the multiple-item message receives 3 and the single-item
        /// message receives the first item's Value.
        /// </summary>
        private RenderFragment<IModalOptions> DeleteFolderElement => DeleteFolderTemplateContext => __builder3 =>
        {
            // Sequence numbers must stay constant for each call site so Blazor's diff can match
            // frames across renders. They only need to rise in source order within a fragment, so
            // separate templates may reuse ranges. IsFixed true tells Blazor the cascaded value
            // will not change, so descendants do not subscribe to updates.
            __builder3.OpenComponent<CascadingValue<IModalOptions>>(39);
            __builder3.AddAttribute(40, "IsFixed", true);
            __builder3.AddAttribute(41, "Value", DeleteFolderTemplateContext);
            __builder3.AddAttribute(42, "ChildContent", (RenderFragment)(__builder4 =>
            {
                // Evaluated inside ChildContent, so the cast and the item lookups run each time
                // this child content renders, not when the fragment is created.
                var collapsibleList = DeleteFolderTemplateContext as ModalOptionsCollapsibleList;
                __builder4.OpenElement(43, "span");
                __builder4.AddAttribute(44, "class", "modal-min-width");
                __builder4.OpenComponent<ModalContentlDeleteList>(45);
                __builder4.AddAttribute(46, "Id", InputHelper.CreateId("foldersDelete", null));
                __builder4.AddAttribute(47, "GroupByGroupName", true);
                __builder4.AddAttribute(48, "Collapsed", true);
                __builder4.AddAttribute(49, "Header", (string)Loc["CollapsibleListTitle"]);
                __builder4.AddAttribute(50, "CollapsibleListItems", collapsibleList.CollapsibleListItems);
                // The component receives the enum member name as text, here "Medium".
                // DeleteFolderSmallElement passes "Small" instead.
                __builder4.AddAttribute(51, "BtnSizeclass", CollapsibleBtnSize.Medium.ToString());
                __builder4.AddAttribute(52, "StringDeleteMultipleItems", String.Format(Loc["ModalContentDeleteFoldersMessage"], collapsibleList.CollapsibleListItems.Count));
                __builder4.AddAttribute(53, "StringDeleteOneItem", String.Format(Loc["ModalContentDeleteFolderMessage"], collapsibleList.CollapsibleListItems.First().Value));
                __builder4.CloseComponent();
                __builder4.CloseElement();
            }));
            __builder3.CloseComponent();
        };

        /// <summary>
        /// Picks the user-creation form at render time. If DeliveryHelper.CanDisplayCode accepts
        /// the CreateUserAlternative batch set for the current configuration and authentication
        /// state, the alternative form is shown; otherwise the classic CreateUser is. Both forms
        /// report to the assign handlers. The body matches AddUserAssignElement apart from sequence
        /// numbers.
        /// </summary>
        private RenderFragment<IModalOptions> AddUserElement => AddUserTemplateContext => __builder3 =>
        {
            __builder3.OpenComponent<CascadingValue<IModalOptions>>(197);
            __builder3.AddAttribute(198, "IsFixed", true);
            __builder3.AddAttribute(199, "Value", AddUserTemplateContext);
            __builder3.AddAttribute(200, "ChildContent", (RenderFragment)(__builder4 =>
            {
                __builder4.OpenComponent<ErrorScroller>(201);
                // The same _errorScrollerHandle value is given to all three user-form templates,
                // so whichever modal is open drives that single handle.
                __builder4.AddAttribute(202, "Value", _errorScrollerHandle);
                __builder4.AddAttribute(203, "ChildContent", (RenderFragment)(__builder5 =>
                {
                    // Re-evaluated on every render, so a change in configuration or authentication
                    // state can swap the form while the modal stays open.
                    if (DeliveryHelper.CanDisplayCode(BatchSets.CreateUserAlternative, Configuration, _authenticationState))
                    {
                        __builder5.OpenComponent<CreateUserAlternative>(204);
                        __builder5.AddAttribute(205, "UserCreated", EventCallback.Factory.Create<UserModel>(this, OnUserAssignCreated));
                        // The email-in-use callback carries a tuple of three strings from the form
                        // to OnEmailAlreadyInUseAssign.
                        __builder5.AddAttribute(206, "EmailAlreadyInUse", EventCallback.Factory.Create<(string, string, string)>(this, OnEmailAlreadyInUseAssign));
                        __builder5.CloseComponent();
                    }
                    else
                    {
                        __builder5.OpenComponent<CreateUser>(207);
                        __builder5.AddAttribute(208, "UserCreated", EventCallback.Factory.Create<UserModel>(this, OnUserAssignCreated));
                        __builder5.AddAttribute(209, "EmailAlreadyInUse", EventCallback.Factory.Create<(string, string, string)>(this, OnEmailAlreadyInUseAssign));
                        __builder5.CloseComponent();
                    }
                }));
                __builder4.CloseComponent();
            }));
            __builder3.CloseComponent();
        };

        /// <summary>
        /// Always shows CreateUserAlternative, without the feature check. Its callbacks go to
        /// OnUserCreated and OnEmailAlreadyInUse rather than to the assign handlers used by the
        /// other user templates.
        /// </summary>
        private RenderFragment<IModalOptions> AddUserElementResendMail => AddUserTemplateContext => __builder2 =>
        {
            __builder2.OpenComponent<CascadingValue<IModalOptions>>(213);
            __builder2.AddAttribute(214, "IsFixed", true);
            __builder2.AddAttribute(215, "Value", AddUserTemplateContext);
            __builder2.AddAttribute(216, "ChildContent", (RenderFragment)(__builder3 =>
            {
                __builder3.OpenComponent<ErrorScroller>(217);
                __builder3.AddAttribute(218, "Value", _errorScrollerHandle);
                __builder3.AddAttribute(219, "ChildContent", (RenderFragment)(__builder4 =>
                {
                    __builder4.OpenComponent<CreateUserAlternative>(220);
                    __builder4.AddAttribute(221, "UserCreated", EventCallback.Factory.Create<UserModel>(this, OnUserCreated));
                    __builder4.AddAttribute(222, "EmailAlreadyInUse", EventCallback.Factory.Create<(string, string, string)>(this, OnEmailAlreadyInUse));
                    __builder4.CloseComponent();
                }));
                __builder3.CloseComponent();
            }));
            __builder2.CloseComponent();
        };

        /// <summary>
        /// Same content as DeleteFolderElement, with the same preconditions on the options type and
        /// a non-empty item list. The only differences are the Small button size and its own
        /// sequence numbers.
        /// </summary>
        private RenderFragment<IModalOptions> DeleteFolderSmallElement => DeleteFolderTemplateContext => __builder3 =>
        {
            __builder3.OpenComponent<CascadingValue<IModalOptions>>(253);
            __builder3.AddAttribute(254, "IsFixed", true);
            __builder3.AddAttribute(255, "Value", DeleteFolderTemplateContext);
            __builder3.AddAttribute(256, "ChildContent", (RenderFragment)(__builder4 =>
            {
                var collapsibleList = DeleteFolderTemplateContext as ModalOptionsCollapsibleList;
                __builder4.OpenElement(257, "span");
                __builder4.AddAttribute(258, "class", "modal-min-width");
                __builder4.OpenComponent<ModalContentlDeleteList>(259);
                __builder4.AddAttribute(260, "Id", InputHelper.CreateId("foldersDelete", null));
                __builder4.AddAttribute(261, "GroupByGroupName", true);
                __builder4.AddAttribute(262, "Collapsed", true);
                __builder4.AddAttribute(263, "Header", (string)Loc["CollapsibleListTitle"]);
                __builder4.AddAttribute(264, "CollapsibleListItems", collapsibleList.CollapsibleListItems);
                __builder4.AddAttribute(265, "BtnSizeclass", CollapsibleBtnSize.Small.ToString());
                __builder4.AddAttribute(266, "StringDeleteMultipleItems", String.Format(Loc["ModalContentDeleteFoldersMessage"], collapsibleList.CollapsibleListItems.Count));
                __builder4.AddAttribute(267, "StringDeleteOneItem", String.Format(Loc["ModalContentDeleteFolderMessage"], collapsibleList.CollapsibleListItems.First().Value));
                __builder4.CloseComponent();
                __builder4.CloseElement();
            }));
            __builder3.CloseComponent();
        };

        /// <summary>
        /// Same branching and assign handlers as AddUserElement. It is kept as a separate fragment
        /// with its own sequence numbers.
        /// </summary>
        private RenderFragment<IModalOptions> AddUserAssignElement => AddUserTemplateContext => __builder3 =>
        {
            __builder3.OpenComponent<CascadingValue<IModalOptions>>(294);
            __builder3.AddAttribute(295, "IsFixed", true);
            __builder3.AddAttribute(296, "Value", AddUserTemplateContext);
            __builder3.AddAttribute(297, "ChildContent", (RenderFragment)(__builder4 =>
            {
                __builder4.OpenComponent<ErrorScroller>(298);
                __builder4.AddAttribute(299, "Value", _errorScrollerHandle);
                __builder4.AddAttribute(300, "ChildContent", (RenderFragment)(__builder5 =>
                {
                    if (DeliveryHelper.CanDisplayCode(BatchSets.CreateUserAlternative, Configuration, _authenticationState))
                    {
                        __builder5.OpenComponent<CreateUserAlternative>(301);
                        __builder5.AddAttribute(302, "UserCreated", EventCallback.Factory.Create<UserModel>(this, OnUserAssignCreated));
                        __builder5.AddAttribute(303, "EmailAlreadyInUse", EventCallback.Factory.Create<(string, string, string)>(this, OnEmailAlreadyInUseAssign));
                        __builder5.CloseComponent();
                    }
                    else
                    {
                        __builder5.OpenComponent<CreateUser>(304);
                        __builder5.AddAttribute(305, "UserCreated", EventCallback.Factory.Create<UserModel>(this, OnUserAssignCreated));
                        __builder5.AddAttribute(306, "EmailAlreadyInUse", EventCallback.Factory.Create<(string, string, string)>(this, OnEmailAlreadyInUseAssign));
                        __builder5.CloseComponent();
                    }
                }));
                __builder4.CloseComponent();
            }));
            __builder3.CloseComponent();
        };

        /// <summary>
        /// Unlike the other templates, this one does not wrap its content in a CascadingValue, so
        /// nested components get no IModalOptions cascaded from here. It needs a
        /// ModalOptionsCollapsibleList with at least one item, as the delete templates do.
        /// </summary>
        private RenderFragment<IModalOptions> DissociateFolderElement => DissociateFolderTemplateContext => __builder3 =>
        {
            var collapsibleList = DissociateFolderTemplateContext as ModalOptionsCollapsibleList;
            __builder3.OpenElement(55, "span");
            __builder3.AddAttribute(56, "class", "modal-min-width");
            __builder3.OpenComponent<ModalContentlDeleteList>(57);
            __builder3.AddAttribute(58, "Id", InputHelper.CreateId("foldersAssociate", null));
            __builder3.AddAttribute(59, "GroupByGroupName", true);
            __builder3.AddAttribute(60, "Collapsed", true);
            __builder3.AddAttribute(61, "Header", (string)Loc["CollapsibleListTitle"]);
            __builder3.AddAttribute(62, "CollapsibleListItems", collapsibleList.CollapsibleListItems);
            __builder3.AddAttribute(63, "BtnSizeclass", CollapsibleBtnSize.Medium.ToString());
            __builder3.AddAttribute(64, "StringDeleteMultipleItems", String.Format(Loc["ModalContentDissociateFoldersMessage"], collapsibleList.CollapsibleListItems.Count));
            // The single-item message takes three arguments: the first item's Value, its
            // GroupName, and the options' "ClientRs" entry. The explicit string cast throws
            // InvalidCastException if that entry is a non-string object; a null result stays null
            // and formats as empty text.
            __builder3.AddAttribute(65, "StringDeleteOneItem", String.Format(Loc["ModalContentDissociateFolderMessage"], collapsibleList.CollapsibleListItems.First().Value, collapsibleList.CollapsibleListItems.First().GroupName, (string)collapsibleList.GetDictionnaryValue("ClientRs", "string")));
            __builder3.CloseComponent();
            __builder3.CloseElement();
        };

        /// <summary>
        /// Expects plain ModalOptions; any other type leaves modalOptions null and throws when
        /// Properties is read. A missing "userFullName" or "folderLabel" key returns null from
        /// GetValueOrDefault, which HtmlText turns into an empty string, so the message still
        /// renders with a blank.
        /// </summary>
        private RenderFragment<IModalOptions> DissociateCollabElement => DissociateCollabTemplateContext => __builder3 =>
        {
            __builder3.OpenComponent<CascadingValue<IModalOptions>>(78);
            __builder3.AddAttribute(79, "IsFixed", true);
            __builder3.AddAttribute(80, "Value", DissociateCollabTemplateContext);
            __builder3.AddAttribute(81, "ChildContent", (RenderFragment)(__builder4 =>
            {
                var modalOptions = DissociateCollabTemplateContext as ModalOptions;
                __builder4.OpenElement(82, "span");
                __builder4.AddAttribute(83, "class", "modal-min-width");
                // MarkupString inserts the formatted text as raw HTML, so markup in the localized
                // template renders. Only the two inserted values are encoded, so a folder label
                // "A&B" appears as "A&amp;B" in the source and displays as A&B.
                __builder4.AddContent(84, new MarkupString(String.Format(Loc["ModalContentDissociateCollabMessage"], HtmlText(modalOptions.Properties.GetValueOrDefault("userFullName")), HtmlText(modalOptions.Properties.GetValueOrDefault("folderLabel")))));
                __builder4.CloseElement();
            }));
            __builder3.CloseComponent();
        };

        /// <summary>
        /// Follows the same pattern as DissociateCollabElement, with one encoded argument taken
        /// from the "email" property. A missing key gives an empty placeholder rather than an
        /// exception.
        /// </summary>
        private RenderFragment<IModalOptions> KillCollabSessionElement => KillCollabSession => __builder3 =>
        {
            __builder3.OpenComponent<CascadingValue<IModalOptions>>(86);
            __builder3.AddAttribute(87, "IsFixed", true);
            __builder3.AddAttribute(88, "Value", KillCollabSession);
            __builder3.AddAttribute(89, "ChildContent", (RenderFragment)(__builder4 =>
            {
                var modalOptions = KillCollabSession as ModalOptions;
                __builder4.OpenElement(90, "span");
                __builder4.AddAttribute(91, "class", "modal-min-width");
                // The email is encoded before formatting because the result bypasses Blazor's
                // automatic text encoding through MarkupString.
                __builder4.AddContent(92, new MarkupString(String.Format(Loc["ModalContentKillCitrixSessionMessage"], HtmlText(modalOptions.Properties.GetValueOrDefault("email")))));
                __builder4.CloseElement();
            }));
            __builder3.CloseComponent();
        };

        /// <summary>
        /// Converts any value to text with Convert.ToString, which returns an empty string for null
        /// and uses current-culture formatting for numbers and dates. It then encodes
        /// HTML-significant characters, so "&lt;b&gt;" becomes "&amp;lt;b&amp;gt;" and shows as
        /// literal text inside the surrounding markup.
        /// </summary>
        private static string HtmlText(object value)
        {
            return WebUtility.HtmlEncode(Convert.ToString(value));
        }

        #endregion
    }
}
