// Replaces the registration extension of the maker's MVVM library.
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using ZalnoMex.Blazor.MVVM.Services;

namespace ZalnoMex.Blazor.MVVM;

public static class ServiceCollectionExtensions
{
    /// <summary>
    /// Registers the media-queries service (one per app, like the browser's IJSRuntime). View models
    /// are registered by the application itself.
    /// </summary>
    public static IServiceCollection AddZalnoMexBlazorMVVM(this IServiceCollection services)
    {
        services.TryAddSingleton<IMediaQueriesService, MediaQueriesService>();
        return services;
    }
}
