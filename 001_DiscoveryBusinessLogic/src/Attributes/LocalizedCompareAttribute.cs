/*
 * Keeps CompareAttribute's equality check against the named other property and replaces only its
 * error message with a translation found by key and resource name.
 */
using System.ComponentModel.DataAnnotations;
using Discovery.BusinessLogic.Helper;

namespace Discovery.BusinessLogic.Attributes;

public class LocalizedCompareAttribute : CompareAttribute
{
    private readonly string _errorMessageKey;
    private readonly string _resourceQualifiedName;

    public LocalizedCompareAttribute(string otherProperty, string errorMessageKey, string resourceQualifiedName)
        : base(otherProperty)
    {
        LocalizedAttributeHelper.HandleInParameters(errorMessageKey, resourceQualifiedName, out _errorMessageKey, out _resourceQualifiedName);
    }

    /// <summary>
    /// The display name passed in is ignored, so the message cannot name the compared properties.
    /// </summary>
    public override string FormatErrorMessage(string _)
    {
        return StringLocalizerProvider.GetTranslation(_errorMessageKey, _resourceQualifiedName);
    }
}
