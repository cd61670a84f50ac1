/*
 * Rejects an email that equals, ignoring case, any address in a list of (email, company name)
 * pairs held by another property of the object under validation. Both sibling properties are found
 * by name through reflection each time validation runs. On a match the attribute sets a named flag
 * property to true and returns a localized message formatted with the matching company name.
 */
using Discovery.BusinessLogic.Helper;
using System.ComponentModel.DataAnnotations;
using System.Linq.Expressions;
using System.Reflection;

namespace Discovery.BusinessLogic.Attributes;

[AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
public sealed class LocalizedCustomerEmailNotAllowedAttribute : ValidationAttribute
{
    /// <summary>
    /// Name of the property holding a List&lt;Tuple&lt;string, string&gt;&gt;: Item1 is the email
    /// compared and Item2 is the company name placed in the message.
    /// </summary>
    private readonly string _customerEmailAndCompanyNamesProperty;
    private readonly string _isCustomerEmailNotAllowedProperty;
    private readonly string _errorMessageKey;
    private readonly string _resourceQualifiedName;
    private string _errorMessage;

    public LocalizedCustomerEmailNotAllowedAttribute(string customerEmailAndCompanyNameProperty, string isCustomerEmailNotAllowedProperty, string errorMessageKey, string resourceQualifiedName)
    {
        LocalizedAttributeHelper.HandleInParameters(errorMessageKey, resourceQualifiedName, out _errorMessageKey, out _resourceQualifiedName);
        _customerEmailAndCompanyNamesProperty = customerEmailAndCompanyNameProperty;
        _isCustomerEmailNotAllowedProperty = isCustomerEmailNotAllowedProperty;
    }

    protected override ValidationResult IsValid(object value, ValidationContext validationContext)
    {
        // A missing property, or a value of any other type, falls back to an empty list, and an
        // empty list makes the field valid.
        var customerEmailAndCompanyNames = validationContext.ObjectInstance
                                                              .GetType().GetProperty(_customerEmailAndCompanyNamesProperty)?
                                                              .GetValue(validationContext.ObjectInstance)
                                                              as List<Tuple<string, string>>
                                            ?? new List<Tuple<string, string>>();

        var newEmail = (value as string ?? string.Empty).ToLowerInvariant();
        var customerEmails = customerEmailAndCompanyNames.Select(x => x.Item1).ToList();

        if (customerEmails.Count == 0)
        {
            return ValidationResult.Success;
        }

        var isValid = true;

        foreach (var customerEmail in customerEmails)
        {
            isValid &= customerEmail.ToLowerInvariant() != newEmail;
        }

        if (!isValid)
        {
            // This changes the validated object itself. The flag is only ever set to true here,
            // and the step is skipped if the named property does not exist.
            validationContext.ObjectInstance
                              .GetType().GetProperty(_isCustomerEmailNotAllowedProperty)?
                              .SetValue(validationContext.ObjectInstance, true);

            var concerneCompanyName = customerEmailAndCompanyNames.FirstOrDefault(x => x.Item1.ToLowerInvariant() == newEmail).Item2;

            return new ValidationResult(string.Format(StringLocalizerProvider.GetTranslation(_errorMessageKey, _resourceQualifiedName), concerneCompanyName), new string[] { validationContext.MemberName });
        }

        return ValidationResult.Success;
    }
}
