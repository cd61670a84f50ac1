/*
 * A required check with a localized message that also treats a false bool as missing, so a
 * required bool must be true.
 */
using Discovery.BusinessLogic.Helper;
using System.ComponentModel.DataAnnotations;

namespace Discovery.BusinessLogic.Attributes;

[AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
public sealed class LocalizedRequiredAttribute : RequiredAttribute
{
    private readonly string _errorMessageKey;
    private readonly string _resourceQualifiedName;

    public LocalizedRequiredAttribute(string errorMessageKey, string resourceQualifiedName)
    {
        LocalizedAttributeHelper.HandleInParameters(errorMessageKey, resourceQualifiedName, out _errorMessageKey, out _resourceQualifiedName);
    }

    public override string FormatErrorMessage(string name)
    {
        return StringLocalizerProvider.GetTranslation(_errorMessageKey, _resourceQualifiedName);
    }

    // Default behavior is that any non-null bool, int, etc is valid, so we need to override that behavior to support [Required] bool
    // From answer on https://stackoverflow.com/questions/854645/how-do-i-get-a-bool-to-be-required-by-asp-net-mvc
    public override bool IsValid(object value)
    {
        switch (value?.GetType() ?? typeof(object))
        {
            case var _ when value?.GetType() == typeof(bool?):
            {
                var nullable = value as bool?;
                return nullable.HasValue;
            }
            // A boxed bool passes only when it is true, so false produces the localized error.
            case var _ when value is bool result:
            {
                return result;
            }
            default:
            {
                // Every other value follows RequiredAttribute: null fails, and a string fails when
                // it is empty or whitespace unless AllowEmptyStrings is set.
                return base.IsValid(value);
            }
        }
    }
}
