/*
 * Validates a BIC property. Non-string or empty values fail, spaces are removed, and BicUtils from
 * IBAN4Net decides the rest. The error text is a translation looked up by the stored key and
 * resource name.
 */
using System.ComponentModel.DataAnnotations;
using Discovery.BusinessLogic.Helper;
using SinKien.IBAN4Net;

namespace Discovery.BusinessLogic.Attributes;

[AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
public class LocalizedBicAttribute : ValidationAttribute
{
    private readonly string _errorMessageKey;
    private readonly string _resourceQualifiedName;

    public LocalizedBicAttribute(string errorMessageKey, string resourceQualifiedName)
    {
        LocalizedAttributeHelper.HandleInParameters(errorMessageKey, resourceQualifiedName, out _errorMessageKey, out _resourceQualifiedName);        
    }

    public override bool IsValid(object? value)
    {
        // A null value also fails this test, so an unset property counts as invalid.
        if (value is not string bic)
        {
            return false;
        }
        
        if (string.IsNullOrEmpty(bic))
        {
            return false;
        }

        // Only the space character is removed, so a value that contains tabs reaches BicUtils with
        // the tabs still in it.
        bic = bic.Replace(" ", "");
        return BicUtils.IsValid(bic, out _);
    }

    public override string FormatErrorMessage(string _)
    {
        return StringLocalizerProvider.GetTranslation(_errorMessageKey, _resourceQualifiedName);
    }
}
