/*
 * Renders a paged list of bills and their payment schedules: a remotely filtered data grid on
 * desktop, and collapsible cards on mobile. On desktop the grid calls RemoteDataAsync. That method
 * builds a PaginateQuery from the grid's filters and sort through GetFields, GetSortParameters and
 * MapPropertyNameTo, keeps it in _currentQuery and asks the view model for the page. The export
 * flow later reuses that query with an unbounded page size. Filter inputs write their values into
 * _filterContext and push them to the grid, and ResetFilter clears both. Row actions open modal
 * modules held as captured component references, and a locked list of in-flight bills stops a bill
 * from downloading twice at once, while mobile loads a growing number of bills straight from the
 * view model.
 */
using Discovery.BusinessLogic.Enumerations;
using Discovery.BusinessLogic.Extensions;
using Discovery.BusinessLogic.Helper;
using Discovery.BusinessLogic.Models;
using Discovery.BusinessLogic.Services;
using Discovery.Client.Components.Buttons;
using Discovery.Client.Components.Buttons.DiscoveryDatalistButton;
using Discovery.Client.Components.CreditCard;
using Discovery.Client.Components.Filter;
using Discovery.Client.Components.Inputs;
using Discovery.Client.Components.Inputs.Helper;
using Discovery.Client.Components.PaymentModes;
using Discovery.Client.Components.Tutorials;
using Discovery.Client.Extensions;
using Discovery.Client.Helpers;
using Discovery.Client.Shared;
using Discovery.ViewModels.ViewModel;
using Privivan.Blazor.Components;
using Privivan.Blazor.Components.Icon;
using Privivan.Common.Paginate;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.Web.Extensions.Head;
using Microsoft.JSInterop;
using ZalnoMex.Blazor.MVVM;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using Discovery.Client.Components.Download;
using Discovery.Client.Components.Spacers;
using Microsoft.AspNetCore.Authorization;
using Microsoft.Extensions.Configuration;
using Discovery.ViewModels.ViewModel;
using Discovery.Dto.Enumerations;
using Discovery.Dto.Bill;
using Discovery.Client.Components.Modals;
using Condition = Privivan.Common.Paginate.Condition;

#nullable disable

namespace Discovery.Client.Components.BillInformations
{
    /// <summary>
    /// Component built on ViewBase with an IBillsListViewModel, which it also enumerates as
    /// BillModel items. It serves breadcrumb data through the Url, Title and AllowedAncestorUrls
    /// members near the end.
    /// </summary>
    public class BillsList : ViewBase<IBillsListViewModel, BillModel>, IWithBreadcrumbPage
    {
        /// <summary>
        /// Used as the grid's element id and as the ContainerId of every tooltip the grid renders,
        /// so all of them must keep using this one constant.
        /// </summary>
        private const string DataGridId = "bill-data-grid";

        /// <summary>
        /// Added as a bare attribute to nearly every element rendered below. The same value is also
        /// written literally inside two markup strings, the vertical separator and the more_vert
        /// icon, so a change here must be repeated there.
        /// </summary>
        private const string ScopeAttribute = "b-uhxh7oxoes";

        #region Bill simple case
        /// <summary>
        /// Captured from the rendered DataGrid in BuildDesktopContent. It is null before the first
        /// desktop render and is never set by the mobile layout, so its users either guard with a
        /// null-conditional call or run only from grid events.
        /// </summary>
        DataGrid<BillModel> _grid;

        /// <summary>
        /// Passed to the date column as FilterFormats: two-digit day, month and year separated by
        /// slashes.
        /// </summary>
        private static readonly string[] DateTimeFormats = new string[]
        {
            "dd/MM/yy"
        };

        #region filters
        /// <summary>
        /// Page-size choices shown by DataGridPageEntries. They start from the helper's default
        /// list and RemoteDataAsync recomputes them from the result's total on every load.
        /// </summary>
        private int[] _paginationIntValues = Helpers.DatagridHelper.PaginationStartValues;

        /// <summary>
        /// Settings shared with the DataGrid. RemoteFiltering sends every filter, sort and page
        /// change to RemoteDataAsync, with RemoteFilteringMillisecondTimeout at 300.
        /// DetailDefaultVisible is not set here; GetFields rewrites it on each load.
        /// </summary>
        private DataGridOptions _options = new DataGridOptions
        {
            IsExtended = true,
            ExtendedRows = true,
            ShowSelectBoxes = false,
            DisableRowSelection = true,
            ShowSearchBar = false,
            HidePagination = false,
            ItemsPerPage = Helpers.DatagridHelper.PaginationStartValues,
            PreviousPageLabel = $"<div class=\"material-icons\">keyboard_arrow_left</div>",
            NextPageLabel = $"<div class=\"material-icons\">keyboard_arrow_right</div>",
            ShowHeader = true,
            HidePageEntries = true,
            InlineFilters = true,
            ShowLoader = false,
            RemoteFiltering = true,
            MaxPaginationElement = 7,
            ShowLoaderOnRemoteLoading = true,
            RemoteFilteringMillisecondTimeout = 300,
            HeaderAdditionalAttibutes = new Dictionary<string, object>()
            {
                { "data-tutorial", Components.Tutorials.TutorialManager.GetElementDataAttributes(TutorialManager.Bills_BillsList_FilterHeader) }
            }
        };

        
        /// <summary>
        /// The bill-number filter accepts digits only.
        /// </summary>
        private readonly string filterNumberAcceptedChars = "1234567890";
        /// <summary>
        /// The amount filter also accepts comma and dot, so either decimal separator can be typed.
        /// </summary>
        private readonly string filterAmountAcceptedChars = "1234567890,.";

        /// <summary>
        /// Column references captured in BuildColumns so that ResetFilter can send a null value to
        /// each of them. The typology reference is only captured when that column is rendered.
        /// </summary>
        DataGridColumn<BillModel> _dateLocalColumn;
        /// <summary>
        /// Set to true when a filter change or remote load starts, and cleared by RemoteDataAsync
        /// when it finishes. While it is true the grid's EmptyListTemplate renders nothing, so an
        /// empty grid does not flash the no-result text during a pending search.
        /// </summary>
        private bool OnSearchingDatas { get; set; }

        private DataGridColumn<BillModel> _paymentModeColumn;
        private DataGridColumn<BillModel> _statusColumn;
        private DataGridColumn<BillModel> _typologyColumn;
        /// <summary>
        /// Parsed in OnInitialized from the authenticated user's profile string. It stays null when
        /// parsing fails, and ShowDownloadButtonOnly then returns false.
        /// </summary>
        private Profile? _currentUserProfile;

        /// <summary>
        /// Value-to-label maps fed to the select filters, built once in OnInitialized from the DTO
        /// enums.
        /// </summary>
        private Dictionary<string, string> PaymentStatusDictionary;
        private Dictionary<string, string> PaymentModeDictionary;
        private Dictionary<string, string> TypologyDictionary;

        /// <summary>
        /// The last query sent by RemoteDataAsync. LaunchExportBills copies its sort and fields so
        /// an export matches the grid's filters. It is null until the grid has loaded once.
        /// </summary>
        private PaginateQuery _currentQuery;
        #endregion
        #endregion

        #region mobile

        /// <summary>
        /// How many bills the mobile list requests. It starts at 10 and grows by
        /// ViewModel.ItemsPerPage on each ShowMoreItems call.
        /// </summary>
        private int _showedItemsNumber = 10;

        /// <summary>
        /// Awaited in ApplyPolicy to get the current user for policy checks.
        /// </summary>
        [CascadingParameter]
        Task<AuthenticationState> AuthenticationStateTask { get; set; }
        #endregion

        [Inject]
        private IModalService ModalService { get; set; }

        [Inject]
        private Microsoft.Extensions.Localization.IStringLocalizer<BillsList> Loc { get; set; }

        [Inject]
        private IAuthorizationService AuthorizationService { get; set; }

        [Inject]
        private Microsoft.Extensions.Localization.IStringLocalizer<TerminateContract> TerminateContractLoc { get; set; }

        [Inject]
        private IJSRuntime JSRuntime { get; set; }

        [Inject]
        private IUserService UserService { get; set; }

        [Inject]
        private ITierService TierService { get; set; }

        [Inject]
        private IBillService BillService { get; set; }

        [Inject]
        public INavigationService NavigationService { get; set; }

        [Inject]
        public IConfiguration Configuration { get; set; }

        /// <summary>
        /// Body of the terminate-contract modal, shown by OnTerminatePaymentAsync with the bill
        /// placed in the modal's properties.
        /// </summary>
        [Parameter]
        public RenderFragment<IModalOptions> TerminateContractModalContent { get; set; }

        /// <summary>
        /// OnExportTypeSelectedAsync and BillExportOutOfRangeMessageAsync each assign this just
        /// before showing their modal, so it holds whichever export message was built last.
        /// </summary>
        [Parameter]
        public RenderFragment<IModalOptions> ModalContent { get; set; }

        /// <summary>
        /// Holds the raw values typed into the filter inputs, under keys such as Number,
        /// FilterAmountAllTaxes, StartDateLocal and EndDateLocal. GetFields reads the two date keys
        /// from here instead of from the grid's filter value, and CanReset decides whether the
        /// reset button is enabled.
        /// </summary>
        private FilterContext<BillModel> _filterContext = new FilterContext<BillModel>();

        /// <summary>
        /// Cascaded to the mobile content in BuildMobileContent.
        /// </summary>
        public ElementReference BackToTopReference { get; set; }

        /// <summary>
        /// Bills whose download is in progress. Every access locks the list itself. LaunchDownload
        /// adds a bill, and DownloadSuccess or DownloadFailed removes it. While a bill is present
        /// its download icon gets the disabled class and FileDownloader receives CanDownload false.
        /// </summary>
        private readonly List<BillModel> _downloadingModels = new List<BillModel>();

        /// <summary>
        /// Component references captured in the render methods. The mobile menus are opened through
        /// these directly, and the modules are opened by row actions.
        /// </summary>
        private NavMenuMobile _bankScheduleNavMenuMobile;
        private NavMenuMobile _filterNavMenuMobile;
        private CreditCardUpdateModule _creditCardModule;
        private CreditCardPaymentModule _creditCardPaymentModule;
        private Components.IBAN.IbanModule _ibanModule;
        private ChangePaymentModeModule _changePaymentModeModule;

        /// <summary>
        /// Set in OnInitializedAsync from the RvdOrExpertPolicy check. When it is true,
        /// BuildColumns adds the typology column.
        /// </summary>
        private bool IsRvdOrExpertPolicy = false;
        /// <summary>
        /// Toggled by OnClickExport and reset to false when an export ends. FocusClass,
        /// DisplayExportChoiceClass and ArrowDirection all follow it.
        /// </summary>
        private bool _displayExportChoice = false;

        /// <summary>
        /// True for the Administrator and Customer profiles, found by comparing the profile string
        /// with the enum names. In this component it decides whether mobile cards offer payment
        /// termination.
        /// </summary>
        public bool CanTerminatePayment
            => UserService.AuthentifiedUser.Profile == Profile.Administrator.ToString()
            || UserService.AuthentifiedUser.Profile == Profile.Customer.ToString();

