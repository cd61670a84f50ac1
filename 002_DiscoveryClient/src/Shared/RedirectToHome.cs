using Microsoft.AspNetCore.Components;

namespace Discovery.Client.Shared
{
    /// <summary>
    /// Sends the user to the home page.
    /// </summary>
    public class RedirectToHome : ComponentBase
    {
        [Inject]
        private NavigationManager Navigation { get; set; } = null!;

        protected override void OnInitialized()
        {
            Navigation.NavigateTo("/");
        }
    }
}
