using Microsoft.AspNetCore.Components.Forms;

namespace Discovery.Client.Components.Inputs;

public static class DiscoveryInputHelper
{
    /// <summary>
    /// Adds aria-invalid to the attributes while the field has validation messages, and removes it
    /// once the field is valid again (as the framework inputs do). A new dictionary is made when
    /// there is none.
    /// </summary>
    public static void SetAdditionalAttributesIfValidationFailed(
        EditContext editContext, FieldIdentifier fieldIdentifier, ref Dictionary<string, object>? additionalAttributes)
    {
        if (editContext.GetValidationMessages(fieldIdentifier).Any())
        {
            additionalAttributes = additionalAttributes is null
                ? new Dictionary<string, object>()
                : new Dictionary<string, object>(additionalAttributes);
            additionalAttributes["aria-invalid"] = true;
        }
        else if (additionalAttributes is not null && additionalAttributes.ContainsKey("aria-invalid"))
        {
            additionalAttributes = new Dictionary<string, object>(additionalAttributes);
            additionalAttributes.Remove("aria-invalid");
        }
    }
}