        /// <summary>
        /// Adds the loaded class to the page wrapper once the view model stops loading. The cast
        /// reaches IsLoading through IViewModel&lt;BillModel&gt;.
        /// </summary>
        private string LoadedClass => !((IViewModel<BillModel>)ViewModel).IsLoading ? "loaded" : string.Empty;

        /// <summary>
        /// Clears every stored filter value first. It then sends a null value to each captured
        /// filterable column, one awaited call after another, so the grid drops those rules.
        /// </summary>
        public async Task ResetFilter()
        {
            _filterContext.Reset();
            await _grid.HandleFilterRuleValueChangedAsync(_dateLocalColumn, new ChangeEventArgs() { Value = null });
            await _grid.HandleFilterRuleValueChangedAsync(_paymentModeColumn, new ChangeEventArgs() { Value = null });
            await _grid.HandleFilterRuleValueChangedAsync(_statusColumn, new ChangeEventArgs() { Value = null });
            await _grid.HandleFilterRuleValueChangedAsync(_typologyColumn, new ChangeEventArgs() { Value = null });
        }

        /// <summary>
        /// The reset button is disabled while the filter context has nothing to reset.
        /// CancelFilterClass adds the cursor class only when the button is enabled.
        /// </summary>
        private bool FilterDisabled => !_filterContext.CanReset();

        private string CancelFilterClass => FilterDisabled ? "cancel-filter" : "cancel-filter cancel-filter-cursor";

        /// <summary>
        /// Called by the page-size picker. It stores the size on the view model, which mobile
        /// paging also reads, and forwards it to the grid when a grid exists.
        /// </summary>
        private void ItemsPerPageChanged(int itemCount)
        {
            if (ViewModel != null)
            {
                ViewModel.ItemsPerPage = itemCount;
            }
            _grid?.ItemsPerPageChanged(itemCount);
        }

        /// <summary>
        /// Runs before the first render, so _grid is still null here and the view model's page size
        /// starts at the first value in _options.ItemsPerPage.
        /// </summary>
        protected override void OnInitialized()
        {
            base.OnInitialized();

            if (ViewModel != null)
            {
                ViewModel.ItemsPerPage = _grid?.ItemsPerPage ?? _options.ItemsPerPage.First();
            }

            this.PaymentStatusDictionary = this.EnumToFilterDictionary<PaymentStatusDto>(true);
            this.TypologyDictionary = this.EnumToFilterDictionary<TypologyDto>(true);

            // ChequeReception and ExceptionalPayment are passed as ignored names, so the
            // payment-mode filter does not offer them.
            var ignoredEnumNames = new string[] { PaymentModeDto.ChequeReception.ToString(), PaymentModeDto.ExceptionalPayment.ToString() };

            this.PaymentModeDictionary = this.EnumToFilterDictionary<PaymentModeDto>(true, null, ignoredEnumNames);

            Profile parsedProfile;

            // Case-insensitive parse of the profile string. On failure, _currentUserProfile keeps
            // its null default.
            if (Enum.TryParse(UserService.AuthentifiedUser.Profile, true, out parsedProfile))
            {
                _currentUserProfile = parsedProfile;
            }
        }


        /// <summary>
        /// The breadcrumb is set up before the policy check runs. On mobile no grid calls
        /// RemoteDataAsync, so the first bills are fetched here and a render is requested so the
        /// cards appear.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
            await ((IWithBreadcrumbPage)this).SetupBreadcrumb();

            IsRvdOrExpertPolicy = await ApplyPolicy("RvdOrExpertPolicy");
            if (MediaQueries.IsMobile)
            {
                await GetBillList();

                StateHasChanged();
            }
        }

        private async Task<IEnumerable<BillModel>> GetBillList()
        {
            // Requests the first _showedItemsNumber bills from the view model and returns their
            // Datas. Both callers discard the returned value and render from ViewModel afterwards.
            return (await ViewModel?.GetBillsAsync(_showedItemsNumber)).Datas;
        }

        private async Task ShowMoreItems()
        {
            // Each request starts from the beginning. With 10 shown and a page size of 10, the
            // next call asks for 20 bills rather than for the next 10.
            _showedItemsNumber += ViewModel.ItemsPerPage;
            await GetBillList();
            StateHasChanged();
        }

        /// <summary>
        /// Hides the show-more button once everything is loaded. With 18 bills in total and 20
        /// requested, 18 &lt;= 20, so the button gets the hidden class.
        /// </summary>
        private string ShowMoreItemsHiddenClass => ViewModel?.TotalItems <= _showedItemsNumber ? "hidden" : string.Empty;

        /// <summary>
        /// Runs on each toggle of a mobile card. A collapse does nothing; an expand calls the
        /// scrollToY script with the card's id, null and 50. The cast to IJSInProcessRuntime needs
        /// a runtime that supports synchronous calls, as Blazor WebAssembly does.
        /// </summary>
        private void ScrollToMobileBill(Collapsible self)
        {
            if (self.Collapsed == true)
            {
                return;
            }

            ((IJSInProcessRuntime)JSRuntime).InvokeVoid("scrollToY", self.Id, null, 50);
        }

        /// <summary>
        /// Copies the grid's selection onto each bill's Selected flag by membership, then
        /// re-renders.
        /// </summary>
        private void OnSelectionChange(IEnumerable<BillModel> selectedItems)
        {
            foreach (BillModel ceremonyOrganizerModel in ViewModel)
            {
                ceremonyOrganizerModel.Selected = selectedItems.Contains(ceremonyOrganizerModel);
            }
            StateHasChanged();
        }

        /// <summary>
        /// Marks the search as pending before forwarding the value, so the empty-list template
        /// stays blank until RemoteDataAsync clears the flag.
        /// </summary>
        private async Task OnDataGridValueChanged(DataGridColumn<BillModel> filterContext, ChangeEventArgs value)
        {
            this.OnSearchingDatas = true;
            await _grid.HandleFilterRuleValueChangedAsync(filterContext, value);
        }

        /// <summary>
        /// Stores the value under propertyName in the filter context first, so the reset button
        /// sees it, and then forwards it to the grid.
        /// </summary>
        private async Task OnDataGridValueChangedWithFilterContext(DataGridColumn<BillModel> filterContext, ChangeEventArgs value, string propertyName)
        {
            this.OnSearchingDatas = true;
            UpdateFilterContext(value, propertyName);
            await OnDataGridValueChanged(filterContext, value);
        }

        /// <summary>
        /// String values go through DatagridHelper.GetValueChangedFromString before they are
        /// stored. Any other value, null included, is stored as it came.
        /// </summary>
        private void UpdateFilterContext(ChangeEventArgs value, string propertyName)
        {
            var typeToCheckAsNullable = value.Value?.GetType();
            var typeToCheck = typeToCheckAsNullable;
            var finalValue = typeToCheck != null && typeToCheck == typeof(string) ? DatagridHelper.GetValueChangedFromString(typeToCheck, value.Value as string) : value.Value;
            _filterContext.SetValue(propertyName, finalValue);
        }

