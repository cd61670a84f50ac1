/*
 * Stores how to find one form section's first invalid field so it can be scrolled to. Each
 * instance targets the field by either an ElementReference or a CSS query selector, depending on
 * the constructor, plus an optional section id and a list of scroll actions. GetInErrorFieldId
 * goes through the explicit property names or, if none were given, the model's public properties.
 * It returns an id for the first field whose EditContext CSS class contains "invalid", built with
 * InputHelper.CreateId and IdSuffix. It returns null when no field is invalid.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using System.Linq.Expressions;
using System.Reflection;

namespace Discovery.Client.Components.Inputs.Validations;

public class ErrorScrollerHandleNode
{
    /// <summary>
    /// Handle Scrolling when Error on inputs.
    /// </summary>
    public ErrorScrollerHandleNode(string idSuffix, EditContext editContext, List<ErrorScrollerAction> actions, ElementReference? elementReference = null, string? sectionId = null, params string[] propertyNames)
    {
        IdSuffix = idSuffix;
        EditContext = editContext;
        SectionId = sectionId;
        ElementReference = elementReference;
        Actions = actions ?? new List<ErrorScrollerAction>();
        // A null or empty list becomes an empty array, which makes GetPropertyNames fall back to
        // reflection over the model.
        PropertyNames = propertyNames != null && propertyNames.Any() ? propertyNames : Array.Empty<string>();
    }
    /// <summary>
    /// Handle Error Scroller When error on input.
    /// </summary>
    public ErrorScrollerHandleNode(string idSuffix, EditContext editContext, List<ErrorScrollerAction> actions, string? querySelector=null ,string? sectionId = null, params string[] propertyNames)
    {
        IdSuffix = idSuffix;
        EditContext = editContext;
        SectionId = sectionId;
        QuerySelector = querySelector;
        Actions = actions ?? new List<ErrorScrollerAction>();
        PropertyNames = propertyNames != null && propertyNames.Any() ? propertyNames : Array.Empty<string>();
    }
    public string IdSuffix { get; }
    public EditContext EditContext { get; }
    public string[] PropertyNames { get; }

    #region Scroller Properties
    public string? SectionId { get; }
    public ElementReference? ElementReference { get; }
    public string? QuerySelector { get; }
    #endregion Scroll Properties 
    public List<ErrorScrollerAction> Actions { get; }

    private IEnumerable<string> GetPropertyNames()
    {
        // Explicit names are checked in the order given, so list the field to scroll to first at
        // the front.
        if (PropertyNames.Any())
        {
            foreach (var name in PropertyNames)
            {
                yield return name;
            }

            yield break;
        }

        var editcontext = EditContext;
        // Uses the EditContext's own model rather than any other object, and relies on the order
        // of reflected properties, which .NET does not guarantee, when picking the first invalid
        // field.
        var props = editcontext.Model.GetType().GetProperties().Where((p) => { var value = editcontext.Field(p.Name).FieldName == p.Name; ; return value; });

        foreach (var prop in props)
        {
            yield return prop.Name;
        }
    }

    public string? GetInErrorFieldId()
    {

        foreach (var name in GetPropertyNames())
        {
            var fieldIdentifier = EditContext.Field(name);
            bool hasError = IsFieldInError(fieldIdentifier);
            if (hasError)
            {
                return GetFieldContainerId(fieldIdentifier);
            }
        }

        return null;
    }

    private bool IsFieldInError(FieldIdentifier fieldIdentifier)
    {
        var fieldCssClass = EditContext.FieldCssClass(fieldIdentifier);
        // Depends on the EditContext's field CSS class provider; the default one adds "invalid" to
        // fields that have validation messages, and this substring test also matches any other
        // class containing that text.
        return fieldCssClass.Contains("invalid");
    }

    private string GetFieldContainerId(FieldIdentifier fieldIdentifier)
    {
        // For example, FieldName "Email" with IdSuffix "contact" gives "Email_contact"; a null or
        // empty suffix gives just "Email".
        return Helper.InputHelper.CreateId(fieldIdentifier.FieldName, IdSuffix);
    }
}
