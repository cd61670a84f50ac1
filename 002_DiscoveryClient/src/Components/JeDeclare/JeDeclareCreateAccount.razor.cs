/*
 * Drives an account-creation form for a signed-in user: it prefills contact and principal-address
 * fields from the user and address services, offers autocomplete sources for country, zip code,
 * city and street, and submits the model through the JeDeclare service. Address suggestions come
 * from one shared search path that only runs for French countries and can pin the first matching
 * municipality onto the model for later searches. Submission first validates the form, then shows
 * the busy state on the save button and maps failure status codes to localized error modals. While
 * the form has edits, leaving the page asks for confirmation, and disposal removes that navigation
 * hook.
 */
using Discovery.Client.Components.Inputs;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using BusinessLogic = Discovery.BusinessLogic;
using BusinessService = Discovery.BusinessLogic.Services;
using BusinessModel = Discovery.BusinessLogic.Models;
using BusinessEnum = Discovery.BusinessLogic.Enumerations;
using Discovery.BusinessLogic.Services;
using Discovery.BusinessLogic.Extensions;
using Discovery.Client.Components.Inputs.Validations;
using Privivan.Blazor.Components.DataGrid;
using Discovery.Client.Extensions;
using Microsoft.Extensions.Localization;
using Discovery.BusinessLogic.Models;
using Discovery.Client.Components.Buttons;
using Discovery.Client.Components.Modals;
using Discovery.BusinessLogic.Enumerations;
using Discovery.Dto.Address;
using Discovery.Client.Components.Inputs.Helper;
using System.Net;

namespace Discovery.Client.Components.JeDeclare
{
    public partial class JeDeclareCreateAccount : ComponentBase, IDisposable
    {
        [Inject] private IStringLocalizer<JeDeclareCreateAccount> Loc { get; set; } = default!;

        [Parameter] public Discovery.Client.Pages.JeDeclare Parent { get; set; } = default!;

        private const string Alpha = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ";
        private const string Numeric = "0123456789";
        private const string AplhaNumeric = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";
        private const int SearchMillisSpan = 150;
        /// <summary>
        /// Country code used for the address when the user has no principal address on record.
        /// </summary>
        private const string MetropolitanFranceCode = "FX";

        [Inject] private INavigationService NavigationService { get; set; }
        [Inject] private IModalService ModalService { get; set; }
        [Inject] private ICountryService CountryService { get; set; }
        [Inject] private IAddressService AddressService { get; set; }
        [Inject] private IRedirectUriService RedirectUriService { get; set; }
        [Inject] private IJeDeclareService JeDeclareService { get; set; }
        [Inject] private IUserService UserService { get; set; }

        [CascadingParameter] private ErrorScrollerHandle ErrorScrollerHandle { get; set; }

        /// <summary>
        /// Single model instance bound to the form for the component's lifetime; its RefreshForm
        /// callback is wired to RefreshAddress during initialization.
        /// </summary>
        private readonly JeDeclareCreateAccountModel _model = new JeDeclareCreateAccountModel();
        private EditForm _editForm;
        private IEnumerable<PaysModel> _countries; 
        private IReadOnlyDictionary<string, string> _countriesAsDataSource; 
        private LoadingButton _saveButton;

        private RenderFragment<IModalOptions> UnsavedModalContent { get; set; }
        private IModalOptions UnsavedModalOptions { get; set; }
        
        private bool _disposedValue;

        /// <summary>
        /// Runs before OnInitializedAsync. It resets the shared view bag, applies this page's title
        /// and styling, builds the unsaved-changes modal, and hooks navigation away from the
        /// JeDeclare page so edits can block it.
        /// </summary>
        protected override void OnInitialized()
        {
            BusinessLogic.ViewBag.Clear();
            BusinessLogic.ViewBag.Set("TitleClass", "title-dark");
            BusinessLogic.ViewBag.Set("ContentAdditionalClass", "without-bg");
            BusinessLogic.ViewBag.Set("Title", Loc["ActivateTitle"].ToString());
            BusinessLogic.ViewBag.Refresh();

            // Lets the model ask the form to revalidate address fields after it changes them
            // itself.
            _model.RefreshForm = RefreshAddress;

            SetupModalComponents();

            NavigationService.RegisterToLocationChanging(PageUrls.JeDeclare, NavigationService_LocationChangingAsync);
        }