        /// <summary>
        /// Maps a status to the CSS class that colours it. Payable and Estimated share tocome, and
        /// any other status gets no class. The argument is unboxed to PaymentStatusDto.
        /// </summary>
        private static string GetPaymentModeStatusColor(object status)
        {
            var typedStatus = (PaymentStatusDto)status;
            switch (typedStatus)
            {
                case PaymentStatusDto.Payable:
                case PaymentStatusDto.Estimated:
                    return "tocome";
                case PaymentStatusDto.Paid:
                    return "paid";
                case PaymentStatusDto.Unpaid:
                    return "unpaid";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Bank schedule rows and bills without schedules show their own status. For the rest the
        /// checks run in order: unpaid count, all paid, some paid, all payable, all estimated.
        /// Example: three schedules with one unpaid, and HasBillUnpaid true, give the translated
        /// Unpaid followed by 1/3. A mix of Payable and Estimated with none paid matches no rule
        /// and gives an empty string.
        /// </summary>
        private string GetStatusLabel(BillModel model)
        {
            if (model.IsBankSchedule || !model.BillSchedules.Any())
            {
                return StringHelper.TranslateEnum(this, model.StatusBill);
            }

            if (model.HasBillUnpaid)
            {
                return $"{StringHelper.TranslateEnum(this, PaymentStatusDto.Unpaid)} {model.BillSchedules.Count(x => x.StatusBill == PaymentStatusDto.Unpaid)}/{model.BillSchedules.Count}";
            }

            if (model.BillSchedules.All(x => x.StatusBill == PaymentStatusDto.Paid))
            {
                return StringHelper.TranslateEnum(this, PaymentStatusDto.Paid) ?? "";
            }

            // Reached only when not every schedule is paid. Two paid out of three gives the
            // translated Paid followed by 2/3.
            if (model.BillSchedules.Any(x => x.StatusBill == PaymentStatusDto.Paid))
            {
                return $"{StringHelper.TranslateEnum(this, PaymentStatusDto.Paid)} {model.BillSchedules.Count(x => x.StatusBill == PaymentStatusDto.Paid)}/{model.BillSchedules.Count}";
            }

            if (model.BillSchedules.All(x => x.StatusBill == PaymentStatusDto.Payable))
            {
                return StringHelper.TranslateEnum(this, PaymentStatusDto.Payable) ?? "";
            }

            if (model.BillSchedules.All(x => x.StatusBill == PaymentStatusDto.Estimated))
            {
                return StringHelper.TranslateEnum(this, PaymentStatusDto.Estimated) ?? "";
            }

            return string.Empty;
        }

        /// <summary>
        /// Opens the full-screen filter menu captured in BuildMobileContent.
        /// </summary>
        private void OnFiterNavMenuMobileOpen()
        {
            _filterNavMenuMobile.OpenMenu();
        }

        private string FocusClass => _displayExportChoice ? "country-selected-focus" : string.Empty;
        private string DisplayExportChoiceClass => _displayExportChoice ? string.Empty : "hidden";
        /// <summary>
        /// Label of the desktop export list, with the current total in parentheses.
        /// </summary>
        private string ExportSelectionText => $"{this.Loc["ExportSelection"]}  ({ViewModel.TotalItems})";
        private Icons ArrowDirection => _displayExportChoice ? Icons.ChevronUp : Icons.ChevronDown;

        private void OnClickExport()
        {
            _displayExportChoice = !_displayExportChoice;
        }

        /// <summary>
        /// If the view model reports the export as beyond its limit, only a warning is shown.
        /// Otherwise the loader text is set, the export is started and the loader modal is shown.
        /// Task.Factory.StartNew with an async lambda returns a Task&lt;Task&gt;, so the await
        /// waits only for the start and not for the export. LaunchExportBills closes the modal from
        /// its finally block.
        /// </summary>
        private async Task OnExportTypeSelectedAsync(object exportType)
        {
            if (ViewModel.ExportItemsOutOfLimits)
            {
                await BillExportOutOfRangeMessageAsync();
            }
            else
            {
                ModalContent = options
                    =>
                {
                    return
                        (builder) =>
                        {
                            builder.AddMarkupContent(0, this.Loc["BillExportingMessage"]);
                        };
                };

                // Unboxes the chosen value to the DTO export type handed to the view model.
                var currentExportType = (Discovery.Dto.Exports.ExportType)exportType;
                // The loader cannot be dismissed by the user: it has no close button and ignores
                // background clicks. It is closed by the finally block of LaunchExportBills.
                var modalOptions = new ModalOptions(ModalType.Loader, this.Loc["BillExportingMessageTitle"], new ModalCloseButton(false))
                {
                    ClickBackgroundCloseModal = false,
                    AddCloseButton = false
                };

                await Task.Factory.StartNew(async () => await LaunchExportBills(currentExportType));

                await ModalService.ShowModal(ModalContent, modalOptions);
            }
        }

        /// <summary>
        /// Copies the grid's last filters and sort from the first row, so the export keeps them. Setting
        /// PageSize to int.MaxValue exports every matching row, not just the current page. When the
        /// grid has not loaded yet, as on mobile where RemoteDataAsync is never called, an empty
        /// query is used.
        /// </summary>
        private async Task LaunchExportBills(Discovery.Dto.Exports.ExportType currentExportType)
        {
            try
            {
                var query = _currentQuery == null
                    ? new PaginateQuery()
                    : new PaginateQuery(0, int.MaxValue, _currentQuery.SortParameters, _currentQuery.Fields);
                // Applied after either branch, so the empty query used before any grid load also
                // asks for every row.
                query.PageSize = int.MaxValue;
                var data = await ViewModel.ExportBillsAsync(currentExportType, query);
                // A result without Datas downloads nothing. Otherwise the bytes go to the
                // downloadFileFast script with the file name and a MIME type taken from that name.
                if (data?.Datas != null)
                {
                    ((IJSInProcessRuntime)JSRuntime).InvokeVoid("downloadFileFast", data.FileName, MimeTypeExtensions.GetMimeTypeFromFileName(data.FileName), data.Datas);
                }
            }
            finally
            {
                // Runs even when the export throws, so the export list closes and the loader modal
                // is removed.
                _displayExportChoice = false;
                await ModalService.CloseModal(new ModalResult<bool>(), false);
            }
        }

        /// <summary>
        /// Formats the view model's ExportItemsLimit into the localized text and shows it in a
        /// warning modal.
        /// </summary>
        private async Task BillExportOutOfRangeMessageAsync()
        {
            var message = string.Format(this.Loc["BillExportOutOfRangeMessage"], ViewModel.ExportItemsLimit);
            ModalContent = options => (builder) => builder.AddMarkupContent(0, message);

            var modalOptions = new ModalOptions(ModalType.Warning, this.Loc["BillExportOutOfRangeMessageTitle"], new ModalCloseButton(false));
            await ModalService.ShowModal(ModalContent, modalOptions);
        }

        /// <summary>
        /// Hands the row's bill to the card payment module. On success that module calls
        /// OnCreditCardPaymentSuccess.
        /// </summary>
        private async Task OnShowCreditCardPaymentModal(BillModel model)
        {
            await _creditCardPaymentModule.ShowModal(model);
        }

        private async Task OnShowCreditCardUpdateModal()
        {
            await _creditCardModule?.ShowModal();
        }

        private async Task OnShowIbanUpdateModal()
        {
            await _ibanModule?.ShowModal();
        }

        /// <summary>
        /// The bill whose schedules the mobile schedule menu shows. OnBankSchedulePaid sets it, and
        /// both the menu title and BankScheduleList read it.
        /// </summary>
        private BillModel CurrentBillModel { get; set; }

        /// <summary>
        /// Menu title with the current bill's number. With no bill set, the number is formatted as
        /// empty.
        /// </summary>
        private string GetBankSchedulePaidTitle
        {
            get
            {
                return string.Format(this.Loc["BankScheduleMobileTitle"], CurrentBillModel?.Number);
            }
        }

        /// <summary>
        /// Stores the bill before opening the menu, so the menu renders that bill's schedules.
        /// </summary>
        private void OnBankSchedulePaid(BillModel model)
        {
            this.CurrentBillModel = model;
            _bankScheduleNavMenuMobile.OpenMenu();
        }

        private async Task OnExportToPdfAsync()
        {
            await UnImplementedMessage().ConfigureAwait(false);
        }

        /// <summary>
        /// Opens the terminate-contract modal with the bill stored under the Bill key; the
        /// reset-overflow class is only added outside mobile. A Saved result shows a success modal
        /// and SaveError shows an error modal. Any other state, or a result of another type, shows
        /// nothing further.
        /// </summary>
        private async Task OnTerminatePaymentAsync(BillModel model)
        {
            var modalOptions = new ModalOptions(ModalType.TerminateContract, this.TerminateContractLoc["Title"], new ModalCloseButton(true))
            {
                CssClass = MediaQueries.IsMobile ? "" : "reset-overflow"
            };
            modalOptions.Properties["Bill"] = model;
            var response = await ModalService.ShowModal(TerminateContractModalContent, modalOptions).ConfigureAwait(false);
            if (response is ModalResult<TerminateContractStatus> result)
            {
                if (result.TypedState == TerminateContractStatus.Saved)
                {
                    var modalSuccessOptions = new ModalOptions(ModalType.Success, this.TerminateContractLoc["SaveOkTitle"], new ModalCloseButton(false));
                    await ModalService.ShowModal(TerminateContractSuccessMessage, modalSuccessOptions);
                }
                else if (result.TypedState == TerminateContractStatus.SaveError)
                {
                    var modalErrorOptions = new ModalOptions(ModalType.Error, this.TerminateContractLoc["SaveErrorTitle"], new ModalCloseButton(false));
                    await ModalService.ShowModal(TerminateContractErrorMessage, modalErrorOptions);
                }
            }
        }

        /// <summary>
        /// Success body: the localized text added as plain content.
        /// </summary>
        private RenderFragment TerminateContractSuccessMessage(IModalOptions options)
        {
            return (builder) =>
            {
                builder.AddContent(0, this.TerminateContractLoc["SaveOkMessage"]);
            };
        }

        /// <summary>
        /// Error body: the localized message added as markup inside a span with a minimum-width
        /// class.
        /// </summary>
        private RenderFragment TerminateContractErrorMessage(IModalOptions options)
        {
            return
                (builder) =>
                {
                    builder.OpenElement(0, "span");
                    builder.AddAttribute(1, "class", "modal-min-width");
                    builder.AddMarkupContent(2, this.TerminateContractLoc["SaveErrorMessage"]);
                    builder.CloseElement();
                };
        }

        private async Task OnDownloadAsync(BillModel model)
        {
            await UnImplementedMessage().ConfigureAwait(false);
        }

        private async Task UnImplementedMessage()
        {
            await ModalService.ShowWarningModal(this.Loc["Title"], "Cette fonction n'est pas encore implémentée.");
        }

        /// <summary>
        /// Adds the disabled class while the bill's download is in progress.
        /// </summary>
        private string DisabledButtonCssClass(BillModel bill)
        {
            return !CanDownloadModel(bill) ? "disabled" : string.Empty;
        }

        /// <summary>
        /// True when the bill is not in the in-flight list. LaunchDownload calls this while already
        /// holding the lock, which works because C# locks are re-entrant on the same thread.
        /// </summary>
        private bool CanDownloadModel(BillModel bill)
        {
            lock (_downloadingModels)
            {
                return !_downloadingModels.Contains(bill);
            }
        }

        /// <summary>
        /// DownloadStarted handler. A bill is added only when it is absent, so a second start for
        /// the same bill still leaves a single entry.
        /// </summary>
        private void LaunchDownload(object objModel)
        {
            var model = objModel as BillModel;
            lock (_downloadingModels)
            {
                if (CanDownloadModel(model))
                {
                    _downloadingModels.Add(model);
                }
            }
        }

        /// <summary>
        /// DownloadFinished handler: frees the bill so its icon is enabled again.
        /// </summary>
        private Task DownloadSuccess(object objModel)
        {
            var model = objModel as BillModel;
            ReleaseModelDownload(model);

            return Task.CompletedTask;
        }

        /// <summary>
        /// DownloadFailed handler: shows the unavailable message, then frees the bill so it can be
        /// tried again.
        /// </summary>
        private Task DownloadFailed(object objModel)
        {
            var model = objModel as BillModel;
            DownloadUnavailableUserMessage();
            ReleaseModelDownload(model);

            return Task.CompletedTask;
        }

        private Task DownloadUnavailableUserMessage()
        {
            ModalService.ShowErrorModal(this.Loc["DownloadUnavailableTitle"], this.Loc["DownloadUnavailableText"]);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Removes the bill under the same lock that every other access uses.
        /// </summary>
        private void ReleaseModelDownload(BillModel bill)
        {
            lock (_downloadingModels)
            {
                _downloadingModels.Remove(bill);
            }
        }

        /// <summary>
        /// Decides whether a row shows only a download icon. No parsed profile, or Intermediary,
        /// gives false. Rvd or Expert gives true except on bank schedule rows. Any other profile
        /// gives true only for bills with schedules, so a Customer bill without schedules gets
        /// false and falls through to the extended menu.
        /// </summary>
        private bool ShowDownloadButtonOnly(BillModel model)
        {
            if (_currentUserProfile == null || _currentUserProfile == Profile.Intermediary)
            {
                return false;
            }
            else if (_currentUserProfile == Profile.Rvd || _currentUserProfile == Profile.Expert)
            {
                return !model.IsBankSchedule;
            }
            else
            {
                return model.BillSchedules?.Any() == true;
            }
        }

        /// <summary>
        /// Depends only on the profile, not on the bill. It is true for every profile except Rvd,
        /// Expert and Intermediary, and true for a null profile. Together with
        /// ShowDownloadButtonOnly this leaves an Intermediary row, or an Rvd bank schedule row,
        /// with an empty actions cell when bill actions are enabled.
        /// </summary>
        private bool ShowExtendedMenuButton(BillModel model)
        {
            return _currentUserProfile != Profile.Rvd && _currentUserProfile != Profile.Expert && _currentUserProfile != Profile.Intermediary;
        }

        /// <summary>
        /// Called by the grid for every page, sort or filter change. With no sorted column it sorts
        /// on DateLocal, which MapPropertyNameTo turns into DateUtc. The query is kept for exports
        /// and the page-size choices are recomputed from the new total. The search flag is cleared
        /// before the total and the page of bills are returned.
        /// </summary>
        private async Task<DataGridRemotePageResult<BillModel>> RemoteDataAsync(int skip, int take, IReadOnlyDictionary<string, DataGridRemoteFilter> filter, string sortedColumn, SortDirection? sortDirection, CancellationToken cancellationToken)
        {
            this.OnSearchingDatas = true;
            if (string.IsNullOrWhiteSpace(sortedColumn))
            {
                sortedColumn = "DateLocal";
            }

            _currentQuery = new PaginateQuery(skip, take, GetSortParameters(sortedColumn, sortDirection), GetFields(filter));
            var result = await ViewModel?.GetBillsAsync(_currentQuery);
            _paginationIntValues = Helpers.DatagridHelper.CalculatePaginationIntArray(result.TotalItems);
            StateHasChanged();

            this.OnSearchingDatas = false;
            return new DataGridRemotePageResult<BillModel>(result.TotalItems, result.Datas);
        }

        /// <summary>
        /// Builds a single sort parameter. Descending is used for a null direction, for Descending
        /// and for any value other than Ascending; only Ascending maps to ascending. Example:
        /// sorting on Number with no direction gives Number descending.
        /// </summary>
        private List<SortParameter> GetSortParameters(string sortedColumn, SortDirection? componentSortDirection)
        {
            var sortParameters = new List<SortParameter>();
            var sortDirection = ((componentSortDirection == null) || (componentSortDirection == SortDirection.Descending))
                ? ListSortDirection.Descending
                : componentSortDirection == SortDirection.Ascending
                    ? ListSortDirection.Ascending
                    : ListSortDirection.Descending;

            sortParameters.Add(new SortParameter(MapPropertyNameTo(sortedColumn), sortDirection));

            return sortParameters;
        }

        /// <summary>
        /// Checks a named authorization policy against the cascaded user and returns whether it
        /// succeeded.
        /// </summary>
        private async Task<bool> ApplyPolicy(string policyName)
        {
            var authState = await AuthenticationStateTask;
            var user = authState.User;
            var authorizationResult = await AuthorizationService.AuthorizeAsync(user, policyName);
            
            return authorizationResult.Succeeded;
        }

        /// <summary>
        /// Turns the grid's remote filters into query fields, one per key, with property names
        /// mapped through MapPropertyNameTo. DetailDefaultVisible is reset to false on every call
        /// and set to true when a payment mode, status or typology filter is present. A key whose
        /// field stays null is left out.
        /// </summary>
        private List<Field> GetFields(IReadOnlyDictionary<string, DataGridRemoteFilter> filter)
        {
            _options.DetailDefaultVisible = false;
            var fields = new List<Field>();
            if (filter != null)
            {
                foreach (var f in filter)
                {
                    Console.WriteLine($"{f.Key}");
                    var condition = f.Value.Condition;
                    Field field = null;
                    if (f.Key == "PaymentMode" || f.Key == "StatusBill" || f.Key == "Typology")
                    {
                        _options.DetailDefaultVisible = true;
                        // Enum filters send the value's string form with the column's own
                        // condition.
                        field = new Field(MapPropertyNameTo(f.Key), condition, f.Value.Value.ToString());
                    }
                    else if (f.Key == "AmountAllTaxes")
                    {
                        // The amount filter always sends Equals, whatever condition the column
                        // holds. The unboxing cast requires the filter value to be a decimal.
                        field = new Field(MapPropertyNameTo(f.Key), Condition.Equals, (decimal)f.Value.Value);
                    }
                    else if (f.Key == "StringAmountAllTaxes")
                    {
                        // The string amount is sent with Equals and, like the decimal branch, is
                        // mapped to AmountAllTaxes.
                        field = new Field(MapPropertyNameTo(f.Key), Condition.Equals, f.Value.Value as string);
                    }
                    else if (f.Key == "DateLocal")
                    {
                        // The range comes from the filter context, not from the grid's filter
                        // value, and both unboxing casts need DateTime values there. If either end
                        // is still default, no date field is sent. The end moves to the last
                        // second of its day, so a midnight end becomes 23:59:59 the same day. Both
                        // ends are converted to UTC to match DateUtc.
                        var startDate = (DateTime)_filterContext.GetPropertyValue("StartDateLocal");
                        var endDateRaw = (DateTime)_filterContext.GetPropertyValue("EndDateLocal");
                        if (startDate != default && endDateRaw != default)
                        {
                            field = new Field(
                                MapPropertyNameTo(f.Key),
                                condition,
                                new object[] { startDate.ToUniversalTime(), endDateRaw.AddDays(1).AddSeconds(-1).ToUniversalTime() }
                            );
                        }
                    }
                    else
                    {
                        // Any other key, such as Number, is sent as a string with the column's
                        // condition, which is Contains for the number column.
                        field = new Field(MapPropertyNameTo(f.Key), condition, f.Value.Value as string);
                    }

                    if (field != null)
                    {
                        fields.Add(field);
                    }
                }
            }
            return fields;
        }

        /// <summary>
        /// DateLocal becomes DateUtc and both amount names become AmountAllTaxes. Everything else
        /// passes through unchanged, so Number stays Number and StatusBill stays StatusBill.
        /// </summary>
        private static string MapPropertyNameTo(string propertyName)
        {
            return propertyName switch
            {
                "Number" => "Number",
                "DateLocal" => "DateUtc",
                "AmountAllTaxes" or "StringAmountAllTaxes" => "AmountAllTaxes" ,
                _ => propertyName,
            };
        }

        /// <summary>
        /// Runs after each page change. It calls the scrollToYByQuerySelector script on the
        /// pagination element, with the instant option, through the synchronous runtime.
        /// </summary>
        private void ScrollToPaginationButtons()
        {
            ((IJSInProcessRuntime)JSRuntime).InvokeVoid("scrollToYByQuerySelector", ".pagination", null, null, null, "instant");
        }

        /// <summary>
        /// The bill argument is not passed on; the module opens with its own state.
        /// </summary>
        private async Task OnShowChangePaymentModeModal(BillModel model)
        {
            await _changePaymentModeModule.ShowModal();
        }

        /// <summary>
        /// After a card payment succeeds, the grid applies its filters again.
        /// </summary>
        private async Task OnCreditCardPaymentSuccess()
        {
            await _grid.UpdateFilterAsync();
        }
        #region IWithBreadcrumbPage

        /// <summary>
        /// Breadcrumb data: the page URL, the localized title, and the pages allowed as its
        /// ancestors.
        /// </summary>
        public Task<string> Url
            => Task.FromResult(PageUrls.Bills);

        public Task<string> Title
            => Task.FromResult(Loc["BreadcrumbTitle"].Value);

        /// <summary>
        /// Yields home, then bill information, as the allowed ancestors.
        /// </summary>
        public IEnumerable<string> AllowedAncestorUrls
        {
            get
            {
                yield return PageUrls.Home;
                yield return PageUrls.BillInformations;
            }
        }

        #endregion

        /// <summary>
        /// Releases this component's loading-button registrations and disposes the view model.
        /// </summary>
        protected override void DisposeManagedResources()
        {
            LoadingButtonManager.DisposeComponent(this);
            base.ViewModel.Dispose();
        }

        #region Layout

        /// <summary>
        /// Sets the page title, then wraps the content in a div whose loaded class follows the view
        /// model's loading state. The desktop or mobile layout is chosen from MediaQueries.IsMobile
        /// on every render.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<Microsoft.AspNetCore.Components.Web.Extensions.Head.Title>(0);
            builder.AddAttribute(1, "Value", Loc["TitlePage"].Value);
            builder.CloseComponent();
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "page-loading-area " + LoadedClass);
            builder.AddAttribute(5, ScopeAttribute);
            if (!MediaQueries.IsMobile)
            {
                BuildDesktopContent(builder);
            }
            else
            {
                BuildMobileContent(builder);
            }
            builder.CloseElement();
        }

        /// <summary>
        /// Desktop layout, top to bottom. A header holds the page-size picker, the export list and
        /// the account extract button, which only AccountingAccessPolicy users see. Then come the
        /// grid and the card, IBAN and payment-mode modules, whose captured references the row
        /// actions use. Sequence numbers are fixed per call site and must stay unique within each
        /// builder.
        /// </summary>
        private void BuildDesktopContent(RenderTreeBuilder builder)
        {
            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "sub-content");
            builder.AddAttribute(8, ScopeAttribute);
            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "class", "list-header");
            builder.AddAttribute(11, ScopeAttribute);
            builder.OpenComponent<DataGridPageEntries>(12);
            builder.AddAttribute(13, "Label", Loc["ElementPerPage"].Value);
            builder.AddAttribute(14, "ItemsPerPage", _paginationIntValues);
            builder.AddAttribute(15, "ItemsPerPageChanged", EventCallback.Factory.Create<int>(this, ItemsPerPageChanged));
            builder.AddAttribute(16, "ShowAllPagesSwitch", (bool?)false);
            builder.AddAttribute(17, "ItemsCount", ViewModel.TotalItems);
            builder.CloseComponent();
            builder.OpenElement(19, "div");
            builder.AddAttribute(20, "class", "sub-header");
            builder.AddAttribute(21, ScopeAttribute);
            builder.OpenComponent<DiscoveryDatalistButton>(22);
            builder.AddAttribute(23, "ButtonText", ExportSelectionText);
            builder.AddAttribute(24, "data-tutorial", "element_26");
            // One datalist entry per export enum value. Each click hands its boxed value to
            // OnExportTypeSelectedAsync.
            builder.AddAttribute(25, "DatalistContent", (RenderFragment)(builder2 =>
            {
                foreach (var exportType in Enum.GetValues(typeof(ExportType)))
                {
                    builder2.OpenComponent<DatalistButtonData>(26);
                    builder2.AddAttribute(27, "value", exportType);
                    builder2.AddAttribute(28, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, async () => await OnExportTypeSelectedAsync(exportType).ConfigureAwait(false)));
                    builder2.AddAttribute(29, "Label", StringHelper.TranslateEnum(this, exportType));
                    builder2.CloseComponent();
                }
            }));
            builder.CloseComponent();
            // Only users who meet AccountingAccessPolicy see the separator and the account extract
            // button.
            builder.OpenComponent<AuthorizeView>(31);
            builder.AddAttribute(32, "Policy", "AccountingAccessPolicy");
            builder.AddAttribute(33, "Authorized", (RenderFragment<AuthenticationState>)(authState => builder2 =>
            {
                builder2.AddMarkupContent(34, "<div class=\"vertical-separator\" b-uhxh7oxoes></div>");
                builder2.OpenComponent<AccountExtractButton>(35);
                builder2.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.OpenComponent<Spacer4>(37);
            builder.AddAttribute(38, "Vertical", true);
            builder.CloseComponent();
            builder.OpenElement(40, "div");
            builder.AddAttribute(41, ScopeAttribute);
            // The grid gets its pages from RemoteDataAsync and shows each bill's BillSchedules as
            // detail rows. It scrolls to the pagination after a page change and shows the
            // no-result text only when no search is pending.
            builder.OpenComponent<DataGrid<BillModel>>(42);
            builder.AddAttribute(43, "RemoteDataProvider", new DataGridRemoteDataProvider<BillModel>(RemoteDataAsync));
            builder.AddAttribute(44, "DataDetail", new Func<BillModel, IEnumerable<BillModel>>(model => model.BillSchedules));
            builder.AddAttribute(45, "class", "no-alternate-color box-shadow");
            builder.AddAttribute(46, "Options", _options);
            builder.AddAttribute(47, "id", DataGridId);
            builder.AddAttribute(48, "IdDatagrid", DataGridId);
            builder.AddAttribute(49, "SelectionChanged", EventCallback.Factory.Create<IEnumerable<BillModel>>(this, OnSelectionChange));
            builder.AddAttribute(50, "OnPageChanged", EventCallback.Factory.Create<int>(this, _ => ScrollToPaginationButtons()));
            builder.AddAttribute(51, "EmptyListTemplate", (RenderFragment)(builder2 =>
            {
                if (!OnSearchingDatas)
                {
                    builder2.OpenElement(52, "div");
                    builder2.AddAttribute(53, "class", "no-result");
                    builder2.AddAttribute(54, ScopeAttribute);
                    builder2.AddContent(55, Loc["NoResult"].Value);
                    builder2.CloseElement();
                }
            }));
            builder.AddAttribute(56, "HeaderTemplate", (RenderFragment)(builder2 =>
            {
                builder2.OpenComponent<DataGridHeader<BillModel>>(57);
                builder2.AddAttribute(58, "SortNone", DatagridHelper.SortNone);
                builder2.AddAttribute(59, "SortAscending", DatagridHelper.SortAscending);
                builder2.AddAttribute(60, "SortDescending", DatagridHelper.SortDescending);
                builder2.CloseComponent();
            }));
            builder.AddAttribute(61, "ColumnsTemplate", (RenderFragment)BuildColumns);
            // Captures the grid for ResetFilter, ItemsPerPageChanged and
            // OnCreditCardPaymentSuccess. Sequence 366 follows every number used in BuildColumns
            // and its helpers, the highest being 365.
            builder.AddComponentReferenceCapture(366, value => _grid = (DataGrid<BillModel>)value);
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();

            // The modules render with their own buttons hidden, and row actions open them through
            // the captured references.
            builder.OpenComponent<CreditCardPaymentModule>(367);
            builder.AddAttribute(368, "PaymentSuccess", EventCallback.Factory.Create(this, OnCreditCardPaymentSuccess));
            builder.AddComponentReferenceCapture(369, value => _creditCardPaymentModule = (CreditCardPaymentModule)value);
            builder.CloseComponent();
            builder.OpenComponent<CreditCardUpdateModule>(370);
            builder.AddAttribute(371, "ShowButton", false);
            builder.AddComponentReferenceCapture(372, value => _creditCardModule = (CreditCardUpdateModule)value);
            builder.CloseComponent();
            builder.OpenComponent<Components.IBAN.IbanModule>(373);
            builder.AddAttribute(374, "ShowButton", false);
            builder.AddComponentReferenceCapture(375, value => _ibanModule = (Components.IBAN.IbanModule)value);
            builder.CloseComponent();
            builder.OpenComponent<ChangePaymentModeModule>(376);
            builder.AddAttribute(377, "ShowButton", false);
            builder.AddComponentReferenceCapture(378, value => _changePaymentModeModule = (ChangePaymentModeModule)value);
            builder.CloseComponent();
        }

        /// <summary>
        /// Columns in display order: number, typology (only with the Rvd or Expert policy), date,
        /// amount, payment mode, status, and actions. Each filter input updates _filterContext and
        /// also pushes its value to the grid. The select filters are built by BuildSelectFilter,
        /// which uses seven sequence numbers.
        /// </summary>
        private void BuildColumns(RenderTreeBuilder builder)
        {
            builder.OpenComponent<DataGridColumn<BillModel>>(62);
            builder.AddAttribute(63, "Name", Loc["Bill"].Value);
            builder.AddAttribute(64, "IsOrderable", true);
            builder.AddAttribute(65, "IsFilterable", true);
            builder.AddAttribute(66, "PropertyExpression", (Expression<Func<BillModel, object>>)(model => model.Number));
            // Bill numbers match with Contains, so a partial number is sent as typed.
            builder.AddAttribute(67, "FilterCondition", (Privivan.Blazor.Components.Condition?)Privivan.Blazor.Components.Condition.Contains);
            builder.AddAttribute(68, "Filter", (RenderFragment<DataGridColumn<BillModel>>)(filterContext => builder2 =>
            {
                builder2.OpenComponent<DiscoveryInputText>(69);
                builder2.AddAttribute(70, "AcceptedChars", filterNumberAcceptedChars);
                builder2.AddAttribute(71, "UseEditForm", false);
                builder2.AddAttribute(72, "Label", Loc["BillPlaceholder"].Value);
                // Typing and committing the input both push the value to the grid, each time
                // storing it under Number first.
                builder2.AddAttribute(73, "OnInputCallBack", EventCallback.Factory.Create<ChangeEventArgs>(this, async value => await OnDataGridValueChangedWithFilterContext(filterContext, value, "Number")));
                builder2.AddAttribute(74, "Value", _filterContext.CreateValue<string>("Number", null));
                builder2.AddAttribute(75, "ValueChanged", EventCallback.Factory.Create<string>(this, _filterContext.CreateEventCallback<string, string>("Number", null)));
                builder2.AddAttribute(76, "OnChangeCallBack", EventCallback.Factory.Create<ChangeEventArgs>(this, async value => await OnDataGridValueChangedWithFilterContext(filterContext, value, "Number")));
                builder2.CloseComponent();
            }));
            builder.AddAttribute(77, "Template", (RenderFragment<BillModel>)(context => builder2 => BuildBillNumberCell(builder2, context)));
            builder.AddAttribute(99, "TooltipTextContent", (RenderFragment<BillModel>)(context => builder2 => builder2.AddContent(100, context.Number)));
            builder.CloseComponent();

            // Rendered only when IsRvdOrExpertPolicy is true; otherwise _typologyColumn stays
            // null.
            if (IsRvdOrExpertPolicy)
            {
                builder.OpenComponent<DataGridColumn<BillModel>>(101);
                builder.AddAttribute(102, "Name", Loc["Typology"].Value);
                builder.AddAttribute(103, "IsFilterable", true);
                builder.AddAttribute(104, "PropertyExpression", (Expression<Func<BillModel, object>>)(model => model.Typology));
                // The select filter uses sequences 106 to 112, so the template starts at 113.
                builder.AddAttribute(105, "Filter", (RenderFragment<DataGridColumn<BillModel>>)(filterContext => builder2 =>
                    BuildSelectFilter(builder2, 106, filterContext, Loc["TypologyPlaceHolder"].Value, TypologyDictionary, "TypologyAsString")));
                builder.AddAttribute(113, "Template", (RenderFragment<BillModel>)(context => builder2 =>
                {
                    builder2.OpenElement(114, "div");
                    builder2.AddAttribute(115, "class", "sub-cell datagrid-master-cell");
                    builder2.AddAttribute(116, ScopeAttribute);
                    builder2.OpenElement(117, "div");
                    builder2.AddAttribute(118, ScopeAttribute);
                    builder2.AddContent(119, StringHelper.TranslateEnum(this, context.Typology));
                    builder2.CloseElement();
                    builder2.CloseElement();
                }));
                builder.AddComponentReferenceCapture(120, value => _typologyColumn = (DataGridColumn<BillModel>)value);
                builder.CloseComponent();
            }

            builder.OpenComponent<DataGridColumn<BillModel>>(121);
            builder.AddAttribute(122, "Name", Loc["Date"].Value);
            builder.AddAttribute(123, "IsOrderable", true);
            builder.AddAttribute(124, "IsFilterable", true);
            // Filters with Between and sorts newest first by default, the same sort
            // RemoteDataAsync falls back to.
            builder.AddAttribute(125, "FilterCondition", (Privivan.Blazor.Components.Condition?)Privivan.Blazor.Components.Condition.Between);
            builder.AddAttribute(126, "PropertyExpression", (Expression<Func<BillModel, object>>)(model => model.DateLocal));
            builder.AddAttribute(127, "FilterFormats", (IEnumerable<string>)DateTimeFormats);
            builder.AddAttribute(128, "DefaultSortDirection", SortDirection.Descending);
            builder.AddAttribute(129, "IsDefaultSort", true);
            builder.AddAttribute(130, "Filter", (RenderFragment<DataGridColumn<BillModel>>)(filterContext => builder2 =>
            {
                // The calendar sits inside an EditForm bound to the view model, because it is set
                // up with UseEditForm true.
                builder2.OpenComponent<EditForm>(131);
                builder2.AddAttribute(132, "Model", (object)ViewModel);
                builder2.AddAttribute(133, "ChildContent", (RenderFragment<EditContext>)(editContext => builder3 =>
                {
                    builder3.OpenComponent<DiscoveryInputCalendar>(134);
                    builder3.AddAttribute(135, "Label", Loc["DatePlaceholder"].Value);
                    builder3.AddAttribute(136, "UseEditForm", true);
                    // The range array goes straight to the grid. From and To are stored in the
                    // filter context under StartDateLocal and EndDateLocal, where GetFields reads
                    // them.
                    builder3.AddAttribute(137, "RangeChanged", EventCallback.Factory.Create<DateTime[]>(this, async range => await OnDataGridValueChanged(filterContext, new ChangeEventArgs() { Value = range })));
                    builder3.AddAttribute(138, "From", _filterContext.CreateValue<DateTime>("StartDateLocal", null));
                    builder3.AddAttribute(139, "FromChanged", EventCallback.Factory.Create<DateTime>(this, _filterContext.CreateEventCallback<DateTime, DateTime>("StartDateLocal", null)));
                    builder3.AddAttribute(140, "To", _filterContext.CreateValue<DateTime>("EndDateLocal", null));
                    builder3.AddAttribute(141, "ToChanged", EventCallback.Factory.Create<DateTime>(this, _filterContext.CreateEventCallback<DateTime, DateTime>("EndDateLocal", null)));
                    builder3.CloseComponent();
                }));
                builder2.CloseComponent();
            }));
            builder.AddAttribute(142, "Template", (RenderFragment<BillModel>)(context => builder2 =>
            {
                builder2.OpenElement(143, "div");
                builder2.AddAttribute(144, "class", "sub-cell");
                builder2.AddAttribute(145, ScopeAttribute);
                builder2.AddContent(146, context.DateLocal.ToString("d"));
                builder2.CloseElement();
            }));
            builder.AddComponentReferenceCapture(147, value => _dateLocalColumn = (DataGridColumn<BillModel>)value);
            builder.CloseComponent();

            builder.OpenComponent<DataGridColumn<BillModel>>(149);
            builder.AddAttribute(150, "Name", Loc["AmountAllTaxes"].Value);
            builder.AddAttribute(151, "IsOrderable", true);
            builder.AddAttribute(152, "IsFilterable", true);
            // Shows and filters on the formatted amount string. GetFields sends a
            // StringAmountAllTaxes filter as AmountAllTaxes with Equals.
            builder.AddAttribute(153, "PropertyExpression", (Expression<Func<BillModel, object>>)(model => model.StringAmountAllTaxes));
            builder.AddAttribute(154, "TextAlignment", Alignment.Right);
            builder.AddAttribute(155, "Filter", (RenderFragment<DataGridColumn<BillModel>>)(filterContext => builder2 =>
            {
                builder2.OpenComponent<DiscoveryInputText>(156);
                builder2.AddAttribute(157, "AcceptedChars", filterAmountAcceptedChars);
                builder2.AddAttribute(158, "UseEditForm", false);
                builder2.AddAttribute(159, "Label", Loc["AmountAllTaxesPlaceholder"].Value);
                builder2.AddAttribute(160, "Value", _filterContext.CreateValue<string>("FilterAmountAllTaxes", null));
                builder2.AddAttribute(161, "ValueChanged", EventCallback.Factory.Create<string>(this, _filterContext.CreateEventCallback<string, string>("FilterAmountAllTaxes", null)));
                builder2.AddAttribute(162, "OnInputCallBack", EventCallback.Factory.Create<ChangeEventArgs>(this, async value => await OnDataGridValueChangedWithFilterContext(filterContext, value, "FilterAmountAllTaxes")));
                builder2.AddAttribute(163, "OnChangeCallBack", EventCallback.Factory.Create<ChangeEventArgs>(this, async value => await OnDataGridValueChangedWithFilterContext(filterContext, value, "FilterAmountAllTaxes")));
                builder2.CloseComponent();
            }));
            builder.AddAttribute(164, "Template", (RenderFragment<BillModel>)(context => builder2 =>
            {
                builder2.OpenElement(165, "div");
                builder2.AddAttribute(166, "class", "sub-cell");
                builder2.AddAttribute(167, ScopeAttribute);
                builder2.AddContent(168, context.StringAmountAllTaxes);
                builder2.CloseElement();
            }));
            builder.CloseComponent();

            builder.OpenComponent<DataGridColumn<BillModel>>(170);
            builder.AddAttribute(171, "Name", Loc["PaymentMode"].Value);
            builder.AddAttribute(172, "IsFilterable", true);
            builder.AddAttribute(173, "PropertyExpression", (Expression<Func<BillModel, object>>)(model => model.PaymentMode));
            // The select filter uses sequences 175 to 181 and stores its value under
            // PaymentModeAsString.
            builder.AddAttribute(174, "Filter", (RenderFragment<DataGridColumn<BillModel>>)(filterContext => builder2 =>
                BuildSelectFilter(builder2, 175, filterContext, Loc["PaymentModePlaceHolder"].Value, PaymentModeDictionary, "PaymentModeAsString")));
            builder.AddAttribute(182, "Template", (RenderFragment<BillModel>)(context => builder2 =>
            {
                builder2.OpenElement(183, "div");
                builder2.AddAttribute(184, "class", "sub-cell");
                builder2.AddAttribute(185, ScopeAttribute);
                builder2.AddContent(186, StringHelper.TranslateEnum(this, context.PaymentMode));
                builder2.CloseElement();
            }));
            builder.AddComponentReferenceCapture(187, value => _paymentModeColumn = (DataGridColumn<BillModel>)value);
            builder.CloseComponent();

            builder.OpenComponent<DataGridColumn<BillModel>>(189);
            builder.AddAttribute(190, "Name", Loc["Status"].Value);
            builder.AddAttribute(191, "IsFilterable", true);
            builder.AddAttribute(192, "PropertyExpression", (Expression<Func<BillModel, object>>)(model => model.StatusBill));
            // The select filter uses sequences 194 to 200 and stores its value under
            // StatusBillAsString.
            builder.AddAttribute(193, "Filter", (RenderFragment<DataGridColumn<BillModel>>)(filterContext => builder2 =>
                BuildSelectFilter(builder2, 194, filterContext, Loc["StatusPlaceHolder"].Value, PaymentStatusDictionary, "StatusBillAsString")));
            builder.AddAttribute(201, "Template", (RenderFragment<BillModel>)(context => builder2 =>
            {
                builder2.OpenElement(202, "div");
                // Colour class from the bill's status, and text from GetStatusLabel, which may
                // show counts such as 1/3.
                builder2.AddAttribute(203, "class", "bill-list-payment-mode " + GetPaymentModeStatusColor(context?.StatusBill));
                builder2.AddAttribute(204, "data-tutorial", TutorialManager.GetElementDataAttributes(TutorialManager.Bills_BillsList_Status));
                builder2.AddAttribute(205, ScopeAttribute);
                builder2.AddContent(206, GetStatusLabel(context));
                builder2.CloseElement();
            }));
            builder.AddComponentReferenceCapture(207, value => _statusColumn = (DataGridColumn<BillModel>)value);
            builder.CloseComponent();

            // The actions column's filter slot holds the reset-filter button, which is disabled
            // while there is nothing to reset. Each of its cells holds the row actions built by
            // BuildBillActions.
            builder.OpenComponent<DataGridColumn<BillModel>>(209);
            builder.AddAttribute(210, "DisabledDefaultTooltip", true);
            builder.AddAttribute(211, "Name", Loc["Actions"].Value);
            builder.AddAttribute(212, "IsOrderable", false);
            builder.AddAttribute(213, "IsFilterable", true);
            builder.AddAttribute(214, "Width", DatagridHelper.ActionColumnWidth(1));
            builder.AddAttribute(215, "Filter", (RenderFragment<DataGridColumn<BillModel>>)(filterContext => builder2 =>
            {
                builder2.OpenComponent<Privivan.Blazor.Components.Tooltip>(216);
                builder2.AddAttribute(217, "ContainerId", DataGridId);
                builder2.AddAttribute(218, "TooltipAnchor", (RenderFragment<bool>)(anchorContext => builder3 =>
                {
                    builder3.OpenElement(219, "button");
                    builder3.AddAttribute(220, "disabled", FilterDisabled);
                    builder3.AddAttribute(221, "class", CancelFilterClass);
                    builder3.AddAttribute(222, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ResetFilter));
                    builder3.AddAttribute(223, ScopeAttribute);
                    builder3.AddContent(224, IconsManager.GetSvg(Icons.FilterOff));
                    builder3.CloseElement();
                }));
                builder2.AddAttribute(225, "TooltipContent", (RenderFragment)(builder3 => builder3.AddContent(226, Loc["ResetFilter"].Value)));
                builder2.CloseComponent();
            }));
            builder.AddAttribute(227, "Template", (RenderFragment<BillModel>)(context => builder2 => BuildBillActions(builder2, context)));
            builder.CloseComponent();
        }

        /// <summary>
        /// Renders a select bound to propertyName in the filter context, using sequence through
        /// sequence + 6, so callers leave seven numbers free. A change stores the value and pushes
        /// it to the grid.
        /// </summary>
        private void BuildSelectFilter(RenderTreeBuilder builder, int sequence, DataGridColumn<BillModel> filterContext, string placeholder, IReadOnlyDictionary<string, string> data, string propertyName)
        {
            builder.OpenComponent<DiscoveryInputSelect>(sequence);
            builder.AddAttribute(sequence + 1, "placeholder", placeholder);
            builder.AddAttribute(sequence + 2, "Data", data);
            builder.AddAttribute(sequence + 3, "Value", _filterContext.CreateValue<string>(propertyName, null));
            builder.AddAttribute(sequence + 4, "ValueChanged", EventCallback.Factory.Create<string>(this, _filterContext.CreateEventCallback<string, string>(propertyName, null)));
            builder.AddAttribute(sequence + 5, "OnChange", EventCallback.Factory.Create<ChangeEventArgs>(this, async value => await OnDataGridValueChangedWithFilterContext(filterContext, value, propertyName)));
            builder.AddAttribute(sequence + 6, "focusClass", "list-selected-focus");
            builder.CloseComponent();
        }

        /// <summary>
        /// Three cases. A bill with schedules gets a toggle button, labelled with its number, that
        /// expands its detail rows. A bank schedule row shows the Echeance label with its due
        /// index. Any other bill shows its plain number.
        /// </summary>
        private void BuildBillNumberCell(RenderTreeBuilder builder, BillModel context)
        {
            builder.OpenElement(78, "div");
            builder.AddAttribute(79, "class", "sub-cell datagrid-master-cell");
            builder.AddAttribute(80, ScopeAttribute);
            if (context?.BillSchedules?.Any() == true)
            {
                builder.OpenElement(81, "div");
                builder.AddAttribute(82, "class", "ellipsis");
                builder.AddAttribute(83, ScopeAttribute);
                builder.OpenComponent<DataGridDetailRowToggleButton<BillModel>>(84);
                builder.AddAttribute(85, "class", "btn-round s cta-2");
                builder.AddAttribute(86, "AdditionnalCellClass", "labeled-cta");
                builder.AddAttribute(87, "LabelButton", (RenderFragment)(builder2 =>
                {
                    builder2.OpenElement(88, "div");
                    builder2.AddAttribute(89, ScopeAttribute);
                    builder2.AddContent(90, context.Number);
                    builder2.CloseElement();
                }));
                builder.CloseComponent();
                builder.CloseElement();
            }
            else if (context.IsBankSchedule)
            {
                builder.OpenElement(91, "div");
                builder.AddAttribute(92, "class", "bill-schedule");
                builder.AddAttribute(93, ScopeAttribute);
                builder.AddContent(94, $"{Loc["Echeance"]} {context.DueIndex}");
                builder.CloseElement();
            }
            else
            {
                builder.OpenElement(95, "div");
                builder.AddAttribute(96, "class", "bill-schedule");
                builder.AddAttribute(97, ScopeAttribute);
                builder.AddContent(98, context.Number);
                builder.CloseElement();
            }
            builder.CloseElement();
        }

        /// <summary>
        /// The cell is keyed by the bill's hash code. When DeliveryHelper.CanDisplayCode allows
        /// BatchSets.BillActions, a row gets a download icon or the click menu, as chosen by
        /// ShowDownloadButtonOnly and ShowExtendedMenuButton. Otherwise every row except bank
        /// schedules gets the download icon.
        /// </summary>
        private void BuildBillActions(RenderTreeBuilder builder, BillModel context)
        {
            builder.OpenElement(228, "div");
            builder.AddAttribute(229, "class", "grid-btns");
            builder.AddAttribute(230, ScopeAttribute);
            builder.SetKey(context.GetHashCode());
            if (DeliveryHelper.CanDisplayCode(BatchSets.BillActions, Configuration, null))
            {
                if (ShowDownloadButtonOnly(context))
                {
                    builder.OpenComponent<Privivan.Blazor.Components.Tooltip>(231);
                    builder.AddAttribute(232, "ContainerId", DataGridId);
                    builder.AddAttribute(233, "Mode", TooltipMode.Hover);
                    // BuildDownloadIcon uses sequences 235 to 249, so the tooltip content resumes
                    // at 250.
                    builder.AddAttribute(234, "TooltipAnchor", (RenderFragment<bool>)(anchorContext => builder2 => BuildDownloadIcon(builder2, 235, context)));
                    builder.AddAttribute(250, "TooltipContent", (RenderFragment)(builder2 => builder2.AddContent(251, Loc["Download"].Value)));
                    builder.CloseComponent();
                }
                else if (ShowExtendedMenuButton(context))
                {
                    builder.OpenComponent<Privivan.Blazor.Components.Tooltip>(252);
                    builder.AddAttribute(253, "ContainerId", DataGridId);
                    builder.AddAttribute(254, "Mode", TooltipMode.Click);
                    builder.AddAttribute(255, "AllowSingleTooltip", true);
                    // The anchor adds active_anchor while the click tooltip is open. The menu
                    // tooltip is set with AllowSingleTooltip.
                    builder.AddAttribute(256, "TooltipAnchor", (RenderFragment<bool>)(anchorContext => builder2 =>
                    {
                        builder2.OpenElement(257, "div");
                        builder2.AddAttribute(258, "class", "material-icons " + (anchorContext ? "active_anchor" : ""));
                        builder2.AddAttribute(259, "data-tutorial", TutorialManager.GetElementDataAttributes(TutorialManager.Bills_BillsList_Download));
                        builder2.AddAttribute(260, ScopeAttribute);
                        builder2.AddMarkupContent(261, "<span class=\"material-icons\" b-uhxh7oxoes>more_vert</span>");
                        builder2.CloseElement();
                    }));
                    builder.AddAttribute(262, "TooltipContent", (RenderFragment)(builder2 => builder2.AddContent(263, Loc["ShowActions"].Value)));
                    builder.AddAttribute(264, "TooltipClickedContent", (RenderFragment)(builder2 => BuildBillActionsMenu(builder2, context)));
                    builder.CloseComponent();
                }
            }
            else if (!context.IsBankSchedule)
            {
                builder.OpenComponent<Privivan.Blazor.Components.Tooltip>(345);
                builder.AddAttribute(346, "ContainerId", DataGridId);
                builder.AddAttribute(347, "Mode", TooltipMode.Hover);
                builder.AddAttribute(348, "TooltipAnchor", (RenderFragment<bool>)(anchorContext => builder2 => BuildDownloadIcon(builder2, 349, context)));
                builder.AddAttribute(364, "TooltipContent", (RenderFragment)(builder2 => builder2.AddContent(365, Loc["Download"].Value)));
                builder.CloseComponent();
            }
            builder.CloseElement();
        }

        /// <summary>
        /// Offers at most one payment action. Unpaid bills get card payment; otherwise card bills
        /// get a card update and direct debit bills get an IBAN update. Every bill not paid by
        /// direct debit also gets a payment mode change. Example: an unpaid direct debit bill shows
        /// only the pay action and the download. Each labeled action takes fifteen numbers, hence
        /// 265, 280, 295 and 310.
        /// </summary>
        private void BuildBillActionsMenu(RenderTreeBuilder builder, BillModel context)
        {
            if (context.StatusBill == PaymentStatusDto.Unpaid)
            {
                BuildLabeledAction(builder, 265, EventCallback.Factory.Create<MouseEventArgs>(this, async () => await OnShowCreditCardPaymentModal(context)), Icons.CreditCard, Loc["ToPay"].Value);
            }
            else if (context.PaymentMode == PaymentModeDto.CreditCard)
            {
                BuildLabeledAction(builder, 280, EventCallback.Factory.Create<MouseEventArgs>(this, OnShowCreditCardUpdateModal), Icons.Refresh, $"{Loc["Refresh"]} {Loc["MyCb"]}");
            }
            else if (context.PaymentMode == PaymentModeDto.DirectDebit)
            {
                BuildLabeledAction(builder, 295, EventCallback.Factory.Create<MouseEventArgs>(this, OnShowIbanUpdateModal), Icons.Refresh, $"{Loc["Refresh"]} {Loc["MyRib"]}");
            }

            if (context.PaymentMode != PaymentModeDto.DirectDebit)
            {
                BuildLabeledAction(builder, 310, EventCallback.Factory.Create<MouseEventArgs>(this, async () => await OnShowChangePaymentModeModal(context)), Icons.SwapHoriz, Loc["UpdatePaymentMode"].Value);
            }

            // OpenFileDownloader leaves its component open; the child content and the
            // CloseComponent call below complete it.
            OpenFileDownloader(builder, 325, context);
            builder.AddAttribute(333, "ChildContent", (RenderFragment)(builder2 =>
            {
                builder2.OpenElement(334, "div");
                builder2.AddAttribute(335, "class", "labeled-cta");
                builder2.AddAttribute(336, ScopeAttribute);
                builder2.OpenElement(337, "div");
                builder2.AddAttribute(338, "class", "material-icons btn-round m cta-2");
                builder2.AddAttribute(339, ScopeAttribute);
                builder2.AddContent(340, IconsManager.GetSvg(Icons.Download));
                builder2.CloseElement();
                builder2.OpenElement(342, "label");
                builder2.AddAttribute(343, ScopeAttribute);
                builder2.AddContent(344, Loc["Download"].Value);
                builder2.CloseElement();
                builder2.CloseElement();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// A clickable icon and label followed by a vertical spacer, using sequence through
        /// sequence + 14.
        /// </summary>
        private void BuildLabeledAction(RenderTreeBuilder builder, int sequence, EventCallback<MouseEventArgs> onClick, Icons icon, string label)
        {
            builder.OpenElement(sequence, "div");
            builder.AddAttribute(sequence + 1, "onclick", onClick);
            builder.AddAttribute(sequence + 2, "class", "labeled-cta");
            builder.AddAttribute(sequence + 3, ScopeAttribute);
            builder.OpenElement(sequence + 4, "div");
            builder.AddAttribute(sequence + 5, "class", "material-icons btn-round m cta-2");
            builder.AddAttribute(sequence + 6, ScopeAttribute);
            builder.AddContent(sequence + 7, IconsManager.GetSvg(icon));
            builder.CloseElement();
            builder.OpenElement(sequence + 9, "label");
            builder.AddAttribute(sequence + 10, ScopeAttribute);
            builder.AddContent(sequence + 11, label);
            builder.CloseElement();
            builder.CloseElement();
            builder.OpenComponent<Spacer2>(sequence + 13);
            builder.AddAttribute(sequence + 14, "Vertical", true);
            builder.CloseComponent();
        }

        /// <summary>
        /// Opens a FileDownloader for the bill's download link, with a file name of its number plus
        /// .pdf, and wires start, failure and finish to the in-flight tracking. It uses sequence
        /// through sequence + 7 and leaves the component open, so each caller must add content and
        /// call CloseComponent. CanDownload is read at render time.
        /// </summary>
        private void OpenFileDownloader(RenderTreeBuilder builder, int sequence, BillModel model)
        {
            builder.OpenComponent<FileDownloader>(sequence);
            builder.AddAttribute(sequence + 1, "Url", model.DownloadLink);
            builder.AddAttribute(sequence + 2, "FileName", string.Format("{0}.pdf", model.Number));
            builder.AddAttribute(sequence + 3, "Identifier", (object)model);
            builder.AddAttribute(sequence + 4, "DownloadStarted", EventCallback.Factory.Create<object>(this, LaunchDownload));
            builder.AddAttribute(sequence + 5, "DownloadFailed", EventCallback.Factory.Create<object>(this, DownloadFailed));
            builder.AddAttribute(sequence + 6, "DownloadFinished", EventCallback.Factory.Create<object>(this, DownloadSuccess));
            builder.AddAttribute(sequence + 7, "CanDownload", CanDownloadModel(model));
        }

        /// <summary>
        /// The downloader takes sequence through sequence + 7 and its icon child takes sequence + 8
        /// through sequence + 14. So a call at 235 resumes at 250, and a call at 349 resumes at
        /// 364. The icon gets the disabled class while its download runs.
        /// </summary>
        private void BuildDownloadIcon(RenderTreeBuilder builder, int sequence, BillModel model)
        {
            OpenFileDownloader(builder, sequence, model);
            builder.AddAttribute(sequence + 8, "ChildContent", (RenderFragment)(builder2 =>
            {
                builder2.OpenComponent<IconComponent>(sequence + 9);
                builder2.AddAttribute(sequence + 10, "class", DisabledButtonCssClass(model));
                builder2.AddAttribute(sequence + 11, "data-tutorial", TutorialManager.GetElementDataAttributes(TutorialManager.Bills_BillsList_Download));
                builder2.AddAttribute(sequence + 12, "IconStyle", IconStyle.Filled);
                builder2.AddAttribute(sequence + 13, "Icon", Icons.Download);
                builder2.AddAttribute(sequence + 14, "Size", IconSize.Medium);
                builder2.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Mobile layout inside a cascade of BackToTopReference. It renders a full-screen filter
        /// menu hosting BillListFilterMobile, fed the view model and the shown count. Then come a
        /// filter button, a PDF export button with the total, a bank schedule menu, and one
        /// collapsible card per loaded bill. After the cards come the show-more and back-to-top
        /// buttons; when there are no bills, the no-result text is shown instead.
        /// </summary>
        private void BuildMobileContent(RenderTreeBuilder builder)
        {
            builder.OpenComponent<CascadingValue<ElementReference>>(379);
            builder.AddAttribute(380, "Value", BackToTopReference);
            builder.AddAttribute(381, "IsFixed", false);
            builder.AddAttribute(382, "ChildContent", (RenderFragment)(builder2 =>
            {
                builder2.OpenElement(383, "div");
                builder2.AddAttribute(384, "class", "model-list-header");
                builder2.AddAttribute(385, ScopeAttribute);
                builder2.OpenComponent<NavMenuMobile>(386);
                builder2.AddAttribute(387, "Display", NavMenuDisplay.Fullscreen);
                builder2.AddAttribute(388, "class", "mobile-page-ctn input");
                builder2.AddAttribute(389, "BodyDataAttribute", "navmenumobile_filter");
                builder2.AddAttribute(390, "HeaderTemplate", (RenderFragment)(builder3 =>
                {
                    builder3.OpenElement(391, "div");
                    builder3.AddAttribute(392, ScopeAttribute);
                    builder3.AddContent(393, Loc["Filter"].Value);
                    builder3.CloseElement();
                }));
                builder2.AddAttribute(394, "BodyTemplate", (RenderFragment)(builder3 =>
                {
                    builder3.OpenComponent<CascadingValue<IBillsListViewModel>>(395);
                    builder3.AddAttribute(396, "Value", ViewModel);
                    builder3.AddAttribute(397, "ChildContent", (RenderFragment)(builder4 =>
                    {
                        builder4.OpenComponent<BillListFilterMobile>(398);
                        builder4.AddAttribute(399, "ItemToShow", _showedItemsNumber);
                        builder4.CloseComponent();
                    }));
                    builder3.CloseComponent();
                }));
                // Keyed so the menu keeps its identity across renders, using an id from
                // InputHelper.CreateId.
                builder2.SetKey("navmenumobile_" + InputHelper.CreateId("FilterMobile", null));
                builder2.AddComponentReferenceCapture(400, value => _filterNavMenuMobile = (NavMenuMobile)value);
                builder2.CloseComponent();

                builder2.OpenElement(402, "div");
                builder2.AddAttribute(403, ScopeAttribute);
                builder2.OpenElement(404, "button");
                builder2.AddAttribute(405, "class", "btn-2 cta icon-left filter");
                builder2.AddAttribute(406, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnFiterNavMenuMobileOpen));
                builder2.AddAttribute(407, ScopeAttribute);
                builder2.OpenElement(408, "div");
                builder2.AddAttribute(409, "class", "filter-text");
                builder2.AddAttribute(410, ScopeAttribute);
                builder2.OpenElement(411, "span");
                builder2.AddAttribute(412, "class", "material-icons");
                builder2.AddAttribute(413, ScopeAttribute);
                builder2.AddContent(414, IconsManager.GetSvg(Icons.Filter));
                builder2.CloseElement();
                builder2.OpenElement(416, "span");
                builder2.AddAttribute(417, "class", "align-center");
                builder2.AddAttribute(418, ScopeAttribute);
                builder2.AddContent(419, Loc["Filter"].Value);
                builder2.CloseElement();
                builder2.CloseElement();
                builder2.OpenElement(421, "span");
                builder2.AddAttribute(422, "class", "material-icons");
                builder2.AddAttribute(423, ScopeAttribute);
                builder2.AddContent(424, IconsManager.GetSvg(Icons.ChevronDown));
                builder2.CloseElement();
                builder2.CloseElement();
                builder2.CloseElement();

                builder2.OpenComponent<Spacer2>(426);
                builder2.AddAttribute(427, "Vertical", true);
                builder2.CloseComponent();

                builder2.OpenElement(429, "div");
                builder2.AddAttribute(430, "class", "flex-row align-center");
                builder2.AddAttribute(431, ScopeAttribute);
                builder2.OpenElement(432, "button");
                builder2.AddAttribute(433, "class", "btn-2 cta-2");
                // Always exports as PDF, through the same path the desktop list uses.
                builder2.AddAttribute(434, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, async () => await OnExportTypeSelectedAsync(ExportType.Pdf).ConfigureAwait(false)));
                builder2.AddAttribute(435, ScopeAttribute);
                builder2.OpenElement(436, "span");
                builder2.AddAttribute(437, ScopeAttribute);
                builder2.AddContent(438, Loc["ExportToPdf"].Value);
                builder2.AddContent(439, " (");
                builder2.AddContent(440, ViewModel.TotalItems);
                builder2.AddContent(441, ")");
                builder2.CloseElement();
                builder2.CloseElement();
                builder2.CloseElement();
                builder2.CloseElement();

                builder2.OpenComponent<NavMenuMobile>(443);
                builder2.AddAttribute(444, "Display", NavMenuDisplay.Fullscreen);
                builder2.AddAttribute(445, "class", "mobile-page-ctn input");
                builder2.AddAttribute(446, "BodyDataAttribute", "navmenumobile_Createuser");
                builder2.AddAttribute(447, "HeaderTemplate", (RenderFragment)(builder3 =>
                {
                    builder3.OpenElement(448, "div");
                    builder3.AddAttribute(449, ScopeAttribute);
                    // Title built from CurrentBillModel, which OnBankSchedulePaid sets before it
                    // opens this menu.
                    builder3.AddContent(450, GetBankSchedulePaidTitle);
                    builder3.CloseElement();
                }));
                builder2.AddAttribute(451, "BodyTemplate", (RenderFragment)(builder3 =>
                {
                    builder3.OpenComponent<BankScheduleList>(452);
                    builder3.AddAttribute(453, "Model", CurrentBillModel);
                    builder3.CloseComponent();
                }));
                builder2.SetKey("navmenumobile_" + InputHelper.CreateId("BankScheduleMobile", null));
                builder2.AddComponentReferenceCapture(454, value => _bankScheduleNavMenuMobile = (NavMenuMobile)value);
                builder2.CloseComponent();

                if (ViewModel.Any())
                {
                    foreach (var bill in ViewModel)
                    {
                        builder2.OpenComponent<Collapsible>(455);
                        builder2.AddAttribute(456, "Id", InputHelper.CreateId(bill.Number, null));
                        builder2.AddAttribute(457, "Collapsed", true);
                        builder2.AddAttribute(458, "MobileOverlay", false);
                        builder2.AddAttribute(459, "OnToggle", EventCallback.Factory.Create<Collapsible>(this, ScrollToMobileBill));
                        builder2.AddAttribute(460, "HeaderTemplate", (RenderFragment)(builder3 => builder3.AddContent(461, bill.Number)));
                        builder2.AddAttribute(462, "ChildContent", (RenderFragment)(builder3 => BuildMobileBill(builder3, bill)));
                        // Each card is keyed by its bill's hash code and starts collapsed;
                        // expanding it scrolls to it through ScrollToMobileBill.
                        builder2.SetKey(bill.GetHashCode());
                        builder2.CloseComponent();
                    }

                    builder2.OpenElement(584, "div");
                    builder2.AddAttribute(585, "class", "show-user-btn " + ShowMoreItemsHiddenClass);
                    builder2.AddAttribute(586, ScopeAttribute);
                    builder2.OpenElement(587, "button");
                    builder2.AddAttribute(588, "class", "btn-2 cta-2");
                    builder2.AddAttribute(589, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ShowMoreItems));
                    builder2.AddAttribute(590, ScopeAttribute);
                    builder2.AddContent(591, Loc["ShowMoreBills"].Value);
                    builder2.CloseElement();
                    builder2.CloseElement();
                    builder2.OpenComponent<BackToTopButton>(593);
                    builder2.AddAttribute(594, "ScrollingContenaire", "BackToTopReference");
                    builder2.CloseComponent();
                    // Returning here skips the no-result block below, which is reached only when
                    // the view model is empty.
                    return;
                }

                builder2.OpenElement(595, "div");
                builder2.AddAttribute(596, "class", "no-result");
                builder2.AddAttribute(597, ScopeAttribute);
                builder2.AddContent(598, Loc["NoResult"].Value);
                builder2.CloseElement();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Five label-and-value rows, then an action list. When DeliveryHelper.CanDisplayCode
        /// allows BatchSets.None, rows that are not download-only get termination (Administrator
        /// and Customer only) and a payment mode change, and every row gets the PDF action. Bills
        /// with schedules add a schedule link, and a FileDownloader item always ends the list. Rows
        /// take twelve numbers each and actions nine, hence 466, 478 and 531, 540.
        /// </summary>
        private void BuildMobileBill(RenderTreeBuilder builder, BillModel bill)
        {
            builder.OpenElement(463, "div");
            builder.AddAttribute(464, "class", "user-list-item");
            builder.AddAttribute(465, ScopeAttribute);
            BuildMobileItemRow(builder, 466, Loc["Typology"].ToString(), "item-text", StringHelper.TranslateEnum(this, bill.Typology));
            BuildMobileItemRow(builder, 478, Loc["Date"].ToString(), "item-text", bill.DateLocal.ToString("d"));
            BuildMobileItemRow(builder, 490, Loc["AmountAllTaxes"].ToString(), "item-text", bill.StringAmountAllTaxes);
            BuildMobileItemRow(builder, 502, Loc["PaymentMode"].ToString(), "item-text", StringHelper.TranslateEnum(this, bill.PaymentMode));
            BuildMobileItemRow(builder, 514, Loc["Status"].ToString(), "item-text bill-list-payment-mode " + GetPaymentModeStatusColor(bill?.StatusBill), GetStatusLabel(bill));

            builder.OpenElement(526, "div");
            builder.AddAttribute(527, ScopeAttribute);
            builder.OpenElement(528, "ul");
            builder.AddAttribute(529, "class", "item-actions-list");
            builder.AddAttribute(530, ScopeAttribute);
            if (DeliveryHelper.CanDisplayCode(BatchSets.None, Configuration, null))
            {
                if (!ShowDownloadButtonOnly(bill))
                {
                    if (CanTerminatePayment)
                    {
                        BuildMobileAction(builder, 531, EventCallback.Factory.Create<MouseEventArgs>(this, async () => await OnTerminatePaymentAsync(bill).ConfigureAwait(false)), Loc["TerminatePayment"].Value);
                    }
                    BuildMobileAction(builder, 540, EventCallback.Factory.Create<MouseEventArgs>(this, async () => await OnShowChangePaymentModeModal(bill)), Loc["UpdatePaymentMode"].Value);
                }
                BuildMobileAction(builder, 549, EventCallback.Factory.Create<MouseEventArgs>(this, async () => await OnDownloadAsync(bill).ConfigureAwait(false)), Loc["PdfDownload"].Value);
            }

            if (bill?.BillSchedules?.Any() == true)
            {
                BuildMobileAction(builder, 558, EventCallback.Factory.Create<MouseEventArgs>(this, () => OnBankSchedulePaid(bill)), Loc["SeeBankSchedule"].Value);
            }

            builder.OpenElement(567, "li");
            builder.AddAttribute(568, ScopeAttribute);
            // The downloader uses 569 to 576, so its child content takes 577. The closes that
            // follow end the downloader, the list item, the list, its wrapper and the card.
            OpenFileDownloader(builder, 569, bill);
            builder.AddAttribute(577, "ChildContent", (RenderFragment)(builder2 =>
            {
                builder2.OpenElement(578, "div");
                builder2.AddAttribute(579, "class", "tracked-nav-link");
                builder2.AddAttribute(580, ScopeAttribute);
                builder2.OpenElement(581, "div");
                builder2.AddAttribute(582, ScopeAttribute);
                builder2.AddContent(583, Loc["PdfDownload"].Value);
                builder2.CloseElement();
                builder2.CloseElement();
            }));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// One label-and-value pair using sequence through sequence + 10; the label is upper-cased
        /// with the current culture.
        /// </summary>
        private static void BuildMobileItemRow(RenderTreeBuilder builder, int sequence, string label, string textClass, string text)
        {
            builder.OpenElement(sequence, "div");
            builder.AddAttribute(sequence + 1, ScopeAttribute);
            builder.OpenElement(sequence + 2, "span");
            builder.AddAttribute(sequence + 3, "class", "item-label");
            builder.AddAttribute(sequence + 4, ScopeAttribute);
            builder.AddContent(sequence + 5, label.ToUpper());
            builder.CloseElement();
            builder.OpenElement(sequence + 7, "span");
            builder.AddAttribute(sequence + 8, "class", textClass);
            builder.AddAttribute(sequence + 9, ScopeAttribute);
            builder.AddContent(sequence + 10, text);
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// One action item using sequence through sequence + 8. The callback is bound to mousedown,
        /// not click.
        /// </summary>
        private static void BuildMobileAction(RenderTreeBuilder builder, int sequence, EventCallback<MouseEventArgs> onMouseDown, string label)
        {
            builder.OpenElement(sequence, "li");
            builder.AddAttribute(sequence + 1, ScopeAttribute);
            builder.OpenElement(sequence + 2, "div");
            builder.AddAttribute(sequence + 3, "class", "tracked-nav-link");
            builder.AddAttribute(sequence + 4, "onmousedown", onMouseDown);
            builder.AddAttribute(sequence + 5, ScopeAttribute);
            builder.OpenElement(sequence + 6, "div");
            builder.AddAttribute(sequence + 7, ScopeAttribute);
            builder.AddContent(sequence + 8, label);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        #endregion
    }
}
