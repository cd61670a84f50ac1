using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.WebAssembly.Authentication;

namespace Discovery.Client.Shared
{
    /// <summary>
    /// Sends an anonymous user to the sign-in page; after signing in they come back to the page
    /// they asked for.
    /// </summary>
    public class RedirectToLogin : ComponentBase
    {
        [Inject]
        private NavigationManager Navigation { get; set; } = null!;

        protected override void OnInitialized()
        {
            Navigation.NavigateToLogin("authentication/login");
        }
    }
}
