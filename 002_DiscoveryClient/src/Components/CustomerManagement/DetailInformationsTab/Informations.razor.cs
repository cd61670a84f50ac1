/*
 * Shows a customer's administrative details and lets the signed-in user ask for them to be
 * changed. OnInitialized reads the current media queries and subscribes to their changes.
 * OnInitializedAsync then fetches the customer's detail informations by CustomerPcfCode.
 * BuildRenderTree draws a loader until they arrive, then on non-mobile layouts an address card, a
 * primary contact card and a call-to-action. The call-to-action runs ClientUpdateRequest, which
 * fills ContactUpdateModel from the current user through Reset and opens a modal; its confirm
 * button copies that model into the modal content, validates it and saves it. The modal and its
 * content are reached through references that are set only while they render.
 */
namespace Discovery.Client.Components.CustomerManagement.DetailInformationsTab;

using Discovery.BusinessLogic.Enumerations;
using Discovery.BusinessLogic.Extensions;
using Discovery.BusinessLogic.Models;
using Discovery.BusinessLogic.Services;
using Discovery.BusinessLogic.Services.PhoneService;
using Discovery.Client.Components.Modals;
using Discovery.Client.Extensions;
using Discovery.Client.Shared;
using Privivan.Blazor.Components.CallToAction;
using Privivan.Blazor.Components.Icon;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.Localization;
using PhoneNumbers;
using ZalnoMex.Blazor.MVVM;
using HeadTitle = Microsoft.AspNetCore.Components.Web.Extensions.Head.Title;

/// <summary>
/// Détails administratifs du client.
/// </summary>
public partial class Informations : ComponentBase, IWithBreadcrumbPage, IDisposable
{
    [Inject] private IStringLocalizer<Informations> Loc { get; set; } = default!;
    [Inject] private IMediaQueriesService MediaQueriesService { get; set; } = default!;
    [Inject] private ICustomerManagementService CustomerManagementService { get; set; } = default!;
    [Inject] private IPhoneService PhoneService { get; set; } = default!;
    [Inject] private IModalService ModalService { get; set; } = default!;
    [Inject] private IUserService UserService { get; set; } = default!;
    [Inject] public INavigationService NavigationService { get; set; } = default!;

    /// <summary>
    /// Passed to GetCustomerInformations once, during initialisation, and copied into each request
    /// by Reset. A later change of this parameter does not reload the details, because the fetch
    /// happens only in OnInitializedAsync.
    /// </summary>
    [Parameter] public string CustomerPcfCode { get; set; } = string.Empty;

    /// <summary>
    /// Replaced on each change event, so BuildRenderTree picks between the desktop and mobile
    /// output using the latest flags.
    /// </summary>
    private MediaQueries MediaQueries = default!;
    /// <summary>
    /// Null until the fetch in OnInitializedAsync returns, and IsLoading is derived from it. Every
    /// read of its members in BuildRenderTree, including through OfficePhone and MobilePhone,
    /// happens in the branch where it is non-null.
    /// </summary>
    private CustomerManagementDetailInformationsModel? _detailInformations;
    /// <summary>
    /// Assigned only by the component reference capture at the end of BuildRenderTree;
    /// ClientUpdateRequest calls Show on it.
    /// </summary>
    private Modal _clientUpdateRequestModal = default!;
    private ModalOptions _clientUpdateRequestModalOptions = default!;
    /// <summary>
    /// Assigned only when the modal renders its content fragment. Reset, validation and saving all
    /// go through it, so each of them needs that content to have rendered first.
    /// </summary>
    private ContactUpdateRequestModalContent _contactUpdateRequestModalContent = default!;
    /// <summary>
    /// Request fields collected here and pushed into the content component's own model during
    /// validation. Reset never writes RequestReason, so whatever it holds carries over from one
    /// request to the next.
    /// </summary>
    private ContactUpdateModel ContactUpdateModel { get; } = new();

    #region Properties

    /// <summary>
    /// Scope attribute of the component's isolated styles.
    /// </summary>
    private const string CssScope = "b-xxwhgbpdy5";

    /// <summary>
    /// Whether the customer informations are still loading.
    /// </summary>
    private bool IsLoading => _detailInformations == null;

