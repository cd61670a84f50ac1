/*
 * Renders the authentication page by wrapping RemoteAuthenticatorView, passing the route action
 * through and supplying localized text for each stage of the login and logout flow. A failed login
 * shows the encoded error inside a localized markup format, and a completed logout renders
 * RedirectToHome instead of text.
 */
using System.Net;
using Discovery.Client.Shared;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.WebAssembly.Authentication;
using Microsoft.Extensions.Localization;

namespace Discovery.Client.Pages;

[Layout(typeof(UnprotectedLayout))]
[Route("/authentication/{action}")]
public class Authentication : ComponentBase
{
    [Inject] private IStringLocalizer<Authentication> Loc { get; set; } = null!;
    /// <summary>
    /// Bound from the {action} route segment and forwarded unchanged to RemoteAuthenticatorView,
    /// which uses it to pick the stage it handles.
    /// </summary>
    [Parameter] public string? Action { get; set; }
    
    /// <summary>
    /// The error is HTML-encoded because it ends up inside a MarkupString, which renders raw HTML;
    /// without encoding, markup in the error text would be rendered as HTML.
    /// </summary>
    private static string HandleErrorMessage(string error) => WebUtility.HtmlEncode(error);

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<RemoteAuthenticatorView>(0);
        builder.AddAttribute(1, "Action", Action);
        builder.AddAttribute(2, "CompletingLoggingIn", (RenderFragment)(contentBuilder =>
        {
            contentBuilder.AddContent(3, (string)Loc["CompletingLogin"]);
        }));
        builder.AddAttribute(4, "LoggingIn", (RenderFragment)(contentBuilder =>
        {
            contentBuilder.AddContent(5, (string)Loc["Redirecting"]);
        }));
        builder.AddAttribute(6, "LogInFailed", (RenderFragment<string>)(error => contentBuilder =>
        {
            // Only the error is encoded; the localized format string is not, so its own markup
            // renders, with the encoded error filling its {0} slot.
            contentBuilder.AddContent(7, new MarkupString(string.Format((string)Loc["ErrorHappened"], HandleErrorMessage(error))));
        }));
        builder.AddAttribute(8, "LogOut", (RenderFragment)(contentBuilder =>
        {
            contentBuilder.AddContent(9, (string)Loc["LogOut"]);
        }));
        builder.AddAttribute(10, "LogOutSucceeded", (RenderFragment)(contentBuilder =>
        {
            contentBuilder.OpenComponent<RedirectToHome>(11);
            contentBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }
}
