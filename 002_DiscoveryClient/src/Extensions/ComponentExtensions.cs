/*
 * Blazor component helpers: reading a typed value out of an attribute dictionary, and forcing a
 * re-render from outside a component by invoking its protected StateHasChanged through reflection.
 */
using System.Reflection;
using Microsoft.AspNetCore.Components;

namespace Discovery.Client.Extensions;

public static class ComponentExtensions
{
    private static MethodInfo? _stateHasChangedMethod;
    
    public static TAttribute? GetAttribute<TAttribute>(
            this IReadOnlyDictionary<string, object>? additionalAttributes,
            string key,
            TAttribute? defaultValue = default)
        where TAttribute : notnull
    {
        // A null dictionary, a missing key or a value of another type (an int read as string) all
        // yield defaultValue.
        if (additionalAttributes is not null &&
            additionalAttributes.TryGetValue(key, out var value) &&
            value is TAttribute attribute)
        {
            return attribute;
        }

        return defaultValue;
    }
    
    public static void Refresh(this ComponentBase component)
    {
        // The method is looked up once and cached in the static field for later calls.
        _stateHasChangedMethod ??= typeof(ComponentBase).GetMethod(
            "StateHasChanged",
            BindingFlags.Instance | BindingFlags.NonPublic
        );
        
        _stateHasChangedMethod!.Invoke(component, null);
    }
}