    /// <summary>
    /// Css class of the loading area.
    /// </summary>
    private string LoadedClass => !IsLoading ? "loaded" : string.Empty;

    /// <summary>
    /// Formatted office phone of the primary contact.
    /// </summary>
    private string OfficePhone =>
        _detailInformations.PrimaryContactOfficePhone.BeautifyPhone( PhoneNumberFormat.INTERNATIONAL, PhoneService );

    /// <summary>
    /// Formatted mobile phone of the primary contact.
    /// </summary>
    private string MobilePhone =>
        _detailInformations.PrimaryContactMobilePhone.BeautifyPhone( PhoneNumberFormat.INTERNATIONAL, PhoneService );

    #endregion

    #region Lifecycle

    /// <inheritdoc />
    protected override void OnInitialized()
    {
        base.OnInitialized();

        // The synchronous hook runs before OnInitializedAsync, so MediaQueries is already set on
        // the first render while the customer data is still loading.
        MediaQueries = MediaQueriesService.GetMediaQueries();
        MediaQueriesService.MediaQueriesChanged += MediaQueriesService_MediaQueriesChanged;
    }

    /// <inheritdoc />
    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();

        // If the service returns null, IsLoading stays true and the loader remains on screen.
        _detailInformations = await CustomerManagementService.GetCustomerInformations( CustomerPcfCode );
        // The options carry the localized title and an empty button array; the actual buttons come
        // from the Buttons fragment in BuildRenderTree.
        _clientUpdateRequestModalOptions = new ModalOptions(
            ModalType.Default,
            Loc["ClientUpdateRequestModalTitle"].Value,
            null,
            Array.Empty<IModalButton>() )
        {
            CssClass = "modal-min-width",
        };

