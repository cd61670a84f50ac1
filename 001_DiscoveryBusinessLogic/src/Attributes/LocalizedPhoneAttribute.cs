/*
 * Validates a phone string against a fixed pattern and reports failure with a localized message
 * that ignores the field name.
 */
using System.ComponentModel.DataAnnotations;
using System.Text.RegularExpressions;
using Discovery.BusinessLogic.Helper;

namespace Discovery.BusinessLogic.Attributes;

[AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
public sealed class LocalizedPhoneAttribute : DataTypeAttribute
{
    private readonly string _errorMessageKey;
    private readonly string _resourceQualifiedName;

    public LocalizedPhoneAttribute(string errorMessageKey, string resourceQualifiedName) : base(DataType.PhoneNumber)
    {
        LocalizedAttributeHelper.HandleInParameters(errorMessageKey, resourceQualifiedName, out _errorMessageKey, out _resourceQualifiedName);
    }

    public override bool IsValid(object value)
    {
        if (value is not string strValue)
        {
            return false;
        }

        // Null, non-string, empty and whitespace-only values fail.
        if (string.IsNullOrWhiteSpace(strValue))
        {
            return false;
        }

        // Accepts a +33, 0033 or 0 prefix, optional whitespace, a digit from 1 to 9, then four
        // two-digit groups, each optionally preceded by spaces, dots or dashes. For example, "06
        // 12 34 56 78" and "+33 6.12.34.56.78" both match.
        const string regex = @"^(?:(?:\+|00)33|0)\s*[1-9](?:[\s.-]*\d{2}){4}$";

        return Regex.IsMatch(strValue, regex, RegexOptions.Compiled | RegexOptions.CultureInvariant);
    }

    public override string FormatErrorMessage(string name)
    {
        return StringLocalizerProvider.GetTranslation(_errorMessageKey, _resourceQualifiedName);
    }
}
