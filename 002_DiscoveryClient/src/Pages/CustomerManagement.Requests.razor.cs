/*
 * Drives the customer list page: it renders the datagrid's loading overlay, header and cell
 * templates, applies sort choices, and resets filters when a filter input changes or when a
 * different pcf code is found in local storage after the first render. Modal handlers validate a
 * model, save it through a service whose call returns 1 on success, then refresh the affected
 * quick-access datagrids and report messages through a modal result. Filter state lives in
 * _filterContext and is mirrored in _userFilters, while _isLoading and NotifyStateHasChanged
 * bracket each reset so the grid shows its loader.
 */
using Blazored.LocalStorage;

using Discovery.BusinessLogic.Models;
using Discovery.BusinessLogic.Models.CustomerManagement;
using Discovery.BusinessLogic.Services;
using Discovery.BusinessLogic.Services.Abstraction;
using Discovery.BusinessLogic.Services.Facades.Abstraction;
using Discovery.BusinessLogic.Services.IO.Abstraction;
using Discovery.Client.Components.Inputs;
using Discovery.Client.Components.Modales;
using Discovery.Client.Helpers;
using Discovery.Client.Services;
using Discovery.Client.Services.Abstractions;

using Ebp.Blazor.Components;
using Ebp.Common.Paginate;

using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;

using Discovery.Client.Components.Inputs.UpDown;
using static Discovery.Client.Components.Inputs.UpDown.UpDownCheckbox;
using Discovery.Client.Shared;
using Fluxor;

namespace Discovery.Client.Pages;

[Authorize]
[Authorize(Policy = "CustomerManagementPolicy")]
[Route("/clients/liste")]
public partial class CustomerManagement : ComponentBase, IWithBreadcrumbPage
{
    /// <summary>
    /// Page title exposed for the breadcrumb, read from the localizer under the CustomerManagement
    /// key.
    /// </summary>
    public string Title => Loc["CustomerManagement"];

    /// <summary>
    /// Update management when we go back on client management page
    /// </summary>
    /// <returns></returns>
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        // Only the first render restores context from local storage; later renders only handle the
        // pending scroll request.
        if (firstRender)
        {
            // _userOriginal and the dev title are set only when the environment name differs from
            // the Prod enum name, so in Prod _userOriginal keeps whatever value it held before.
            if (_environmentProvider.Environment.Name != EnvironmentEnum.Prod.ToString())
            {
                _userOriginal = AuthenticationService.User;
                _environmentProvider.SetTitle(Loc["ToastTitleDev"]);
            }

            string previousPcfCode = await _jsonToLocalStorage.GetValueFromLocalStorageAsync("pcfCode");
            // A stored value replaces the current code and triggers a full filter reset only when
            // it is non-empty and different; for example stored "A" with current "B" sets _pcfCode
            // to "A" and resets, while an empty or identical value changes nothing.
            if (!string.IsNullOrEmpty(previousPcfCode) && previousPcfCode != _pcfCode)
            {
                _pcfCode = previousPcfCode;
                await ResetFilterAsync();
            }
            NotifyStateHasChanged();
        }
        else
        {
            // The flag is cleared before scrolling so the scroll runs once per request, not on
            // every later render; the scroll task is discarded rather than awaited.
            if (_shouldScrollTop)
            {
                _shouldScrollTop = false;
                _ = JSModule.ScrollTo("datagrid-container", 0, 0);
            }
        }

