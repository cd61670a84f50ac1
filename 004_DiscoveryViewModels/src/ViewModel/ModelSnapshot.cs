using System.Reflection;

namespace Discovery.ViewModels.ViewModel;

/// <summary>
/// The values of a model's public read/write properties at one moment, to tell later whether the
/// user changed any of them (unsaved changes). Empty and null strings count as the same value.
/// </summary>
internal sealed class ModelSnapshot
{
    private readonly Dictionary<string, object?> _values = new();

    private ModelSnapshot()
    {
    }

    public static ModelSnapshot Take(object? model)
    {
        var snapshot = new ModelSnapshot();
        if (model is null)
        {
            return snapshot;
        }

        foreach (var property in Properties(model))
        {
            snapshot._values[property.Name] = Normalize(property.GetValue(model));
        }
        return snapshot;
    }

    public bool HasChanged(object? model)
    {
        if (model is null)
        {
            return false;
        }

        return Properties(model).Any(property =>
            !Equals(_values.GetValueOrDefault(property.Name), Normalize(property.GetValue(model))));
    }

    private static IEnumerable<PropertyInfo> Properties(object model)
        => model.GetType()
            .GetProperties(BindingFlags.Instance | BindingFlags.Public)
            .Where(p => p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0);

    private static object? Normalize(object? value) => value is string text && text.Length == 0 ? null : value;
}
