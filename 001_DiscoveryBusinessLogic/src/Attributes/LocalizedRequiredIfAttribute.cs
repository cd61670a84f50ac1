/*
 * Applies the required check only when another property, named in the constructor, holds a given
 * string value, and otherwise lets the field pass. The other property is read by reflection on
 * each validation, and a wrong name surfaces as an exception rather than a validation result.
 */
using Discovery.BusinessLogic.Helper;
using System.ComponentModel.DataAnnotations;
using System.Reflection;

namespace Discovery.BusinessLogic.Attributes;

[AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
public sealed class LocalizedRequiredIfAttribute : RequiredAttribute
{
    private readonly string _errorMessageKey;
    private readonly string _resourceQualifiedName;
    private readonly string _otherMemberName;
    private readonly string _otherMemberValue;

    public LocalizedRequiredIfAttribute(string errorMessageKey, string resourceQualifiedName, string otherMemberName, string otherMemberValue)
    {
        LocalizedAttributeHelper.HandleInParameters(errorMessageKey, resourceQualifiedName, out _errorMessageKey, out _resourceQualifiedName);
        _otherMemberName = otherMemberName;
        _otherMemberValue = otherMemberValue;
    }

    public override string FormatErrorMessage(string name)
    {
        return StringLocalizerProvider.GetTranslation(_errorMessageKey, _resourceQualifiedName);
    }

    protected override ValidationResult? IsValid(object? value, ValidationContext validationContext)
    {
        var currentValue = validationContext.ObjectInstance.GetType().GetProperty(_otherMemberName);
        // A misspelled or missing property name throws instead of silently passing.
        if (currentValue == null)
        {
            throw new InvalidOperationException($"La propriété '{_otherMemberName}' n'existe pas dans le type '{validationContext.ObjectInstance.GetType().AssemblyQualifiedName}'");
        }

        // An other property that is not a string reads as null here, so it never triggers the
        // check.
        var propertyValue = currentValue.GetValue(validationContext.ObjectInstance) as string;

        // The match is ordinal and case-sensitive. With an expected value of "Yes", the value
        // "Yes" enforces the requirement, while "yes" or "No" skips it.
        if (propertyValue == null || propertyValue != _otherMemberValue)
        {
            return ValidationResult.Success;
        }

        // Falls through to RequiredAttribute, so null, empty or whitespace values fail with the
        // localized message.
        return base.IsValid(value, validationContext);
    }
}
