/*
 * Checks an IBAN string with the IbanNet validator and reports failure with a localized message
 * that ignores the field name.
 */
using IbanNet;
using System.ComponentModel.DataAnnotations;
using Discovery.BusinessLogic.Helper;

namespace Discovery.BusinessLogic.Attributes;

[AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
public class LocalizedIbanAttribute : ValidationAttribute
{
    private readonly string _errorMessageKey;
    private readonly string _resourceQualifiedName;

    public LocalizedIbanAttribute(string errorMessageKey, string resourceQualifiedName)
    {
        LocalizedAttributeHelper.HandleInParameters(errorMessageKey, resourceQualifiedName, out _errorMessageKey, out _resourceQualifiedName);
    }

    public override bool IsValid(object value)
    {
        // Null, non-string and empty values fail before the validator is created.
        if (value is not string iban)
        {
            return false;
        }

        if (string.IsNullOrEmpty(iban))
        {
            return false;
        }

        // Only plain spaces are removed, so a value typed in groups of four is validated as one
        // string. Tabs and other separators stay in the value that reaches the validator.
        iban = iban.Replace(" ", "");

        var validator = new IbanValidator();

        return validator.Validate(iban).IsValid;
    }

    public override string FormatErrorMessage(string name)
    {
        return StringLocalizerProvider.GetTranslation(_errorMessageKey, _resourceQualifiedName);
    }
}
