/*
 * Renders the expert console page: a navigation header and then, depending on Page, either the
 * clients list or a plain heading for files or employees. For the clients view the page cascades
 * itself to the list and gives it an add-client modal template that wraps the association form in
 * an ErrorScroller. The form's sent and cancel events come back to this page, which forwards them
 * to the list instance captured during rendering. OnInitialized redirects tiers other than Expert
 * away from the clients view and resets the shared ViewBag header values, and OnInitializedAsync
 * then sets up the header links through IWithHeaderPage.
 */
using Discovery.BusinessLogic;
using Discovery.BusinessLogic.Services;
using Discovery.Client.Services;
using Discovery.Client.Components.Inputs;
using Discovery.Client.Components.Inputs.Validations;
using Discovery.Client.Components.Headers;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using Microsoft.JSInterop;
using Discovery.BusinessLogic.Models;

namespace Discovery.Client.Pages;

public class ClientsListPage : ComponentBase, IWithHeaderPage
{
    /// <summary>
    /// Created in OnInitialized with the JS runtime and handed to the ErrorScroller inside the
    /// add-client modal.
    /// </summary>
    ErrorScrollerHandle _errorScrollerHandle = null!;
    /// <summary>
    /// Assigned by the component reference capture while the clients view renders, so it stays null
    /// until then; the two association handlers below depend on that render having happened.
    /// </summary>
    Discovery.Client.Components.ConsoleSaas.ClientsList.ClientsList _clientsList = null!;
    [Inject]
    public NavigationManager NavigationManager { get; set; } = null!;

    [Inject] private IStringLocalizer<ClientsListPage> Loc { get; set; } = null!;
    [Inject] private ITierService TierService { get; set; } = null!;
    [Inject] private IJSRuntime JSRuntime { get; set; } = null!;
    [Inject] public IHeaderNavigationLinkService HeaderNavigationLinkService { get; set; } = null!;

    [Parameter] public string? Page { get; set; }
    [Parameter] public string? Section { get; set; }
    [Parameter] public string? PcfCodeClient { get; set; }

    protected override void OnInitialized()
    {
        // if current tier not Expert, redirect to UserFiles page
        if (!TierService.Tier.IsExpert && Page == "clients")
        {
            // NavigateTo does not end the method, so the ViewBag and error scroller setup below
            // still runs after the redirect is requested.
            NavigationManager.NavigateTo(PageUrls.UserFiles);
        }

        base.OnInitialized();

        // Clearing first removes header values set by the previous page; Refresh is called only
        // after every value for this page is set.
        ViewBag.Clear();

        ViewBag.Set("HeaderClass", "img");
        ViewBag.Set("TitleClass", "title-light");
        ViewBag.Set("ImageUrl", "/images/header-saas-console-png.jpg");
        ViewBag.Set("Title", Loc["PageTitle"].ToString()!);
        ViewBag.Refresh();
        
        _errorScrollerHandle = new ErrorScrollerHandle(JSRuntime);
    }

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
        await ((IWithHeaderPage)this).SetupNavigationLinks();
    }
    
    public async Task OnClientAssociationSent(ClientModel client)
    {
        await _clientsList.AssociateClientRequestSent(client);
    }
    public async Task OnCancelClientAssociation()
    {
        await _clientsList.CancelAssociateClientRequest();
    }


    //Header navigation links
    public List<HeaderNavigationLink> NavigationLinks { get; set; } = null!;

    public string PageName => "ExpertClientsList";

    public Dictionary<string, object[]>? GetHeaderUrlArguments()
    {
        var dic = new Dictionary<string, object[]>();
        // All three header link keys get the client code as their only URL argument; the
        // null-forgiving operator does not check it, so a null PcfCodeClient is stored as is.
        dic["ExpertClientFiles"] = new object[] { PcfCodeClient! };
        dic["MyFiles"] = new object[] { PcfCodeClient! };
        dic["MyCollabs"] = new object[] { PcfCodeClient! };

        return dic;
    }

    public Dictionary<string, Dictionary<string, object>>? GetHeaderAttributes()
    {
        return null;
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageNavHeader>(0);
        builder.AddAttribute(1, "Links", (IEnumerable<HeaderNavigationLink>)NavigationLinks);
        builder.CloseComponent();

        if (Page == "clients")
        {
            // IsFixed is true because the cascaded value is this page instance, which does not
            // change, so descendants need not track updates.
            builder.OpenComponent<CascadingValue<ClientsListPage>>(2);
            builder.AddAttribute(3, "IsFixed", true);
            builder.AddAttribute(4, "Value", this);
            builder.AddAttribute(5, "ChildContent", (RenderFragment)(clientsBuilder =>
            {
                clientsBuilder.OpenComponent<Discovery.Client.Components.ConsoleSaas.ClientsList.ClientsList>(6);
                // The list supplies the modal options when it renders this template; they are
                // cascaded so components nested in the form can reach them.
                clientsBuilder.AddAttribute(7, "AddClientTemplate", (RenderFragment<IModalOptions>)(modalOptions => modalBuilder =>
                {
                    modalBuilder.OpenComponent<CascadingValue<IModalOptions>>(8);
                    modalBuilder.AddAttribute(9, "IsFixed", true);
                    modalBuilder.AddAttribute(10, "Value", modalOptions);
                    modalBuilder.AddAttribute(11, "ChildContent", (RenderFragment)(scrollerBuilder =>
                    {
                        scrollerBuilder.OpenComponent<ErrorScroller>(12);
                        scrollerBuilder.AddAttribute(13, "Value", _errorScrollerHandle);
                        scrollerBuilder.AddAttribute(14, "ChildContent", (RenderFragment)(associationBuilder =>
                        {
                            associationBuilder.OpenComponent<Discovery.Client.Components.ConsoleSaas.ExpertClientAssociation.ExpertClientAssociation>(15);
                            associationBuilder.AddAttribute(16, "ClientAssociationSent", EventCallback.Factory.Create<ClientModel>(this, OnClientAssociationSent));
                            // The handler takes no parameter, so the bool value raised by
                            // CancelSent is ignored.
                            associationBuilder.AddAttribute(17, "CancelSent", EventCallback.Factory.Create<bool>(this, OnCancelClientAssociation));
                            associationBuilder.CloseComponent();
                        }));
                        scrollerBuilder.CloseComponent();
                    }));
                    modalBuilder.CloseComponent();
                }));
                clientsBuilder.AddAttribute(18, "UnsavedModalContent", (RenderFragment<IModalOptions>)(modalOptions => contentBuilder =>
                {
                    contentBuilder.AddContent(19, (string)Loc["PreferencesCenterUnsavedPopupText"]);
                }));
                clientsBuilder.AddComponentReferenceCapture(20, value =>
                {
                    // Keeps the rendered list so OnClientAssociationSent and
                    // OnCancelClientAssociation can call into it.
                    _clientsList = (Discovery.Client.Components.ConsoleSaas.ClientsList.ClientsList)value;
                });
                clientsBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }
        else if (Page == "files")
        {
            // The files and employees views are fixed headings; any other Page value renders only
            // the navigation header.
            builder.AddMarkupContent(21, "<h1>Fichiers entreprise</h1>");
        }
        else if (Page == "employees")
        {
            builder.AddMarkupContent(22, "<h1>Collaborateurs</h1>");
        }
    }
}