        // Requests a render now that IsLoading has turned false, which swaps the loader for the
        // cards.
        StateHasChanged();
    }

    /// <summary>
    /// Handles a change of the media queries.
    /// </summary>
    /// <param name="mediaQueries">The new media queries.</param>
    private void MediaQueriesService_MediaQueriesChanged( MediaQueries mediaQueries )
    {
        // The new value is stored before the hook runs, so a render triggered by
        // OnMediaQueriesChanged reads the updated flags.
        MediaQueries = mediaQueries;
        OnMediaQueriesChanged( mediaQueries );
    }

    public void Dispose()
    {
        // Detaches the handler attached in OnInitialized. Otherwise the service's event would keep
        // a reference to this component and keep calling StateHasChanged on it.
        MediaQueriesService.MediaQueriesChanged -= MediaQueriesService_MediaQueriesChanged;
    }

    /// <summary>
    /// Called when the media queries changed.
    /// </summary>
    /// <param name="mediaQueries">The new media queries.</param>
    protected virtual void OnMediaQueriesChanged( MediaQueries mediaQueries ) => StateHasChanged();

    #endregion

    #region Commands

    #region ClientUpdateRequest

    /// <summary>
    /// Envoyer une demande.
    /// </summary>
    private async Task ClientUpdateRequest()
    {
        // Refills ContactUpdateModel from the current user and resets the modal content before
        // showing it, so a reopened modal starts from the user's data.
        Reset();

        // Awaits the closing of the modal and tests the outcome as a boolean. Only a true outcome
        // leads to the success modal; the Cancel button is wired with BoolResult(false).
        var result = await _clientUpdateRequestModal.Show() as ModalBoolResult;
        if ( result )
        {
            await ModalService.ShowSuccessModal(
                Loc["ClientUpdateRequestValidatedTitle"],
                Loc["ClientUpdateRequestValidatedText"] );
        }
    }

    /// <summary>
    /// Saving the modal data to the server.
    /// </summary>
    /// <returns>The result.</returns>
    private async Task<IModalResult> SaveClientUpdateRequestAsync() =>
        await _contactUpdateRequestModalContent.SaveClientUpdateRequestAsync();

    /// <summary>
    /// Validate the form.
    /// </summary>
    /// <returns>If the form is valid.</returns>
    private async Task<bool> OnValidateClientUpdateRequestModal( IModalOptions a )
    {
        // Copies the page's request fields into the content component's model just before
        // validating, so validation sees the values Reset put there. Phone is not copied here; it
        // reaches the content through that component's Reset call instead.
        _contactUpdateRequestModalContent.Model.RequestType = ContactUpdateModel.RequestType;
        _contactUpdateRequestModalContent.Model.RequestReason = ContactUpdateModel.RequestReason;
        _contactUpdateRequestModalContent.Model.Email = ContactUpdateModel.Email;
        _contactUpdateRequestModalContent.Model.PcfCode = ContactUpdateModel.PcfCode;
        _contactUpdateRequestModalContent.Model.FirstName = ContactUpdateModel.FirstName;
        _contactUpdateRequestModalContent.Model.LastName = ContactUpdateModel.LastName;
        _contactUpdateRequestModalContent.Model.TierType = ContactUpdateModel.TierType;
        _contactUpdateRequestModalContent.Model.CustomerPcfCode = ContactUpdateModel.CustomerPcfCode;

        // This flag is what the confirm button gets back from its CloseModalFunction.
        return await _contactUpdateRequestModalContent.ValidateFormAsync();
    }

    #endregion

    #endregion

    #region Methods

    /// <summary>
    /// Reset.
    /// </summary>
    public void Reset()
    {
        // Identity fields come from the authenticated user, while TierType is read from
        // UserService itself.
        ContactUpdateModel.PcfCode = UserService.AuthentifiedUser.PcfCode;
        ContactUpdateModel.FirstName = UserService.AuthentifiedUser.FirstName;
        ContactUpdateModel.LastName = UserService.AuthentifiedUser.LastName;
        ContactUpdateModel.Email = UserService.AuthentifiedUser.Email;
        ContactUpdateModel.TierType = UserService.TierType;
        ContactUpdateModel.CustomerPcfCode = CustomerPcfCode;
        // Prefers the professional number and falls back to the cell number only when the
        // professional one is null or empty. For example, an empty professional number and a set
        // cell number give the cell number.
        ContactUpdateModel.Phone = string.IsNullOrEmpty( UserService.AuthentifiedUser.ProfessionalPhoneNumber )
            ? UserService.AuthentifiedUser.CellPhoneNumber
            : UserService.AuthentifiedUser.ProfessionalPhoneNumber;

        // Hands the chosen phone to the modal content; this needs
        // _contactUpdateRequestModalContent to have been captured already.
        _contactUpdateRequestModalContent.Reset( ContactUpdateModel.Phone );

        StateHasChanged();
    }

    #endregion

    #region IWithBreadcrumbPage

    /// <inheritdoc />
    public Task<string> Url => Task.FromResult( PageUrls.CustomerManagementDetailInformations );

    /// <inheritdoc />
    public Task<string> Title => Task.FromResult( Loc["BreadcrumbTitle"].Value );

    /// <inheritdoc />
    public IEnumerable<string> AllowedAncestorUrls
    {
        // Lazy iterator that produces these three URLs in this order each time the sequence is
        // enumerated.
        get
        {
            yield return PageUrls.CustomerManagement;
            yield return PageUrls.CustomerManagementDetailBase;
            yield return PageUrls.Home;
        }
    }

    #endregion

    #region Rendering

    /// <inheritdoc />
    protected override void BuildRenderTree( RenderTreeBuilder builder )
    {
        // The title goes into the document head and uses sequence numbers 0 and 1.
        builder.OpenComponent<HeadTitle>( 0 );
        builder.AddAttribute( 1, "Value", Loc["TitlePage"].Value );
        builder.CloseComponent();

        // Sequence numbers are fixed per call site so Blazor's diffing can match frames across
        // renders. Each OpenDiv takes three numbers (element, class, scope attribute), so OpenDiv
        // at 3 uses 3, 4 and 5 and the loader starts at 6.
        OpenDiv( builder, 3, "page-loading-area " + LoadedClass );

        // There are three cases: the loader while data is missing, the cards on non-mobile
        // layouts, and an empty area on mobile, which has no branch of its own.
        if ( IsLoading )
        {
            builder.OpenComponent<Loader>( 6 );
            builder.CloseComponent();
        }
        else if ( !MediaQueries.IsMobile )
        {
            OpenDiv( builder, 7, "sub-content" );
            OpenDiv( builder, 10, "center-cta" );
            OpenDiv( builder, 13, "card-area" );

            // Company card.
            OpenDiv( builder, 16, "card" );

            OpenDiv( builder, 19, "label" );
            builder.AddContent( 22, Loc["CompanyNameLabel"].Value );
            builder.CloseElement();

            OpenDiv( builder, 24, "address-bloc" );
            // AddIcon takes two numbers, so the next call starts at 30.
            AddIcon( builder, 27, Icons.Location );

            OpenDiv( builder, 30, "adress" );
            // AddTextDiv uses three numbers and each call advances by four, so the rows at 33, 37
            // and 41 never overlap. A null or empty address part still produces its own empty div.
            AddTextDiv( builder, 33, _detailInformations.AddressBuildingName );
            AddTextDiv( builder, 37, _detailInformations.AddressAddition );
            AddTextDiv( builder, 41, _detailInformations.Address );
            AddTextDiv( builder, 45, _detailInformations.AddressPostalCode );
            AddTextDiv( builder, 49, _detailInformations.AddressCity );
            AddTextDiv( builder, 53, _detailInformations.AddressCountry );
            // Closes the address lines, then the address block, then the company card.
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();

            // Primary contact card.
            OpenDiv( builder, 57, "card" );

            OpenDiv( builder, 60, "label" );
            builder.AddContent( 63, Loc["PrimaryContactLabel"].Value );
            builder.CloseElement();

            OpenDiv( builder, 65, "contact-name" );
            // The non-breaking spaces keep civility, first name and last name from being split
            // across lines.
            builder.AddContent( 68, _detailInformations.PrimaryContactCivility );
            builder.AddContent( 69, "\u00A0" );
            builder.AddContent( 70, _detailInformations.PrimaryContactFirstName );
            builder.AddContent( 71, "\u00A0" );
            builder.AddContent( 72, _detailInformations.PrimaryContactLastName );
            builder.CloseElement();

            OpenDiv( builder, 74, "contact-bloc" );

            OpenDiv( builder, 77, "part" );
            AddIcon( builder, 80, Icons.Phone );

            OpenDiv( builder, 83, "phone" );
            // Each phone property formats its raw number through BeautifyPhone in international
            // format on every read. The fallback text shows only when both numbers are empty; if
            // only one is present, the other still renders as an empty div.
            if ( string.IsNullOrEmpty( OfficePhone ) && string.IsNullOrEmpty( MobilePhone ) )
            {
                AddTextDiv( builder, 86, Loc["NoPhone"].Value );
            }
            else
            {
                AddTextDiv( builder, 89, OfficePhone );
                AddTextDiv( builder, 93, MobilePhone );
            }
            builder.CloseElement();

            builder.CloseElement();

            OpenDiv( builder, 97, "part" );
            AddIcon( builder, 100, Icons.Email );

            OpenDiv( builder, 103, "email" );
            builder.AddContent( 106, _detailInformations.PrimaryContactEmail );
            builder.CloseElement();

            builder.CloseElement();

            // Closes the contact block and the contact card; the next close ends the card area, so
            // the call-to-action sits directly inside center-cta.
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();

            builder.OpenComponent<CallToAction>( 108 );
            builder.AddAttribute( 109, "CtaSize", CtaSize.Large );
            builder.AddAttribute( 110, "CtaText", Loc["ClientUpdateCtaText"].Value );
            // A click runs ClientUpdateRequest, which drives the whole reset, show and confirm
            // sequence.
            builder.AddAttribute( 111, "OnClick", EventCallback.Factory.Create( this, ClientUpdateRequest ) );
            builder.CloseComponent();

            // These two close center-cta and sub-content; the close after the branch ends the
            // loading area opened for every case.
            builder.CloseElement();
            builder.CloseElement();
        }

        builder.CloseElement();

        // The modal is rendered outside the branch, so it exists while loading and on mobile too.
        // The fragment ignores its options argument and hands the loaded details to the content
        // component, whose instance is captured for Reset, validation and saving.
        RenderFragment<IModalOptions> content = _ => contentBuilder =>
        {
            contentBuilder.OpenComponent<ContactUpdateRequestModalContent>( 116 );
            contentBuilder.AddAttribute( 117, "DetailInformations", _detailInformations );
            contentBuilder.AddComponentReferenceCapture(
                118,
                component => _contactUpdateRequestModalContent = (ContactUpdateRequestModalContent)component );
            contentBuilder.CloseComponent();
        };

        RenderFragment buttons = buttonsBuilder =>
        {
            buttonsBuilder.OpenComponent<ModalSecondaryButton>( 120 );
            buttonsBuilder.AddAttribute( 121, "Text", Loc["Cancel"].Value );
            // Cancel closes with a false result, so ClientUpdateRequest shows no success modal.
            buttonsBuilder.AddAttribute( 122, "Callback", ModalButton.BoolResult( false ) );
            buttonsBuilder.CloseComponent();

            buttonsBuilder.OpenComponent<ModalLoadingButton>( 124 );
            buttonsBuilder.AddAttribute( 125, "Text", Loc["Confirm"].Value );
            buttonsBuilder.AddAttribute( 126, "LoadingText", Loc["Saving"].Value );
            // Validation is wired as CloseModalFunction and saving as Callback. The save delegate
            // ignores both of its arguments and returns the content component's result.
            buttonsBuilder.AddAttribute(
                127,
                "CloseModalFunction",
                new Func<IModalOptions, Task<bool>>( OnValidateClientUpdateRequestModal ) );
            buttonsBuilder.AddAttribute(
                128,
                "Callback",
                new ModalButtonCallback( async ( _, _ ) => await SaveClientUpdateRequestAsync() ) );
            buttonsBuilder.CloseComponent();
        };

        // The modal and its two fragments share sequence numbers 113 to 129 without any overlap.
        builder.OpenComponent<Modal>( 113 );
        builder.AddAttribute( 114, "Options", (IModalOptions)_clientUpdateRequestModalOptions );
        builder.AddAttribute( 115, "Content", content );
        builder.AddAttribute( 119, "Buttons", buttons );
        builder.AddComponentReferenceCapture( 129, component => _clientUpdateRequestModal = (Modal)component );
        builder.CloseComponent();
    }

    /// <summary>
    /// Opens a div with a css class.
    /// </summary>
    private static void OpenDiv( RenderTreeBuilder builder, int sequence, string cssClass )
    {
        // Uses sequence, sequence + 1 and sequence + 2, so callers space consecutive calls by at
        // least three.
        builder.OpenElement( sequence, "div" );
        builder.AddAttribute( sequence + 1, "class", cssClass );
        // The scope attribute is added without a value. Elements built in code carry it so that
        // the component's isolated CSS rules, which select on that attribute, also apply to them.
        builder.AddAttribute( sequence + 2, CssScope );
    }

    /// <summary>
    /// Adds a div holding a text.
    /// </summary>
    private static void AddTextDiv( RenderTreeBuilder builder, int sequence, string text )
    {
        // Takes sequence to sequence + 2, and callers step by four between rows.
        builder.OpenElement( sequence, "div" );
        builder.AddAttribute( sequence + 1, CssScope );
        builder.AddContent( sequence + 2, text );
        builder.CloseElement();
    }

    /// <summary>
    /// Adds an icon.
    /// </summary>
    private static void AddIcon( RenderTreeBuilder builder, int sequence, Icons icon )
    {
        // Takes sequence and sequence + 1, and callers leave a gap of three before the next
        // element.
        builder.OpenComponent<IconComponent>( sequence );
        builder.AddAttribute( sequence + 1, "Icon", icon );
        builder.CloseComponent();
    }

    #endregion

    #region Constructors

    /// <summary>
    /// RequestType is set only here. Reset never overwrites it, so every request from this page
    /// keeps the ContactUpdate type.
    /// </summary>
    public Informations() =>
        ContactUpdateModel = new ContactUpdateModel
        {
            RequestType = CustomerManagementClientUpdate.ContactUpdate.ToString(),
        };

    #endregion
}
