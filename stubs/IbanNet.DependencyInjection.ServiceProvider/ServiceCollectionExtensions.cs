// Replaces AddIbanNet of the public IbanNet.DependencyInjection.ServiceProvider package.
using IbanNet.Registry;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;

namespace IbanNet.DependencyInjection.ServiceProvider;

public static class ServiceCollectionExtensions
{
    /// <summary>
    /// Registers IbanNet's validator (<see cref="IIbanValidator"/>) and parser (<see cref="IIbanParser"/>)
    /// as singletons over the default registry of IBAN countries.
    /// </summary>
    public static IServiceCollection AddIbanNet(this IServiceCollection services)
    {
        if (services is null) throw new ArgumentNullException(nameof(services));

        services.TryAddSingleton<IIbanRegistry>(_ => IbanRegistry.Default);
        services.TryAddSingleton<IIbanValidator>(sp => new IbanValidator(new IbanValidatorOptions
        {
            Registry = sp.GetRequiredService<IIbanRegistry>()
        }));
        services.TryAddSingleton<IIbanParser>(sp => new IbanParser(sp.GetRequiredService<IIbanValidator>()));
        return services;
    }
}
