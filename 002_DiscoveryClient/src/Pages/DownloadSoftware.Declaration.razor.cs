using Blazored.LocalStorage;
using Blazored.SessionStorage;
using Discovery.BusinessLogic.Actions.Download;
using Discovery.BusinessLogic.Actions.Metadata;
using Discovery.BusinessLogic.Models;
using Discovery.BusinessLogic.Services;
using Discovery.Client.Helpers;
using Discovery.Client.ViewModels;
using Privivan.Blazor.Components;
using Privivan.Blazor.Components.Icon;
using Privivan.Common.Paginate;
using Fluxor;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Localization;
using ZalnoMex.Blazor.MVVM.Attributes;
using ZalnoMex.Blazor.MVVM.Components;

namespace Discovery.Client.Pages
{
    public partial class DownloadSoftware : ComponentBase, IWithBreadcrumbPage
    {
    }
}
