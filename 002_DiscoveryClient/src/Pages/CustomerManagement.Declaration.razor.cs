using Discovery.BusinessLogic.Models.CustomerManagement;
using Discovery.BusinessLogic.Services;
using Privivan.Blazor.Components;
using Privivan.Common.Paginate;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Options;

namespace Discovery.Client.Pages;

/// <summary>
///     Manage customer view
/// </summary>
[Authorize]
[Authorize("CustomerManagementPolicy")]
public partial class CustomerManagement : ComponentBase, IWithBreadcrumbPage
{
}
