/*
 * Counts the validation messages an EditContext holds for each public property of a form view
 * model, and builds one localized message naming the last property found with an error. That field
 * name is translated when the view model's type supplies a resource name.
 */
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using Discovery.BusinessLogic.Helper;
using Discovery.ViewModels;
using Discovery.ViewModels.Forms;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.Extensions.Localization;

namespace Discovery.Client.Components.Errors;

public static class FieldErrorHelper
{
    /// <summary>
    /// Example: if Name has two messages and Email has one, errorCount ends at 3 and lastMessage
    /// names whichever of the two reflection returns later. With no messages, errorCount stays 0
    /// and lastMessage stays null.
    /// </summary>
    public static void HandleFieldErrors<TResx>(IWithFormViewModel viewModel, IStringLocalizer<TResx> loc, string singleFieldInErrorResxKey, out int errorCount, out string lastMessage)
    {
        errorCount = 0;
        lastMessage = null;

        foreach (PropertyInfo propertyInfo in viewModel.GetType().GetProperties())
        {
            var field = viewModel.EditContext.Field(propertyInfo.Name);

            if (field.Equals(default(FieldIdentifier)))
            {
                continue;
            }

            var validationMessages = viewModel.EditContext.GetValidationMessages(field);
            errorCount += validationMessages.Count();
            lastMessage = validationMessages.LastOrDefault() != null ? string.Format(loc[singleFieldInErrorResxKey], GetFieldNameTranslation(field.FieldName, viewModel.GetType())) : lastMessage;
        }
    }

    private static string GetFieldNameTranslation(string fieldName, Type viewModelType)
    {
        if (string.IsNullOrEmpty(fieldName))
        {
            return fieldName;
        }

        // Get resx name
        var resourceName = viewModelType.GetField("ClientResourceQualifiedName", BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Static);

        if (resourceName == null)
        {
            return fieldName;
        }

        // The field is static, so it is read with a null target.
        var resourceNameValue = resourceName.GetValue(null) as string;
        return StringLocalizerProvider.GetTranslation(fieldName, resourceNameValue);
    }
}
