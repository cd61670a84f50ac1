/*
 * Passes string values to PasswordHelper.IsValid and shows a localized message when the check
 * fails.
 */
using System.ComponentModel.DataAnnotations;
using Discovery.BusinessLogic.Helper;

namespace Discovery.BusinessLogic.Attributes;

[AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
public sealed class LocalizedPasswordRuleAttribute : ValidationAttribute
{
    private readonly string _errorMessageKey;
    private readonly string _resourceQualifiedName;

    public LocalizedPasswordRuleAttribute(string errorMessageKey, string resourceQualifiedName)
    {
        LocalizedAttributeHelper.HandleInParameters(errorMessageKey, resourceQualifiedName, out _errorMessageKey, out _resourceQualifiedName);
    }

    public override string FormatErrorMessage(string name)
    {
        return StringLocalizerProvider.GetTranslation(_errorMessageKey, _resourceQualifiedName);
    }

    public override bool IsValid(object value)
    {
        // Null and non-string values fail here without calling the helper. The helper's own rules
        // therefore apply only to actual strings, including the empty string.
        if (value is not string password)
        {
            return false;
        }

        return PasswordHelper.IsValid(password);
    }
}
