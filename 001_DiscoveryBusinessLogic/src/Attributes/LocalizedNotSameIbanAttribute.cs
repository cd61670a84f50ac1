/*
 * Fails when a new IBAN equals the IBAN held in another property of the object under validation,
 * after spaces are removed from both. That property is named in the constructor and read through
 * reflection on each validation. Validation passes whenever the other property is missing, null or
 * empty.
 */
using Discovery.BusinessLogic.Helper;
using System.ComponentModel.DataAnnotations;
using System.Linq.Expressions;
using System.Reflection;

namespace Discovery.BusinessLogic.Attributes
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public class LocalizedNotSameIbanAttribute : ValidationAttribute
    {
        private readonly string _currentIbanProperty;
        private readonly string _errorMessageKey;
        private readonly string _resourceQualifiedName;

        public LocalizedNotSameIbanAttribute(string currentIbanProperty, string errorMessageKey, string resourceQualifiedName)
        {
            LocalizedAttributeHelper.HandleInParameters(errorMessageKey, resourceQualifiedName, out _errorMessageKey, out _resourceQualifiedName);
            _currentIbanProperty = currentIbanProperty;
        }

        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            var currentIban = validationContext.ObjectInstance
                                               .GetType().GetProperty(_currentIbanProperty)?
                                               .GetValue(validationContext.ObjectInstance) as string;

            if (string.IsNullOrEmpty(currentIban))
                return ValidationResult.Success;

            // Spaces are stripped from both sides, so "AB12 3456" and "AB123456" count as equal.
            // The comparison is ordinal and case-sensitive.
            currentIban = currentIban.Replace(" ", "");

            // A null value becomes an empty string, which differs from the non-empty current IBAN,
            // so it passes.
            var value_currentValue = (value as string ?? string.Empty).Replace(" ", "");

            if (currentIban != value_currentValue)
            {
                return ValidationResult.Success;
            }

            // FormatErrorMessage ignores its argument, so null is passed as the field name.
            return new ValidationResult(FormatErrorMessage(null), new string[] { validationContext.MemberName });
        }

        public override string FormatErrorMessage(string name)
        {
            return StringLocalizerProvider.GetTranslation(_errorMessageKey, _resourceQualifiedName);

        }
    }
}