        protected override async Task OnInitializedAsync()
        {
            _model.CompanyName = UserService.Tier.RaisonSociale;
            _model.FirstName = UserService.AuthentifiedUser.FirstName;
            _model.LastName = UserService.AuthentifiedUser.LastName;
            _model.ContactEmail = UserService.AuthentifiedUser.Email;
            // The cell phone wins; the professional number is used only when the cell phone is
            // null or empty.
            _model.Phone = string.IsNullOrEmpty(UserService.AuthentifiedUser.CellPhoneNumber) ?
                            UserService.AuthentifiedUser.ProfessionalPhoneNumber : UserService.AuthentifiedUser.CellPhoneNumber;

            _countries = await CountryService.Get();
            
            // ToDictionary throws if two countries share a PayCode, so the country list must have
            // unique codes.
            _countriesAsDataSource = _countries.ToDictionary(k => k.PayCode, v => v.PayNom);

            var addresses = await AddressService.GetAddresses(UserService.PcfCode);

            // Only the first address whose type string matches the principal address type is used
            // to prefill the form.
            var address = addresses.FirstOrDefault(f => f.AdrType == BusinessService.AddressService.AddressTypeToString(BusinessEnum.AddressTypes.PrincipalAddress));

            string countryCode = MetropolitanFranceCode;
            if (address != null)
            {
                countryCode = address.PayCode;
                _model.AddressCity = address.AdrVille;
                _model.AddressZipCode = address.AdrCp;
                _model.AddressStreet = address.AdrRue;
                _model.AddressComplementary = address.AdrComp;
            }

            // The country is set only when the code exists in the loaded list, so an unknown code
            // leaves both country fields unset even though street and city were filled.
            if (_countriesAsDataSource.TryGetValue(countryCode, out string countryName))
            {
                _model.AddressCountryCode = countryCode;
                _model.AddressCountry = countryName;
            }
        }

        /// <summary>
        /// The form and save button references are only assigned once the component has rendered,
        /// so error-scroll registration and the click subscription wait for the first render and
        /// happen once.
        /// </summary>
        protected override void OnAfterRender(bool firstRender)
        {
            if (firstRender)
            {
                ErrorScrollerHandle.Register(_editForm.EditContext, elementReference: null);
                _saveButton.Clicked += CreateAccount;
            }
        }

        /// <summary>
        /// Notifying field changes makes the edit context rerun validation for city and zip code,
        /// and for street when withStreet is true, then rerenders so the messages show.
        /// </summary>
        private void RefreshAddress(bool withStreet)
        {              
                _editForm.EditContext.NotifyFieldChanged(FieldIdentifier.Create(() => _model.AddressCity));

                _editForm.EditContext.NotifyFieldChanged(FieldIdentifier.Create(() => _model.AddressZipCode));

                if (withStreet)
                {
                    _editForm.EditContext.NotifyFieldChanged(FieldIdentifier.Create(() => _model.AddressStreet));
                }

                StateHasChanged();
        }

        /// <summary>
        /// Invalid input stops before any service call and moves focus to the first field in error.
        /// </summary>
        private async Task CreateAccount(LoadingButton button)
        {
            if (!_editForm.EditContext.Validate())
            {
                await ErrorScrollerHandle.FocusInErrorInput();
                return;
            }

            // The busy state brackets only the service call; on success the parent page reloads
            // instead of this form handling the result.
            _saveButton.OnStartLoading();
            (int statusCode, string statusContent) = await JeDeclareService.CreateAccountAsync(_model);
            _saveButton.OnEndLoading();

            if (statusCode.IsSuccess())
            {
                await Parent.Reload();
                return;
            }

            // Only 400, 401, 409 and 412 produce a modal; any other failure code ends without a
            // message.
            switch (statusCode)
            {
                case 400:
                    await ModalService.ShowErrorModal(Loc["ErrorModalTitle"], FormatErrorMessage(statusContent));
                    break;
                case 401:
                    await ModalService.ShowErrorModal(Loc["ErrorModalTitle"], Loc["ErrorModalMessage401"]);
                    break;
                case 409:
                    await ModalService.ShowErrorModal(Loc["ErrorModalTitle"], Loc["ErrorModalMessage409"]);
                    break;
                case 412:
                    await ModalService.ShowErrorModal(Loc["ErrorModalTitle"], Loc["ErrorModalMessage412"]);
                    break;
            }
        }

        /// <summary>
        /// Builds the 400 message from the response body, falling back to the 412 text when the
        /// body is null or empty.
        /// </summary>
        private string FormatErrorMessage(string errorMessage)
        {
            if (string.IsNullOrEmpty(errorMessage))
            {
                return Loc["ErrorModalMessage412"];
            }

            // Quote and backslash characters are trimmed from both ends, then the text is
            // HTML-encoded before brackets become bold tags, so only those tags survive as markup;
            // for example the body "Field [Siret] invalid" with surrounding quotes becomes Field
            // <b>Siret</b> invalid.
            return WebUtility.HtmlEncode(errorMessage.Trim(new char[] { '"', '\\' }))
                .Replace("[", "<b>")
                .Replace("]", "</b>");
        }

