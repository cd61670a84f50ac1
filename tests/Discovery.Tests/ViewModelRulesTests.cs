/*
 * Checks that the email view model refuses to save until its data-annotation validation passes,
 * and then sends exactly one PUT. Three fakes stand in for the outside world: a handler that
 * records each request and answers 200 without touching the network, a navigation manager that
 * ignores navigation, and a media-queries stub with a fixed value. Real user and login services
 * are built on these fakes, so the recorded request list is the only side effect the test can see.
 */
using System.Net;
using Discovery.BusinessLogic.Models;
using Discovery.BusinessLogic.Services;
using Discovery.ViewModels.ViewModel.UpdateViewModel;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using Xunit;
using ZalnoMex.Blazor.MVVM;

namespace Discovery.Tests;

/// <summary>View-model rules that the pages rest on: a form that does not validate is not saved.</summary>
public class ViewModelRulesTests
{
    private sealed class RecordingHandler : HttpMessageHandler
    {
        public List<(HttpMethod Method, string Url)> Requests { get; } = new();

        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            // Only the path and query are kept, so the assertions do not depend on the host set by
            // BaseAddress.
            Requests.Add((request.Method, request.RequestUri!.PathAndQuery));
            return Task.FromResult(new HttpResponseMessage(HttpStatusCode.OK));
        }
    }

    private sealed class Navigation : NavigationManager
    {
        /// <summary>
        /// Initialize must run before the manager is used, and the base URI has to be a prefix of
        /// the current URI.
        /// </summary>
        public Navigation() => Initialize("http://localhost/", "http://localhost/mon-compte/informations-personnelles/infos");

        /// <summary>
        /// Navigation has no effect here, so a redirect during save does not change anything the
        /// test checks.
        /// </summary>
        protected override void NavigateToCore(string uri, NavigationOptions options)
        {
        }
    }

    private sealed class DesktopMediaQueries : IMediaQueriesService
    {
        public event Action<MediaQueries>? MediaQueriesChanged;

        public MediaQueries GetMediaQueries() => new(1280);
    }

    [Fact]
    public async Task Email_change_is_sent_only_once_the_form_validates()
    {
        var handler = new RecordingHandler();
        // Even an empty container provides IServiceScopeFactory; the same provider also backs
        // validation below.
        var provider = new ServiceCollection().BuildServiceProvider();
        var userService = new UserService(provider.GetRequiredService<IServiceScopeFactory>())
        {
            CurrentUser = new UserModel { Email = "old@example.test" }
        };
        var loginService = new LoginService(new HttpService(new HttpClient(handler) { BaseAddress = new Uri("http://api.test/") }),
            userService, new LoggerService(NullLoggerFactory.Instance), new ErrorsService(), new Navigation(), new DesktopMediaQueries());
        var viewModel = new EmailViewModel(userService, loginService);
        viewModel.EditContext = new EditContext(viewModel);
        // Validation runs against the view model itself, so its annotated properties decide
        // whether SaveAsync proceeds.
        viewModel.EditContext.EnableDataAnnotationsValidation(provider);

        viewModel.NewEmail = "new@example.test";
        // The confirmation is still empty here, so validation fails, no request is sent and a
        // message is attached to ConfirmEmail.
        Assert.False(await viewModel.SaveAsync());
        Assert.Empty(handler.Requests);
        Assert.NotEmpty(viewModel.EditContext.GetValidationMessages(() => viewModel.ConfirmEmail));

        viewModel.ConfirmEmail = "new@example.test";
        viewModel.ActualPassword = "Secret#2026";
        Assert.True(await viewModel.SaveAsync());
        var (method, url) = Assert.Single(handler.Requests);
        Assert.Equal(HttpMethod.Put, method);
        Assert.StartsWith("/api/v1/login/users/email?returnUrl=", url);
        // The test expects ActualEmail to keep the old address after a successful save.
        Assert.Equal("old@example.test", viewModel.ActualEmail);
    }
}
