namespace Discovery.BusinessLogic.Attributes;

/// <summary>
/// Shared argument checks for the localized validation attributes.
/// </summary>
public static class LocalizedAttributeHelper
{
    /// <summary>
    /// Both values are written through out so the attributes can fill their readonly fields from
    /// inside their own constructors.
    /// </summary>
    public static void HandleInParameters(string errorMessageKey, string resourceQualifiedName,
        out string errorMessageKeyField, out string resourceQualifiedNameField)
    {
        // Empty or whitespace keys are rejected as well as null, so building the attribute fails
        // early rather than the lookup failing later.
        if (string.IsNullOrWhiteSpace(errorMessageKey)) throw new ArgumentNullException(nameof(errorMessageKey));
        if (string.IsNullOrWhiteSpace(resourceQualifiedName))
            throw new ArgumentNullException(nameof(resourceQualifiedName));
        
        errorMessageKeyField = errorMessageKey;
        resourceQualifiedNameField = resourceQualifiedName;
    }
}