        /// <summary>
        /// Goes to the redirection registered for the JeDeclare cancel action, or to the home page
        /// when none exists, with a full page load either way.
        /// </summary>
        private async Task GoBack()
        {
            if (!RedirectUriService.TryGetRedirection(PageUrls.JeDeclare, "cancel", out string redirectionUri))
            {
                await NavigationService.NavigateTo(PageUrls.Home, forceLoad: true);
                return;
            }

            await NavigationService.NavigateTo(redirectionUri, forceLoad: true);
        }

        /// <summary>
        /// Navigation is blocked by default once the form is modified; it proceeds only when the
        /// modal returns the boolean true from the confirm button, while false or a non-boolean
        /// result such as closing the modal keeps the user here.
        /// </summary>
        private async Task NavigationService_LocationChangingAsync(LocationChangingEventArgs args)
        {
            if (IsFormModified())
            {
                bool stopPropagation = true;

                var modalResult = await ModalService.ShowModal(UnsavedModalContent, UnsavedModalOptions);

                if (modalResult.State is bool @continue)
                {
                    stopPropagation = !@continue;
                }
                args.StopPropagation = stopPropagation;
            }
        }

        /// <summary>
        /// Relies on the edit context tracking edits, so prefilled values set before rendering do
        /// not count as modifications.
        /// </summary>
        private bool IsFormModified()
        {
            var editContext = _editForm.EditContext;

            return editContext.IsModified();
        }

        /// <summary>
        /// The confirm button returns true and the cancel button returns false, which is what the
        /// location-changing handler reads from the modal state.
        /// </summary>
        private void SetupModalComponents()
        {
            UnsavedModalOptions = new ModalOptions(
                modalType: ModalType.Confirmation,
                title: Loc["CloseFormWarningModalTitle"],
                closeButton: new ModalCloseButton(stopNavigation: false),
                buttons: new IModalButton[]
                {
                    new ModalButton(Loc["CloseFormWarningModalConfirm"], true, ModalButton.BoolResult(true), "btn-2 cta-2"),
                    new ModalButton(Loc["CloseFormWarningModalCancel"], true, ModalButton.BoolResult(false), "btn-2 cta")
                });
            
            UnsavedModalContent = (options) => builder =>
            {
                builder.AddMarkupContent(0, Loc["CloseFormWarningModalText"].ToString());
            };
        }

        /// <summary>
        /// Shared empty result returned by the searches whenever there is nothing to suggest, so no
        /// new dictionary is built for those cases.
        /// </summary>
        private static readonly IReadOnlyDictionary<Feature, string> EmptyFeatureDictionary = new Dictionary<Feature, string>();

        /// <summary>
        /// Returns the full country map loaded at initialization whatever word, count or token is
        /// passed.
        /// </summary>
        public async Task<IReadOnlyDictionary<string, string>> CountriesAsDataSourceAsync(string word, int resultCount, System.Threading.CancellationToken token)
        {
            return await Task.FromResult(_countriesAsDataSource);
        }

        /// <summary>
        /// Zip code and city suggestions share the municipality search and differ only in which
        /// property is shown as the value.
        /// </summary>
        public async Task<IReadOnlyDictionary<Feature, string>> ZipCodeDataSourceAsync(string word, int resultCount, System.Threading.CancellationToken token)
        {
            return await SearchByMunicipalityAsync(word, resultCount, token, ZipCodeValueSelector);
        }

        public async Task<IReadOnlyDictionary<Feature, string>> CityDataSourceAsync(string word, int resultCount, System.Threading.CancellationToken token)
        {
            return await SearchByMunicipalityAsync(word, resultCount, token, CityValueSelector);
        }

        /// <summary>
        /// Street suggestions search house-number results and display them through
        /// StreetValueSelector.
        /// </summary>
        public async Task<IReadOnlyDictionary<Feature, string>> StreetDataSourceAsync(string word, int resultCount, System.Threading.CancellationToken token)
        {
            return await SearchByHouseNumberAsync(word, resultCount, token);
        }

        private async Task<IReadOnlyDictionary<Feature, string>> SearchByMunicipalityAsync(
            string searchWord,
            int resultCount,
            System.Threading.CancellationToken token,
            Func<Feature, string> valueSelector)
        {
            return await SearchAsync("municipality", searchWord, resultCount, token, valueSelector);
        }

