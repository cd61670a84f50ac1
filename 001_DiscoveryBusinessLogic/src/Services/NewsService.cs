/*
 * Fetches news excerpts from api/v1/news/excerpt with the injected HttpClient, deserializes the
 * JSON body into NewsDto items and converts them to a NewsModel array.
 */
using System.Diagnostics.CodeAnalysis;
using System.Text.Json;
using Discovery.BusinessLogic.Extensions.MapperExtensions;
using Discovery.BusinessLogic.Models;
using Discovery.Dto;
using Microsoft.Extensions.Configuration;

namespace Discovery.BusinessLogic.Services;

/// <inheritdoc cref="INewsService" />
[ExcludeFromCodeCoverage]
public class NewsService : INewsService
{
    private readonly HttpClient _httpClient;
    private readonly IConfiguration _configuration;

    /// <summary>
    ///     Constructor.
    /// </summary>
    /// <param name="httpClient">Http client</param>
    /// <param name="configuration">Configuration</param>
    public NewsService(HttpClient httpClient, IConfiguration configuration)
    {
        _httpClient = httpClient;
        _configuration = configuration;
    }

    /// <inheritdoc />
    /// <param name="count">The number of news to return, default to all news</param>
    public async Task<NewsModel[]> GetLatestNewsExcerptAsync(int count = 0)
    {
        var requestUri = "api/v1/news/excerpt";

        // Zero leaves out the query and so asks for all news; any other value, negative ones
        // included, is sent, so 5 gives ?count=5.
        if (count != 0)
        {
            requestUri += $"?count={count}";
        }

        // The response is disposed when the method returns, after the body below has been read.
        using var httpResponse = await _httpClient.GetAsync(requestUri);

        return JsonSerializer.Deserialize<NewsDto[]>(await httpResponse.Content.ReadAsStringAsync())
            .ConvertToNewsModels()
            .ToArray();
    }
}
