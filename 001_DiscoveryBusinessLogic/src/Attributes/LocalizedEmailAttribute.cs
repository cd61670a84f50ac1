/*
 * Validates an email string against a fixed pattern and reports failure with a localized message
 * that ignores the field name.
 */
using System.ComponentModel.DataAnnotations;
using System.Text.RegularExpressions;
using Discovery.BusinessLogic.Helper;

namespace Discovery.BusinessLogic.Attributes;

[AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
public sealed class LocalizedEmailAttribute : ValidationAttribute
{
    private readonly string _errorMessageKey;
    private readonly string _resourceQualifiedName;

    public LocalizedEmailAttribute(string errorMessageKey, string resourceQualifiedName)
    {
        LocalizedAttributeHelper.HandleInParameters(errorMessageKey, resourceQualifiedName, out _errorMessageKey, out _resourceQualifiedName);
    }

    public override bool IsValid(object value)
    {
        // Null, non-string and empty values all fail, so this attribute also rejects a missing
        // email.
        if (value is not string email)
        {
            return false;
        }

        if (string.IsNullOrEmpty(email))
        {
            return false;
        }

        const string pattern = @"^((?<!\.)([a-zA-Z0-9\&\'\*\+\-\/\=?\^_\{\}\~]\.?)+(?<!\.))@((?<!\.)([a-zA-Z0-9\&\'\*\+\-\/\=?\^_\{\}\~]\.?)+(?<!\.))\.([a-zA-Z]+)$";

        var isValid = Regex.IsMatch(email, pattern, RegexOptions.Compiled | RegexOptions.CultureInvariant);

        return isValid;
    }

    public override string FormatErrorMessage(string name)
    {
        return StringLocalizerProvider.GetTranslation(_errorMessageKey, _resourceQualifiedName);
    }
}