        private async Task<IReadOnlyDictionary<Feature, string>> SearchByHouseNumberAsync(
            string searchWord,
            int resultCount,
            System.Threading.CancellationToken token)
        {
            return await SearchAsync("housenumber", searchWord, resultCount, token, StreetValueSelector);
        }

        /// <summary>
        /// Common search path for all address autocompletes; it returns nothing unless the model's
        /// country is French.
        /// </summary>
        private async Task<IReadOnlyDictionary<Feature, string>> SearchAsync(
            string searchType,
            string searchWord,
            int resultCount,
            System.Threading.CancellationToken token,
            Func<Feature, string> valueSelector)
        {
            if (!AddressService.IsFrenchCountry(_model.AddressCountryCode))
            {
                return EmptyFeatureDictionary;
            }

            // The model's pinned municipality, or a blank feature when none is pinned, is passed
            // to the search as context.
            Feature proxyFeature = _model.Feature ?? new Feature();

            var featureCollection = await AddressService.Search(searchType, searchWord, resultCount, proxyFeature, token);

            if (featureCollection == null || featureCollection.Features == null || !featureCollection.Features.Any())
            {
                return EmptyFeatureDictionary;
            }

            Feature matchingMunicipality = null;

            // A municipality is pinned only once: the first result whose city or zip code equals
            // the form's value becomes the model's feature, and later searches keep it.
            if (_model.Feature == null)
            {
                if ((matchingMunicipality = featureCollection.Features.FirstOrDefault(MatchingMunicipalityPredicate)) != null)
                {
                    _model.Feature = matchingMunicipality;
                }
            }

            // Results with a null display value are dropped, and each feature becomes a key mapped
            // to its text.
            return featureCollection
                .Features
                .Where(w => valueSelector.Invoke(w) != null)
                .ToDictionary(k => k, valueSelector);
        }

        private static string ZipCodeValueSelector(Feature feature)
        {
            return feature.Properties.Postcode;
        }

        private static string CityValueSelector(Feature feature)
        {
            return feature.Properties.City;
        }

        /// <summary>
        /// Features without a street show their name; otherwise the house number and street are
        /// joined with a space.
        /// </summary>
        private static string StreetValueSelector(Feature feature)
        {
            return string.IsNullOrWhiteSpace(feature.Properties.Street) ? feature.Properties.Name : $"{feature.Properties.Housenumber} {feature.Properties.Street}";
        }

        /// <summary>
        /// Either field matching is enough, so a result with the right zip code but a different
        /// city still counts.
        /// </summary>
        private bool MatchingMunicipalityPredicate(Feature feature)
        {
            return (feature.Properties.City == _model.AddressCity) || (feature.Properties.Postcode == _model.AddressZipCode);
        }

        /// <summary>
        /// Both parts are HTML-encoded because the returned string is used as markup, giving the
        /// zip code and city separated by a space.
        /// </summary>
        public static string FormatMunicipalityData(KeyValuePair<Feature, string> dataPair)
        {
            return $"{WebUtility.HtmlEncode(dataPair.Key.Properties.Postcode)} {WebUtility.HtmlEncode(dataPair.Key.Properties.City)}";
        }

        /// <summary>
        /// Every property is encoded before being placed in spans; the first line shows the name
        /// when the street is blank, otherwise house number and street, and the second line always
        /// shows zip code and city.
        /// </summary>
        public static string FormatStreetData(KeyValuePair<Feature, string> dataPair)
        {
            string name = WebUtility.HtmlEncode(dataPair.Key.Properties.Name);
            string housenumber = WebUtility.HtmlEncode(dataPair.Key.Properties.Housenumber);
            string street = WebUtility.HtmlEncode(dataPair.Key.Properties.Street);
            string postcode = WebUtility.HtmlEncode(dataPair.Key.Properties.Postcode);
            string city = WebUtility.HtmlEncode(dataPair.Key.Properties.City);

            return string.IsNullOrWhiteSpace(dataPair.Key.Properties.Street) ?
                $"<span>{name}</span>" + $"<span><span>{postcode}</span><span>{city}</span></span>" :
                $"<span>{housenumber} {street}</span>" + $"<span><span>{postcode}</span><span>{city}</span></span>";
        }

        /// <summary>
        /// The guard flag makes repeated calls harmless, and the navigation hook is removed only on
        /// explicit disposal.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposedValue)
            {
                if (disposing)
                {
                    NavigationService.UnregisterToLocationChanging(PageUrls.JeDeclare);
                }
                _disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
