// Replaces the registration extension of the public Blazored.SessionStorage package.
using Microsoft.Extensions.DependencyInjection;

namespace Blazored.SessionStorage;

public static class ServiceCollectionExtensions
{
    /// <summary>Registers <see cref="ISessionStorageService"/>, one per scope like IJSRuntime.</summary>
    public static IServiceCollection AddBlazoredSessionStorage(this IServiceCollection services)
    {
        return services.AddScoped<ISessionStorageService, SessionStorageService>();
    }
}