        await base.OnAfterRenderAsync(firstRender);
    }

    private ConfirmationLevel SearchConfirmationLevel()
    {
        // Warning confirmation is used when the original user is an admin or the current user has
        // the subscription maker right; every other user gets the plain info level.
        return _userOriginal.IsAdmin() || _user.HasSubscriptionMaker() ? ConfirmationLevel.WarningConfirm : ConfirmationLevel.Info;
    }

    /// <summary>
    /// Used as both the input and change callback of the header filter boxes; the event arguments
    /// are ignored, every call resets all filters, and it always returns true.
    /// </summary>
    async Task<bool> ValidateConfirmAsync(Microsoft.AspNetCore.Components.ChangeEventArgs args)
    {
        await ResetFilterAsync();

        return true;
    }

    private async Task ResetFilterAsync()
    {
        // _isLoading is raised before the filters are cleared and lowered only after
        // ApplyFiltersAsync completes, so the grid shows its loading state for the whole reset.
        _isLoading = true;
        Dispose();
        _filterContext.ResetFilters();

        // _userFilters is emptied before UpdateFilterHasChanged runs and is rebuilt from the
        // filter context, ordered by filter name, only after the reset filters have been applied.
        _userFilters = new List<Field>();
        UpdateFilterHasChanged();
        await _filterContext.ApplyFiltersAsync();
        _userFilters = _filterContext.GetFiltersOrderedByFilterName();

        _isLoading = false;
        NotifyStateHasChanged();

    }

    private async Task<IModalResult> SaveSoftwareDownloadProhibitionAsync()
    {
        SoftwareDownloadProhibitionModalResult modalResult = new SoftwareDownloadProhibitionModalResult();

        // When the model is invalid, the missing-reason message is added only for a null or empty
        // Reason; any other invalid state returns an error with no message.
        if (_softwareDownloadProhibitionModel.IsInvalid())
        {
            modalResult.HasError = true;

            if (_softwareDownloadProhibitionModel.Reason is null or { Length: 0 })
                modalResult.AddMessage(Loc["SoftwareDownloadProhibitionModel.Reason.Required"]);

            return modalResult;
        }

        // The save counts as successful only when the service returns exactly 1, with the check
        // predicate matching records on the current pcf code alone; any other return value yields
        // an error result without a message.
        if (await _softwareDownloadProhibitionService.SaveAsyncWithCheck(_pcfCode, _softwareDownloadProhibitionModel, x =>
        {
            return x.PcfCode == _pcfCode;
        }) == 1)
        {
            modalResult.AddMessage(Loc["MessageSoftwareDownloadProhibition"]);
            await OnQuickAccessDatagrid(_customerToUpdate);

            return modalResult;
        }

        modalResult.HasError = true;

        return modalResult;
    }

    private async Task<IModalResult> DetachCustomerAsync()
    {
        ModalResult modalResult = new ModalResult();

        // An invalid relationship model returns an error result with no message and nothing is
        // saved.
        if (_customerRelationshipModel.IsInvalid())
        {
            modalResult.HasError = true;
            return modalResult;
        }

        // The check predicate matches on pcf code, contact, customer and collaborator together; on
        // a return value of 1 the three quick-access grids are refreshed in turn before the
        // success message is returned.
        if (await _customerRelationshipService.SaveAsyncWithCheck(_customerRelationshipModel, x =>
        {
            return x.PcfCode == _customerRelationshipModel.PcfCode &&
                x.ContactId == _customerRelationshipModel.ContactId &&
                x.CustomerId == _customerRelationshipModel.CustomerId &&
                x.CollaborateurId == _customerRelationshipModel.CollaborateurId;
        }) == 1)
        {
            modalResult.AddMessage(Loc["MessageSuccessUpdateScrollDown"]);
            await OnQuickAccessDatagrid(_customerWithoutServices);
            await OnQuickAccessDatagrid(_endOfService);
            await OnQuickAccessDatagrid(_endOfTaciteService);

            return modalResult;
        }

        modalResult.AddMessage(Loc["MessageCustomerManagementSaveError"]);
        modalResult.HasError = true;

        // After a failed save, a second message is added only if a subscription exists whose pcf
        // code is the current one and whose licence number equals the relationship's customer id.
        if (_subscriptions.Exists(model => model.PcFCode == _pcfCode && model.LicenceNumber == _customerRelationshipModel.CustomerId))
        {
            modalResult.AddMessage(Loc["MessageCantDeleteSubscription"]);
        }

        return modalResult;
    }

    private async Task<IModalResult> SaveTerminateContractAsync()
    {
        ModalResult modalResult = new ModalResult();

        // Same flow as the detach handler, using the termination model and service with the same
        // four-key predicate, but without the subscription message on failure.
        if (_customerTerminationModel.IsInvalid())
        {
            modalResult.HasError = true;

            return modalResult;
        }

        if (await _customerTerminationService.SaveAsyncWithCheck(_customerTerminationModel, x =>
        {
            return x.PcfCode == _customerTerminationModel.PcfCode &&
                x.ContactId == _customerTerminationModel.ContactId &&
                x.CustomerId == _customerTerminationModel.CustomerId &&
                x.CollaborateurId == _customerTerminationModel.CollaborateurId;
        }) == 1)
        {
            modalResult.AddMessage(Loc["MessageSuccessUpdateScrollDown"]);
            await OnQuickAccessDatagrid(_customerWithoutServices);
            await OnQuickAccessDatagrid(_endOfService);
            await OnQuickAccessDatagrid(_endOfTaciteService);

            return modalResult;
        }

        modalResult.AddMessage(Loc["MessageCustomerManagementSaveError"]);
        modalResult.HasError = true;

        return modalResult;
    }

    #region Create and send invoice and amendments
    PdfFile _pdfFileToPreview;
    string _reasonOfTermination;
    DateTime _newBillingDate;
    DateTime _newBillingDate1;
    DateTime _newBillingDate2;

    UpDownCheckboxItem _selectedBillingMode;

    private string GetSoftwareName(string softwareName)
    {
        return Loc[softwareName];
    }

    void OnWaitingForAmendmentOrder()
    {
        return;
    }
    /// <summary>
    /// Runs only when CreateOrderPdf returns true: the preview customer's grid is refreshed first,
    /// then the order PDF is sent, then a re-render is requested; a false result leaves the page
    /// unchanged.
    /// </summary>
    async Task ValidationOrderConfirm()
    {
        // Create the order PDF
        if (await CreateOrderPdf())
        {
            // Reset datagrid to update order modification with row background color
            await OnQuickAccessDatagrid(_customerToPreviewModel);

            // Send summary to terminate contract
            await OnValidateSendOrderPdfAsync(_customerToPreviewModel);

            NotifyStateHasChanged();
        }
    }
    #endregion

    /// <summary>
    /// Datagrid events
    /// </summary>
    #region Datagrid events
    void SortNone(MouseEventArgs obj, Field field)
    {
        // Each sort handler stores the clicked field first and then applies the chosen state, so
        // ApplyNewSort runs with _newSortApplied already set; the header variants below do the
        // same with _newHeaderSortApplied and ApplyNewHeaderSort.
        _newSortApplied = field;
        ApplyNewSort(FieldStateModel.SortState.None);
    }

    void SortAscending(MouseEventArgs obj, Field field)
    {
        _newSortApplied = field;
        ApplyNewSort(FieldStateModel.SortState.ASC);
    }

    void SortDescending(MouseEventArgs obj, Field field)
    {
        _newSortApplied = field;
        ApplyNewSort(FieldStateModel.SortState.DESC);
    }
    #endregion

    /// <summary>
    /// Datagrid templates
    /// </summary>
    #region Datagrid templates
    /// <summary>
    /// Template that occured when datagrid is loading
    /// </summary>
    RenderFragment LoadingTemplate => (__builder2) => {
        ;
        // The overlay stops click propagation, so clicks on it while loading do not bubble to the
        // enclosing elements; it contains only the Loader component.
        __builder2.OpenElement(120, "div");
        __builder2.AddAttribute(121, "class", "datagrid-loading-overlay");
        Microsoft.AspNetCore.Components.Web.WebRenderTreeBuilderExtensions.AddEventStopPropagationAttribute(__builder2, 122, "onclick", true);
        __builder2.AddAttribute(123, "b-g8pnntsycu");
        __builder2.OpenComponent<Loader>(124);
        __builder2.CloseComponent();

        __builder2.CloseElement();
    };

    void SortNoneHeaderSelection(MouseEventArgs obj, Field field)
    {
        _newHeaderSortApplied = field;
        ApplyNewHeaderSort(FieldStateModel.SortState.None);
    }

    void SortAscendingHeaderSelection(MouseEventArgs obj, Field field)
    {
        _newHeaderSortApplied = field;
        ApplyNewHeaderSort(FieldStateModel.SortState.ASC);
    }

    void SortDescendingHeaderSelection(MouseEventArgs obj, Field field)
    {
        _newHeaderSortApplied = field;
        ApplyNewHeaderSort(FieldStateModel.SortState.DESC);
    }

    RenderFragment HeaderTemplate => (__builder2) => {
        // The header receives the shared sort delegates from DatagridHelper, not this page's sort
        // handlers.
        __builder2.OpenComponent<DataGridHeader<CustomerManagementModel>>(126);
        __builder2.AddAttribute(127, "SortNone", (System.MulticastDelegate)Discovery.Client.Helpers.DatagridHelper.SortNone);
        __builder2.AddAttribute(128, "SortAscending", (System.MulticastDelegate)Discovery.Client.Helpers.DatagridHelper.SortAscending);
        __builder2.AddAttribute(129, "SortDescending", (System.MulticastDelegate)Discovery.Client.Helpers.DatagridHelper.SortDescending);
        __builder2.CloseComponent();
    };

    /// <summary>
    /// Each generated cell shows the row's company name inside a sub-cell div; the label argument
    /// is not used in the output.
    /// </summary>
    RenderFragment<CustomerManagementModel> ConfigureHeaderTemplate(string label) => (context) => {
        return (__builder3) => {
            __builder3.OpenElement(148, "div");
            __builder3.AddAttribute(149, "class", "sub-cell");
            __builder3.AddAttribute(150, "b-g8pnntsycu");
            __builder3.OpenElement(151, "div");
            __builder3.AddAttribute(152, "b-g8pnntsycu");
            __builder3.AddContent(153, context.CompanyName);
            __builder3.CloseElement();
            __builder3.CloseElement();
            ;
        };
    };

    RenderFragment HeaderSoftwareTemplate => (__builder2) => {
        // Text box bound through _filterContext to the CompanyName filter, outside any edit form;
        // both its input and change events go to ValidateConfirmAsync and therefore reset all
        // filters.
        __builder2.OpenComponent<DiscoveryInputText>(140);
        __builder2.AddAttribute(141, "UseEditForm", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(false));
        __builder2.AddAttribute(142, "Label", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>((string)((Microsoft.Extensions.Localization.IStringLocalizer)this.Loc)["CompanyNamePlaceholder"]));
        __builder2.AddAttribute(143, "Value", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(this._filterContext.CreateValue<string>("CompanyName", default)));
        __builder2.AddAttribute<string>(144, "ValueChanged", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<string>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<string>(this, this._filterContext.CreateEventCallback<string, string>("CompanyName", default))));
        __builder2.AddAttribute<Microsoft.AspNetCore.Components.ChangeEventArgs>(145, "OnInputCallBack", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<Microsoft.AspNetCore.Components.ChangeEventArgs>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.ChangeEventArgs>(this, (args) => ValidateConfirmAsync(args))));
        __builder2.AddAttribute<Microsoft.AspNetCore.Components.ChangeEventArgs>(146, "OnChangeCallBack", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<Microsoft.AspNetCore.Components.ChangeEventArgs>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.ChangeEventArgs>(this, (args) => ValidateConfirmAsync(args))));
        __builder2.CloseComponent();
    };

    RenderFragment HeaderCustomerNameTemplate => (__builder2) => {
        // Same input as the previous header, but its value and change callback are bound to the
        // Software filter key, with the SoftwarePlaceholder label.
        __builder2.OpenComponent<DiscoveryInputText>(162);
        __builder2.AddAttribute(163, "UseEditForm", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(false));
        __builder2.AddAttribute(164, "Label", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>((string)((Microsoft.Extensions.Localization.IStringLocalizer)this.Loc)["SoftwarePlaceholder"]));
        __builder2.AddAttribute(165, "Value", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(this._filterContext.CreateValue<string>("Software", default)));
        __builder2.AddAttribute<string>(166, "ValueChanged", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<string>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<string>(this, this._filterContext.CreateEventCallback<string, string>("Software", default))));
        __builder2.AddAttribute<Microsoft.AspNetCore.Components.ChangeEventArgs>(167, "OnInputCallBack", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<Microsoft.AspNetCore.Components.ChangeEventArgs>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.ChangeEventArgs>(this, (args) => ValidateConfirmAsync(args))));
        __builder2.AddAttribute<Microsoft.AspNetCore.Components.ChangeEventArgs>(168, "OnChangeCallBack", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<Microsoft.AspNetCore.Components.ChangeEventArgs>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.ChangeEventArgs>(this, (args) => ValidateConfirmAsync(args))));
        __builder2.CloseComponent();
    };

    RenderFragment<CustomerManagementModel> ConfigureSoftwareTemplate => (context) => {
        return (__builder3) => {
            __builder3.OpenElement(170, "div");
            __builder3.AddAttribute(171, "class", "sub-cell ellipsis");
            __builder3.AddAttribute(172, "b-g8pnntsycu");
            // Emits one localized software name plus a second-row spacer per detail entry, reusing
            // the same sequence numbers on each pass as Blazor's diffing expects inside loops; an
            // empty Detail list leaves only the outer div.
            foreach (var detail in context.Detail)
            {
                __builder3.OpenElement(173, "div");
                __builder3.AddAttribute(174, "b-g8pnntsycu");
                __builder3.AddContent(175, GetSoftwareName(detail.Software));
                __builder3.CloseElement();
                __builder3.AddMarkupContent(176, "\n                                            ");

                __builder3.AddMarkupContent(177, "<div class=\"second-row\" b-g8pnntsycu>&nbsp;</div>");
            }
            __builder3.CloseElement();
        };
    };
    #endregion
}
