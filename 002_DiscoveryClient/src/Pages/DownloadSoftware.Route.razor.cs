using Ebp.Blazor.Components.Icon;
using Discovery.BusinessLogic.Models;
using Discovery.BusinessLogic.Services;
using Microsoft.AspNetCore.Components;
using Fluxor;
using Discovery.BusinessLogic.States;
using Discovery.BusinessLogic.Features;
using Discovery.BusinessLogic.Actions;
using Discovery.BusinessLogic.Constants;
using BlazorComponents = Ebp.Blazor.Components;
using Discovery.Client.Components.SpeechBubble;
using Discovery.Client.Components.DataGridSlider;
using Discovery.BusinessLogic.ViewModels;

namespace Discovery.Client.Pages
{
    [Route("/telechargements-logiciels")]
    public partial class DownloadSoftware : ComponentBase, IWithBreadcrumbPage
    {
    }
}
