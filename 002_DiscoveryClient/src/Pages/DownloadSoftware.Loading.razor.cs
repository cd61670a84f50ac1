/*
 * Loads and filters the software download list for this routed page. Initialization first checks
 * the RvdOrExpertPolicy for the current user and sends a failing user to the unauthorized page.
 * Otherwise it fetches the software, sets up the breadcrumb and loads the millesim and shortname
 * choices. The millesim and shortname filters each keep at most one entry per property in the
 * shared AdditionnalFields list and then ask _grid to update its filter. Downloads resolve a link
 * through the service and navigate to it.
 */
using Discovery.Client.Components.Inputs;
using Discovery.Client.Identity;
using Discovery.Client.Leptons.GenericFilters.Models;
using Discovery.Client.Leptons.GenericFilters.Utilities;
using Discovery.Client.Services;
using Discovery.BusinessLogic.Services;
using Discovery.BusinessLogic.States.approvalCertifications;
using Discovery.BusinessLogic.States.Softwares;
using Ebp.Blazor.Components.DataGrid;
using Ebp.Common.Paginate;
using Fluxor;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Configuration;
using Discovery.Client.Services.ApprovalExports;
using Discovery.Client.Stores.certifications;
using Discovery.ViewModels;
using Blazored.SessionStorage;
using Blazored.LocalStorage;
using System.Threading.Tasks;
using Fluxor.Blazor.Web.Components;
using Microsoft.Extensions.Localization;
using Discovery.BusinessLogic.States.Spinner;
using Discovery.BusinessLogic.Models;
using Discovery.Client.Leptons;
using Discovery.Client.Components.Inputs.Models;
using Discovery.BusinessLogic.Services.RvServices;
using Discovery.BusinessLogic.Services.SpinnerServices;
using Ebp.Blazor.Components;
using Discovery.BusinessLogic.Models.Enums;
using Discovery.BusinessLogic.Services.Software;
using Discovery.BusinessLogic.Models.Components;

namespace Discovery.Client.Pages;

[Route("/telechargements-logiciels")]
public partial class DownloadSoftware : ComponentBase, IWithBreadcrumbPage
{
    protected override async Task OnInitializedAsync()
    {
        await InitializeAsync();

        // Only the unauthorized page is requested here, and the method then returns, so the
        // software list, breadcrumb and filter choices below are not loaded.
        if (!await ApplyPolicy("RvdOrExpertPolicy"))
        {
            await NavigationService.NavigateTo(PageUrls.Unauthorized, null, null, true);
            return;
        }

        await GetSoftwaresAsync();
        await ((IWithBreadcrumbPage)this).SetupBreadcrumb();

        Millesim = await DowloadSoftwaresService.getMillesims();

        List<string> shortnames = await DowloadSoftwaresService.GetShortnames();
        // The empty-string key maps to the localized "All" label, so picking it passes an empty
        // shortname to the filter. The fetched shortnames must be distinct and none may be empty,
        // because ToDictionary throws on a repeated key.
        ShortnameDictionnary = new Dictionary<string, string> { { string.Empty, Loc["All"] } }
            .Concat(shortnames.ToDictionary(e => e, e => e))
            .ToDictionary(e => e.Key, e => e.Value);
    }

    private async Task DownloadFileAsync(string file)
    {
        string link = await DowloadSoftwaresService.GetDownloadLinkFileAsync(file);
        // With replace set to false, the navigation adds a history entry instead of replacing the
        // current one.
        NavigationManager.NavigateTo(link, false, false);
    }

    private async Task GetSoftwaresAsync()
    {
        // The query starts at index 0 with ItemsPerPage items and empty sort and field lists. This
        // initial load therefore does not include AdditionnalFields.
        Ebp.Common.Paginate.PaginateQuery query = new PaginateQuery(0, ItemsPerPage, new List<SortParameter>(), new List<Ebp.Common.Paginate.Field>());
        _softwares = await DowloadSoftwaresService.GetDowloadSoftwaresAsync(query);
        StateHasChanged();
    }

    private async Task ApplyFilterAsync(int millesim)
    {
        // While LockGrid is set, the call returns at once and leaves both AdditionnalFields and
        // the grid untouched.
        if(LockGrid) { return; }

        // Removing any earlier millesim field first keeps one per property. For example, choosing
        // 2023 and then 2024 leaves only the Equal 2024 field.
        AdditionnalFields.RemoveAll(f => f.PropertyName.Equals(nameof(SoftwareModel.Millesim)));
        AdditionnalFields.Add(
            new Field(nameof(SoftwareModel.Millesim), Condition.Equal, millesim));

        await _grid.UpdateFilterAsync();

        StateHasChanged();
    }

    private async Task FilterShortName(string shortname)
    {
        if (LockGrid) { return; }

        // This uses the same replace-then-add pattern as the millesim filter, so only the latest
        // shortname condition remains.
        AdditionnalFields.RemoveAll(f => f.PropertyName.Equals(nameof(SoftwareModel.Shortname)));
        AdditionnalFields.Add(
            new Field(nameof(SoftwareModel.Shortname), Condition.Equal, shortname));

        await _grid.UpdateFilterAsync();

        StateHasChanged();
    }

    private async Task DataGridValuesChanged(FilterContext<SoftwareModel> filterContext, ChangeEventArgs changeArgs,
        string propertyName)
    {
        // OnSearchingDatas is raised before the filter context is updated and the change is passed
        // on.
        OnSearchingDatas = true;
        UpdateFilterContext(changeArgs, propertyName);
        await OnDataGridValueChanged(filterContext, changeArgs);
    }

    public async Task HandleFilterRuleValueChangedAsync(FilterContext<SoftwareModel> filterContext, ChangeEventArgs changeArgs)
    {
        await _grid.HandleFilterRuleValueChangedAsync(filterContext, changeArgs);
    }

    /// <summary>
    /// Maps display labels to technology codes, and the empty label maps to "All".
    /// </summary>
    public Dictionary<string,  string> _technologies  = new()
    { {"Custom Site", "CSTM" }, { "Application Server", "APS" }, { "Web Application", "WAPP" }, { "ERPLink", "ERL" }, { "Protected Adons", "PADD" }, { "", "All" } };

    /// <summary>
    /// For each category, maps a code to a colour class name, and the empty code falls back to
    /// "gray".
    /// </summary>
    public Dictionary<string, List<KeyValuePair<string, string>>> colors = new()
    {
        {
            "Software",
            new()
            {
                new("WAPP", "brwAccentColor"),
                new("CSTM", "brwAccentColor"),
                new("APS", "brwAccentColor"),
                new("ERL", "brwAccentColor"),
                new("", "gray"),
            }
        },
        {
            "Addon",
            new()
            {
                new("ERLADD", "yellow"),
                new("CSTMADD", "yellow"),
                new("PADD", "brwAccentColor"),
                new("", "gray"),
            }
        }
    };

    private async Task<bool> ApplyPolicy(string policy)
    {
        var user = (await authenticationStateTask).User;

        var result = await AuthorizationService.AuthorizeAsync(
            user, policyName: policy);
        // Only Succeeded is returned, so any failure details from the authorization result are
        // dropped.
        return result.Succeeded;
    }
}
