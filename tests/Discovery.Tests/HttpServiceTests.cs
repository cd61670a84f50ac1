/*
 * Tests CountryService through the real HttpService, with a stub HttpMessageHandler in place of
 * the network. The stub records every request and answers each one with the same status and JSON
 * body. Errors the service raises reach ErrorsService's ErrorHappened event and are collected in
 * _raised, so a test can check both the mapped result and the error path.
 */
using System.Net;
using System.Text;
using Discovery.BusinessLogic.Helper;
using Discovery.BusinessLogic.Services;
using Microsoft.Extensions.Logging.Abstractions;
using Xunit;

namespace Discovery.Tests;

/// <summary>A service end to end through the real HttpService, against an in-test HTTP answer.</summary>
public class HttpServiceTests
{
    private sealed class StubHandler(HttpStatusCode status, string body) : HttpMessageHandler
    {
        /// <summary>
        /// Method and address of each request in the order sent.
        /// </summary>
        public List<(HttpMethod Method, Uri? Uri)> Requests { get; } = new();

        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            Requests.Add((request.Method, request.RequestUri));
            return Task.FromResult(new HttpResponseMessage(status) { Content = new StringContent(body, Encoding.UTF8, "application/json") });
        }
    }

    /// <summary>
    /// Filled by the handler wired in Service; xUnit builds a new class instance per test, so it
    /// starts empty each time.
    /// </summary>
    private readonly List<IErrorReturn> _raised = new();

    private CountryService Service(StubHandler handler)
    {
        var errors = new ErrorsService();
        errors.ErrorHappened += e => { _raised.Add(e); return Task.CompletedTask; };
        // The base address ends with a slash so the service's relative path is appended to it,
        // giving the countries address asserted below.
        var http = new HttpService(new HttpClient(handler) { BaseAddress = new Uri("https://api.test/") });
        return new CountryService(http, new LoggerService(NullLoggerFactory.Instance), errors);
    }

    [Fact]
    public async Task Country_list_is_fetched_with_a_get_and_mapped_from_camel_case_json()
    {
        var handler = new StubHandler(HttpStatusCode.OK, """[{"payCode":"FR","payNom":"France"},{"payCode":"BE","payNom":"Belgique"}]""");

        var countries = (await Service(handler).Get()).ToList();

        var (method, uri) = Assert.Single(handler.Requests);
        Assert.Equal(HttpMethod.Get, method);
        Assert.Equal("https://api.test/api/v1/countries", uri!.ToString());
        Assert.Equal(new[] { ("FR", "France"), ("BE", "Belgique") }, countries.Select(c => (c!.PayCode!, c.PayNom!)));
        Assert.Empty(_raised);
    }

    [Fact]
    public async Task No_content_gives_an_empty_list_and_the_service_own_message()
    {
        // An empty 204 answer gives no countries and exactly one raised error, whose message is
        // the service's translated empty-list text.
        var handler = new StubHandler(HttpStatusCode.NoContent, "");

        Assert.Empty(await Service(handler).Get());
        var error = Assert.Single(_raised);
        Assert.Equal(StringLocalizerProvider.GetTranslation("CountryService_EmptyCountryList_Message", DiscoveryServiceBase.ErrorsResourcesQualifiedName), error.ErrorMessage);
    }
}
